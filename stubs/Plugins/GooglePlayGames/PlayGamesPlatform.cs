// Stand-in for Google Play Games for Unity (0.9.x): the platform with one local player who signs in on this
// machine, its achievements, its configuration builder and its logger.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		readonly PlayGamesLocalUser mUser = new PlayGamesLocalUser();
		readonly ISavedGameClient mSavedGame;

		PlayGamesPlatform(PlayGamesClientConfiguration config)
		{
			mSavedGame = new LocalSavedGameClient(mUser, config != null && config.SavedGamesEnabled);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null) sInstance = new PlayGamesPlatform(null);
				return sInstance;
			}
		}

		public static bool DebugLogEnabled
		{
			get { return OurUtils.Logger.DebugLogEnabled; }
			set { OurUtils.Logger.DebugLogEnabled = value; }
		}

		// A launch makes its client afresh: nobody is signed in yet.
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return mUser; }
		}

		public ISavedGameClient SavedGame
		{
			get { return mSavedGame; }
		}

		// The sign-in dialog signs the player in; a silent sign-in shows none, so it succeeds only if they already are.
		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (!silent && !mUser.authenticated)
			{
				mUser.authenticated = true;
				OurUtils.Logger.d("Local player signed in");
			}
			callback(mUser.authenticated);
		}

		public void SignOut()
		{
			mUser.authenticated = false;
			OurUtils.Logger.d("Local player signed out");
		}

		// Achievements are kept as "ID PROGRESS" lines in PlayGamesSaves/Achievements.txt; each keeps its highest
		// progress, at most 100 (unlocked).
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Dictionary<string, double> achievements = Achievements();
			double old;
			achievements.TryGetValue(achievementID, out old);
			achievements[achievementID] = Math.Min(100, Math.Max(old, progress));
			File.WriteAllLines(LocalSavedGameClient.PathOf("Achievements", ".txt"),
				achievements.Select(a => a.Key + " " + a.Value.ToString(CultureInfo.InvariantCulture)));
			callback(true);
		}

		// Google's achievements screen is the log here: each achievement with its progress, one a line.
		public void ShowAchievementsUI()
		{
			if (!mUser.authenticated)
			{
				OurUtils.Logger.e("ShowAchievementsUI can only be called after authentication.");
				return;
			}
			foreach (KeyValuePair<string, double> a in Achievements())
				UnityEngine.Debug.Log(" [Play Games Plugin] Achievement " + a.Key + ": "
					+ (a.Value >= 100 ? "unlocked" : a.Value.ToString(CultureInfo.InvariantCulture) + "%"));
		}

		static Dictionary<string, double> Achievements()
		{
			string path = LocalSavedGameClient.PathOf("Achievements", ".txt");
			if (!File.Exists(path))
				return new Dictionary<string, double>();
			return File.ReadAllLines(path).Select(line => line.Split(' '))
				.ToDictionary(p => p[0], p => double.Parse(p[1], CultureInfo.InvariantCulture));
		}
	}

	class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; set; }
		public string userName { get { return System.Environment.UserName; } }
		public string id { get { return "local"; } }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public class PlayGamesClientConfiguration
	{
		public bool SavedGamesEnabled { get; private set; }

		public class Builder
		{
			bool mSavedGames;

			public Builder EnableSavedGames()
			{
				mSavedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { SavedGamesEnabled = mSavedGames };
			}
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		public static bool DebugLogEnabled;

		public static void d(string msg)
		{
			if (DebugLogEnabled) UnityEngine.Debug.Log(" [Play Games Plugin] " + msg);
		}

		public static void e(string msg)
		{
			UnityEngine.Debug.LogWarning(" *** [Play Games Plugin] ERROR: " + msg);
		}
	}
}
