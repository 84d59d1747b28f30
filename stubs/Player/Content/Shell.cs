// Stand-in for what the scene files hold for the game's shell (the start, the main menu, the map and the tutorial):
//   - which panels show at load: a saved MainGame has every panel's children inactive but those of the screen the
//     game opens on, the main menu with its planet (WorldSelectPanel) and profile header (ProfileHUDPanel); the
//     tutorial shows itself (TutorialPanel.Start), the rest when opened (BasePanel.Show activates the children);
//   - DialogueDisplayPanel's dialogs under one holder, each hidden until asked for, with their labels and buttons;
//   - the splash screens: SplashScreenControl's splash picture under a black cover that fades (Splash), and the
//     InGameSplashScreenFadeout that takes the picture away over MainGame once it is loaded;
//   - SoundManager's volumes (music at 0.3, the rest full) and ring sources, in Splash, where it lives across scenes;
//   - the main menu's buttons (and its debug ones: clear data, test game), the planet's PLAY and energy buttons,
//     the map's district markers (name button, lock/new/progress states), BACK and debug UNLOCK ALL, the level
//     screen's BACK and ENERGY, the load, fade, message and waiting screens, the highlight effect the tutorial copies;
//   - the tutorial: its message box (text, OK, the name field whose submit goes to OnNameSubmit), the invalid-name
//     popup (a tween from scale 0 that, once grown, calls DisablePopup: gone 2 s later), the arrow, and its
//     TutorialButtons: key k points at the button the tutorial pulls in front of its messages (found, once the whole
//     scene is wired, by the handler its click sends, the store item it buys or a field of its panel; else a
//     placeholder of that name).
using System;
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] ShellShownAtLoad = { "MainMenuPanel", "WorldSelectPanel", "ProfileHUDPanel" };

	// The button each tutorial arrow (TutorialMessage.buttonKey) points at: its panel and the handler its click sends
	// (or the award of the store item it buys, or the panel's field that holds it); keys 3, 4 and 10 are not used.
	static readonly string[,] ShellTutorialTargets =
	{
		{ "WorldSelectPanel", "ZoomInToPlanet" }, { "StorePanel", "CardsHit" }, { "StorePanel", "Rare_Pack" },
		{ "", "" }, { "", "" }, { "CardEnchantPanel", "SellCard" }, { "CardEnchantPanel", "BuyCard" },
		{ "GaragePanel", "ShowResearch" }, { "ComboResearchPanel", "comboBtns" }, { "ResearchSelectPanel", "startResearchBtn" },
		{ "", "" }, { "InGameDeckEditorPanel", "SwitchViewCollection" }, { "WorldSelectPanel", "ZoomInToPlanet" },
		{ "MapPanel", "worlds" }, { "ArenaModePanel", "searchButton" }, { "ArenaModePanel", "opponentDisplays" },
		{ "LevelSelectPanel", "levelInspector" }
	};

	static partial void Shell(SceneContent scene)
	{
		if (scene.Name == Splash)
		{
			SplashScreenControl splash = scene.Get<SplashScreenControl>();
			ShellSplash(scene, splash.gameObject, out splash.splashTex, out splash.fadeTex);
			splash.rainbowBotsSplash = (Texture2D)splash.splashTex.mainTexture;
			splash.blackTexture = (Texture2D)splash.fadeTex.mainTexture;
			SoundManager sound = scene.Get<SoundManager>();
			sound.voVolume = sound.environmentVolume = sound.gameVolume = sound.guiVolume = sound.volumeScalingFactor = 1f;
			sound.musicSoundVolume = 0.3f;
			scene.None(sound, "currentMusicSource");
			sound.ringAudioSources = new AudioSource[3];
			for (int i = 0; i < sound.ringAudioSources.Length; i++)
				sound.ringAudioSources[i] = scene.Child(sound.gameObject, "ringAudioSource" + i).AddComponent<AudioSource>();
			return;
		}
		if (scene.Name != MainGame)
			return;
		InGameSplashScreenFadeout fadeout = (InGameSplashScreenFadeout)scene.Add(typeof(InGameSplashScreenFadeout));
		ShellSplash(scene, fadeout.gameObject, out fadeout.splashTex, out fadeout.fadeTex);
		fadeout.blackTexture = (Texture2D)fadeout.fadeTex.mainTexture;

		ShellDialogs(scene, scene.Get<DialogueDisplayPanel>());
		ShellMainMenu(scene, scene.Get<MainMenuPanel>());
		ShellMap(scene);
		ShellTutorial(scene, scene.Get<TutorialPanel>());

		Label(scene, scene.Get<LoadScreenPanel>().gameObject, "loadingLabel", "LOADING...");
		Label(scene, scene.Get<WaitingPanel>().gameObject, "waitingLabel", "PLEASE WAIT...");
		Label(scene, scene.Get<MessagePanel>().gameObject, "messageLabel", "");
		FadePanel fade = scene.Get<FadePanel>();
		fade.fadeTexture = scene.Child(fade.gameObject, "fadeTexture").AddComponent<UITexture>();
		fade.fadeTexture.mainTexture = ShellBlack();
		GameObject highlight = scene.Prefab("cardHighlightEffect");
		scene.Get<HighlightController>().cardHighlightEffect = highlight.AddComponent<ParticleSystem>();

		Engine.AfterWiring(() =>
		{
			ShellTutorialButtons(scene.Get<TutorialPanel>());
			ShellHideAtLoad();
		});
	}

	// The children of every panel but those shown at load, as the wiring left them, inactive.
	static void ShellHideAtLoad()
	{
		foreach (GameObject root in Engine.RootObjects)
		{
			if (root.GetComponent<BasePanel>() == null || Array.IndexOf(ShellShownAtLoad, root.name) >= 0)
				continue;
			for (int i = 0; i < root.transform.childCount; i++)
				root.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	// The splash picture, and over it a black cover.
	static void ShellSplash(SceneContent scene, GameObject parent, out UITexture splashTex, out UITexture fadeTex)
	{
		splashTex = scene.Child(parent, "splashTex").AddComponent<UITexture>();
		splashTex.mainTexture = new Texture2D(4, 4) { name = "RainbowBotsSplash" };
		fadeTex = scene.Child(parent, "fadeTex").AddComponent<UITexture>();
		fadeTex.mainTexture = ShellBlack();
	}

	static Texture2D ShellBlack()
	{
		Texture2D black = new Texture2D(4, 4) { name = "Black" };
		Color[] pixels = black.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = Color.black;
		black.SetPixels(pixels);
		return black;
	}

	// The dashboard: a button a screen, the Funderdome's (locked until level 5), ads and the debug buttons.
	static void ShellMainMenu(SceneContent scene, MainMenuPanel menu)
	{
		GameObject m = menu.gameObject;
		GameObject store = LabelButton(scene, m, "storeButton", "STORE", m, "ShowStore").gameObject;
		menu.storeBadge = Sprite(scene, store, "storeBadge", "Badge_new").gameObject;
		GameObject deck = LabelButton(scene, m, "deckButton", "DECK", m, "ShowDeckEditor").gameObject;
		menu.deckEditorBadge = Label(scene, deck, "deckEditorBadge", "").gameObject.AddComponent<DeckEditorBadge>();
		menu.deckEditorBadge.label = menu.deckEditorBadge.GetComponent<UILabel>();
		LabelButton(scene, m, "workshopButton", "WORKSHOP", m, "ShowUpgrade");
		GameObject research = LabelButton(scene, m, "researchButton", "RESEARCH", m, "ShowComboResearch").gameObject;
		menu.badge = Label(scene, research, "badge", "").gameObject.AddComponent<ResearchBadge>();
		menu.badge.label = menu.badge.GetComponent<UILabel>();
		LabelButton(scene, m, "archiveButton", "ARCHIVE", m, "ShowArchive");
		GameObject arena = LabelButton(scene, m, "arenaButton", "FUNDERDOME", m, "ShowArenaMode").gameObject;
		menu.arenaIcon = Hidden(Sprite(scene, arena, "arenaIcon", "Icon_arena").gameObject);
		menu.lockIcon = Sprite(scene, arena, "lockIcon", "Icon_lock").gameObject;
		LabelButton(scene, m, "profileButton", "PROFILE", m, "ShowProfileEdit");
		LabelButton(scene, m, "settingsButton", "SETTINGS", m, "Settings");
		menu.achievementsButton = LabelButton(scene, m, "achievementsButton", "ACHIEVEMENTS", m, "ShowAchievements").gameObject;
		menu.videoAdButton = Hidden(LabelButton(scene, m, "videoAdButton", "FREE BOLT", m, "FreeBoltButton").gameObject);
		menu.interstitialAdButton = Hidden(LabelButton(scene, m, "interstitialAdButton", "AD", m, "InterstitialButton").gameObject);
		menu.clearDataBtn = LabelButton(scene, m, "clearDataBtn", "CLEAR DATA", m, "ResetKeychain").gameObject;
		LabelButton(scene, m, "testGameButton", "TEST GAME", m, "StartGame");

		WorldSelectPanel planet = scene.Get<WorldSelectPanel>();
		planet.playButton = LabelButton(scene, planet.gameObject, "playButton", "PLAY", planet.gameObject, "ZoomInToPlanet").gameObject;
		planet.energyButton = LabelButton(scene, planet.gameObject, "energyButton", "ENERGY", planet.gameObject, "ShowEnergyExplanation").transform;
		planet.energyLabel = Label(scene, planet.energyButton.gameObject, "energyLabel", "");
		foreach (UITweener tween in new UITweener[] { planet.startButtonTweenScale = scene.Child(planet.playButton, "startButtonTweenScale").AddComponent<TweenScale>(),
			planet.planetTweenScale = scene.Child(planet.gameObject, "planetTweenScale").AddComponent<TweenScale>(),
			planet.planetTweenPosition = scene.Child(planet.gameObject, "planetTweenPosition").AddComponent<TweenPosition>(),
			planet.energyTween = scene.Child(planet.energyButton.gameObject, "energyTween").AddComponent<TweenPosition>() })
			tween.enabled = false;
	}

	// The districts as the map shows them (Content/Match.cs made the markers), its BACK; the level screen's BACK and ENERGY.
	static void ShellMap(SceneContent scene)
	{
		MapPanel map = scene.Get<MapPanel>();
		foreach (SingleplayerWorldMarker world in map.worlds)
		{
			LabelButton(scene, world.gameObject, "nameButton", world.worldName, world.gameObject, "WorldButtonHit");
			world.lockState = Sprite(scene, world.gameObject, "lockState", "Icon_lock").gameObject;
			world.openState = Label(scene, world.gameObject, "openState", "NEW!").gameObject;
			world.beatenState = Label(scene, world.gameObject, "beatenState", "FREED!").gameObject;
			world.progressState = scene.Child(world.gameObject, "progressState");
			world.progressLabel = Label(scene, world.progressState, "progressLabel", "");
			world.bobTween = scene.Child(world.gameObject, "bobTween").AddComponent<TweenPosition>();
			world.bobTween.enabled = false;
		}
		LabelButton(scene, map.gameObject, "backButton", "BACK", map.gameObject, "BackHit");
		LabelButton(scene, map.gameObject, "unlockButton", "UNLOCK ALL", map.gameObject, "DebugUnlockWorlds");

		LevelSelectPanel levels = scene.Get<LevelSelectPanel>();
		LabelButton(scene, levels.gameObject, "backButton", "BACK", levels.gameObject, "BackHit");
		LabelButton(scene, levels.gameObject, "energyButton", "ENERGY", levels.gameObject, "ShowEnergyExplanation");
		levels.energyTween = scene.Child(levels.gameObject, "energyTween").AddComponent<TweenPosition>();
		levels.energyTween.enabled = false;
	}

	// The message box (text, OK, the name field), the invalid-name popup and the arrow.
	static void ShellTutorial(SceneContent scene, TutorialPanel tutorial)
	{
		GameObject t = tutorial.gameObject;
		tutorial.popupObject = scene.Child(t, "popupObject");
		tutorial.largeMessage = Label(scene, tutorial.popupObject, "largeMessage", "");
		tutorial.okButton = LabelButton(scene, tutorial.popupObject, "okButton", "OK", t, "CloseMessage").gameObject;
		tutorial.nameInputObject = HiddenChild(scene, tutorial.popupObject, "nameInputObject").transform;
		tutorial.nameInput = Label(scene, tutorial.nameInputObject.gameObject, "nameInput", "ENTER NAME").gameObject.AddComponent<UIInput>();
		tutorial.nameInput.label = tutorial.nameInput.GetComponent<UILabel>();
		tutorial.nameInput.eventReceiver = t;
		tutorial.nameInput.functionName = "OnNameSubmit";
		tutorial.nameInput.maxChars = 16;
		tutorial.smallPopupTween = Label(scene, t, "smallPopup", "NAMES NEED AT LEAST 3 LETTERS!").gameObject.AddComponent<TweenScale>();
		tutorial.smallPopupTween.from = Vector3.zero;
		tutorial.smallPopupTween.duration = 0.25f;
		tutorial.smallPopupTween.transform.localScale = Vector3.zero;
		tutorial.smallPopupTween.enabled = false;
		tutorial.smallPopupTween.eventReceiver = t;
		tutorial.smallPopupTween.callWhenFinished = "DisablePopup";
		tutorial.arrow = HiddenChild(scene, t, "arrow").transform;
		tutorial.arrow.gameObject.AddComponent<UISprite>().spriteName = "Tutorial_arrow";
	}

	// Once every panel's content is made and wired: the tutorial's buttons, under a holder of the panel.
	static void ShellTutorialButtons(TutorialPanel tutorial)
	{
		GameObject holder = new GameObject("tutorialButtons");
		holder.transform.SetParent(tutorial.transform, false);
		tutorial.tutorialButtons = new TutorialButton[ShellTutorialTargets.GetLength(0)];
		for (int i = 0; i < tutorial.tutorialButtons.Length; i++)
		{
			GameObject place = new GameObject("tutorialButton" + i);
			place.transform.SetParent(holder.transform, false);
			TutorialButton button = tutorial.tutorialButtons[i] = place.AddComponent<TutorialButton>();
			button.tutorialButtonID = i;
			button.buttonTransform = ShellTutorialTarget(ShellTutorialTargets[i, 0], ShellTutorialTargets[i, 1]);
			if (button.buttonTransform == null)
			{
				button.buttonTransform = new GameObject(ShellTutorialTargets[i, 1] == "" ? "button" : ShellTutorialTargets[i, 1]).transform;
				button.buttonTransform.SetParent(place.transform, false);
			}
			button.parentTransform = button.buttonTransform.parent;
			button.arrowPosition = button.buttonTransform;
		}
	}

	// The button of that panel whose click sends the handler, the anchor of the store item with that award (the
	// tutorial's pack is the rare one, StorePanel.GiveRarePack), or the (first) object a field of the panel names.
	static Transform ShellTutorialTarget(string panel, string handler)
	{
		GameObject root = Commands.Find(panel);
		if (root == null)
			return null;
		foreach (UIButtonMessage message in root.GetComponentsInChildren<UIButtonMessage>(true))
		{
			if (message.functionName == handler)
				return message.transform;
		}
		StorePanel store = root.GetComponent<StorePanel>();
		int item = store != null ? Array.FindIndex(store.storeItems, s => s.awardType.ToString() == handler) : -1;
		if (item >= 0 && item < store.storeItemAnchors.Length)
			return store.storeItemAnchors[item];
		foreach (Component c in root.GetComponents<Component>())
		{
			object value = c.GetType().GetField(handler)?.GetValue(c);
			if (value is Array array && array.Length > 0)
				value = array.GetValue(0);
			if (value is Component part && part != null)
				return part.transform;
		}
		return null;
	}

	// The panel's Show activates the holder; the dialog asked for is shown by the panel, the rest stay hidden.
	static void ShellDialogs(SceneContent scene, DialogueDisplayPanel d)
	{
		GameObject dialogs = scene.Child(d.gameObject, "dialogs");
		d.background = scene.Child(dialogs, "background").transform;

		GameObject ok = HiddenChild(scene, dialogs, "okMessage");
		d.okMessage = ok.transform;
		d.msgTitle = Label(scene, ok, "msgTitle", "");
		d.msgBody = Label(scene, ok, "msgBody", "");
		d.okMessageButton = LabelButton(scene, ok, "okMessageButton", "OK", d.gameObject, "DoneViewingMessage").transform;
		d.energyButton = LabelButton(scene, ok, "energyButton", "ENERGY", d.gameObject, "EnergyClicked").gameObject;
		d.xButton = LabelButton(scene, ok, "xButton", "X", d.gameObject, "DoneViewingMessage").gameObject;

		GameObject yesNo = HiddenChild(scene, dialogs, "yesNoMessage");
		d.yesNoMessage = yesNo.transform;
		d.yesNoTitle = Label(scene, yesNo, "yesNoTitle", "");
		d.yesNoBody = Label(scene, yesNo, "yesNoBody", "");
		LabelButton(scene, yesNo, "yesButton", "YES", d.gameObject, "YesToMessage");
		LabelButton(scene, yesNo, "noButton", "NO", d.gameObject, "NoToMessage");

		GameObject small = HiddenChild(scene, dialogs, "smallMessage");
		d.smallMessage = small.transform;
		d.smallBody = Label(scene, small, "smallBody", "");

		GameObject energy = HiddenChild(scene, dialogs, "energyMessage");
		d.energyMessage = energy.transform;
		d.energyIcon = Sprite(scene, energy, "energyIcon", "Battery");
		d.energyTitleLabel = Label(scene, energy, "energyTitleLabel", "");
		d.energyRefillTimeLabel = Label(scene, energy, "energyRefillTimeLabel", "");
		d.fullEnergyRefillTimeLabel = Label(scene, energy, "fullEnergyRefillTimeLabel", "");
		d.energyCostLabel = Label(scene, energy, "energyCostLabel", "");
		LabelButton(scene, energy, "buyButton", "BUY", d.gameObject, "BuyBolts");
		LabelButton(scene, energy, "closeButton", "X", d.gameObject, "DoneViewingMessage");

		GameObject quit = HiddenChild(scene, dialogs, "quitMessage");
		d.quitMessage = quit.transform;
		Label(scene, quit, "title", "QUIT");
		Label(scene, quit, "body", "ARE YOU SURE YOU WANT TO QUIT?");
		LabelButton(scene, quit, "yesButton", "YES", d.gameObject, "YesToMessage");
		LabelButton(scene, quit, "noButton", "NO", d.gameObject, "BackToMain");

		GameObject save = HiddenChild(scene, dialogs, "gameSaveMessage");
		d.gameSaveMessage = save.transform;
		d.gameSaveTitleLabel = Label(scene, save, "gameSaveTitleLabel", "");
		d.gameSaveBodyLabel = Label(scene, save, "gameSaveBodyLabel", "");
		LabelButton(scene, save, "yesButton", "YES", d.gameObject, "YesToMessage");
		LabelButton(scene, save, "noButton", "NO", d.gameObject, "NoToMessage");

		d.comboResearchXButton = scene.Child(dialogs, "comboResearchXButton");
		d.leftHandObject = HiddenChild(scene, dialogs, "leftHandObject");
		d.rightHandObject = HiddenChild(scene, dialogs, "rightHandObject");

		UnlockDropDown unlock = d.unlockDropDown = scene.Child(dialogs, "unlockDropDown").AddComponent<UnlockDropDown>();
		unlock.unlockObject = HiddenChild(scene, unlock.gameObject, "unlockObject").transform;
		unlock.titleLabel = Label(scene, unlock.unlockObject.gameObject, "titleLabel", "");
		unlock.unlockLabel = Label(scene, unlock.unlockObject.gameObject, "unlockLabel", "");
		unlock.unlockTexture = scene.Child(unlock.unlockObject.gameObject, "unlockTexture").AddComponent<UITexture>();
	}
}
