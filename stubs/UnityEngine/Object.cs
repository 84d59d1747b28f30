// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object, with Unity's "fake null"
// (a destroyed object compares equal to null and converts to false), Instantiate, Destroy and DontDestroyOnLoad;
// plus the inspector attributes.
using System;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		/// <summary>
		/// Ids here are positive and rise with creation order; in Unity, objects made at run time
		/// get negative ids.
		/// </summary>
		internal int id = Interlocked.Increment(ref lastId);   // creation order
		internal bool destroyed;
		string objectName = "";

		internal static int LastId => lastId;

		/// <summary>
		/// A destroyed object still gives and takes its name here; Unity throws a
		/// MissingReferenceException.
		/// </summary>
		public virtual string name
		{
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Unity's equality: a destroyed object equals null; two live objects are equal only if they are the same.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.destroyed;
			bool yNull = ReferenceEquals(y, null) || y.destroyed;
			if (ReferenceEquals(y, null))
				return xNull;
			if (ReferenceEquals(x, null))
				return yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return id;
		}

		// Copy of a plain asset (texture, material, clip); game objects and components are copied by Cloning.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = Interlocked.Increment(ref lastId);
			copy.destroyed = false;
			copy.name = name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Cloning.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloning.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloning.Instantiate(original, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloning.Instantiate(original, position, rotation);
		}

		// Destroyed at the end of the current frame (until then the object still exists).
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null)
				return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.dontDestroyOnLoad = true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}
}
