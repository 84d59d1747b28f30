// Stand-in for the Unity engine: how the engine finds and calls script methods by name (life-cycle messages,
// SendMessage, StartCoroutine by name): instance methods declared by the script's class or its base classes below
// MonoBehaviour, public or not, taking no parameter or one that accepts the value. Exceptions are logged, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, object value, bool coroutine = false)
		{
			var key = (type, coroutine ? "\0" + name : name, value?.GetType());
			lock (cache)
			{
				if (cache.TryGetValue(key, out MethodInfo found))
					return found;
				MethodInfo withValue = null, withoutValue = null, withNull = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || (coroutine && !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)))
							continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 0)
							withoutValue ??= m;
						else if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
							withValue ??= m;
						else if (ps.Length == 1 && value == null && (!ps[0].ParameterType.IsValueType || ps[0].HasDefaultValue))
							withNull ??= m;
					}
				}
				found = withValue ?? withoutValue ?? withNull;
				cache[key] = found;
				return found;
			}
		}

		internal static object Invoke(MethodInfo m, object target, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException ?? e);
				return null;
			}
		}

		// A life-cycle message; the script's result (Start may return an IEnumerator), or null.
		internal static object Call(MonoBehaviour mb, string message, object value = null)
		{
			MethodInfo m = Find(mb.GetType(), message, value);
			return m == null ? null : Invoke(m, mb, value);
		}

		// SendMessage on one script: true if it had a receiver.
		internal static bool Receive(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name, value);
			if (m == null)
				return false;
			Invoke(m, mb, value);
			return true;
		}

		internal static MethodInfo FindCoroutine(Type type, string name, object value)
		{
			return Find(type, name, value, true);
		}
	}
}
