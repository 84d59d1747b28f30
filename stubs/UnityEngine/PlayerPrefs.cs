// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written by Save() (and on quit) to the file
// PlayerPrefs.txt in Application.persistentDataPath: one "type<TAB>key<TAB>value" line a key (i int, f float,
// s string; tab, newline and backslash escaped). A value read with another type than it was set with gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Any thread may call in here, one call at a time under this lock, unlike Unity, which
		/// throws when PlayerPrefs is used off the main thread.
		/// </summary>
		static readonly object sync = new object();
		static Dictionary<string, object> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = Load();
				return values;
			}
		}

		// Forgets the values in memory: the next use reads the file of the current data folder.
		internal static void Reload()
		{
			lock (sync)
				values = null;
		}

		static Dictionary<string, object> Load()
		{
			var loaded = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path))
				return loaded;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i":
						if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
							loaded[key] = i;
						break;
					case "f":
						if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
							loaded[key] = f;
						break;
					case "s":
						loaded[key] = text;
						break;
				}
			}
			return loaded;
		}

		public static void Save()
		{
			lock (sync)
			{
				if (values == null)
					return;
				StringBuilder text = new StringBuilder();
				foreach (var pair in values)
				{
					string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
					string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
					text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
				}
				string path = FilePath, temp = path + ".tmp";
				File.WriteAllText(temp, text.ToString(), Encoding.UTF8);
				File.Move(temp, path, true);
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char next = s[++i];
					result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
				}
				else
					result.Append(s[i]);
			}
			return result.ToString();
		}

		static void Set(string key, object value)
		{
			lock (sync)
				Values[key] = value;
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (sync)
				return Values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
		}

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

		public static bool HasKey(string key)
		{
			lock (sync)
				return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (sync)
				Values.Remove(key);
		}

		public static void DeleteAll()
		{
			lock (sync)
				Values.Clear();
		}
	}
}
