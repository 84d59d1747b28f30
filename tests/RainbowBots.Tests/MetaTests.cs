// The meta screens: the profile (name, avatar, combo power), the options and the music and sounds they set, the
// language, cloud save and restore, achievements, the main menu's daily reward offer, bolts bought with real money;
// and what the game keeps between two launches (KeychainPrefs, edited decks).
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MetaTests : GameTest
{
	static DialogueDisplayPanel Dialogue => DialogueDisplayPanel.Instance;
	static int Bolts => InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts);
	static int Nuts => InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts);

	// The game from its start for a player past the tutorial (who has chosen an avatar in it).
	new void StartGame()
	{
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar);
		base.StartGame();
	}

	[Fact]
	public void ProfileNameIsChangedAndABlankOneRefused()
	{
		StartGame();
		Send("MainMenuPanel", "ShowProfileEdit");
		// The padded name is kept trimmed. The blank one is refused and leaves "ZAPPY" stored.
		Commands.Type("ProfileEditPanel/playerName", " ZAPPY ");
		Commands.Type("ProfileEditPanel/playerName", "  ");
		Assert.Equal("ZAPPY", KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
		Click("ProfileEditPanel/closeButton");
		Assert.True(MainMenuPanel.Instance.IsShowing());
		Assert.Equal("ZAPPY", ProfileHUDPanel.Instance.playerName.text);
	}

	[Fact]
	public void AvatarIsChangedButALockedOneRefused()
	{
		StartGame();
		Send("MainMenuPanel", "ShowProfileEdit");
		Click("ProfileEditPanel/avatarButton");
		Click("UserAvatarSelectionPanel/avatar1");
		Click("UserAvatarSelectionPanel/avatar3");
		Assert.Equal("AVATAR LOCKED!", Dialogue.msgTitle.text);
		// The refused avatar3 leaves avatar1's choice, KnowledgeBot.
		Assert.Equal("KnowledgeBot", KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY));
		Assert.True(UserAvatarSelectionPanel.Instance.buttonControls[1].equipBanner.activeSelf);
		Click("UserAvatarSelectionPanel/closeButton");
		Assert.True(ProfileEditPanel.Instance.IsShowing());
		Assert.Equal("KnowledgeBot", ProfileEditPanel.Instance.playerTexture.mainTexture.name);
	}

	[Fact]
	public void ComboPowerIsChanged()
	{
		StartGame();
		Send("MainMenuPanel", "ShowProfileEdit");
		Click("ProfileEditPanel/powerButton");
		Click("ComboPowerSelectionPanel/greenBtn");
		Assert.Equal((int)PlayerActivatorType.Green, KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY));
		Assert.False(ComboPowerSelectionPanel.Instance.IsShowing());
		// The Green power is shown by the "Cyan-Energy-Symbol" sprite.
		Assert.Equal("Cyan-Energy-Symbol", ProfileEditPanel.Instance.powerIcon[0].spriteName);
		Assert.Equal("Cyan-Energy-Symbol", ProfileHUDPanel.Instance.playerPower.spriteName);
	}

	[Fact]
	public void OptionsTurnMusicSoundAndPushNotesOffAndOn()
	{
		StartGame();
		OptionsPanel options = OptionsPanel.Instance;
		Assert.True(SoundManager.GetInstance.currentMusicSource.isPlaying);
		// 0.3 is the music volume that switching music back on must restore.
		Assert.Equal(0.3f, SoundManager.GetInstance.currentMusicSource.volume);
		Send("MainMenuPanel", "Settings");
		Click("OptionsPanel/musicToggle");
		Click("OptionsPanel/soundFXToggle");
		Click("OptionsPanel/pushNotesToggle");
		// One click each turns all three options off, stored as 0.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { KeychainPrefs.GetInt(DataKeys.OPTIONS_MUSIC_KEY), KeychainPrefs.GetInt(DataKeys.OPTIONS_SOUNDFX_KEY), KeychainPrefs.GetInt(DataKeys.OPTIONS_PUSHNOTES_KEY) });
		Assert.Equal(0f, SoundManager.GetInstance.GetMusicVol());
		Assert.Equal(0f, SoundManager.GetInstance.guiVolume);
		Assert.True(options.musicToggle.offSprite.gameObject.activeSelf);

		Click("OptionsPanel/musicToggle");
		Click("OptionsPanel/soundFXToggle");
		Assert.Equal(0.3f, SoundManager.GetInstance.GetMusicVol());
		Assert.Equal(1f, SoundManager.GetInstance.guiVolume);
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.OPTIONS_MUSIC_KEY));
		Assert.True(options.musicToggle.onSprite.gameObject.activeSelf);
	}

	// Music with an intro, started while its loop already plays (the menu's), leaves that on; MUSIC then turns it off.
	[Fact]
	public void MusicToggleIsKeptAfterMusicStartedOverItsLoop()
	{
		StartGame();
		SoundManager sound = SoundManager.GetInstance;
		AudioClip intro = (AudioClip)Resources.Load(GameConstants.matchStartSoundPath, typeof(AudioClip));
		AudioClip loop = (AudioClip)Resources.Load(GameConstants.mainMenuMusicPath, typeof(AudioClip));
		// The intro is started while its loop already plays; the Step runs the coroutine.
		sound.StartCoroutine(sound.StartMusic(intro, loop));
		Step();
		Assert.Equal(loop, sound.currentMusicSource.clip);
		Send("MainMenuPanel", "Settings");
		Click("OptionsPanel/musicToggle");
		// A default of 1 makes a missing key fail the check.
		Assert.Equal(0, KeychainPrefs.GetInt(DataKeys.OPTIONS_MUSIC_KEY, 1));
		Assert.Equal(0f, sound.currentMusicSource.volume);
	}

	// With music turned off, new music with an intro stops the old and does not start.
	[Fact]
	public void MusicWithAnIntroStaysSilentWhileMusicIsOff()
	{
		StartGame();
		SoundManager sound = SoundManager.GetInstance;
		AudioSource menuMusic = sound.currentMusicSource;
		// Music is switched off before the new music, so PlayMusic must stop the old source
		// without starting the new one.
		sound.SetMusicOn(false);
		sound.PlayMusic((AudioClip)Resources.Load(GameConstants.matchStartSoundPath, typeof(AudioClip)),
			(AudioClip)Resources.Load(GameConstants.inGameMusicPath, typeof(AudioClip)));
		Step();
		Assert.False(menuMusic.isPlaying);
		Assert.False(sound.currentMusicSource.isPlaying);
	}

	// A panel's own audio source is not lent out for the sounds of the profile's X.
	[Fact]
	public void OwnAudioSourceIsNotLentToOtherSounds()
	{
		StartGame();
		// The panel's own source gets no clip through five rounds of opening and closing the
		// profile.
		AudioSource own = SoundManager.GetInstance.CreateNewAudioSource(ProfileEditPanel.Instance.gameObject);
		for (int i = 0; i < 5; i++)
		{
			Send("MainMenuPanel", "ShowProfileEdit");
			Click("ProfileEditPanel/closeButton");
		}
		Assert.Null(own.clip);
		Assert.Null(ProfileEditPanel.Instance.transform.parent);
	}

	[Fact]
	public void LanguageIsChangedAndKeptAtOnce()
	{
		// English is set first, so one click of the language button moves to French.
		KeychainPrefs.SetString(DataKeys.LANGUAGE, "English");
		StartGame();
		Send("MainMenuPanel", "Settings");
		Click("OptionsPanel/languageButton");
		Assert.Equal(LocalizationManager.EvvoRoSystemLanguage.French, LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal("French", Commands.Find("OptionsPanel/languageButton/flag").GetComponent<UITexture>().mainTexture.name);

		// NewProcess keeps the data folder, so the language is read back from it.
		NewProcess();
		base.StartGame();
		Assert.Equal("French", KeychainPrefs.GetString(DataKeys.LANGUAGE));
	}

	// Progress saved to the cloud (the Player's quit puts the game in the background first), then a new install: the
	// local data is gone but the cloud copy, with more play time, is found at the start, which asks what to do.
	void SaveToCloudAndReinstall()
	{
		StartGame();
		KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, "ZAPPY");
		DeckEditor.AddCardToPlayerCollection("Love Bot");
		PlayerLevelManager.Instance.GainExperience(PlayerLevelManager.Instance.GetRequiredXPtoLevelUp());
		// Five seconds of frames give the saved copy more play time than the new install will
		// have.
		RunFor(5f);
		Commands.Run("quit");
		Assert.True(Engine.Quitting);

		// Directory.GetFiles is not recursive: the PlayGamesSaves subfolder holding the cloud copy
		// stays.
		foreach (string file in Directory.GetFiles(DataFolder))
			File.Delete(file);
		NewProcess();
		Load(Scenes.Splash);
		// Dialogue is null until its scene has loaded, hence the check. The limit here is 20 s.
		RunUntil(() => Dialogue != null && Dialogue.gameSaveMessage.gameObject.activeInHierarchy, 20f);
		Assert.Equal("A NEWER SAVE GAME HAS BEEN FOUND", Dialogue.gameSaveBodyLabel.text);
	}

	[Fact]
	public void CloudCopyRestoresTheProgressOnANewInstall()
	{
		SaveToCloudAndReinstall();
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/yesButton");
		RunUntil(() => MainMenuPanel.Instance != null, 20f);
		Step();
		// "LEVEL 2" comes from the one level's worth of experience gained before the save.
		Assert.Equal("LEVEL 2", ProfileHUDPanel.Instance.playerLevel.text);

		Send("MainMenuPanel", "ShowProfileEdit");
		Assert.Equal("ZAPPY", ProfileEditPanel.Instance.playerName.text);
		DeckEditor.LoadDeck("PlayerCollection");
		Assert.Equal(1, DeckEditor.GetCountOfCardInCurrentDeck("Love Bot"));
	}

	// No, and no again to "you will lose the version saved on the cloud": the start goes on with the local data.
	[Fact]
	public void CloudCopyDeclinedTwiceKeepsTheLocalData()
	{
		SaveToCloudAndReinstall();
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/noButton");
		Assert.Equal("YOU WILL LOSE THE VERSION SAVED ON THE CLOUD", Dialogue.gameSaveBodyLabel.text);
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/noButton");
		RunUntil(() => MainMenuPanel.Instance != null, 20f);
		// There is no name key, because the new install's local data never had one.
		Assert.False(KeychainPrefs.HasKey(DataKeys.USER_NAME_KEY));
	}

	// A cloud copy that can't be read (here empty) is not restored: the start asks again, and no twice goes on.
	[Fact]
	public void UnreadableCloudCopyIsOfferedAgainAndDeclined()
	{
		SaveToCloudAndReinstall();
		// An empty file replaces the cloud copy after the offer is already on screen.
		File.WriteAllBytes(Path.Combine(DataFolder, "PlayGamesSaves", "CastleWarsGameSave.bin"), new byte[0]);
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/yesButton");
		Assert.True(Dialogue.gameSaveMessage.gameObject.activeInHierarchy);
		Assert.Equal("A NEWER SAVE GAME HAS BEEN FOUND", Dialogue.gameSaveBodyLabel.text);
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/noButton");
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/noButton");
		RunUntil(() => MainMenuPanel.Instance != null, 20f);
	}

	// The first level of district 1 won, back on the main menu.
	void WinFirstLevel()
	{
		Click("WorldSelectPanel/playButton");
		RunFor(1.5f);
		Click("MapPanel/World1/nameButton");
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(() => MainGameGUIPanel.Instance.IsShowing());
		Click("MainGameGUIPanel/winButton");
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		Click("EndGamePanel/continueBtn");
		Click("LevelSelectPanel/backButton");
		Click("MapPanel/backButton");
		RunFor(1f);
	}

	// What Google Play's achievements screen, opened by ACHIEVEMENTS, writes to the log.
	static string ShowAchievements()
	{
		// Console.Error is swapped only around the click and put back before the log is read.
		TextWriter stderr = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		Click("MainMenuPanel/achievementsButton");
		Console.SetError(stderr);
		return log.ToString();
	}

	static void ToggleGooglePlay()
	{
		Click("MainMenuPanel/settingsButton");
		Click("OptionsPanel/googlePlayToggle");
		Click("OptionsPanel/closeButton");
	}

	// Signed in (as every start is), an adventure win is reported; signed out, another is not.
	[Fact]
	public void AdventureWinIsListedInAchievementsOnlyWhenSignedIn()
	{
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_FINISHED, 1);
		StartGame();
		WinFirstLevel();
		string shown = ShowAchievements();
		Assert.Contains("ACHIEVEMENT_ID_ADVENTURE_WIN_1: unlocked", shown);
		// 20% is 1 win of the 5 the achievement needs.
		Assert.Contains("ACHIEVEMENT_ID_ADVENTURE_WIN_5: 20%", shown);

		ToggleGooglePlay();
		WinFirstLevel();
		// The win while signed out still counts locally, making 2.
		Assert.Equal(2, KeychainPrefs.GetInt(DataKeys.USER_WINSSINGLEPLAYER_KEY));
		ToggleGooglePlay();
		// The log is the same as before, so the second win was not reported.
		Assert.Equal(shown, ShowAchievements());
	}

	[Fact]
	public void BoltsBoughtWithRealMoneyComeOnlyWhenPaid()
	{
		StartGame();
		int bolts = Bolts;
		Send("MainMenuPanel", "ShowStore");
		Send("StorePanel", "BoltsHit");
		Click("StorePanel/pages/boltsButtons/anchor4/StoreButton(Clone)");
		Assert.Equal("BUY SMALL BOLT PACK?", Dialogue.yesNoTitle.text);
		Send("DialogueDisplayPanel", "YesToMessage");
		// Yes without payment leaves the purchase incomplete and the bolts unchanged.
		Step();
		Assert.Equal("PURCHASE INCOMPLETE", Dialogue.msgTitle.text);
		Assert.Equal(bolts, Bolts);

		Send("DialogueDisplayPanel", "DoneViewingMessage");
		Click("StorePanel/pages/boltsButtons/anchor4/StoreButton(Clone)");
		// Completing the payment adds the small pack's 10 bolts.
		Assert.True(UnibillHelper.PayForTest());
		Assert.Equal(bolts + 10, Bolts);
		Assert.Equal("10", RewardPanel.Instance.currencyRewardScreen.label.text);
	}

	// The Player delivers clicks only: a purchase's reward can't be called by name.
	[Fact]
	public void PurchaseRewardsAreNotReachedByName()
	{
		StartGame();
		int bolts = Bolts;
		Send("MainMenuPanel", "ShowStore");
		// Both sends are refused by name, so no ad removal and no bolts are given.
		Commands.Run("send StorePanel InAppPurchaseSuccess rainbowbots.noads");
		Commands.Run("send StorePanel AwardBolts");
		Assert.False(InventoryManager.Instance.HasNoAds());
		Assert.Equal(bolts, Bolts);
	}

	[Fact]
	public void KeychainValuesSavedOnQuitAreThereAtTheNextStart()
	{
		StartGame();
		KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, "ZAPPY");
		KeychainPrefs.SetInt(DataKeys.USER_WINSARENA_KEY, 7);
		// Escape opens the quit confirmation, and Yes then quits the game.
		Engine.PressKey(KeyCode.Escape);
		Step();
		Send("DialogueDisplayPanel", "YesToMessage");
		Assert.True(Engine.Quitting);

		NewProcess();
		base.StartGame();
		Send("MainMenuPanel", "ShowProfileEdit");
		Assert.Equal("ZAPPY", ProfileEditPanel.Instance.playerName.text);
		Assert.Equal("7", ProfileEditPanel.Instance.arenaWins.text);
	}

	// A Funderdome player whose daily reward is due: the main menu offers it with BATTLE at the start, once.
	[Fact]
	public void DueDailyRewardIsOfferedOnceWithABattleButton()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, GameConstants.arenaUnlockLevel);
		// The reward was last collected 30 hours ago, which the test takes as due.
		KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, System.DateTime.Now.AddHours(-30).ToString());
		StartGame();
		Assert.True(DailyRewardPanel.Instance.IsShowing());
		Click("DailyRewardPanel/buttons/goToArenaButton");
		Assert.False(DailyRewardPanel.Instance.IsShowing());
		Assert.True(ArenaModePanel.Instance.IsShowing());

		// Escape returns from the Funderdome to the menu, and the reward is not offered a second
		// time.
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.True(MainMenuPanel.Instance.IsShowing());
		Assert.False(DailyRewardPanel.Instance.IsShowing());
	}

	[Fact]
	public void EditedDeckIsReadBackAndAnUneditedOneComesFromTheShippedDecks()
	{
		StartGame();
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		DeckEditor.PlayerOwns("Hipster"); // an ownership query leaves the open deck open
		DeckEditor.AddCardToDeck("Love Bot");
		DeckEditor.SaveDeckChanges();
		// A deck the game doesn't ship starts empty; then decks held in memory, saved while another one is open.
		DeckEditor.LoadDeck("Custom");
		DeckEditor.AddCardToDeck("TV Bot");
		DeckEditor.SaveDeckChanges();
		RawDeck collection = DeckEditor.FetchPersistantDeck("PlayerCollection");
		collection.cardsInDeck.Add(new RawDeckCard("Hipster", 1));
		DeckEditor.ReplaceDeck(collection);
		RawDeck spare = DeckEditor.FetchPersistantDeck("Spare");
		spare.cardsInDeck.Add(new RawDeckCard("Hipster", 1));
		DeckEditor.ReplaceDeck(spare);
		// NewProcess drops the cache and its dirty flag, so unsaved keys would be lost without
		// this save.
		KeychainPrefs.Save();

		NewProcess();
		base.StartGame();
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		// One Love Bot was added, giving 26 cards and 3 Love Bots, so the shipped deck held 25
		// cards and two Love Bots.
		Assert.Equal(26, DeckEditor.GetCurrentlyLoadedDeckSize());
		Assert.Equal(3, DeckEditor.GetCountOfCardInCurrentDeck("Love Bot"));
		DeckEditor.LoadDeck("Custom");
		Assert.Equal(1, DeckEditor.GetCountOfCardInCurrentDeck("TV Bot"));
		DeckEditor.LoadDeck("PlayerCollection");
		Assert.Equal(1, DeckEditor.GetCountOfCardInCurrentDeck("Hipster"));
		DeckEditor.LoadDeck("Spare");
		Assert.Equal(1, DeckEditor.GetCountOfCardInCurrentDeck("Hipster"));
		DeckEditor.LoadDeck("Starter_Boost");
		// This deck was never edited, so its 25 cards come from the shipped decks.
		Assert.Equal(25, DeckEditor.GetCurrentlyLoadedDeckSize());
	}
}
