/*
 * Mirrors the cloud-save flow of GameServicesManager for iCloud, with the same singleton, wait
 * flags, prompts and ten-second save debounce. Authenticate checks isTokenValid and then either
 * clears the wait flags or marks the save as open, and UbiquityTokenChanged reopens it when the
 * account changes after a sync. Public SaveGame snapshots the same game data into an
 * ICloudGameSaveObject, and the private overload stores the play time through P31Prefs. The
 * prompts end by marking the sync done, which SaveGame needs before it writes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Prime31;

public class iCloudSaveManager : MonoBehaviour {

    private bool _waitingForAppRestart = false;
    private bool _ranCloudSyncOnce = false;
    private bool _restartNeeded = false;
	
	private bool _waitingForAuth = true;
	private bool _waitingForGameSave = true;
    private bool _saveIsInteruptable = true;

	private const string KEY_PLAYTIME = "iCloud_Playtime";
	private const string KEY_GAMESTATE = "iCloud_Gamestate";
	

	public static iCloudSaveManager Instance {get; private set;}
	
	void Awake() {
        // Set before any other work, so it is in place before any BinaryFormatter use below.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		//first instantiate the singleton.
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		
		//then apply DontDestroyOnLoad.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start() {
	}
	
	public void Authenticate() {

        if (isTokenValid == false) {
            trace("Auth", "Invalid Auth", true);
            // Without a valid token both waits are cleared at once, and the player is not held on
            // a sign-in that cannot proceed.
            _waitingForAuth = false;
            _waitingForGameSave = false;
        }
        else {
            trace("Auth", "IsValidAuthentication");
            _waitingForAuth = false;
            OpenSavedGame();
        }
    }

    public bool isTokenValid {
        get {
            return false;
        }
    }

    public void nowNeedsRestart() {
        _restartNeeded = true;
    }

    public void UbiquityTokenChanged() {
        // Only after a sync has completed: the flag is reset and the save opened again. Before the
        // first sync nothing happens.
        if (_ranCloudSyncOnce == true) {
            _ranCloudSyncOnce = false;
            OpenSavedGame();
        }
    }

    private void OpenSavedGame() {
        // We don't actually have to sync up with
        // the cloud in any way apparently.

        trace("OnSavedGameOpened", "Already Ran Cloud Sync", true);
        // Opening only ends the wait; _ranCloudSyncOnce is not set here, so SaveGame still returns
        // early until a prompt path sets it.
        _waitingForGameSave = false;
    }

    public void showPrimaryCloudPrompt(bool isRetry = false) {
        // Holds callers while the dialog is open; isRetry only changes the message.
        _waitingForGameSave = true;
        _waitingForAppRestart = false;

        var title = string.Empty;
        var msg = "A newer save game has been found";
        if (isRetry) {
            msg = "Failed to update";
        }

        DialogueDisplayPanel.Instance.ShowGameSaveMessage(
            title,
            msg,
            new DialogueDisplayPanel.OnYesClickedDel(() => {
                onDownloadCloudSaveClick();
            }),
            new DialogueDisplayPanel.OnNoClickedDel(() => {
                showSecondaryCloudPrompt();
            })
            );
    }

    private void showSecondaryCloudPrompt() {
        var title = "Warning";
        var msg = "You will lose the version saved on the cloud";
        DialogueDisplayPanel.Instance.ShowGameSaveMessage(
            title,
            msg,
            new DialogueDisplayPanel.OnYesClickedDel(() => {
                onDownloadCloudSaveClick();
            }),
            new DialogueDisplayPanel.OnNoClickedDel(() => {
                onOverwriteCloudSaveClick();
            })
            );
    }

    void onDownloadCloudSaveClick() {
        // Display enqueued download
        _waitingForAppRestart = true;

        ReadSavedGameData();
    }

    void onOverwriteCloudSaveClick() {
        _ranCloudSyncOnce = true;

        // Choosing local data persists the keychain prefs as they are and marks the sync done.
        KeychainPrefs.Save(true);

        _waitingForGameSave = false;
    }

    private void ReadSavedGameData() {
        // No cloud data is read here; the sync is marked done and both waits are cleared.
        _ranCloudSyncOnce = true;
        _waitingForGameSave = false;

        _waitingForAppRestart = false;
    }


    public void SaveGame(byte[] savedData, TimeSpan totalPlayTime, bool fromPause) {
		// The same gates as the Google manager apply, but there is no open-save check; only
		// _saveIsInteruptable can reject a save.
		if (!isTokenValid) {
            return;
        }

        if (_ranCloudSyncOnce == false) {
            return;
        }

        if (_saveIsInteruptable) {

            RawDeck storedCollectionDeckNow = DeckEditor.FetchPersistantDeck("PlayerCollection");
            RawDeck storedPlayerDeckNow = DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName);
            DiscoveredCards discoveredCardsNow = CardContainer.Instance.SaveableDiscoveredDictionary;
            UserComboList usercombosnow = ComboManager.Instance.SaveableCombosList;

            var gameSaveObject = new ICloudGameSaveObject(savedData, storedPlayerDeckNow, storedCollectionDeckNow, discoveredCardsNow, usercombosnow, totalPlayTime);

            // Unfortunately there is a risk that the user might create a card after
            // the save operation has started.  In order to prevent a stalled save operation
            // from blocking further save progress, we will only commit its request
            // after 10 seconds (and allow the overwrite)

            // (We_Must copy the card ID's in case these categories change before the
            // save timer fires).


            base.StopCoroutine("DelayedSave");

            if (fromPause == false) {
                // Restarting the coroutine by name keeps only the latest snapshot. Example: calls
                // at t=0 and t=3 write once, at about t=13. Pause saves are written at once.
                base.StartCoroutine("DelayedSave", gameSaveObject);
                trace("Public SaveGame", "(Re)+Queued Delayed Save Game");
            } else {
                trace("Public SaveGame", "Starting Immediate Save");
                SaveGame(gameSaveObject);
            }
        } else {
            trace("Public SaveGame", "Game Save Is not interuptable right now", true);
        }

        _waitingForGameSave = false;
    }

    IEnumerator DelayedSave(ICloudGameSaveObject saveObj) {

        // Debounce fast values
        yield return new WaitForSeconds(10);

        // Set before the write; the private SaveGame sets it back within the same call.
        _saveIsInteruptable = false;

        SaveGame(saveObj);   
    }

    void SaveGame(ICloudGameSaveObject gso) {
		if (!isTokenValid) {
            return;
        }


        _saveIsInteruptable = false;

        // Stores the play time in seconds as a float, for example 1h30m as 5400, then synchronizes
        // the store.
        Prime31.P31Prefs.setFloat(KEY_PLAYTIME, Convert.ToSingle(gso.totalPlayTime.TotalSeconds));
        Prime31.P31Prefs.synchronize();


        // Restored within the same call, so there is no write callback as in GameServicesManager.
        _saveIsInteruptable = true;

        trace("OnSavedGameWritten", "Success");
        _waitingForAppRestart = false;
    }

    [Serializable]
    class ICloudGameSaveObject {
        public byte[] rawKeychain;
        public RawDeck mainDeck;
        public RawDeck collectionDeck;
        public DiscoveredCards discovery;
        public UserComboList combos;
        /// <summary>
        /// Not serialized, so decode returns a zero play time.
        /// </summary>
        [NonSerialized]
        public TimeSpan totalPlayTime;


        public ICloudGameSaveObject(byte[] aKeychainPrefs, RawDeck aMainDeck, RawDeck aCollectionDeck,
          DiscoveredCards aDiscovery, UserComboList aCombos, TimeSpan aTime) {
            rawKeychain = aKeychainPrefs;
            mainDeck = aMainDeck;
            collectionDeck = aCollectionDeck;
            discovery = aDiscovery;
            combos = aCombos;
            totalPlayTime = aTime;
        }

        /// <summary>
        /// Expects Base64 text; the decoded bytes are rewound in a stream and deserialized as one
        /// ICloudGameSaveObject.
        /// </summary>
        public static ICloudGameSaveObject decode(string cloudDataString) {
            var cloudData = Convert.FromBase64String(cloudDataString);

            var bf = new BinaryFormatter();
            using (var ms = new MemoryStream()) {
                ms.Write(cloudData, 0, cloudData.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var obj = (ICloudGameSaveObject) bf.Deserialize(ms);
                return obj;
            }
        }

        /// <summary>
        /// Serializes to bytes and returns them as Base64 text, or null when no bytes were
        /// produced.
        /// </summary>
        public string encoded() {
            byte[] data = null;
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream()) {
                bf.Serialize(ms, this);
                data = ms.ToArray();
            }

            if (data != null) {
                return Convert.ToBase64String(data);
            } else {
                return null;
            }

        }
    }

	private void trace(string category, string status, bool isError=false) {
		// Example: trace("Auth", "Invalid Auth", true) logs "[CloudSave][ICSM]::[Auth]==Invalid
		// Auth" as an error through Unity's Debug log.
		string fullMsg = "[CloudSave][ICSM]::["+category+"]=="+status;
		if( isError ) {
			Debug.LogError(fullMsg);
		} else {
			Debug.Log(fullMsg);
		}
	}
	

    private int yieldCount = 0;

    public bool ShouldYield {
        get {
            // Always reports no pending work, so callers polling this manager never wait.
            return false;
        }
    }
}
