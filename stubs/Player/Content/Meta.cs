// Stand-in for what the MainGame scene file holds for the meta screens, in their plainest working form:
//   - DailyRewardPanel: five reward boxes (toggle look, frame, nut or bolt icon, amount, day, check mark), its OK,
//     BATTLE and X buttons (under a holder, so the panel's Show leaves BATTLE and X to DisplayWithBattleButton);
//   - RewardPanel's currency view (icon, amount, CONTINUE), under a holder: shown when asked for, not with a pack;
//   - ProfileEditPanel: the name is a text field (submit -> PlayerNameChanged), buttons to the avatar and power screens
//     and X; UserAvatarSelectionPanel: one AvatarButtonControl per selectable texture (Content/Match.cs), and X;
//     ComboPowerSelectionPanel: RED, BLUE, GREEN and X;
//   - OptionsPanel: the toggles (music, sound, push notes, tutorial, Google Play; each shows "on" at load), support,
//     video, X and the LanguageButton, its flag a texture widget drawing the flag material (the six flags are blank
//     placeholders named after their language);
//   - StorePanel: its three pages under a holder (main: CARDS, BOLTS, NO ADS / owned, RESTORE; cards: two packs for
//     nuts, two for bolts; bolts: three bolt packs and no-ads for real money), one anchor per store item, and X;
//     lastPack stays None (set by the first purchase);
//   - in Splash, a DialogueDisplayPanel with the same dialogs, hidden: the cloud check at the start (GameServicesManager)
//     asks "A newer save game has been found" while the splash waits, before MainGame is loaded.
using UnityEngine;

public static partial class Scenes
{
	static partial void Meta(SceneContent scene)
	{
		if (scene.Name == Splash)
		{
			DialogueDisplayPanel splashDialogue = (DialogueDisplayPanel)scene.Add(typeof(DialogueDisplayPanel));
			ShellDialogs(scene, splashDialogue);
			ComboDialogs(scene, splashDialogue);
			Engine.AfterWiring(() =>
			{
				for (int i = 0; i < splashDialogue.transform.childCount; i++)
					splashDialogue.transform.GetChild(i).gameObject.SetActive(false);
			});
			return;
		}
		if (scene.Name != MainGame)
			return;

		DailyRewardPanel daily = scene.Get<DailyRewardPanel>();
		int days = 5;
		daily.rewardBoxes = new ToggleButton[days];
		daily.frames = new UISlicedSprite[days];
		daily.rewards = new UISprite[days];
		daily.amounts = new UILabel[days];
		daily.days = new UILabel[days];
		daily.checks = new GameObject[days];
		for (int i = 0; i < days; i++)
		{
			GameObject box = scene.Child(daily.gameObject, "rewardBox" + (i + 1));
			daily.rewardBoxes[i] = MetaToggle(scene, box, false);
			daily.frames[i] = scene.Child(box, "frame").AddComponent<UISlicedSprite>();
			daily.frames[i].spriteName = "Dialog_frame";
			daily.rewards[i] = Sprite(scene, box, "reward", i < 4 ? "Nut" : "Bolt");
			daily.amounts[i] = Label(scene, box, "amount", i < 4 ? (DailyRewardPanel.baseReward * (i + 1)).ToString() : "1");
			daily.days[i] = Label(scene, box, "day", "DAY " + (i + 1));
			daily.checks[i] = Hidden(Sprite(scene, box, "check", "Icon_check").gameObject);
		}
		GameObject dailyButtons = scene.Child(daily.gameObject, "buttons");
		daily.okayButton = LabelButton(scene, dailyButtons, "okayButton", "OK", daily.gameObject, "DoneViewingReward").gameObject;
		daily.goToArenaButton = Hidden(LabelButton(scene, dailyButtons, "goToArenaButton", "BATTLE", daily.gameObject, "GoToArena").gameObject);
		daily.exitXButton = Hidden(LabelButton(scene, dailyButtons, "exitXButton", "X", daily.gameObject, "DoneViewingReward").gameObject);

		RewardPanel reward = scene.Get<RewardPanel>();
		GameObject views = scene.Child(reward.gameObject, "views");
		CurrencyRewardView currency = reward.currencyRewardScreen = Hidden(scene.Child(views, "currencyRewardScreen")).AddComponent<CurrencyRewardView>();
		currency.icon = Sprite(scene, currency.gameObject, "icon", "Nut");
		currency.label = Label(scene, currency.gameObject, "label", "");
		LabelButton(scene, currency.gameObject, "continueBtn", "CONTINUE", reward.gameObject, "DoneViewingReward");

		ProfileEditPanel profile = scene.Get<ProfileEditPanel>();
		profile.playerName = Label(scene, profile.gameObject, "playerName", "");
		UIInput nameInput = profile.playerName.gameObject.AddComponent<UIInput>();
		nameInput.label = profile.playerName;
		nameInput.eventReceiver = profile.gameObject;
		nameInput.functionName = "PlayerNameChanged";
		LabelButton(scene, profile.gameObject, "avatarButton", "EDIT AVATAR", profile.gameObject, "EditUserImage");
		LabelButton(scene, profile.gameObject, "powerButton", "CHANGE POWER", profile.gameObject, "EditPlayerRainbowColor");
		LabelButton(scene, profile.gameObject, "closeButton", "X", profile.gameObject, "CloseProfile");

		UserAvatarSelectionPanel avatars = scene.Get<UserAvatarSelectionPanel>();
		avatars.buttonControls = new AvatarButtonControl[avatars.selectableTextures.Length];
		for (int i = 0; i < avatars.buttonControls.Length; i++)
		{
			UIButton button = LabelButton(scene, avatars.gameObject, "avatar" + i, "", null, "AvatarButtonHit");
			AvatarButtonControl control = avatars.buttonControls[i] = button.gameObject.AddComponent<AvatarButtonControl>();
			control.hitTarget = avatars.gameObject;
			control.lockedLayer = Sprite(scene, button.gameObject, "lockedLayer", "Icon_lock");
			control.equipBanner = Hidden(Label(scene, button.gameObject, "equipBanner", "EQUIPPED").gameObject);
		}
		LabelButton(scene, avatars.gameObject, "closeButton", "X", avatars.gameObject, "OnCloseClicked");

		ComboPowerSelectionPanel powers = scene.Get<ComboPowerSelectionPanel>();
		powers.redBtn = LabelButton(scene, powers.gameObject, "redBtn", "RED", powers.gameObject, "RedBtnHit");
		powers.blueBtn = LabelButton(scene, powers.gameObject, "blueBtn", "BLUE", powers.gameObject, "BlueBtnHit");
		powers.greenBtn = LabelButton(scene, powers.gameObject, "greenBtn", "GREEN", powers.gameObject, "GreenBtnHit");
		powers.xButton = LabelButton(scene, powers.gameObject, "xButton", "X", powers.gameObject, "ClosePowerSelection").gameObject;

		OptionsPanel options = scene.Get<OptionsPanel>();
		GameObject o = options.gameObject;
		options.musicToggle = MetaToggle(scene, LabelButton(scene, o, "musicToggle", "MUSIC", o, "ToggleMusic").gameObject, true);
		options.soundFXToggle = MetaToggle(scene, LabelButton(scene, o, "soundFXToggle", "SOUND FX", o, "ToggleSoundFX").gameObject, true);
		options.pushNotesToggle = MetaToggle(scene, LabelButton(scene, o, "pushNotesToggle", "PUSH NOTES", o, "TogglePushNotes").gameObject, true);
		options.tutorialToggle = MetaToggle(scene, LabelButton(scene, o, "tutorialToggle", "TUTORIAL", o, "ToggleTutorial").gameObject, true);
		options.googlePlayToggle = MetaToggle(scene, LabelButton(scene, o, "googlePlayToggle", "GOOGLE PLAY", o, "ToggleGooglePlay").gameObject, true);
		LabelButton(scene, o, "supportButton", "SUPPORT", o, "SupportClicked");
		LabelButton(scene, o, "videoButton", "VIDEO", o, "VideoClicked");
		LabelButton(scene, o, "closeButton", "X", o, "CloseOptions");
		LanguageButton language = LabelButton(scene, o, "languageButton", "LANGUAGE", null, "Click").gameObject.AddComponent<LanguageButton>();
		UITexture flag = scene.Child(language.gameObject, "flag").AddComponent<UITexture>();
		Engine.AfterWiring(() => flag.material = language.flagMat);
		language.englishTexture = MetaFlag("English");
		language.frenchTexture = MetaFlag("French");
		language.germanTexture = MetaFlag("German");
		language.russianTexture = MetaFlag("Russian");
		language.spanishTexture = MetaFlag("Spanish");
		language.chineseTexture = MetaFlag("Chinese");

		MetaStore(scene, scene.Get<StorePanel>());
	}

	static void MetaStore(SceneContent scene, StorePanel store)
	{
		GameObject s = store.gameObject;
		GameObject pages = scene.Child(s, "pages");
		store.mainButtons = scene.Child(pages, "mainButtons");
		store.cardsButtons = Hidden(scene.Child(pages, "cardsButtons"));
		store.boltsButtons = Hidden(scene.Child(pages, "boltsButtons"));
		LabelButton(scene, store.mainButtons, "cardsButton", "CARDS", s, "CardsHit");
		LabelButton(scene, store.mainButtons, "boltsButton", "BOLTS", s, "BoltsHit");
		store.noAdsActive = LabelButton(scene, store.mainButtons, "noAdsButton", "NO ADS", s, "NoAdsHit").gameObject;
		store.noAdsInactive = Label(scene, store.mainButtons, "noAdsOwned", "NO ADS OWNED").gameObject;
		store.restoreButton = LabelButton(scene, store.mainButtons, "restoreButton", "RESTORE", s, "DoPurchaseRestore").gameObject;
		LabelButton(scene, s, "backButton", "X", s, "BackHit");

		GameObject items = scene.Child(s, "storeItems");
		store.storeItems = new[]
		{
			MetaItem(scene, items, "BASIC PACK", "FOUR RANDOM CARDS", CurrencyType.Nuts, 100, StoreItemAwardType.Basic_Pack),
			MetaItem(scene, items, "UNCOMMON PACK", "FOUR CARDS, AT LEAST ONE UNCOMMON", CurrencyType.Nuts, 250, StoreItemAwardType.Uncommon_Pack),
			MetaItem(scene, items, "RARE PACK", "FOUR CARDS, AT LEAST ONE RARE", CurrencyType.Bolts, 5, StoreItemAwardType.Rare_Pack),
			MetaItem(scene, items, "EPIC PACK", "FOUR CARDS, AT LEAST ONE EPIC", CurrencyType.Bolts, 15, StoreItemAwardType.Epic_Pack),
			MetaItem(scene, items, "SMALL BOLT PACK", "10 BOLTS", CurrencyType.RealMoney, 0.99f, StoreItemAwardType.SmallBoltPack, 10, "rainbowbots.bolts.small"),
			MetaItem(scene, items, "MEDIUM BOLT PACK", "30 BOLTS", CurrencyType.RealMoney, 2.99f, StoreItemAwardType.MediumBoltPack, 30, "rainbowbots.bolts.medium"),
			MetaItem(scene, items, "LARGE BOLT PACK", "80 BOLTS", CurrencyType.RealMoney, 6.99f, StoreItemAwardType.LargeBoltPack, 80, "rainbowbots.bolts.large"),
			MetaItem(scene, items, "NO ADS", "NO MORE ADS BETWEEN MATCHES", CurrencyType.RealMoney, 1.99f, StoreItemAwardType.No_Ads, 0, "rainbowbots.noads")
		};
		store.noAdsItem = store.storeItems[7];
		store.storeItemAnchors = new Transform[store.storeItems.Length];
		for (int i = 0; i < store.storeItems.Length; i++)
			store.storeItemAnchors[i] = scene.Child(i < 4 ? store.cardsButtons : store.boltsButtons, "anchor" + i).transform;
		scene.None(store, "lastPack");
	}

	// A store item as the scene holds it; real-money items wait for their price from the store (needsSetup).
	static SimpleStoreItem MetaItem(SceneContent scene, GameObject parent, string title, string description, CurrencyType cost, float amount,
		StoreItemAwardType award, int bolts = 0, string productId = "")
	{
		SimpleStoreItem item = scene.Child(parent, title.Replace(" ", "")).AddComponent<SimpleStoreItem>();
		item.itemTitle = title;
		item.purchaseDescription = description;
		item.costType = cost;
		item.costAmnt = amount;
		item.awardType = award;
		item.awardCurrencyType = CurrencyType.Bolts;
		item.awardAmnt = bolts;
		item.googlePlayId = productId;
		item.needsSetup = cost == CurrencyType.RealMoney;
		return item;
	}

	// A flag of the language button: missing art, a blank texture named after its language.
	static Texture2D MetaFlag(string language)
	{
		return new Texture2D(2, 2) { name = language };
	}

	// A toggle's two looks, on or off at load.
	static ToggleButton MetaToggle(SceneContent scene, GameObject parent, bool on)
	{
		ToggleButton toggle = parent.AddComponent<ToggleButton>();
		toggle.onSprite = Sprite(scene, parent, "onSprite", "Toggle_on");
		toggle.offSprite = Sprite(scene, parent, "offSprite", "Toggle_off");
		Hidden((on ? toggle.offSprite : toggle.onSprite).gameObject);
		return toggle;
	}
}
