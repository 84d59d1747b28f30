// Stand-in for what the scene files hold for the game's shell (the start, the main menu and the tutorial):
//   - which panels show at load: a saved MainGame has every panel's children inactive but those of the screen the
//     game opens on, the main menu with its planet (WorldSelectPanel) and profile header (ProfileHUDPanel); the
//     tutorial shows itself (TutorialPanel.Start), the rest when opened (BasePanel.Show activates the children);
//   - DialogueDisplayPanel's dialogs under one holder, each hidden until asked for, with their labels and buttons;
//   - the splash screens: SplashScreenControl's splash picture under a black cover that fades (Splash), and the
//     InGameSplashScreenFadeout that takes the picture away over MainGame once it is loaded;
//   - SoundManager's volumes (music at 0.3, the rest full) and ring sources, in Splash, where it lives across scenes.
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] ShellShownAtLoad = { "MainMenuPanel", "WorldSelectPanel", "ProfileHUDPanel" };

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
		Engine.AfterWiring(ShellHideAtLoad);
	}

	// The children of every panel but those shown at load, as the wiring left them, inactive.
	static void ShellHideAtLoad()
	{
		foreach (GameObject root in Engine.RootObjects)
		{
			if (root.GetComponent<BasePanel>() == null || System.Array.IndexOf(ShellShownAtLoad, root.name) >= 0)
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
		Texture2D black = new Texture2D(4, 4) { name = "Black" };
		Color[] pixels = black.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = Color.black;
		black.SetPixels(pixels);
		fadeTex.mainTexture = black;
	}

	// The panel's Show activates the holder; the dialog asked for is shown by the panel, the rest stay hidden.
	static void ShellDialogs(SceneContent scene, DialogueDisplayPanel d)
	{
		GameObject dialogs = scene.Child(d.gameObject, "dialogs");
		d.background = scene.Child(dialogs, "background").transform;

		GameObject ok = MatchHidden(scene, dialogs, "okMessage");
		d.okMessage = ok.transform;
		d.msgTitle = MatchLabel(scene, ok, "msgTitle", "");
		d.msgBody = MatchLabel(scene, ok, "msgBody", "");
		d.okMessageButton = MatchButton(scene, ok, "okMessageButton", "OK", d.gameObject, "DoneViewingMessage").transform;
		d.energyButton = MatchButton(scene, ok, "energyButton", "ENERGY", d.gameObject, "EnergyClicked").gameObject;
		d.xButton = MatchButton(scene, ok, "xButton", "X", d.gameObject, "DoneViewingMessage").gameObject;

		GameObject yesNo = MatchHidden(scene, dialogs, "yesNoMessage");
		d.yesNoMessage = yesNo.transform;
		d.yesNoTitle = MatchLabel(scene, yesNo, "yesNoTitle", "");
		d.yesNoBody = MatchLabel(scene, yesNo, "yesNoBody", "");
		MatchButton(scene, yesNo, "yesButton", "YES", d.gameObject, "YesToMessage");
		MatchButton(scene, yesNo, "noButton", "NO", d.gameObject, "NoToMessage");

		GameObject small = MatchHidden(scene, dialogs, "smallMessage");
		d.smallMessage = small.transform;
		d.smallBody = MatchLabel(scene, small, "smallBody", "");

		GameObject energy = MatchHidden(scene, dialogs, "energyMessage");
		d.energyMessage = energy.transform;
		d.energyIcon = Sprite(scene, energy, "energyIcon", "Battery");
		d.energyTitleLabel = MatchLabel(scene, energy, "energyTitleLabel", "");
		d.energyRefillTimeLabel = MatchLabel(scene, energy, "energyRefillTimeLabel", "");
		d.fullEnergyRefillTimeLabel = MatchLabel(scene, energy, "fullEnergyRefillTimeLabel", "");
		d.energyCostLabel = MatchLabel(scene, energy, "energyCostLabel", "");
		MatchButton(scene, energy, "buyButton", "BUY", d.gameObject, "BuyBolts");
		MatchButton(scene, energy, "closeButton", "X", d.gameObject, "DoneViewingMessage");

		GameObject quit = MatchHidden(scene, dialogs, "quitMessage");
		d.quitMessage = quit.transform;
		MatchLabel(scene, quit, "title", "QUIT");
		MatchLabel(scene, quit, "body", "ARE YOU SURE YOU WANT TO QUIT?");
		MatchButton(scene, quit, "yesButton", "YES", d.gameObject, "YesToMessage");
		MatchButton(scene, quit, "noButton", "NO", d.gameObject, "BackToMain");

		GameObject save = MatchHidden(scene, dialogs, "gameSaveMessage");
		d.gameSaveMessage = save.transform;
		d.gameSaveTitleLabel = MatchLabel(scene, save, "gameSaveTitleLabel", "");
		d.gameSaveBodyLabel = MatchLabel(scene, save, "gameSaveBodyLabel", "");
		MatchButton(scene, save, "yesButton", "YES", d.gameObject, "YesToMessage");
		MatchButton(scene, save, "noButton", "NO", d.gameObject, "NoToMessage");

		d.comboResearchXButton = scene.Child(dialogs, "comboResearchXButton");
		d.leftHandObject = MatchHidden(scene, dialogs, "leftHandObject");
		d.rightHandObject = MatchHidden(scene, dialogs, "rightHandObject");

		UnlockDropDown unlock = d.unlockDropDown = scene.Child(dialogs, "unlockDropDown").AddComponent<UnlockDropDown>();
		unlock.unlockObject = MatchHidden(scene, unlock.gameObject, "unlockObject").transform;
		unlock.titleLabel = MatchLabel(scene, unlock.unlockObject.gameObject, "titleLabel", "");
		unlock.unlockLabel = MatchLabel(scene, unlock.unlockObject.gameObject, "unlockLabel", "");
		unlock.unlockTexture = scene.Child(unlock.unlockObject.gameObject, "unlockTexture").AddComponent<UITexture>();
	}
}
