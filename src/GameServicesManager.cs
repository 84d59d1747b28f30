/*
 * Signs the player in to Google Play Games, keeps one cloud saved game in step with local
 * progress, and reports achievement progress. Start configures the platform and may call
 * Authenticate, whose first successful sign-in opens the save; OnSavedGameOpened compares cloud
 * and local play time and may ask the player to download or overwrite. Later SaveGame calls
 * snapshot decks, combos, discoveries and keychain bytes and commit them through the open metadata
 * in _openGame, debounced by a ten-second coroutine. The three waiting flags are shared state that
 * ShouldYield reports to callers polling for pending sign-in, save or restart work.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.SocialPlatforms;

public class GameServicesManager : MonoBehaviour {

	/// <summary>
	/// True until a sign-in succeeds or both sign-in requests fail; also lets only the first
	/// success open the save.
	/// </summary>
	private bool _waitingForAuth = true;
	private bool _waitingForGameSave = true;
	private bool _waitingForAppRestart = false;
    /// <summary>
    /// Cleared while a commit is pending, so new public SaveGame calls are logged and dropped until
    /// OnSavedGameWritten sets it again.
    /// </summary>
    private bool _saveIsInteruptable = true;
    private bool _blockSave = true;
    private ISavedGameMetadata _openGame = null;
    /// <summary>
    /// Stays false until the cloud and local data have been reconciled; public SaveGame writes
    /// nothing before then, so an unchecked local state cannot overwrite the cloud copy.
    /// </summary>
    private bool _ranCloudSyncOnce = false;
    /// <summary>
    /// Counts failed sign-in callbacks since the last Authenticate call.
    /// </summary>
    private int _authFailureCount = 0;
    private bool _restartNeeded = false;

	public bool DelayAuthentication = false;

	public static GameServicesManager Instance {get; private set;}

    private static readonly string SAVE_NAME = "CastleWarsGameSave";

	void Awake() {
		//first instantiate the singleton.
		if (Instance != null) {
			// A second manager is destroyed and returns before it can replace Instance, so every
			// caller shares the first one and its flags.
			Destroy(gameObject);
			return;
		}
		Instance = this;

		//then apply DontDestroyOnLoad.
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();

		// The configuration must be installed before Activate; saved games are enabled here, and
		// OpenSavedGame relies on that.
		PlayGamesPlatform.InitializeInstance(config);

		PlayGamesPlatform.DebugLogEnabled = true;

		PlayGamesPlatform.Activate();
        
        if( !DelayAuthentication ) {
            Authenticate();
        }
	}

	public bool IsLoggedIn() {
		// Unlike isAuthenticated, this checks for a null platform instance and a null local user
		// before reading the flag.
		return PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.localUser != null && PlayGamesPlatform.Instance.localUser.authenticated;
	}

	public void Logout() {
		if( isAuthenticated ) {
            PlayGamesPlatform.Instance.SignOut();
        }
	}

    public bool isAuthenticated {
        get {
            return PlayGamesPlatform.Instance.localUser.authenticated;
        }
    }

    public void Authenticate() {
        // Reset because each call issues two requests; onAuthenticationFailure treats two failures
        // as the end of the attempt.
        _authFailureCount = 0;

        if (!isAuthenticated) {
            _waitingForGameSave = true;
            _waitingForAuth = true;

            // Two requests go out together, one with the silent flag false and one with it true;
            // whichever succeeds first opens the save, and the other success returns early in
            // onAuthenticationSuccess.
            PlayGamesPlatform.Instance.Authenticate((bool secondarySuccess) => {
                if (secondarySuccess) {
                    onAuthenticationSuccess("Loud Authentication");
                } else {
                    onAuthenticationFailure("Loud Authentication");
                }
                    }, false);

            PlayGamesPlatform.Instance.Authenticate((bool success) => {
                if (success) {
                    onAuthenticationSuccess("Silent Authentication");
                } else {
                    onAuthenticationFailure("Silent Authentication");
                }
            }, true);

        } else {
            // Already signed in: the wait flags clear without reopening the save, so _openGame and
            // _ranCloudSyncOnce keep their values.
            _waitingForAuth = false;
            _waitingForGameSave = false;
        }
    }

    public void nowNeedsRestart() {
        // Read by OnSavedGameDataRead, which reloads scene 0 after applying downloaded data.
        _restartNeeded = true;
    }

    void onAuthenticationSuccess(string source) {
        trace(source, "Success");
        if (!_waitingForAuth) {
            // the other sign-in (interactive or silent) has already opened the save
            return;
        }
        _waitingForAuth = false;
        OpenSavedGame();
    }


    void onAuthenticationFailure(string source) {
        _authFailureCount++;

        // Two failures mean both requests failed, for example silent then interactive, so waiting
        // ends. One failure followed by a success opens the save as usual.
        if( _authFailureCount >= 2) {
            _waitingForAuth = false;
            _waitingForGameSave = false;
        }

        trace(source, "Failure", true);
    }

    void ShowSelectUI() {
        // The picker lists at most one save, cannot create one, and allows deleting.
        uint maxNumToDisplay = 1;
        bool allowCreateNew = false;
        bool allowDelete = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ShowSelectSavedGameUI("Select saved game",
            maxNumToDisplay,
            allowCreateNew,
            allowDelete,
            OnSavedGameSelected);
    }

    private void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game) {
        // Waiting ends whatever the player picks or cancels.
        _waitingForGameSave = false;

        if (status == SelectUIStatus.SavedGameSelected) {
            // handle selected game save
        } else {
            // handle cancel or error
            _waitingForGameSave = false;
        }
    }


    void OpenSavedGame() {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // When cloud copies conflict the library keeps the one with the longest play time; the
        // result is delivered to OnSavedGameOpened.
        savedGameClient.OpenWithAutomaticConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
    }

    private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game) {
        if (status == SavedGameRequestStatus.Success) {

            trace("OnSavedGameOpened", "Success");

            // Kept for every later commit; public and private SaveGame refuse to write while it is
            // null or closed.
            _openGame = game;

            // handle reading or writing of saved game.
            if (_ranCloudSyncOnce == false) {
                trace("OnSavedGameOpened", "Checking Playtimes", true);

                // Local play time comes from the keychain float in seconds, 0 when absent.
                // Example: 3600 locally against 7200 in the cloud means the cloud is ahead and the
                // player is prompted; equal times take the else branch.
                TimeSpan localTimePlayed = TimeSpan.FromSeconds((double)KeychainPrefs.GetFloat("totalSessionTime", 0));
                TimeSpan savedGameTotalPlaytimeActual = game.TotalTimePlayed;

                if (savedGameTotalPlaytimeActual > localTimePlayed) {

                    trace("OnSavedGameOpened", "Playtimes need feedback", true);


                    // Read time play played is larger.  Need feedback.
                    // It is theoretically possible for the user to win by
                    // inputting a fake total play time.
                    showPrimaryCloudPrompt(game);

                } else {

                    trace("OnSavedGameOpened", "Playtimes are OK", true);

                    // Save Game time was smaller.  We can proceed happily
                    // If we are connected to the network the local pref will
                    // be updated upon the next save.
                    _waitingForGameSave = false;
                    // Only this branch marks the sync done at once; the prompt branch waits for
                    // the player to choose download or overwrite.
                    _ranCloudSyncOnce = true;
                }
            }
            else {
                trace("OnSavedGameOpened", "Already Ran Cloud Sync", true);
                _waitingForGameSave = false;
            }
        }
        else {
            // On failure waiting ends, but _ranCloudSyncOnce stays false, so SaveGame keeps
            // returning early until a later open succeeds.
            _waitingForGameSave = false;

            // handle error
            trace("OnSavedGameOpened", "Failed to open cloud save", true);
        }
    }

    private void showPrimaryCloudPrompt(ISavedGameMetadata game, bool isRetry = false) {
        // Holds ShouldYield true while the dialog is open; isRetry only changes the message.
        _waitingForGameSave = true;
        _waitingForAppRestart = false;

        var title = string.Empty;
        var msg = "A newer save game has been found";
        if (isRetry)
        {
            msg = "Failed to update";
        }

        DialogueDisplayPanel.Instance.ShowGameSaveMessage(
            title,
            msg,
            new DialogueDisplayPanel.OnYesClickedDel(() =>
            {
                onDownloadCloudSaveClick(game);
            }),
            new DialogueDisplayPanel.OnNoClickedDel(() =>
            {
                // Declining does not overwrite at once; a second warning gives the player another
                // chance to download.
                showSecondaryCloudPrompt(game);
            })
            );
    }

    private void showSecondaryCloudPrompt(ISavedGameMetadata game) {
        var title = "Warning";
        var msg = "You will lose the version saved on the cloud";
        DialogueDisplayPanel.Instance.ShowGameSaveMessage(
            title,
            msg,
            new DialogueDisplayPanel.OnYesClickedDel(() =>
            {
                onDownloadCloudSaveClick(game);
            }),
            new DialogueDisplayPanel.OnNoClickedDel(() =>
            {
                // Choosing No on the warning keeps the local data, and the next save replaces the
                // cloud copy.
                onOverwriteCloudSaveClick(game);
            })
            );
    }

    void onDownloadCloudSaveClick(ISavedGameMetadata game) {
        // Display enqueued download
        _waitingForAppRestart = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // The data arrives in OnSavedGameDataRead.
        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
    }

    void onOverwriteCloudSaveClick(ISavedGameMetadata game) {
        // Something else has been enqueued already, so no need
        // to set _waitingForAppRestart
        _ranCloudSyncOnce = true;
        _waitingForGameSave = false;
    }

    // data is the Binary data saved to the cloud
    private void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data) {
        // handle processing the byte array data (null when it holds no readable save)
        var cloudData = status == SavedGameRequestStatus.Success ? GameSaveObject.fromBytes(data) : null;
        if (cloudData != null) {
            // Both decks go through the same replace call; each RawDeck carries its own identity.
            DeckEditor.ReplaceDeck(cloudData.mainDeck);
            DeckEditor.ReplaceDeck(cloudData.collectionDeck);
            ComboManager.Instance.OverwriteCombosList(cloudData.combos);
            CardContainer.Instance.OverwriteDiscoveredDictionary(cloudData.discovery);
            // The keychain bytes are written back and then persisted, so the next playtime check
            // reads the downloaded total.
            KeychainPrefs.WriteFromCloud(cloudData.rawKeychain);

            trace("OnSavedGameDataRead", "Success");
            KeychainPrefs.Save(true);

            _ranCloudSyncOnce = true;
            _waitingForGameSave = false;

            if( _restartNeeded ) {
                // Reloads the first scene only if nowNeedsRestart was called, then clears the
                // request.
                Application.LoadLevel(0);
                _restartNeeded = false;
            }
            _waitingForAppRestart = false;


        } else {
            // Retry
            _waitingForGameSave = true;
            _waitingForAppRestart = false;

            // A failed or unreadable download opens the save again; with _ranCloudSyncOnce still
            // false the playtime check and prompt run again.
            OpenSavedGame();

            trace("OnSavedGameDataRead", "Failure", true);
        }
    }


    public void SaveGame(byte[] savedData, TimeSpan totalPlayTime, bool fromPause) {
        // Nothing is written while signed out or before reconciliation with the cloud.
        if (!isAuthenticated) {
            return;
        }

        if (!_ranCloudSyncOnce) {
            return;
        }


        if (_openGame != null && _openGame.IsOpen && _saveIsInteruptable) {


            RawDeck storedCollectionDeckNow = DeckEditor.FetchPersistantDeck("PlayerCollection");
            RawDeck storedPlayerDeckNow = DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName);
            DiscoveredCards discoveredCardsNow = CardContainer.Instance.SaveableDiscoveredDictionary;
            UserComboList usercombosnow = ComboManager.Instance.SaveableCombosList;

            // The snapshot is taken now, so changes made during the delay are not in this write.
            var gameSaveObject = new GameSaveObject(savedData, storedPlayerDeckNow, storedCollectionDeckNow, discoveredCardsNow, usercombosnow, totalPlayTime);

            // Unfortunately there is a risk that the user might create a card after
            // the save operation has started.  In order to prevent a stalled save operation
            // from blocking further save progress, we will only commit its request
            // after 10 seconds (and allow the overwrite)

            // (We_Must copy the card ID's in case these categories change before the
            // save timer fires).


            base.StopCoroutine("DelayedSave");

            if (fromPause == false) {
                // A non-pause save replaces any pending one and waits ten seconds. Example: calls
                // at t=0 and t=4 write only the second snapshot, at about t=14. A pause save is
                // committed at once, because the app may not return to run the coroutine.
                base.StartCoroutine("DelayedSave", gameSaveObject);
                trace("Public SaveGame", "(Re)+Queued Delayed Save Game");
            } else {
                trace("Public SaveGame", "Starting Immediate Save");
                SaveGame(gameSaveObject);
            }
        }
        else {
            if (_openGame == null) {
                trace("Public SaveGame", "Game Save Is null", true);
            }
            if (_openGame != null && !_openGame.IsOpen) {
                trace("Public SaveGame", "Game Save Is not opened", true);
            }
            if (!_saveIsInteruptable) {
                trace("Public SaveGame", "Game Save Is not interuptable right now", true);
            }
        }

        // Reached on every path past the early returns, including a rejected save.
        _waitingForGameSave = false;
    }

    IEnumerator DelayedSave(GameSaveObject saveObj) {

        // Debounce fast values
        yield return new WaitForSeconds(10);

        // The save may have closed during the wait; in that case the snapshot is dropped.
        if(_openGame != null && _openGame.IsOpen) {
            // Queue up our old save item
            _saveIsInteruptable = false;
            SaveGame(saveObj);
        }
    }

    void SaveGame(GameSaveObject gso) {
        if (!isAuthenticated) {
            return;
        }

        // Cleared before the commit and set again only by the write callback, or at once when no
        // open save exists.
        _saveIsInteruptable = false;

        ISavedGameMetadata game = _openGame;
        if (game != null && game.IsOpen) {
            TimeSpan totalPlaytime = gso.totalPlayTime;
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // Play time goes into the metadata so the next OnSavedGameOpened can compare it; the
            // description carries the local date and time.
            builder = builder.WithUpdatedPlayedTime(totalPlaytime).WithUpdatedDescription("Game Save: " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build();

            savedGameClient.CommitUpdate(game, updatedMetadata, gso.toBytes(), OnSavedGameWritten);
        } else {
            _saveIsInteruptable = true;

            if (game == null) {
                trace("Private SaveGame", "Game Save Is null", true);
            }
            if (game != null && !game.IsOpen) {
                trace("Private SaveGame", "Game Save Is not opened", true);
            }
        }
    }

    [Serializable]
    class GameSaveObject {
        public byte[] rawKeychain;
        public RawDeck mainDeck;
        public RawDeck collectionDeck;
        public DiscoveredCards discovery;
        public UserComboList combos;
        /// <summary>
        /// Not serialized, because play time travels in the save metadata; objects read back by
        /// fromBytes hold a zero TimeSpan here.
        /// </summary>
        [NonSerialized]
        public TimeSpan totalPlayTime;


        public GameSaveObject(byte[] aKeychainPrefs, RawDeck aMainDeck, RawDeck aCollectionDeck,
          DiscoveredCards aDiscovery, UserComboList aCombos, TimeSpan aTime) {
            rawKeychain = aKeychainPrefs;
            mainDeck = aMainDeck;
            collectionDeck = aCollectionDeck;
            discovery = aDiscovery;
            combos = aCombos;
            totalPlayTime = aTime;
        }

        /// <summary>
        /// Copies the bytes into a stream and rewinds it before deserializing; data the formatter
        /// rejects with a SerializationException yields null.
        /// </summary>
        public static GameSaveObject fromBytes(byte[] cloudData) {
            var bf = new BinaryFormatter();
            using(var ms = new MemoryStream()) {
                ms.Write(cloudData,0,cloudData.Length);
                ms.Seek(0, SeekOrigin.Begin);
                try {
                    return (GameSaveObject)bf.Deserialize(ms);
                } catch (SerializationException) {
                    return null;
                }
            }
        }

        public byte[] toBytes() {
            byte[] data = null;
            BinaryFormatter bf = new BinaryFormatter();
            using(MemoryStream ms = new MemoryStream()) {
                bf.Serialize(ms, this);
                data = ms.ToArray();
            }
            return data;
        }
    }

    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
        // A finished commit, successful or not, makes public saves possible again.
        _saveIsInteruptable = true;
        if (status == SavedGameRequestStatus.Success) {
            // handle reading or writing of saved game.
            trace("OnSavedGameWritten", "Success");
        } else {
            trace("OnSavedGameWritten", "Failure", true);
        }

        _waitingForAppRestart = false;

        // If the stored save is missing or no longer open, it is reopened so later commits have
        // open metadata.
        if( _openGame == null || _openGame.IsOpen == false) {
            OpenSavedGame();
        }
    }

	private void trace(string category, string status, bool isError=false) {
		// Example: trace("Auth", "Success") logs "[CloudSave][GSM]::[Auth]==Success" at debug
		// level; errors go to the error log.
		string fullMsg = "[CloudSave][GSM]::["+category+"]=="+status;
		if( isError ) {
			GooglePlayGames.OurUtils.Logger.e(fullMsg);
		} else {
			GooglePlayGames.OurUtils.Logger.d(fullMsg);
		}
	}

    /// <summary>
    /// Each Description holds the ID string passed to ReportProgress; GetDescriptionFromEnumValue
    /// reads it.
    /// </summary>
    public enum GOOGLE_ACHIEVEMENTS
    {
        [Description("ACHIEVEMENT_ID_ADVENTURE_WIN_1")]
        ADVENTURE_WIN_1,

        [Description("ACHIEVEMENT_ID_ADVENTURE_WIN_5")]
        ADVENTURE_WIN_5,

        [Description("ACHIEVEMENT_ID_ADVENTURE_WIN_10")]
        ADVENTURE_WIN_10,

        [Description("ACHIEVEMENT_ID_ARENA_WIN_1")]
        ARENA_WIN_1,

        [Description("ACHIEVEMENT_ID_ARENA_WIN_5")]
        ARENA_WIN_5,

        [Description("ACHIEVEMENT_ID_ARENA_WIN_10")]
        ARENA_WIN_10,
    }

    private int yieldCount = 0;

    public bool ShouldYield {
        get {

            yieldCount++;
            // Logs which flags are set once every 1001 reads, so a polling loop does not flood the
            // log.
            if( yieldCount > 1000) {
                yieldCount = 0;

                if( _waitingForAuth ) {
                    trace("Force Yield", "Waiting for auth");
                }

                if( _waitingForGameSave) {
                    trace("Force Yield", "Waiting for game save");
                }

                if( _waitingForAppRestart) {
                    trace("Force Yield", "Waiting for app restart");
                }
            }

            // True while any sign-in, save or restart work is pending.
            return _waitingForAuth || _waitingForGameSave || _waitingForAppRestart;
        }
    }

    public void showAchievementsUI() {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

	public void setAchievementProgress(GOOGLE_ACHIEVEMENTS achievement, float progress) {
		if( isAuthenticated ) {
            // Progress is only reported when signed in; the callback logs the result per
            // achievement.
            PlayGamesPlatform.Instance.ReportProgress(GetDescriptionFromEnumValue(achievement), progress, (bool success) => {
                trace("ReportProgress " + achievement, success ? "Success" : "Failure", !success);
            });
        }
	}

    public void AdventureWins(int count) {
        // Each goal gets the same count scaled to reach 100 at 1, 5 and 10 wins. Example: count 3
        // gives 300, 60 and 30; values above 100 are passed on as they are.
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ADVENTURE_WIN_1, 100 * count);
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ADVENTURE_WIN_5, 20 * count);
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ADVENTURE_WIN_10, 10 * count);
    }

    public void ArenaWins(int count) {
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ARENA_WIN_1, 100 * count);
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ARENA_WIN_5, 20 * count);
        GameServicesManager.Instance.setAchievementProgress(GOOGLE_ACHIEVEMENTS.ARENA_WIN_10, 10 * count);
    }

    private string GetDescriptionFromEnumValue(Enum value) {
        DescriptionAttribute attribute = value.GetType()
            .GetField(value.ToString())
            .GetCustomAttributes(typeof(DescriptionAttribute), false)
            .SingleOrDefault() as DescriptionAttribute;
        // Falls back to the enum name when the member has no Description.
        return attribute == null ? value.ToString() : attribute.Description;
    }
}
