// Stand-in for the Yerdy SDK (analytics and pull messages): Yerdy logs what it is told; YerdyHandler is the SDK's
// scene object (one for the whole run, kept across scene loads), and the server has no pull message to show.
using System.Collections;
using UnityEngine;

public static class Yerdy
{
	public enum LogLevel { Silent, Error, Warn, Info, Debug, Verbose }

	public static void SetLogLevel(LogLevel level)
	{
		Debug.Log("[Yerdy] log level " + level);
	}

	public static void LogFeatureUse(string feature)
	{
		Debug.Log("[Yerdy] feature use: " + feature);
	}
}

public class YerdyHandler : MonoBehaviour
{
	public static YerdyHandler Instance;

	bool mChecked;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// A check for pull messages is due once a run.
	public bool ShouldCheckPullMessaging()
	{
		return !mChecked;
	}

	// The check finds no message waiting.
	public bool ShouldRunPullMessaging()
	{
		mChecked = true;
		Debug.Log("[Yerdy] no pull message to show");
		return false;
	}

	public IEnumerator RunPullMessaging()
	{
		yield break;
	}
}
