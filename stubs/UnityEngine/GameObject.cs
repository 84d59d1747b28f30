// Stand-in for the Unity engine: GameObject (name, active flags, components, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isPrefab;            // root of an asset (Engine.CreatePrefab): no life cycle, not in a scene
		internal bool dontDestroyOnLoad;
		internal bool wired;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
			Engine.AddRoot(this);
		}

		// A child made by the engine itself (inspector wiring, Instantiate): not a root, no life cycle yet.
		internal GameObject(string name, Transform parent)
		{
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			components.Add(t);
			if (parent != null)
				t.Attach(parent);
		}

		public Transform transform => (Transform)components[0];

		public GameObject gameObject => this;

		public bool activeSelf => activeSelfFlag;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					if (!t.go.activeSelfFlag)
						return false;
				}
				return true;
			}
		}

		// Part of an asset (a prefab and its children), not of a scene.
		internal bool IsAsset => transform.root.go.isPrefab;

		// Objects whose life cycle runs: in a scene, and no scene builder running.
		internal bool Live => !destroyed && !IsAsset && Engine.building == 0;

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (!Live)
				return;
			bool now = activeInHierarchy;
			if (now && !was)
				Engine.Activate(this);
			else if (was && !now)
				Engine.Deactivate(this);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + componentType + " to " + name);
				return null;
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException ?? e);
				return null;
			}
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				Engine.behaviours.Add(mb);
				if (Live && activeInHierarchy)
					Engine.Activate(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed)
					return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed)
					found.Add(t);
			}
			return found.ToArray();
		}

		// Depth first, this object first; inactive objects are skipped unless includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy)
				return default(T);
			T mine = GetComponent<T>();
			if (mine != null)
				return mine;
			foreach (Transform child in transform.children)
			{
				T found = child.go.GetComponentInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children)
				child.go.CollectInChildren(found, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls methodName (public or not, with no parameter or one taking value) on every MonoBehaviour of this
		// object. As in Unity, an inactive object receives nothing.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!destroyed && activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.destroyed && Messages.Receive(mb, methodName, value))
						received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + (activeInHierarchy ? ")" : ", inactive)"));
		}
	}
}
