// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): each saved game is a pair of
// files under Application.persistentDataPath/PlayGamesSaves (NAME.bin holds the data, NAME.meta the played time in
// milliseconds and the description). With one copy on one machine there is never a conflict to resolve.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum SelectUIStatus { SavedGameSelected = 1, UserClosedUI = 2, InternalError = -1, TimeoutError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		internal TimeSpan? PlayedTime;
		internal string Description;

		public struct Builder
		{
			TimeSpan? mPlayedTime;
			string mDescription;

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				mPlayedTime = newPlayedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				mDescription = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { PlayedTime = mPlayedTime, Description = mDescription };
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
			Action<SelectUIStatus, ISavedGameMetadata> callback);
	}

	class LocalSavedGame : ISavedGameMetadata
	{
		public bool IsOpen { get; set; }
		public string Filename { get; set; }
		public string Description { get; set; }
		public TimeSpan TotalTimePlayed { get; set; }
	}

	class LocalSavedGameClient : ISavedGameClient
	{
		readonly UnityEngine.SocialPlatforms.ILocalUser mUser;
		readonly bool mEnabled;

		internal LocalSavedGameClient(UnityEngine.SocialPlatforms.ILocalUser user, bool enabled)
		{
			mUser = user;
			mEnabled = enabled;
		}

		internal static string PathOf(string filename, string ext)
		{
			string dir = Path.Combine(Application.persistentDataPath, "PlayGamesSaves");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, filename + ext);
		}

		SavedGameRequestStatus Check(ISavedGameMetadata metadata)
		{
			if (!mEnabled) return SavedGameRequestStatus.InternalError;
			if (!mUser.authenticated) return SavedGameRequestStatus.AuthenticationError;
			if (metadata != null && !metadata.IsOpen) return SavedGameRequestStatus.BadInputError;
			return SavedGameRequestStatus.Success;
		}

		/// <summary>
		/// The source and strategy are ignored here, since the files on this machine are the only
		/// copy. The callback runs before this method returns, unlike Play Games, which calls back
		/// later once its request has completed.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameRequestStatus status = Check(null);
			if (status != SavedGameRequestStatus.Success || string.IsNullOrEmpty(filename))
			{
				callback(status == SavedGameRequestStatus.Success ? SavedGameRequestStatus.BadInputError : status, null);
				return;
			}
			LocalSavedGame game = new LocalSavedGame { IsOpen = true, Filename = filename, Description = "" };
			string metaPath = PathOf(filename, ".meta");
			if (File.Exists(metaPath))
			{
				string[] lines = File.ReadAllLines(metaPath);
				game.TotalTimePlayed = TimeSpan.FromMilliseconds(long.Parse(lines[0]));
				game.Description = lines.Length > 1 ? lines[1] : "";
			}
			callback(SavedGameRequestStatus.Success, game);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SavedGameRequestStatus status = Check(metadata);
			if (status != SavedGameRequestStatus.Success)
			{
				completedCallback(status, null);
				return;
			}
			string dataPath = PathOf(metadata.Filename, ".bin");
			completedCallback(status, File.Exists(dataPath) ? File.ReadAllBytes(dataPath) : new byte[0]);
		}

		// Writes the data and metadata; as in Play Games, the opened metadata is closed by the commit.
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameRequestStatus status = Check(metadata);
			if (status != SavedGameRequestStatus.Success || updatedBinaryData == null)
			{
				callback(status == SavedGameRequestStatus.Success ? SavedGameRequestStatus.BadInputError : status, null);
				return;
			}
			LocalSavedGame game = new LocalSavedGame
			{
				Filename = metadata.Filename,
				TotalTimePlayed = updateForMetadata.PlayedTime ?? metadata.TotalTimePlayed,
				Description = (updateForMetadata.Description ?? metadata.Description ?? "").Replace('\n', ' ')
			};
			File.WriteAllBytes(PathOf(game.Filename, ".bin"), updatedBinaryData);
			File.WriteAllLines(PathOf(game.Filename, ".meta"),
				new[] { ((long)game.TotalTimePlayed.TotalMilliseconds).ToString(), game.Description });
			LocalSavedGame opened = metadata as LocalSavedGame;
			if (opened != null) opened.IsOpen = false;
			callback(SavedGameRequestStatus.Success, game);
		}

		// There is no screen to pick a saved game from here, so the player closes it at once.
		public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
			Action<SelectUIStatus, ISavedGameMetadata> callback)
		{
			callback(SelectUIStatus.UserClosedUI, null);
		}
	}
}
