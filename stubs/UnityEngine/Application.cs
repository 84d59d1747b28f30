// Stand-in for the Unity engine: Application (paths, platform, language, Quit, OpenURL, LoadLevel), Time, Screen,
// Handheld (full-screen movies), Input, Debug (to standard error) and WWW.EscapeURL.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		// The game's assembly (RainbowBots, as Unity's Assembly-CSharp), else the entry assembly.
		internal static Assembly GameAssembly
		{
			get
			{
				Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "RainbowBots");
				if (game == null)
				{
					try
					{
						game = Assembly.Load("RainbowBots");
					}
					catch (Exception)
					{
						game = Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;
					}
				}
				return game;
			}
		}

		static string GameFolder
		{
			get
			{
				string location = GameAssembly.Location;
				return string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
			}
		}

		// The folder named by RAINBOWBOTS_DATA, else RainbowBotsData in the user's local application data folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("RAINBOWBOTS_DATA");
				if (string.IsNullOrEmpty(path))
				{
					string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					path = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "RainbowBotsData");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// StreamingAssets beside the game's assembly.
		public static string streamingAssetsPath => Path.Combine(GameFolder, "StreamingAssets");

		public static string dataPath => GameFolder;

		/// <summary>
		/// Taken from the game assembly's version as major.minor.build, or 1.0.0 if it has none,
		/// where Unity gives the version string set in the player settings.
		/// </summary>
		public static string version
		{
			get
			{
				Version v = GameAssembly.GetName().Version ?? new Version(1, 0, 0);
				return v.ToString(3);
			}
		}

		// The Google Play (Android) build of the game.
		public static RuntimePlatform platform => RuntimePlatform.Android;

		public static bool isEditor => false;

		public static bool isPlaying => true;

		/// <summary>
		/// Fixed in this stub, unlike Unity, which reports the device's actual connection,
		/// including NotReachable when offline, so every check against this value sees a local
		/// network.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		// From the current culture (the invariant culture counts as English).
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentCulture;
				string code = culture.TwoLetterISOLanguageName;
				if (code == "iv")
					return SystemLanguage.English;
				if (code == "zh")
				{
					string n = culture.Name;
					return n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				}
				string[] codes = { "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr", "de", "el", "he",
					"hu", "is", "id", "it", "ja", "ko", "lv", "lt", "nb", "pl", "pt", "ro", "ru", "sr", "sk", "sl", "es", "sv", "th", "tr", "uk", "vi" };
				int index = Array.IndexOf(codes, code == "no" || code == "nn" ? "nb" : code == "hr" || code == "bs" ? "sr" : code);
				return index >= 0 ? (SystemLanguage)index : SystemLanguage.Unknown;
			}
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.RequestQuit();
		}

		/// <summary>
		/// Only logs the address in this stub; Unity hands it to the system, which opens it, in a
		/// browser for a web link.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void LoadLevel(int index)
		{
			SceneManager.LoadScene(index);
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}
	}

	public static class Time
	{
		static double time_, realtime, unscaledTime_;
		static float timeScale_ = 1f;

		internal static double exactTime => time_;

		public static float time => (float)time_;
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)unscaledTime_;
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		// Advances with each frame by the frame's length (real time in Engine.Run, the step in tests).
		public static float realtimeSinceStartup => (float)realtime;

		public static float timeScale
		{
			get { return timeScale_; }
			set
			{
				// Only negative values are refused in this stub; Unity also refuses values above
				// 100, as the message says, while this stub keeps them.
				if (value < 0f)
					Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
				else
					timeScale_ = value;
			}
		}

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale_;
			unscaledTime_ += seconds;
			realtime += seconds;
			time_ += (double)seconds * timeScale_;
		}

		internal static void Reset()
		{
			time_ = realtime = unscaledTime_ = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			timeScale_ = 1f;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1024 by 768 in this stub, unlike Unity, which reports the current screen or
		/// window size in pixels.
		/// </summary>
		public static int width => 1024;
		public static int height => 768;
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	// The device's full-screen movie player. There is no renderer here: the movie (a path under StreamingAssets) is
	// found and logged as played, with its size, or an error is logged when it is not there.
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			FileInfo movie = new FileInfo(Path.Combine(Application.streamingAssetsPath, path));
			if (!movie.Exists)
			{
				Debug.LogError("Handheld: no movie " + path + " in StreamingAssets");
				return false;
			}
			Debug.Log("Handheld: played movie \"" + path + "\" (" + movie.Length + " bytes)");
			return true;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Menu = 319
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;

		// True during the frame after Engine.PressKey(key).
		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.keysDown.Contains(key);
		}
	}

	public static class Debug
	{
		static readonly object sync = new object();

		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);

		static void Write(string kind, object message)
		{
			lock (sync)
				Console.Error.WriteLine(kind + (message ?? "Null"));
		}
	}

	public class WWW
	{
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		WWW()
		{
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		// Unity's URL escaping: space as '+', reserved, control and non-ASCII bytes as %xx (lower-case hex).
		public static string EscapeURL(string s, Encoding e)
		{
			if (string.IsNullOrEmpty(s))
				return s;
			StringBuilder escaped = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				if (b == ' ')
					escaped.Append('+');
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
					escaped.Append('%').Append(b.ToString("x2"));
				else
					escaped.Append((char)b);
			}
			return escaped.ToString();
		}
	}
}
