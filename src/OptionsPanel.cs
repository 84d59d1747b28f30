/*
 * Runs the settings screen. Start reads the stored music, sound effects, push notification and
 * tutorial options from KeychainPrefs (missing keys count as 1) and calls the matching Toggle
 * method for each stored 0. Each Toggle method flips its ToggleButton, applies the result to the
 * sound manager or the notification manager, and saves it where it has a key. The tutorial option
 * instead asks whether to replay the tutorial match, which StartTutorialMatchReplay builds and
 * launches. While showing, Update passes the Google Play sign-in state to its toggle every frame,
 * and the back button returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
public class OptionsPanel : BasePanel
{
    
    public static OptionsPanel Instance;
    
    public ToggleButton musicToggle;
    public ToggleButton soundFXToggle;
    public ToggleButton pushNotesToggle;
    public ToggleButton tutorialToggle;
    public ToggleButton googlePlayToggle;

    public UILabel versionLabel;

    SoundManager soundmanager;

    /// <summary>
    /// Set at the end of Start; the stored-0 toggles run only while it is still false.
    /// </summary>
    bool setup = false;

    /// <summary>
    /// Set true by ReplayTutorialMatch before the replay coroutine starts.
    /// </summary>
    public bool replayingTutorial = false;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        soundmanager = SoundManager.GetInstance;

        // Sound effects start at full volume; a stored 0 then turns them off through ToggleSoundFX
        // below.
        soundmanager.SetSoundVol(1f);

        int music = KeychainPrefs.GetInt(DataKeys.OPTIONS_MUSIC_KEY, 1);
        int soundfx = KeychainPrefs.GetInt(DataKeys.OPTIONS_SOUNDFX_KEY, 1);
        // A default of 1 means a missing key counts as on; only an exact 0 triggers a toggle.
        int tutorial = KeychainPrefs.GetInt(DataKeys.OPTIONS_TUTORIAL_KEY, 1);
        int push = KeychainPrefs.GetInt(DataKeys.OPTIONS_PUSHNOTES_KEY, 1);

        if (music == 0 && !setup)
        {
            ToggleMusic();
        }
        if (soundfx == 0 && !setup)
        {
            ToggleSoundFX();
        }
        if (push == 0 && !setup)
        {
            TogglePushNotes();
        }
        // For the tutorial option, a stored 0 opens the replay dialog, because ToggleTutorial asks
        // rather than flipping a state.
        if (tutorial == 0 && !setup)
        {
            ToggleTutorial();
        }
        setup = true;

        // With no game-services manager the Google Play toggle is hidden, and ToggleGooglePlay
        // does nothing either.
        if (GameServicesManager.Instance == null)
        {
            googlePlayToggle.gameObject.SetActive(false);
        }
    }

    protected override void OnShow()
    {
        versionLabel.text = "VERSION " + FLU.Platform.getAppVersion();
        BackButtonManager.Instance.OnBackButtonPressed(CloseOptions);
    }

    void Update()
    {
        if (isShowing)
        {
            // Polled every frame while visible, so a sign-in or logout finished by
            // CloudSaveManager shows up without a callback.
            googlePlayToggle.Toggle(PlayGamesPlatform.Instance.localUser.authenticated);
        }
    }

    public void ToggleGooglePlay()
    {
        if (GameServicesManager.Instance != null)
        {
            if (!CloudSaveManager.isAuthenticated)
            {
                CloudSaveManager.Authenticate();
            }
            else
            {
                CloudSaveManager.Logout();
            }
        } 
    }

    public void ToggleMusic()
    {
        // The value returned by Toggle decides the branch: on sets music to 0.3 and off to 0, in
        // the sound manager, its field and GameConstants, and saves 1 or 0.
        if (musicToggle.Toggle())
        {
            soundmanager.SetMusicVol(0.3f);
            soundmanager.musicSoundVolume = 0.3f;
            GameConstants.musicVolume = 0.3f;
            KeychainPrefs.SetInt(DataKeys.OPTIONS_MUSIC_KEY, 1);
        }
        else
        {
            soundmanager.SetMusicVol(0f);
            soundmanager.musicSoundVolume = 0f;
            GameConstants.musicVolume = 0f;
            KeychainPrefs.SetInt(DataKeys.OPTIONS_MUSIC_KEY, 0);
        }
    }

    public void ToggleSoundFX()
    {
        // All four sound categories and the GUI volume constant are set together to 1 or 0, and
        // the choice is saved under the sound effects key.
        if (soundFXToggle.Toggle())
        {
			Debug.Log("Turned On Sound");
            soundmanager.SetSoundVol(1f);
            soundmanager.voVolume = 1f;
            soundmanager.environmentVolume = 1f;
            soundmanager.gameVolume = 1f;
            soundmanager.guiVolume = 1f;
            GameConstants.guiSoundVolume = 1f;
            KeychainPrefs.SetInt(DataKeys.OPTIONS_SOUNDFX_KEY, 1);
        }
        else
        {
      		Debug.Log("Turned Off Sound");
            soundmanager.SetSoundVol(0f);
            soundmanager.voVolume = 0f;
            soundmanager.environmentVolume = 0f;
            soundmanager.gameVolume = 0f;
            soundmanager.guiVolume = 0f;
            GameConstants.guiSoundVolume = 0f;
            KeychainPrefs.SetInt(DataKeys.OPTIONS_SOUNDFX_KEY, 0);
        }
    }

    /// <summary>
    /// Applied straight to the notification manager; unlike music and sound, no KeychainPrefs value
    /// is written here.
    /// </summary>
    public void TogglePushNotes()
    {
        if (pushNotesToggle.Toggle())
        {
            //turn on push notes
            LocalNotificationManager.Instance.SetLocalNotificationsEnabled(true);
        }
        else
        {
            //turn off push notes
            LocalNotificationManager.Instance.SetLocalNotificationsEnabled(false);
        }
    }

    public void ToggleTutorial()
    {
        // Yes starts the replay; No calls Decline, which does nothing.
        DialogueDisplayPanel.Instance.ShowYesNo(
                "TUTORIAL", 
                "WOULD YOU LIKE TO REPLAY THE TUTORIAL MATCH NOW?",
                string.Empty, 
                string.Empty,
                ReplayTutorialMatch,
                Decline);
    }

    public void ReplayTutorialMatch()
    {
        replayingTutorial = true;
        StartCoroutine(StartTutorialMatchReplay());
    }

    /// <summary>
    /// Shows the load screen and hides this panel, waits 1 second, then builds a fixed tutorial
    /// opponent with 20 starting health and no coin or experience reward. It stores the
    /// single-player flag and the opponent name before starting the game, and hides the load screen
    /// afterwards.
    /// </summary>
    public IEnumerator StartTutorialMatchReplay()
    {
        LoadScreenPanel.Instance.Show();
        Hide();

        yield return new WaitForSeconds(1f);

        SinglePlayerOpponentInformation opponentData = new SinglePlayerOpponentInformation();
        opponentData.name = "COOLBOT";
        opponentData.deck = "Tutorial_Cool_01";
        opponentData.startingHealth = 20;
        opponentData.coinReward = 0;
        opponentData.expReward = 0;

        KeychainPrefs.SetInt(DataKeys.IS_SINGLEPLAYER_GAME, 1);
        KeychainPrefs.SetString(DataKeys.SINGLEPLAYER_OPPONENTNAME, opponentData.name);

        Main.Instance.StartTutorialGame(opponentData);

        LoadScreenPanel.Instance.Hide();
    }

    public void SupportClicked()
    {
        Application.OpenURL("http://www.support.example");
    }

    public void Decline()
    {
        
    }

    public void LogOutOfFacebook()
    {
        
    }

    protected override void OnHide()
    {
    
    }

    public void VideoClicked()
    {
        // No callback is passed for the No answer.
        DialogueDisplayPanel.Instance.ShowYesNo(
                "VIDEO", 
                "WOULD YOU LIKE TO REWATCH THE OPENING VIDEO?",
                string.Empty, 
                string.Empty,
				RewatchVideo,
				null);
    }

    public void RewatchVideo()
    {
		Videos.Instance.PlayVideo(GameConstants.introVideoName);
    }

    /// <summary>
    /// Plays the close sound, hides this panel and shows the main menu again.
    /// </summary>
    void CloseOptions()
    {
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1, 1);
        this.Hide();
        MainMenuPanel.Instance.Show();
    }
}
