// The base of the tests: each test gets a fresh data folder (RAINBOWBOTS_DATA), a reset engine and the Player's
// scenes; Load, Step and RunFor drive the frames. The engine and the game keep static state, so tests run one at
// a time.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	/// <summary>
	/// One frame's step. RunUntil's default timeout of 300 s is 9000 such frames.
	/// </summary>
	protected const float Frame = 1f / 30f;
	protected readonly string DataFolder;

	protected GameTest()
	{
		// The "N" format gives 32 hex digits with no dashes, so every test gets a folder of its
		// own.
		DataFolder = Path.Combine(Path.GetTempPath(), "RainbowBotsTest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataFolder);
		// This is set before NewProcess, which rebuilds the engine and caches on what this folder
		// holds.
		Environment.SetEnvironmentVariable("RAINBOWBOTS_DATA", DataFolder);
		NewProcess();
		// This runs after the caches are dropped, so the new folder starts with no keys.
		KeychainPrefs.DeleteAll();
		Commands.ResumeAt = 0f;
	}

	// The engine and the game's static caches as a new run of the program has them, on what the data folder holds.
	protected static void NewProcess()
	{
		Engine.Reset();
		const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
		// These are private statics reached by reflection. If a field is renamed, GetField returns
		// null and the test fails here.
		typeof(KeychainPrefs).GetField("_cache", statics).SetValue(null, null);
		typeof(KeychainPrefs).GetField("_isSerializerDirty", statics).SetValue(null, false);
		((IDictionary)typeof(DeckEditor).GetField("_persistantDeckCache", statics).GetValue(null)).Clear();
		Scenes.Register();
	}

	// Loads the scene (Awake/OnEnable run) and runs its first frame (Start, Update).
	protected void Load(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
		Step();
	}

	protected void Step(float seconds = Frame)
	{
		Engine.Step(seconds);
	}

	// The start as the Player makes it: the splash screen, which goes on to MainGame.
	protected void StartGame()
	{
		Load(Scenes.Splash);
		RunUntil(() => MainMenuPanel.Instance != null);
		Step();
	}

	// Frames of 1/30 s until done (at most timeout seconds of them).
	protected void RunUntil(Func<bool> done, float timeout = 300f)
	{
		// done is checked before each step, so a condition that already holds runs no frame.
		for (float t = 0f; !done(); t += Frame)
		{
			Assert.True(t < timeout, "timed out");
			Step();
		}
	}

	// Frames, with real time between them, until done (what other threads answer: a server, a time fetch); at most 3 s.
	protected void Until(Func<bool> done)
	{
		// 300 sleeps of 10 ms are about 3 s. The Assert below checks done once more after the last
		// frame.
		for (int i = 0; i < 300 && !done(); i++)
		{
			Thread.Sleep(10);
			Step();
		}
		Assert.True(done());
	}

	// A click as the Player's `send` makes it: on the object at that path (OnClick), or on the button that sends the
	// handler to that object.
	protected static void Send(string path, string method)
	{
		Commands.Send(path, method);
	}

	protected static void Click(string path)
	{
		Send(path, "OnClick");
	}

	// A deck as the game saved it in the data folder.
	protected static RawDeck SavedDeck(string deckName)
	{
		return StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(Application.persistentDataPath + "/" + deckName);
	}

	// Frames of 1/30 s until that much time has passed.
	protected void RunFor(float seconds)
	{
		// t is summed in float, so the frame count can be one more than seconds / Frame.
		for (float t = 0f; t < seconds; t += Frame)
			Engine.Step(Frame);
	}

	public void Dispose()
	{
		// The engine is reset before the variable is cleared and the folder deleted.
		Engine.Reset();
		Environment.SetEnvironmentVariable("RAINBOWBOTS_DATA", null);
		try
		{
			// An IOException, such as a file still held open, leaves the folder behind rather than
			// failing the test.
			Directory.Delete(DataFolder, true);
		}
		catch (IOException)
		{
		}
	}
}
