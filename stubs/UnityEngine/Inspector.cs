// Stand-in for the Unity engine: the inspector wiring. The scenes and prefabs are not written, so when a scene is
// built the null serialized fields (public and not [HideInInspector]/[NonSerialized], or [SerializeField]) of the
// GAME's classes (not of classes in the UnityEngine or Plugins assemblies) get what a saved scene would hold:
//   the class of a root object's component -> that component; another component type -> a new child GameObject
//   named after the field carrying that component (itself wired, to a capped depth); GameObject/Transform -> a new
//   child named after the field; Texture/Texture2D/Material/AudioClip -> a blank placeholder named after the field;
//   string -> ""; arrays and List<T> -> empty; a [Serializable] plain class -> a new instance, its fields wired alike.
// Fields the scene leaves None (Engine.LeaveEmpty) stay null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Inspector
	{
		const int MaxDepth = 3;

		internal static void Wire(List<GameObject> objects)
		{
			foreach (GameObject go in objects)
			{
				if (!go.destroyed && !go.wired)
					WireTree(go, 0);
			}
		}

		static void WireTree(GameObject go, int depth)
		{
			go.wired = true;
			Transform[] children = go.transform.children.ToArray();
			foreach (Component c in go.components.ToArray())
				WireFields(c, go, depth);
			foreach (Transform child in children)
				WireTree(child.go, depth);
		}

		static bool IsGameType(Type t)
		{
			Assembly a = t.Assembly;
			return a != typeof(Object).Assembly && a.GetName().Name != "Plugins" && a != typeof(object).Assembly;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			if (f.IsDefined(typeof(SerializeField), true))
				return true;
			return f.IsPublic && !f.IsDefined(typeof(HideInInspector), true);
		}

		static void WireFields(object target, GameObject owner, int depth)
		{
			for (Type t = target.GetType(); t != null && IsGameType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null || Engine.IsLeftEmpty(target, f.Name))
						continue;
					object value = Make(f.FieldType, f.Name, owner, depth);
					if (value != null)
						f.SetValue(target, value);
				}
			}
		}

		static object Make(Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
				return new GameObject(name, owner.transform);
			if (type == typeof(Transform))
				return new GameObject(name, owner.transform).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				Component root = RootComponent(type);
				if (root != null)
					return root;
				if (type.IsAbstract || depth >= MaxDepth || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
					return null;
				GameObject child = new GameObject(name, owner.transform);
				Component c = child.AddComponent(type);
				if (c != null)
					WireTree(child, depth + 1);
				return c;
			}
			if (type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Material) || type == typeof(AudioClip))
				return Resources.Placeholder(type, name);
			if (type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0 && IsGameType(type)
				&& !typeof(Object).IsAssignableFrom(type) && depth < MaxDepth)
			{
				try
				{
					object plain = Activator.CreateInstance(type, true);
					WireFields(plain, owner, depth + 1);
					return plain;
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		static Component RootComponent(Type type)
		{
			foreach (GameObject root in Engine.roots)
			{
				if (root.destroyed)
					continue;
				foreach (Component c in root.components)
				{
					if (c.GetType() == type && !c.destroyed)
						return c;
				}
			}
			return null;
		}
	}
}
