// Stand-in for the Unity engine: scenes. No scene files exist, so each scene is a builder registered by name and
// build index (SceneManager.Register, this stand-in's own API) that makes the scene's root objects. Loading a scene
// destroys every object but the DontDestroyOnLoad ones, then builds the new scene (Engine.Build).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal int frameStarted;

		internal AsyncOperation()
		{
		}

		public bool isDone { get; internal set; }

		// As in Unity: loading stops at 0.9 until allowSceneActivation is true.
		public float progress => isDone ? 1f : 0.9f;

		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static string pending;

		// The name of the scene loaded last (null before any).
		public static string CurrentScene { get; private set; }

		// This stand-in's own API: the builder makes the scene's root objects (see Engine.Build).
		public static void Register(string name, int buildIndex, Action build)
		{
			scenes[name] = (buildIndex, build);
		}

		public static void LoadScene(string sceneName)
		{
			if (!Known(sceneName))
				return;
			if (Engine.inFrame)
				pending = sceneName;     // as in Unity: the scene loads at the end of this frame
			else
				LoadNow(sceneName);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(NameOf(sceneBuildIndex));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!Known(sceneName))
				return null;
			AsyncOperation op = new AsyncOperation { sceneName = sceneName, frameStarted = Time.frameCount };
			loading.Add(op);
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex));
		}

		static string NameOf(int buildIndex)
		{
			foreach (var scene in scenes)
			{
				if (scene.Value.index == buildIndex)
					return scene.Key;
			}
			return "#" + buildIndex;
		}

		static bool Known(string sceneName)
		{
			if (sceneName != null && scenes.ContainsKey(sceneName))
				return true;
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		static void LoadNow(string sceneName)
		{
			Engine.UnloadScene();
			CurrentScene = sceneName;
			Engine.Build(scenes[sceneName].build);
		}

		// Each frame: the first asynchronous load, once started in an earlier frame and allowed to activate,
		// switches the scene.
		internal static void ActivateLoaded()
		{
			if (loading.Count == 0)
				return;
			AsyncOperation op = loading[0];
			if (!op.allowSceneActivation || op.frameStarted >= Time.frameCount)
				return;
			loading.RemoveAt(0);
			LoadNow(op.sceneName);
			op.isDone = true;
		}

		internal static void LoadPending()
		{
			string name = pending;
			pending = null;
			if (name != null)
				LoadNow(name);
		}

		internal static void Clear()
		{
			scenes.Clear();
			loading.Clear();
			pending = null;
			CurrentScene = null;
		}
	}
}
