// The shell: the start into the main menu or the tutorial, the tutorial's first steps and guided matches,
// the back key's quit, the map, the free-bolt video offer and the debug buttons (wipe data, test game, unlock all).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Most tests here open on the main menu through StartFinished; the splash test sets only the
/// finished-tutorial key, and the first-run tutorial tests call StartGame with no tutorial keys at
/// all.
/// </summary>
public class ShellTests : GameTest
{
	/// <summary>
	/// Both shortcuts read Instance on every access instead of holding a reference, so after a new
	/// start they give the panel that exists then.
	/// </summary>
	static DialogueDisplayPanel Dialogue => DialogueDisplayPanel.Instance;
	static TutorialPanel Tutorial => TutorialPanel.Instance;

	// The start for a player past the tutorial.
	void StartFinished()
	{
		// These keys are written before StartGame so that the start already sees the tutorial and
		// its match as done.
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_FINISHED, 1);
		KeychainPrefs.SetString(DataKeys.TUTORIAL_CARD, "Hipster");
		StartGame();
	}

	// A tutorial match played as its messages ask: OK, then the card it highlights (in the hand, then in the combo
	// inspector) and PLAY, until the end screen; the plays made.
	int FollowTutorialMatch()
	{
		// Counts only PLAY presses in the combo inspector; OK presses and card taps add nothing.
		int plays = 0;
		RunUntil(() =>
		{
			// Cards come from the combo inspector while it shows, else from the ready hand, else
			// from an empty array, for which Array.Find gives null.
			GameCard[] cards = ComboInspectionPanel.Instance.IsShowing() ? ComboInspectionPanel.Instance.inspectedHandAnchor.GetComponentsInChildren<GameCard>()
				: PlayerHandPanel.Instance.readyToPlay ? PlayerHandPanel.Instance.handContainer.GetComponentsInChildren<GameCard>() : new GameCard[0];
			GameCard asked = System.Array.Find(cards, c => c.cardName == Tutorial.cardToSelect);
			// At most one action per pass, in this order: the tutorial's OK, then the card it
			// names, then an enabled PLAY; a pass where none applies just waits.
			if (Tutorial.IsShowing() && Tutorial.okButton.activeSelf)
				Send("TutorialPanel/popupObject/okButton", "OnClick");
			else if (asked != null)
				asked.cardBtn.SendMessage("OnClick");
			else if (ComboInspectionPanel.Instance.IsShowing() && ComboInspectionPanel.Instance.playBtn.isEnabled)
			{
				ComboInspectionPanel.Instance.playBtn.SendMessage("OnClick");
				plays++;
			}
			// The loop ends once the end screen shows, so the count covers the whole match.
			return EndGamePanel.Instance.IsShowing();
		});
		// Callers expect 3 plays for the first guided match and 4 for the second.
		return plays;
	}

	[Fact]
	public void SplashLeadsToTheMainMenuOnceTheTutorialIsDone()
	{
		// This key alone sends the splash on to the main menu scene instead of into the tutorial.
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		Load(Scenes.Splash);
		Step(1f);
		Assert.Equal("RainbowBotsSplash", Commands.Find("SplashScreenControl").GetComponent<SplashScreenControl>().splashTex.mainTexture.name);
		// Instance stays null until the main game scene has loaded; the extra Step lets its panels
		// settle before the checks.
		RunUntil(() => MainMenuPanel.Instance != null);
		Step();

		Assert.Equal(Scenes.MainGame, SceneManager.CurrentScene);
		Assert.True(MainMenuPanel.Instance.transform.Find("storeButton").gameObject.activeSelf);
		Assert.Equal("FRIEND BOT", ProfileHUDPanel.Instance.playerName.text);
		Assert.False(Tutorial.popupObject.activeSelf);
		Assert.False(StorePanel.Instance.transform.GetChild(0).gameObject.activeSelf);
		Assert.False(Dialogue.okMessage.gameObject.activeSelf);
	}

	// The splash picture over the main menu fades to black and back: each frame's blend is released when the next
	// one shows, so of what the fade showed only the black picture is left.
	[Fact]
	public void StartFadeReleasesEachBlendedPicture()
	{
		StartFinished();
		// Looked up once; after the fade object is destroyed, Unity's overloaded == makes this
		// reference equal null, which ends the wait.
		UITexture fade = Commands.Find("InGameSplashScreenFadeout/fadeTex").GetComponent<UITexture>();
		// Textures are kept by reference, so each distinct object counts once even when several
		// share a name.
		var shown = new HashSet<Texture>(ReferenceEqualityComparer.Instance);
		RunUntil(() =>
		{
			if (fade != null)
				shown.Add(fade.mainTexture);
			return fade == null;
		}, 10f);
		// More than ten distinct pictures shows that the fade made many blended textures rather
		// than reusing one.
		Assert.True(shown.Count > 10);
		// Destroyed textures also equal null through Unity's !=, so the filter drops every
		// released blend and leaves only the black picture.
		Assert.Equal(new[] { "Black" }, shown.Where(t => t != null).Select(t => t.name));
	}

	[Fact]
	public void FirstRunTutorialTakesNameAvatarPowerAndTwoGuidedMatches()
	{
		StartGame();
		Assert.Equal("HELLO FRIEND!\nTHE GAYBOTS NEED YOUR HELP!", Tutorial.largeMessage.text);
		Send("TutorialPanel/popupObject/okButton", "OnClick");
		Send("TutorialPanel/popupObject/okButton", "OnClick");
		Assert.True(Tutorial.nameInputObject.gameObject.activeSelf);

		// A two-letter name is not taken: the step stays at 2 while the small popup grows to full
		// size, and three seconds later it has shrunk away.
		Commands.Type("TutorialPanel/popupObject/nameInputObject/nameInput", "ab");
		RunFor(0.5f);
		Assert.Equal(Vector3.one, Tutorial.smallPopupTween.transform.localScale);
		Assert.Equal(2, Tutorial.currentTutorialStep);
		RunFor(3f);
		Assert.Equal(Vector3.zero, Tutorial.smallPopupTween.transform.localScale);
		Commands.Type("TutorialPanel/popupObject/nameInputObject/nameInput", "Robo");
		Assert.Equal("ROBO", KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		Assert.Equal("NOW, CHOOSE YOUR AVATAR!", Tutorial.largeMessage.text);

		Send("TutorialPanel", "CloseMessage");
		Assert.True(UserAvatarSelectionPanel.Instance.IsShowing());
		Click("UserAvatarSelectionPanel/avatar1");
		Send("UserAvatarSelectionPanel", "OnCloseClicked");
		Assert.Equal("KnowledgeBot", KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY));
		Assert.Equal("HERE ARE SOME CARDS! LET'S TRY A MATCH.", Tutorial.largeMessage.text);

		Send("TutorialPanel", "CloseMessage");
		Assert.Equal(3, FollowTutorialMatch());
		// The continue button appears after the end screen does, so the wait is needed before
		// pressing it.
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		EndGamePanel.Instance.continueBtn.SendMessage("OnClick");
		Send("TutorialPanel", "CloseMessage");
		Send("TutorialPanel", "CloseMessage");
		Assert.True(ComboPowerSelectionPanel.Instance.IsShowing());
		Send("ComboPowerSelectionPanel", "BlueBtnHit");
		Assert.Equal((int)PlayerActivatorType.Blue, KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY));
		Assert.Equal((int)PlayerActivatorType.Blue, KeychainPrefs.GetInt(DataKeys.TUTORIAL_TYPE_CHOSEN_KEY));
		Assert.Equal("OK! LETS TRY ANOTHER MATCH!", Tutorial.largeMessage.text);

		Send("TutorialPanel", "CloseMessage");
		Assert.Equal(4, FollowTutorialMatch());
		Assert.Equal("VICTORY!", EndGamePanel.Instance.title.text);
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		EndGamePanel.Instance.continueBtn.SendMessage("OnClick");
		Assert.Equal("I'M GOING TO GIVE YOU A DECK OF YOUR OWN, FEEL FREE TO LOOK AROUND.", Tutorial.largeMessage.text);
		Assert.False(InGameDeckEditorPanel.Instance.deckAddControl.gameObject.activeInHierarchy);
	}

	// The second guided match opens with message 10, the eighth of the match's list; a manual next shows the ninth.
	[Fact]
	public void ManualNextInTheSecondGuidedMatchShowsTheFollowingMessage()
	{
		// The same route as the first-run test, without its checks, up to the start of the second
		// guided match.
		StartGame();
		Send("TutorialPanel/popupObject/okButton", "OnClick");
		Send("TutorialPanel/popupObject/okButton", "OnClick");
		Commands.Type("TutorialPanel/popupObject/nameInputObject/nameInput", "Robo");
		Send("TutorialPanel", "CloseMessage");
		Click("UserAvatarSelectionPanel/avatar1");
		Send("UserAvatarSelectionPanel", "OnCloseClicked");
		Send("TutorialPanel", "CloseMessage");
		FollowTutorialMatch();
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		EndGamePanel.Instance.continueBtn.SendMessage("OnClick");
		Send("TutorialPanel", "CloseMessage");
		Send("TutorialPanel", "CloseMessage");
		Send("ComboPowerSelectionPanel", "BlueBtnHit");
		Send("TutorialPanel", "CloseMessage");
		// Waiting on both the popup and this exact text makes NextMessage run while the match's
		// opening message is current.
		RunUntil(() => Tutorial.IsShowing() && Tutorial.largeMessage.text == "SOME CARDS CAN BE COMBINED TO FORM A MORE POWERFUL COMBO CARD.");
		// Called directly like a manual next; the following text is there at once, with no frame
		// run.
		Tutorial.NextMessage();
		Assert.Equal("TRY COMBINING DANCE BOT WITH BUILD BOT.", Tutorial.largeMessage.text);
	}

	// The Funderdome's part of the tutorial, once begun, is jumped to at its own first message.
	[Fact]
	public void JumpToTheArenaTutorialShowsItsWelcome()
	{
		StartFinished();
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_ARENA, 0);
		Tutorial.JumpToArena();
		Assert.True(Tutorial.IsArenaSequence());
		Assert.Equal("WELCOME TO THE FUNDERDOME!", Tutorial.largeMessage.text);
	}

	// Zooming the dashboard out, however many foreground objects it scales back, is tracked once.
	[Fact]
	public void DashboardZoomOutIsTrackedOnce()
	{
		StartFinished();
		MainMenuPanel menu = MainMenuPanel.Instance;
		// Three fresh foreground objects, each with a normal and a zoom view, replace the menu's
		// own, so one zoom-out scales several objects.
		menu.foregroundObjects = new Transform[3];
		menu.foregroundNormalView = new Transform[3];
		menu.foregroundZoomView = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			menu.foregroundObjects[i] = new GameObject("foreground" + i).transform;
			menu.foregroundNormalView[i] = new GameObject("normalView" + i).transform;
			menu.foregroundZoomView[i] = new GameObject("zoomView" + i).transform;
		}
		// Standard error is captured for the tween's duration and then restored, since the
		// tracking line is read from that log.
		System.IO.TextWriter stderr = System.Console.Error;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetError(log);
		menu.TweenDashboard(false);
		RunFor(1.5f);
		System.Console.SetError(stderr);
		// Exactly one match passes; a line per scaled object would give three.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "trackState: Zoom Out"));
	}

	[Fact]
	public void BackKeyOnTheMainMenuAsksToQuitAndYesQuits()
	{
		StartFinished();
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.True(Dialogue.quitMessage.gameObject.activeSelf);
		Send("DialogueDisplayPanel/dialogs/quitMessage/yesButton", "OnClick");
		Assert.True(Engine.Quitting);
	}

	// A popup closed by its own button leaves the back key to the screen under it.
	[Fact]
	public void BackKeyAfterAPopupClosedByItsButtonServesTheScreen()
	{
		StartFinished();
		Engine.PressKey(KeyCode.Escape);
		Step();
		// After the no button closes the quit question, the back key closes the options screen and
		// leaves no dialog up.
		Click("DialogueDisplayPanel/dialogs/quitMessage/noButton");
		Click("MainMenuPanel/settingsButton");
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.False(OptionsPanel.Instance.IsShowing());
		Assert.True(MainMenuPanel.Instance.IsShowing());
		Assert.False(Dialogue.IsShowing());

		// The energy button shows a plain message on full energy; once it is dismissed with OK,
		// the back key again reaches the main menu and asks to quit.
		Click("WorldSelectPanel/energyButton");
		Click("DialogueDisplayPanel/dialogs/okMessage/okMessageButton");
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.True(Dialogue.quitMessage.gameObject.activeSelf);
	}

	[Fact]
	public void MapLeadsToAnOpenDistrictAndBack()
	{
		StartFinished();
		Send("WorldSelectPanel", "ZoomInToPlanet");
		RunFor(1.5f);
		Assert.True(MapPanel.Instance.IsShowing());
		Assert.False(MainMenuPanel.Instance.IsShowing());

		// The second district is closed on a fresh save, so its button gives DISTRICT UNAVAILABLE;
		// DoneViewingMessage clears that before the first district is tapped.
		Send("MapPanel/World2/nameButton", "OnClick");
		Assert.Equal("DISTRICT UNAVAILABLE", Dialogue.msgTitle.text);
		Send("DialogueDisplayPanel", "DoneViewingMessage");
		Send("MapPanel/World1/nameButton", "OnClick");
		Assert.True(LevelSelectPanel.Instance.IsShowing());
		Assert.Equal("DISTRICT 1", LevelSelectPanel.Instance.sectorName.text);

		Send("LevelSelectPanel/backButton", "OnClick");
		Assert.True(MapPanel.Instance.IsShowing());
		Send("MapPanel/backButton", "OnClick");
		RunFor(1f);
		Assert.True(MainMenuPanel.Instance.IsShowing());
		Assert.False(MapPanel.Instance.IsShowing());
	}

	[Fact]
	public void FreeBoltVideoIsUnavailableWithoutAnAd()
	{
		StartFinished();
		MainMenuPanel.Instance.SendMessage("FreeBoltButton");
		Assert.Equal("EARN A FREE BOLT!", Dialogue.yesNoTitle.text);
		Send("DialogueDisplayPanel", "YesToMessage");
		Assert.Equal("VIDEO UNAVAILABLE", Dialogue.msgTitle.text);
	}

	[Fact]
	public void WipedDataStartsTheTutorialAgain()
	{
		StartFinished();
		// Yes to the wipe removes the finished-tutorial key, so the next StartGame opens the
		// tutorial at its first message.
		Send("MainMenuPanel/clearDataBtn", "OnClick");
		Send("DialogueDisplayPanel", "YesToMessage");
		Assert.False(KeychainPrefs.HasKey(DataKeys.TUTORIAL_FINISHED_KEY));

		StartGame();
		Assert.True(Tutorial.IsShowing());
		Assert.Equal("HELLO FRIEND!\nTHE GAYBOTS NEED YOUR HELP!", Tutorial.largeMessage.text);
	}

	[Fact]
	public void TestGameStartsAMatchAgainstTestBot()
	{
		StartFinished();
		Send("MainMenuPanel/testGameButton", "OnClick");
		RunUntil(() => MainGameGUIPanel.Instance.IsShowing());
		Assert.Equal("TEST BOT", CurrentGameData.Instance.opponentData.playerName);
		Assert.False(MainMenuPanel.Instance.IsShowing());
	}

	[Fact]
	public void UnlockAllOpensEveryDistrict()
	{
		StartFinished();
		Send("WorldSelectPanel", "ZoomInToPlanet");
		RunFor(1.5f);
		// worlds is indexed from zero, so worlds[4] is the fifth district, the one World5's button
		// opens below.
		Assert.Equal(SingleplayerWorldMarker.ProgressState.locked, MapPanel.Instance.worlds[4].worldState);
		Send("MapPanel/unlockButton", "OnClick");
		MapPanel.Instance.Show();
		Assert.Equal(SingleplayerWorldMarker.ProgressState.beaten, MapPanel.Instance.worlds[4].worldState);
		Send("MapPanel/World5/nameButton", "OnClick");
		Assert.Equal("DISTRICT 5", LevelSelectPanel.Instance.sectorName.text);
	}
}
