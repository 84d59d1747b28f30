/*
 * Runs the main menu screen as a singleton panel. Awake publishes the instance and hides the
 * achievements button when no logged-in game-services manager exists; Start reparents the animated
 * decorations, refreshes the badges and shows the panel. Each OnShow re-checks the arena unlock by
 * player level, shows the profile HUD and world select, refreshes the ad button and badges, binds
 * the back button to the quit prompt, and subscribes to ad readiness events that OnHide
 * unsubscribes. Button handlers hide this panel and open another panel with a title and "Main
 * Menu" as origin. TweenDashboard moves the foreground between normal and zoom scales and records
 * whether the menu view is active, which gates the pull-message check.
 */
using UnityEngine;

using System.Collections;

public class MainMenuPanel : BasePanel
{
    
    #region Inspector Varrs

    /// <summary>
    /// Set in Awake; other panels, such as OptionsPanel when it closes, call Instance.Show to
    /// return here.
    /// </summary>
    public static MainMenuPanel Instance;

    /// <summary>
    /// Reparented under topParent by ParentAnimatedObjects; toParentBottom does the same with
    /// bottomParent.
    /// </summary>
    public Transform[] toParentTop;
    public Transform topParent;
    public Transform[] toParentBottom;
    public Transform bottomParent;

    /// <summary>
    /// Parallel with the two view arrays: index i of foregroundNormalView and foregroundZoomView
    /// gives the target localScale for foregroundObjects[i], so both must be at least as long as
    /// this one.
    /// </summary>
    public Transform[] foregroundObjects;
    public Transform[] foregroundNormalView;
    public Transform[] foregroundZoomView;

    public GameObject clearDataBtn;
    public GameObject videoAdButton;
    public GameObject interstitialAdButton;

    public GameObject arenaIcon;
    public GameObject lockIcon;

    public GameObject achievementsButton;

    public ResearchBadge badge;
    public DeckEditorBadge deckEditorBadge;

    public GameObject storeBadge;

    #endregion

    #region Member Varrs

    /// <summary>
    /// Recomputed by CheckArenaUnlock on every show; ShowArenaMode reads it to choose between
    /// opening the arena and showing the locked message.
    /// </summary>
    bool arenaUnlocked;

    /// <summary>
    /// False while the dashboard is zoomed in. OnShow runs the pull-message check only when this is
    /// true, and it starts true so the first show checks.
    /// </summary>
    bool mainMenuShown = true;

    #endregion

    void Awake()
    {
        Instance = this;

        // The null test comes first so IsLoggedIn is never called on a missing manager; nothing in
        // this class turns the button back on.
        if (GameServicesManager.Instance == null || !GameServicesManager.Instance.IsLoggedIn())
        {
            achievementsButton.SetActive(false);
        }
    }

    #region Unity / MonoBehaviour Callbacks

    // Use this for initialization
    void Start()
    {             
        SoundManager.GetInstance.PlayMenuMusic(false);
        
        ParentAnimatedObjects();

        // Applies the same off/on toggle that ParentAnimatedObjects uses to the whole panel, after
        // its children have been reparented.
        Instance.gameObject.SetActive(false);
        Instance.gameObject.SetActive(true);

        // A wait of 0 skips the WaitForSeconds in CheckPullMessagesAfterWait, so the check happens
        // in the coroutine's first step.
        StartCoroutine(CheckPullMessagesAfterWait(0f));

        // Badge setup on the research panel runs before the two visibility checks below.
        ComboResearchPanel.Instance.SetupBadges();
        badge.CheckForVisibility();
        deckEditorBadge.CheckForVisibility();

        RemoveAppBadge();

        CheckTutorial();

        // Show leads into OnShow, which repeats the badge, tutorial and pull-message checks, since
        // mainMenuShown is still true here.
        Show();
    }

    /// <summary>
    /// Only the Yes delegate wipes anything; it deletes the keychain entries and the prefs, then
    /// saves so the wipe is persisted.
    /// </summary>
    void ResetKeychain()
    {
        DialogueDisplayPanel.Instance.ShowYesNo(
            "Wipe Data?",
            "Delete all game data?",
            "Yes",
            "No",
            delegate()
            {
                Debug.Log("Delete all data");
                KeychainPrefs.DeleteAllKeychain();
                KeychainPrefs.DeleteAll();                              
                KeychainPrefs.Save();
            });
    }

    protected override void OnShow()
    {
        // Runs on every show, so reaching the unlock level since the last show unlocks the arena
        // here.
        CheckArenaUnlock();

        ProfileHUDPanel.Instance.Show();

        WorldSelectPanel.Instance.Show();
        
		// Skipped while zoomed in; TweenDashboard runs its own delayed check when zooming back
		// out.
		if (mainMenuShown) StartCoroutine(CheckPullMessagesAfterWait(0f));

        CheckForVideoAd(true);

        onInterstitialChange(true);

        badge.CheckForVisibility();
        deckEditorBadge.CheckForVisibility();

        CheckTutorial();

        BackButtonManager.Instance.OnBackButtonPressed(QuitGame);

        ADBMobileHelper.TrackState("Main Menu");

        // Added on every show and removed in OnHide; a Show without a matching Hide would
        // subscribe the handlers twice, and each event would then call them twice.
        BrinerexAdsManager.Instance.video.onReady += onVideoReadyChange;
        BrinerexAdsManager.Instance.inter.onReady += onInterstitialChange;
    }

    protected override void OnHide()
    {
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.checkSoundPath, SoundManager.SoundType.GUISounds, 1, 1);
        WorldSelectPanel.Instance.Hide();

        BrinerexAdsManager.Instance.video.onReady -= onVideoReadyChange;
        BrinerexAdsManager.Instance.inter.onReady -= onInterstitialChange;
    }

    void StartGame()
    {
        this.Hide();
        Main.Instance.StartTestGame();
    }


    void onVideoReadyChange(bool ready)
    {
        CheckForVideoAd(true);
    }
    void CheckForVideoAd(bool show)
    {
        // The button is visible only while the ads manager reports a video as available.
        videoAdButton.SetActive(BrinerexAdsManager.Instance.IsVideoAvailable());
    }

    void onInterstitialChange(bool ready)
    {
    }

    void CheckArenaUnlock()
    {
        // For example, if arenaUnlockLevel were 5, level 4 shows the lock icon and level 5 shows
        // the arena icon.
        int currLevel = PlayerLevelManager.Instance.GetCurrentLevel();

        //Disable Arena if level is less than arena unlock level
        if (currLevel < GameConstants.arenaUnlockLevel)
        {
            lockIcon.SetActive(true);
            arenaIcon.SetActive(false);
            arenaUnlocked = false;
        }
        //Else enable arena
        else
        {
            lockIcon.SetActive(false);
            arenaIcon.SetActive(true);
            arenaUnlocked = true;

            // The daily reward popup is offered only in the unlocked branch.
            if (DailyRewardPanel.Instance.IsRewardAvailable())
            {
                DailyRewardPanel.Instance.DisplayWithBattleButton();
            }
        }
    }

    /// <summary>
    /// Checks the status of the tutorial and unhooks back button is in status of non-completion
    /// </summary>
    public void CheckTutorial()
    {
        // During the main tutorial sequence the current back-button binding is left in place.
        if (!TutorialPanel.Instance.IsMainSequence())
        {
            BackButtonManager.Instance.OnBackButtonPressed(QuitGame);
        }

        storeBadge.SetActive(ShouldShowStoreBadge());
    }

    /// <summary>
    /// Returns true only outside the main tutorial sequence and while the TUTORIAL_CARD key is
    /// absent from KeychainPrefs; once that key is stored, the badge stays hidden.
    /// </summary>
    bool ShouldShowStoreBadge()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            return false;
        }
        else if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_CARD))
        {
            return true;
        }

        return false;
    }
    
    void RemoveAppBadge()
    {
    }

    #endregion

    public void TweenDashboard(bool zoomingIn)
    {
        // Mirrors the zoom state: zooming in marks the menu view as not shown.
        mainMenuShown = !zoomingIn;
        for (int i = 0; i < foregroundObjects.Length; i++)
        {
            if (zoomingIn)
            {
                TweenController.Instance.TweenTransToScale(foregroundObjects[i], foregroundZoomView[i].localScale, 1f);
            }
            else
            {
                TweenController.Instance.TweenTransToScale(foregroundObjects[i], foregroundNormalView[i].localScale, 1f);
            }             
        }
        if (zoomingIn)
        {
            ADBMobileHelper.TrackState("Zoom In");
        }
        else
        {
			// The 1 second wait equals the scale tween duration above, so the check starts once
			// the zoom-out tween has had time to finish.
			StartCoroutine(CheckPullMessagesAfterWait(1f));
            ADBMobileHelper.TrackState("Zoom Out");
        }
    }
    
    /// <summary>
    /// Unlike TweenDashboard(false), this leaves mainMenuShown unchanged and starts no pull-message
    /// check.
    /// </summary>
    public void ResetZoom()
    {
        for (int i = 0; i < foregroundObjects.Length; i++)
        {
            TweenController.Instance.TweenTransToScale(foregroundObjects[i], foregroundNormalView[i].localScale, 1f);          
        }
        ADBMobileHelper.TrackState("Zoom Reset");
    }

	/// <summary>
	/// Both handler checks must pass before the pull-messaging coroutine starts. It is started on
	/// this MonoBehaviour, so Unity stops it if this object is deactivated.
	/// </summary>
	IEnumerator CheckPullMessagesAfterWait(float waitTime)
	{
		if (waitTime != 0)
		{
			yield return new WaitForSeconds(waitTime);	
		}
		
		if (YerdyHandler.Instance.ShouldCheckPullMessaging() && YerdyHandler.Instance.ShouldRunPullMessaging())
		{
			StartCoroutine(YerdyHandler.Instance.RunPullMessaging());
		}
	}

    public void ParentAnimatedObjects()
    {
        for (int i = 0; i < toParentBottom.Length; i++)
        {
            //reset all children onto the file bottom parent so they are behind the zoom view bg
            toParentBottom[i].parent = bottomParent;
            //disable then; re-enable to reset position
            toParentBottom[i].gameObject.SetActive(false);
            toParentBottom[i].gameObject.SetActive(true);
        }             
        for (int i = 0; i < toParentTop.Length; i++)
        {
            // The top group gets the same reparent and off/on toggle as the bottom group.
            toParentTop[i].parent = topParent;
            //disable then; re-enable to reset position
            toParentTop[i].gameObject.SetActive(false);
            toParentTop[i].gameObject.SetActive(true);
        }
    }
      
    void ShowStore()
    {
        // If the main tutorial sequence is active, its message is closed before switching panels;
        // ShowDeckEditor and ShowUpgrade do the same.
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.CloseMessage();
        }
        this.Hide();
        StorePanel.Instance.Show("Store", "Main Menu");
    }

    void ShowDeckEditor()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.CloseMessage();
        } 
        this.Hide();       
		InGameDeckEditorPanel.Instance.Show("Deck Editor", "Main Menu");
    }

    void ShowUpgrade()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.CloseMessage();
        }
        this.Hide();	  
        GaragePanel.Instance.Show("Workshop","Main Menu");
    }
    
    void ShowArchive()
    {
        this.Hide();
        ArchivePanel.Instance.Show("Archive", "Main Menu");
    }

    void ShowComboResearch()
    {
        this.Hide();
        // Opens GaragePanel through its parameterless Show, with no title or origin.
        GaragePanel.Instance.Show();
    }

    void ShowArenaMode()
    {
        if (arenaUnlocked)
        {
            this.Hide();
            ArenaModePanel.Instance.Show("Arena", "Main Menu");
        }
        else
        {
            // The message includes the required level, read from GameConstants.
            DialogueDisplayPanel.Instance.ShowMessage("LOCKED", "UNLOCK THE FUNDERDOME AT LEVEL " + GameConstants.arenaUnlockLevel + "!", false);
        }

    }

    void ShowProfileEdit()
    {
        this.Hide();
        ProfileEditPanel.Instance.Show("Profile", "Main Menu");
    }

    void Settings()
    {
        this.Hide();
        OptionsPanel.Instance.Show("Settings", "Main Menu");
    }


    void FreeBoltButton()
    {
        // Logs the feature use before asking; only the Yes answer runs StartVideoAdd.
        Yerdy.LogFeatureUse("Free Gem Button");
		DialogueDisplayPanel.Instance.ShowYesNo(
            "EARN A FREE BOLT!", 
            "WATCH A SHORT VIDEO TO EARN A FREE BOLT?",
            "Yes", 
            "No",
			StartVideoAdd);
    }

    void InterstitialButton()
    {
        // Shows an interstitial only when one is loaded; otherwise it logs an error and nothing is
        // shown.
        if (BrinerexAdsManager.Instance.HasInterstitial())
        {
            BrinerexAdsManager.Instance.ShowInterstitial();
        }
        else
        {
            Debug.LogError("Not Ready");
        }
    }

    void StartVideoAdd()
    {
        // Availability is checked again at confirmation time because the video can stop being
        // ready while the dialog is open; music is stopped before the video plays.
        if (BrinerexAdsManager.Instance.IsVideoAvailable())
        {
            Yerdy.LogFeatureUse("Video Ad Watched");
            SoundManager.GetInstance.StopMusic();
            BrinerexAdsManager.Instance.ShowVideo();
        }
        else
        {
            DialogueDisplayPanel.Instance.ShowMessage("VIDEO UNAVAILABLE", "PLEASE TRY AGAIN LATER!", false);
        }

    }

    /// <summary>
    /// Bound to the back button by OnShow and CheckTutorial; it only opens the quit dialog, and
    /// YesToQuit does the quitting.
    /// </summary>
    public void QuitGame()
    {
        DialogueDisplayPanel.Instance.ShowQuitMessage(YesToQuit);
    }

    public void ShowAchievements()
    {
        ADBMobileHelper.TrackState("Achievements");

        // The achievements UI opens only when a game-services manager exists, but the state is
        // tracked either way.
        if (GameServicesManager.Instance != null)
        {
            GameServicesManager.Instance.showAchievementsUI();
        }
    }

    void YesToQuit()
    {
        // Prefs are saved before Application.Quit so that values set since the last save are kept.
        KeychainPrefs.Save();
        UtilScript.LogError("Quiting the game");
        Application.Quit();
    }

    void NoToQuit()
    {

    }
}
