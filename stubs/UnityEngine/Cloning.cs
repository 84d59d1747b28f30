// Stand-in for the Unity engine: Object.Instantiate. A GameObject (or a component's GameObject) is copied with its
// whole hierarchy: every component gets a new instance of its class whose fields are copied from the original's:
// references to objects and components inside the copied hierarchy point to their copies, other engine objects are
// shared; values and strings are copied; arrays and List<T> are new lists of copied/remapped elements; [Serializable]
// plain classes are copied alike; other references (dictionaries, delegates, ...) keep the new instance's own
// initial value, as Unity does not serialize them. The copy is a root of the scene; then Awake/OnEnable run on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloning
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if (source == null)
				return original.CloneAsset();
			if (source.IsAsset && !source.transform.root.go.wired)
				Inspector.Wire(new List<GameObject> { source.transform.root.go });

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject copy = CopyTree(source, null, map, pairs);
			copy.name = source.name + "(Clone)";
			foreach (var (from, to) in pairs)
				CopyFields(from, to, map, 0);
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			Engine.AddRoot(copy);
			if (copy.Live && copy.activeSelfFlag)
				Engine.Activate(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject copy = new GameObject(source.name, parent);
			copy.activeSelfFlag = source.activeSelfFlag;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.wired = true;
			map[source] = copy;
			Transform from = source.transform, to = copy.transform;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.go = copy;
				if (c is Behaviour b)
					((Behaviour)clone).enabledFlag = b.enabledFlag;
				copy.components.Add(clone);
				if (clone is MonoBehaviour mb)
					Engine.behaviours.Add(mb);
				map[c] = clone;
				pairs.Add((c, clone));
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.go, to, map, pairs);
			return copy;
		}

		static bool IsFramework(Type t)
		{
			string assembly = t.Assembly.GetName().Name;
			return assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly == "netstandard" || assembly == "mscorlib";
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral)
						continue;
					if (TryCopy(f.GetValue(from), map, depth, out object value))
						f.SetValue(to, value);
				}
			}
		}

		static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			switch (value)
			{
				case null:
				case string _:
				case ValueType _:
					return true;
				case Object o:
					result = map.TryGetValue(o, out Object copy) ? copy : o;
					return true;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
					{
						if (TryCopy(array.GetValue(i), map, depth, out object element))
							newArray.SetValue(element, i);
					}
					result = newArray;
					return true;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList newList = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					newList.Add(TryCopy(item, map, depth, out object element) ? element : null);
				result = newList;
				return true;
			}
			if ((type.Attributes & TypeAttributes.Serializable) != 0 && depth < 8 && !IsFramework(type))
			{
				object plain;
				try
				{
					plain = Activator.CreateInstance(type, true);
				}
				catch (Exception)
				{
					return false;
				}
				CopyFields(value, plain, map, depth + 1);
				result = plain;
				return true;
			}
			return false;
		}
	}
}
