// Matches as a player plays them: into a match from the level select (or the practice match offer), turns
// played by tapping cards and PLAY, to the end screen and out of it.
using System;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
	// A player past the tutorial, on the first district's level select.
	void OpenFirstDistrict()
	{
		// This is set before StartGame so the start reads it.
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		StartGame();
		MapPanel.Instance.WorldButtonHit(0);
		Step();
	}

	// A deck of three Build Bots and three Dance Bots, a combo the player knows: every hand holds it.
	void UseComboDeck()
	{
		ComboManager.Instance.SetComboKnown(4, 6);
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		// The deck is emptied first so it holds exactly these six cards, and the save writes them.
		DeckEditor.EmptyDeck();
		foreach (string card in new[] { "Build Bot", "Build Bot", "Build Bot", "Dance Bot", "Dance Bot", "Dance Bot" })
			DeckEditor.AddCardToDeck(card);
		DeckEditor.SaveDeckChanges();
	}

	bool HandReady()
	{
		// A showing hand is not enough: taps must wait until it is readyToPlay.
		return PlayerHandPanel.Instance.IsShowing() && PlayerHandPanel.Instance.readyToPlay;
	}

	// Cards to tap in the combo inspector: a partner it makes glow, the left-hand piece.
	GameCard Glowing()
	{
		// Array.Find gives null when no card glows, and the tap on it then throws.
		return Array.Find(ComboInspectionPanel.Instance.inspectedHandAnchor.GetComponentsInChildren<GameCard>(), c => c.glowParticle.activeSelf);
	}

	GameCard LeftPiece()
	{
		return ComboInspectionPanel.Instance.leftComboPieceAnchor.GetComponentInChildren<GameCard>();
	}

	// One turn as taps make it: KEEP if asked, the hand's first card, the given cards in the combo inspector, PLAY;
	// back when the next hand is ready or the match is over.
	void PlayTurn(params Func<GameCard>[] inspectorTaps)
	{
		RunUntil(HandReady);
		// The turn is read before any tap, so the wait below can tell the next hand from this one.
		int turn = CurrentGameData.Instance.gameData.currentTurn;
		if (PlayerHandPanel.Instance.keepHandChoice.activeSelf)
			PlayerHandPanel.Instance.keepHandChoice.transform.Find("keepButton").SendMessage("OnClick");
		// Hand slots can be null, so the first filled one is taken.
		Array.Find(PlayerHandPanel.Instance.cards, c => c != null).GetComponent<GameCard>().cardBtn.SendMessage("OnClick");
		foreach (Func<GameCard> card in inspectorTaps)
			card().cardBtn.SendMessage("OnClick");
		ComboInspectionPanel.Instance.playBtn.SendMessage("OnClick");
		// The match can end on this turn, so the end screen also ends the wait.
		RunUntil(() => EndGamePanel.Instance.IsShowing() || (HandReady() && CurrentGameData.Instance.gameData.currentTurn > turn));
	}

	// A level-5 player (AUTO shows) in a match with the combo deck, the first hand's first card tapped.
	void TapFirstCardAsALevel5Player()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, 5);
		OpenFirstDistrict();
		UseComboDeck();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(HandReady);
		if (PlayerHandPanel.Instance.keepHandChoice.activeSelf)
			Click("PlayerHandPanel/drawPhase/keepHandChoice/keepButton");
		Array.Find(PlayerHandPanel.Instance.cards, c => c != null).GetComponent<GameCard>().cardBtn.SendMessage("OnClick");
	}

	[Fact]
	public void AdventureLevelIsPlayedToVictory()
	{
		OpenFirstDistrict();
		OpponentDifficultyLevel opponent = LevelSelectPanel.Instance.levelContainers[0].levelMarkers[0].difficultyLevels[0];
		// With 1 HP the opponent falls quickly. The same object is read for coinReward below.
		opponent.startingHealth = 1;
		// Energy and nuts are read before PLAY. The match costs exactly one energy.
		int energy = SinglePlayerEnergyManager.Instance.GetCurrentEnergy();
		int nuts = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts);

		Click("LevelSelectPanel/LevelInspector1/playButton");
		// This loop has no limit of its own; a stalled turn fails on PlayTurn's RunUntil timeout
		// instead.
		while (!EndGamePanel.Instance.IsShowing())
			PlayTurn();

		Assert.Equal("VICTORY!", EndGamePanel.Instance.title.text);
		Assert.Equal(energy - 1, SinglePlayerEnergyManager.Instance.GetCurrentEnergy());
		Assert.Equal(nuts + opponent.coinReward, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts));
		// The key is the prefix, world 0, the infix and level 0: the first level's stars.
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + 0 + DataKeys.LEVELINFIX + 0));
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + 0));
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.USER_WINSSINGLEPLAYER_KEY));

		// The continue button appears a while after the title, so the test waits before clicking
		// it.
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		EndGamePanel.Instance.continueBtn.SendMessage("OnClick");
		Assert.True(LevelSelectPanel.Instance.IsShowing());
		Assert.False(EndGamePanel.Instance.IsShowing());
	}

	// A level not yet reached answers its PLAY with what unlocks it, and no match starts.
	[Fact]
	public void LockedLevelTellsWhatUnlocksIt()
	{
		OpenFirstDistrict();
		Click("LevelSelectPanel/LevelInspector2/playButton");

		Assert.Equal("LOCKED", DialogueDisplayPanel.Instance.msgTitle.text);
		Assert.Equal("DEFEAT HARD BODY TO UNLOCK PUMP JUMP.", DialogueDisplayPanel.Instance.msgBody.text);
		// PLAY on the locked level spent no energy.
		Assert.Equal(GameConstants.energyStartingValue, SinglePlayerEnergyManager.Instance.GetCurrentEnergy());
	}

	// The arrows show the next district once the last level of this one is beaten, and back; its locked arrow says why.
	[Fact]
	public void ArrowsMoveBetweenDistricts()
	{
		// The max level of 3 and one star on level index 2 together mark this district's last
		// level as beaten.
		KeychainPrefs.SetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + 0, 3);
		KeychainPrefs.SetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + 0 + DataKeys.LEVELINFIX + 2, 1);
		OpenFirstDistrict();

		Click("LevelSelectPanel/rightUnlocked");
		Assert.Equal("DISTRICT 2", LevelSelectPanel.Instance.sectorName.text);
		Assert.Equal("SCREW\nWELL", LevelSelectPanel.Instance.levelInspector[0].opponentName.text);
		Assert.True(LevelSelectPanel.Instance.levelInspector[1].transform.Find("lockedObj").gameObject.activeSelf);
		Click("LevelSelectPanel/rightLocked");
		Assert.Equal("DISTRICT LOCKED", DialogueDisplayPanel.Instance.msgTitle.text);

		Click("LevelSelectPanel/leftUnlocked");
		Assert.Equal("DISTRICT 1", LevelSelectPanel.Instance.sectorName.text);
		// Going back also stores district 1 (index 0) as the current world.
		Assert.Equal(0, KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD));
	}

	[Fact]
	public void ForfeitEndsTheMatchWithoutReward()
	{
		OpenFirstDistrict();
		int nuts = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts);
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(HandReady);

		MainGameGUIPanel.Instance.menuButton.SendMessage("OnClick");
		MainGameMenuPanel.Instance.transform.Find("quitButton").SendMessage("OnClick");
		// Yes answers the quit confirmation.
		DialogueDisplayPanel.Instance.YesToMessage();

		Assert.Equal("FORFEIT!", EndGamePanel.Instance.title.text);
		Assert.False(PlayerHandPanel.Instance.IsShowing());
		// Ten seconds pass so that any late reward would have arrived before the nuts are counted.
		RunFor(10f);
		Assert.Equal(nuts, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts));
		Assert.Equal(0, KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + 0 + DataKeys.LEVELINFIX + 0));
	}

	[Fact]
	public void ComboPlayedGainsAComboPoint()
	{
		OpenFirstDistrict();
		UseComboDeck();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		PlayTurn(Glowing);

		Assert.Equal(1, CurrentGameData.Instance.userData.currentComboPoints);
	}

	// From level 5 the combo inspector has AUTO: switched on, it picks the tapped card's partner itself.
	[Fact]
	public void AutoComboPicksThePartner()
	{
		TapFirstCardAsALevel5Player();
		// AUTO starts off, so no partner has been placed yet.
		Assert.Null(ComboInspectionPanel.Instance.rightComboPieceAnchor.GetComponentInChildren<GameCard>());

		Click("ComboInspectionPanel/views/autoButton");
		Assert.NotNull(ComboInspectionPanel.Instance.rightComboPieceAnchor.GetComponentInChildren<GameCard>());
		Assert.True(ComboInspectionPanel.Instance.autoOn.activeSelf);
		Click("ComboInspectionPanel/playBtn");
		RunUntil(() => CurrentGameData.Instance.userData.currentComboPoints == 1);
	}

	// The left-hand piece taken back, AUTO finds the right-hand card's partner and puts it on the left.
	[Fact]
	public void AutoComboPicksThePartnerOfTheRightHandCard()
	{
		TapFirstCardAsALevel5Player();
		Glowing().cardBtn.SendMessage("OnClick");
		// Tapping the left-hand piece takes it back out.
		LeftPiece().cardBtn.SendMessage("OnClick");
		Assert.Null(LeftPiece());

		Click("ComboInspectionPanel/views/autoButton");
		Assert.NotNull(LeftPiece());
		Click("ComboInspectionPanel/playBtn");
		RunUntil(() => CurrentGameData.Instance.userData.currentComboPoints == 1);
	}

	// The left-hand piece taken back, the right-hand one is played alone: the turn goes on.
	[Fact]
	public void RightHandCardPlayedAlone()
	{
		OpenFirstDistrict();
		UseComboDeck();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		PlayTurn(Glowing, LeftPiece);

		// Turn 2 is reached, so the match went on, but the lone card earned no combo point.
		Assert.Equal(2, CurrentGameData.Instance.gameData.currentTurn);
		Assert.Equal(0, CurrentGameData.Instance.userData.currentComboPoints);
	}

	// A deck that ran out goes back together with the hand and the discards; its record of the cards played goes
	// with the flags of which were discarded.
	[Fact]
	public void RunOutDeckIsReshuffledForTheNextTurn()
	{
		OpenFirstDistrict();
		UseComboDeck();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		// Two combo turns with a six-card deck run it out.
		PlayTurn(Glowing);
		PlayTurn(Glowing);

		Deck deck = CurrentGameData.Instance.userData.deck;
		Assert.Equal(3, CurrentGameData.Instance.gameData.currentTurn);
		// All 6 cards are back in the deck or the hand, so none remain in the discards.
		Assert.Equal(6, deck.cardsInDeck.Count + deck.cardsInHand.Count);
		Assert.Empty(deck.lastPlayed);
		Assert.Empty(deck.lastPlayedWasDiscard);
	}

	// Cards taken from the hand by name go one at a time: a second card of that name stays.
	[Fact]
	public void CardTakenByNameLeavesItsTwin()
	{
		OpenFirstDistrict();
		UseComboDeck();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(HandReady);

		PlayerHandPanel.Instance.RemoveCardFromHand("Build Bot");
		// Five cards dealt from three of each kind hold at least two Build Bots, so removing one
		// leaves 4 cards.
		Assert.Equal(4, Array.FindAll(PlayerHandPanel.Instance.cards, c => c != null).Length);
	}

	// A heal under a shield restores HP and leaves the shield as it was.
	[Fact]
	public void HealUnderAShieldRestoresHP()
	{
		OpenFirstDistrict();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(HandReady);
		PlayerData user = CurrentGameData.Instance.userData;
		PlayerInformationDisplay display = MainGameGUIPanel.Instance.userInfoDisplay;
		int hp = user.currentHP;

		// A damage of -2 is a heal. 5 damage, a 3-point shield, then +2 leaves hp - 3 with the
		// shield at 3.
		display.TakeDamage(5, user);
		display.CreateShield(3, user);
		display.TakeDamage(-2, user);
		// One second passes before the HP label is read.
		RunFor(1f);
		Assert.Equal(hp - 3, user.currentHP);
		Assert.Equal((hp - 3).ToString(), display.hpVal.text);
		Assert.Equal(3, user.currentShield);
	}

	[Fact]
	public void PracticeMatchEndsTheTutorial()
	{
		StartGame();
		Click("WorldSelectPanel/playButton");
		// Yes accepts the practice match offer.
		Click("DialogueDisplayPanel/dialogs/yesNoMessage/yesButton");
		RunUntil(() => MainGameGUIPanel.Instance.IsShowing());
		Click("MainGameGUIPanel/winButton");
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		EndGamePanel.Instance.continueBtn.SendMessage("OnClick");

		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.TUTORIAL_MATCH_FINISHED));
		Assert.Equal("PRACTICE COMPLETED", DialogueDisplayPanel.Instance.msgTitle.text);
		Assert.True(MainMenuPanel.Instance.IsShowing());
		Assert.False(TutorialPanel.Instance.isTutorialMatch);
	}
}
