// The start (stands in for the Unity player): registers the scenes, loads scene 0 (Splash) and runs frames in real
// time, 30 a second, until the game quits. Commands are read from standard input, one a line, on a background
// thread and carried out between frames, at the start of the next one (see Commands). The end of the input quits,
// after the commands before it; a quit puts the app in the background first (OnApplicationPause(true)), as a phone
// does before it closes an app.
// Log lines go to standard error.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	static readonly ConcurrentQueue<string> input = new ConcurrentQueue<string>();

	public static int Main(string[] args)
	{
		Scenes.Register();
		Thread reader = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
		reader.Start();
		SceneManager.LoadScene(0);
		Engine.Run(BetweenFrames);
		return 0;
	}

	static void ReadInput()
	{
		string line;
		while ((line = Console.In.ReadLine()) != null)
			input.Enqueue(line);
		input.Enqueue("quit");
	}

	static void BetweenFrames()
	{
		while (!Engine.Quitting && Time.realtimeSinceStartup >= Commands.ResumeAt && input.TryDequeue(out string line))
			Commands.Run(line);
	}
}

// The typed commands: send OBJECT METHOD, screen, type OBJECT TEXT, key KEY, wait SECONDS, quit. An OBJECT in
// double quotes may hold spaces (card list items are named like "BaseUserDeck Build Bot").
public static class Commands
{
	// Commands wait until Time.realtimeSinceStartup reaches this (set by `wait`).
	public static float ResumeAt;

	public static void Run(string line)
	{
		MatchCollection tokens = Regex.Matches(line.Trim(), "\"[^\"]*\"|\\S+");
		string[] words = tokens.Select(t => t.Value.Trim('"')).ToArray();
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		Debug.Log("> " + line.Trim());
		switch (words[0])
		{
			case "send" when words.Length == 3:
				Send(words[1], words[2]);
				break;
			case "screen":
				ScreenText.Print(Console.Out);
				break;
			case "type" when words.Length >= 2:
				Type(words[1], line.Trim().Substring(tokens[1].Index + tokens[1].Length).Trim());
				break;
			case "key" when words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key):
				Engine.PressKey(key);
				break;
			case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
				ResumeAt = Time.realtimeSinceStartup + seconds;
				break;
			case "quit":
				Engine.Pause(true);
				Application.Quit();
				break;
			default:
				Debug.LogError("Unknown or malformed command: " + line.Trim() + " (send OBJECT METHOD, screen, type OBJECT TEXT, key KEY, wait SECONDS, quit)");
				break;
		}
	}

	// A click. `send PATH OnClick` touches that object where it is active in the scene (what NGUI's camera could hit):
	// the controls on it do what they do. `send OBJECT HANDLER` clicks the one active UIButtonMessage that sends
	// HANDLER to OBJECT. Nothing else is delivered by name, so no command does what no button on the screen does.
	public static void Send(string path, string method)
	{
		GameObject target = Find(path);
		if (method == "OnClick")
		{
			if (target == null || !target.activeInHierarchy)
				Debug.LogError("send: no active object " + path);
			else
				target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return;
		}
		UIButtonMessage[] buttons = Engine.RootObjects.SelectMany(r => r.GetComponentsInChildren<UIButtonMessage>())
			.Where(b => b.functionName == method && target != null && (b.target != null ? b.target : b.gameObject) == target).ToArray();
		if (buttons.Length == 1)
			buttons[0].gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		else if (buttons.Length == 0)
			Debug.LogError("send: no active button sends " + method + " to " + path);
		else
			Debug.LogError("send: several buttons send " + method + " to " + path + ": " + string.Join(", ", buttons.Select(PathOf)));
	}

	static string PathOf(Component c)
	{
		string path = c.name;
		for (Transform t = c.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	// Typing TEXT into the UIInput on that object: one keyboard session (select, type, Done).
	public static void Type(string path, string text)
	{
		GameObject target = Find(path);
		UIInput field = target != null ? target.GetComponent<UIInput>() : null;
		if (field == null)
		{
			Debug.LogError("type: no text field " + path);
			return;
		}
		field.Type(text);
	}

	// A root object by name (an active one first), or a path "Root/child/..." under it.
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/', 2);
		var roots = Engine.RootObjects.Where(r => r.name == parts[0]).OrderBy(r => r.activeSelf ? 0 : 1);
		foreach (GameObject root in roots)
		{
			Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
			if (found != null)
				return found.gameObject;
		}
		return null;
	}
}
