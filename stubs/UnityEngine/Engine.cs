// Stand-in for the Unity engine: the player loop. Engine is this stand-in's own API (not Unity's): it runs frames
// (Step, Run), resets everything for tests, lists the scene's root objects, presses keys and makes prefab assets.
// Life cycle as in Unity: Awake then OnEnable when an object becomes active (or a component is added to an active
// one), Start before the component's first Update, Update every frame, OnDisable when deactivated, OnDestroy when
// destroyed (at the end of the frame). Frame order: Start, Update, coroutines, scene activation, end-of-frame
// coroutines, destroys, pending scene load.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<GameObject> prefabs = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		internal static int building;      // > 0 while a scene builder runs: no life cycle calls
		internal static bool inFrame;
		static bool quitHandled;

		// Exceptions thrown by the game's callbacks (logged, as Unity does, and kept here since the last Reset).
		public static readonly List<Exception> Exceptions = new List<Exception>();
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>> leftEmpty = new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>>();
		static readonly List<Action> afterWiring = new List<Action>();

		// True once Application.Quit was called.
		public static bool Quitting { get; private set; }

		// The live root objects of the scene(s), DontDestroyOnLoad ones included, in creation order.
		public static IReadOnlyList<GameObject> RootObjects => roots.Where(r => !r.destroyed).OrderBy(r => r.id).ToList();

		// Input.GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key)
		{
			lock (keysPressed)
				keysPressed.Add(key);
		}

		// An asset GameObject (a prefab): no life cycle, in no scene, untouched by scene loads; wired like scene
		// objects (when the scene builder that made it returns, else at its first Instantiate).
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, null);
			go.isPrefab = true;
			prefabs.Add(go);
			return go;
		}

		// The scene leaves these serialized fields of target empty (None in the inspector): the wiring passes them by.
		public static void LeaveEmpty(object target, params string[] fields)
		{
			if (!leftEmpty.TryGetValue(target, out HashSet<string> names))
				leftEmpty.Add(target, names = new HashSet<string>());
			names.UnionWith(fields);
		}

		// For a scene builder: runs the action once the scene being built is wired, before its Awake calls (values a
		// saved scene holds for what the wiring makes, e.g. the children it keeps inactive).
		public static void AfterWiring(Action action)
		{
			afterWiring.Add(action);
		}

		internal static bool IsLeftEmpty(object target, string field)
		{
			return leftEmpty.TryGetValue(target, out HashSet<string> names) && names.Contains(field);
		}

		// One frame of the given length (seconds of real time; game time advances by seconds * timeScale).
		public static void Step(float seconds)
		{
			Frame(seconds, null);
		}

		// A frame; input (the Player's commands) runs at its start, where Unity handles input events, so scene
		// loads and destroys it asks for happen at the end of this frame.
		static void Frame(float seconds, Action input)
		{
			inFrame = true;
			try
			{
				Time.Advance(Math.Max(0f, seconds));
				lock (keysPressed)
				{
					keysDown.UnionWith(keysPressed);
					keysPressed.Clear();
				}
				if (input != null)
				{
					try
					{
						input();
					}
					catch (Exception e)
					{
						Report(e);
					}
				}
				RunStarts();
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy && !mb.go.IsAsset)
						Messages.Call(mb, "Update");
				}
				Coroutines.RunFrame();
				SceneManager.ActivateLoaded();
				Coroutines.RunEndOfFrame();
				ProcessDestroys();
				SceneManager.LoadPending();
			}
			finally
			{
				keysDown.Clear();
				inFrame = false;
			}
			if (Quitting)
				HandleQuit();
		}

		// Frames in real time, 30 a second, until Application.Quit; betweenFrames runs at the start of each frame,
		// before Start and Update.
		public static void Run(Action betweenFrames = null)
		{
			const double frame = 1.0 / 30.0;
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (!Quitting)
			{
				double now = clock.Elapsed.TotalSeconds;
				Frame((float)Math.Min(now - last, 1.0 / 3.0), betweenFrames);
				last = now;
				double rest = frame - (clock.Elapsed.TotalSeconds - now);
				if (rest > 0)
					Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
			HandleQuit();
		}

		// For tests: destroys every object (no callbacks), clears coroutines, scenes and input, time back to 0,
		// timeScale 1, quit flag cleared, PlayerPrefs reloaded from the current data folder.
		public static void Reset()
		{
			foreach (GameObject go in roots.Concat(prefabs).ToArray())
				MarkDestroyed(go);
			roots.Clear();
			prefabs.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			afterWiring.Clear();
			keysDown.Clear();
			lock (keysPressed)
				keysPressed.Clear();
			Coroutines.Clear();
			SceneManager.Clear();
			Resources.Clear();
			Time.Reset();
			AudioListener.volume = 1f;
			Input.multiTouchEnabled = true;
			Exceptions.Clear();
			building = 0;
			inFrame = false;
			Quitting = false;
			quitHandled = false;
			PlayerPrefs.Reload();
		}

		// Sends OnApplicationPause(paused) to every active script, as when the app goes to or leaves the background.
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		internal static void RequestQuit()
		{
			Quitting = true;
			if (!inFrame)
				HandleQuit();
		}

		static void HandleQuit()
		{
			if (quitHandled)
				return;
			quitHandled = true;
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy && !mb.go.IsAsset)
					Messages.Call(mb, message, arg);
			}
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void AddRoot(GameObject go)
		{
			if (!roots.Contains(go))
				roots.Add(go);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.awoken && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy && !mb.go.IsAsset)
				{
					mb.started = true;
					if (Messages.Call(mb, "Start") is System.Collections.IEnumerator routine)
						mb.StartCoroutine(routine);
				}
			}
		}

		// Awake (once) and OnEnable for the scripts of an object that is now active, then for its active children.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy || go.destroyed)
					return;
				if (c is MonoBehaviour mb)
					Activate(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.go.activeSelfFlag && child.parent == go.transform && go.activeInHierarchy)
					Activate(child.go);
			}
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.destroyed)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.enableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		// OnDisable for the enabled scripts of an object no longer active, and of its children; their coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(co => ReferenceEquals(co.owner, mb));
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Messages.Call(mb, "OnDisable");
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.go.activeSelfFlag)
					Deactivate(child.go);
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.go == null || !mb.go.Live || !mb.awoken || !mb.go.activeInHierarchy)
				return;
			if (mb.enabledFlag && !mb.enableCalled)
			{
				mb.enableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
			else if (!mb.enabledFlag && mb.enableCalled)
			{
				mb.enableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			GameObject go = obj as GameObject ?? (obj as Component)?.go;
			if (go != null && go.IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss. (" + obj.name + ")");
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (!destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object obj in batch)
					DestroyNow(obj);
			}
		}

		// Destroys at once, with OnDisable and OnDestroy (scene loads and the end of a frame).
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.Live && go.activeInHierarchy)
					Deactivate(go);
				CallOnDestroy(go);
				go.transform.Detach();
				MarkDestroyed(go);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(co => ReferenceEquals(co.owner, mb));
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Messages.Call(mb, "OnDisable");
					}
					if (mb.awoken)
						Messages.Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.go?.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
					Messages.Call(mb, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray())
				CallOnDestroy(child.go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(co => ReferenceEquals(co.owner, mb));
					behaviours.Remove(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				MarkDestroyed(child.go);
			roots.Remove(go);
			prefabs.Remove(go);
		}

		// Runs a scene builder: no life cycle while it runs; then the inspector wiring fills the new objects' null
		// serialized fields and the builder's AfterWiring actions run, then Awake/OnEnable run for the new active root
		// objects.
		internal static void Build(Action builder)
		{
			int firstId = Object.LastId;
			List<GameObject> newRoots;
			building++;
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Report(e);
			}
			finally
			{
				newRoots = roots.Where(r => r.id > firstId && !r.destroyed).OrderBy(r => r.id).ToList();
				Inspector.Wire(newRoots.Concat(prefabs.Where(p => p.id > firstId && !p.destroyed)).ToList());
				foreach (Action action in afterWiring.ToArray())
					action();
				afterWiring.Clear();
				building--;
			}
			foreach (GameObject root in newRoots)
			{
				if (!root.destroyed && root.transform.parent == null && root.activeSelfFlag)
					Activate(root);
			}
		}

		internal static void UnloadScene()
		{
			foreach (GameObject root in roots.OrderBy(r => r.id).ToArray())
			{
				if (!root.dontDestroyOnLoad)
					DestroyNow(root);
			}
		}
	}
}
