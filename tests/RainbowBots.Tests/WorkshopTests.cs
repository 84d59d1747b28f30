// The workshop and the end of a match: a card upgraded with chips and salvaged for them, the deck
// optimizer, every combo researched at once, and in a match the opening hand redrawn, the speed changed, a defeat's
// tip and a level-up on the end screen.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests end by asserting Engine.Exceptions is empty; StartAtLevel and StartMatch clear that
/// list after setup, so only later exceptions count.
/// </summary>
public class WorkshopTests : GameTest
{
	// The game from its start for a player past the tutorial, at the given level.
	void StartAtLevel(int level)
	{
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		StartGame();
		// Each pass adds exactly the XP still needed, so at one level per pass StartAtLevel(5)
		// from level 1 takes four passes.
		while (PlayerLevelManager.Instance.GetCurrentLevel() < level)
			PlayerLevelManager.Instance.GainExperience(PlayerLevelManager.Instance.GetRequiredXPtoLevelUp());
		Engine.Exceptions.Clear();
	}

	static int Chips
	{
		// Read on every access, so asserts see the balance after a purchase or sale.
		get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips); }
	}

	// The upgrade screen, opened from the main menu's workshop.
	void OpenUpgrade()
	{
		Send("MainMenuPanel", "ShowUpgrade");
		Click("GaragePanel/upgradeButton");
		RunFor(1.2f);
	}

	// A tap on a card of that deck in the upgrade screen's list.
	static void Tap(string deckName, string cardName)
	{
		// Matching the deck as well as the name picks the right copy of a card held in several
		// decks; First throws when none is listed.
		GameCard card = UpgradePanel.Instance.deckAddControl.GetComponentsInChildren<GameCard>().First(c => c.cardName == cardName && c.GetContainingDeck() == deckName);
		card.transform.parent.SendMessage("OnClick");
	}

	[Fact]
	public void CardIsUpgradedWithChips()
	{
		StartAtLevel(GameConstants.upgradeUnlockLevel);
		DeckEditor.LoadDeck("PlayerCollection");
		DeckEditor.AddCardToDeck("Art Bot", 5);
		DeckEditor.SaveDeckChanges();
		OpenUpgrade();
		Tap("PlayerCollection", "Art Bot");
		Assert.Equal("MAX", CardEnchantPanel.Instance.buyPrice.text);
		Click("CardEnchantPanel/xButton");
		RunFor(0.5f);

		Tap("BaseUserDeck", "Build Bot");
		Assert.True(CardEnchantPanel.Instance.buttonBuy.GetComponent<UIButton>().enabled);
		int cost = int.Parse(CardEnchantPanel.Instance.buyPrice.text);
		Click("CardEnchantPanel/controls/buttonBuy");
		Assert.Equal("SORRY", DialogueDisplayPanel.Instance.msgTitle.text);

		// Exactly the shown cost is awarded, so a completed purchase leaves the balance at 0.
		InventoryManager.Instance.AwardCurrency(CurrencyType.Chips, CurrencyAwardType.Earned, cost);
		Click("CardEnchantPanel/controls/buttonBuy");
		RunFor(2.5f);
		Assert.Equal(0, Chips);
		// Of the two Build Bot copies, one is now level 2 and one still level 1; sorting makes the
		// order irrelevant.
		Assert.Equal(new[] { 1, 2 }, SavedDeck("BaseUserDeck").cardsInDeck.Where(c => c.cardName == "Build Bot").Select(c => c.level).OrderBy(l => l));
		// deckCount shows the chip balance, here 0; the salvage tests see it match their totals
		// too.
		Assert.Equal("0", UpgradePanel.Instance.deckCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CardIsSalvagedForChipsButNotBelowTheDeckSize()
	{
		StartAtLevel(GameConstants.upgradeUnlockLevel);
		DeckEditor.AddCardToPlayerCollection("Art Bot");
		OpenUpgrade();
		Tap("BaseUserDeck", "Build Bot");
		Click("CardEnchantPanel/controls/buttonSell");
		// The main deck is at its minimum size, so a sale from it is refused and deck and balance
		// stay as they were.
		Assert.Equal("DECK SIZE", DialogueDisplayPanel.Instance.msgTitle.text);
		Assert.Equal(GameConstants.minDeckSize, DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName).cardsInDeck.Count);
		Assert.Equal(0, Chips);

		RunFor(1f);
		Tap("PlayerCollection", "Art Bot");
		int value = int.Parse(CardEnchantPanel.Instance.sellPrice.text);
		Click("CardEnchantPanel/controls/buttonSell");
		RunFor(4f);
		Assert.Equal(value, Chips);
		// The collection held only the one added Art Bot, so the sale leaves it empty.
		Assert.Empty(SavedDeck("PlayerCollection").cardsInDeck);
		Assert.Equal(value.ToString(), UpgradePanel.Instance.deckCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	// A quick sale counts every chip of the card on the counter, though at most ten fly to it.
	[Fact]
	public void QuickSaleCountsEveryChipOnTheCounter()
	{
		StartAtLevel(GameConstants.upgradeUnlockLevel);
		DeckEditor.LoadDeck("PlayerCollection");
		DeckEditor.AddCardToDeck("Art Bot", 4);
		DeckEditor.SaveDeckChanges();
		OpenUpgrade();
		// Once the quick-sell message is dismissed, a single tap sells the card; no confirmation
		// is clicked.
		Click("UpgradePanel/quickSellButton");
		Click("DialogueDisplayPanel/dialogs/okMessage/okMessageButton");
		Tap("PlayerCollection", "Art Bot");
		RunFor(6f);
		Assert.Equal(15, Chips);
		Assert.Equal("15", UpgradePanel.Instance.deckCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OptimizerAppliesAStrongerDeck()
	{
		StartAtLevel(1);
		DeckEditor.AddCardToPlayerCollection("Hipster");
		// Power and the two decks' card total are taken first: the result must be strictly
		// stronger with the same total, so cards only move.
		float power = ComboManager.Instance.GetUserDeckPower(DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName));
		int cards = DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName).cardsInDeck.Count + DeckEditor.FetchPersistantDeck("PlayerCollection").cardsInDeck.Count;
		Send("MainMenuPanel", "ShowDeckEditor");
		RunFor(1.2f);
		// as a build without verbose debugging has it
		GameConstants.VERBOSE_DEBUGGING = false;
		Click("InGameDeckEditorPanel/views/optimizeButton");
		RunFor(1.2f);
		// The flag is static, so it is set back before the apply step and the rest of the run.
		GameConstants.VERBOSE_DEBUGGING = true;
		Click("DeckOptimizerPanel/applyButton");
		RunFor(1.2f);

		Assert.Contains(SavedDeck("BaseUserDeck").cardsInDeck, c => c.cardName == "Hipster");
		Assert.DoesNotContain(SavedDeck("PlayerCollection").cardsInDeck, c => c.cardName == "Hipster");
		Assert.Equal(cards, SavedDeck("BaseUserDeck").cardsInDeck.Count + SavedDeck("PlayerCollection").cardsInDeck.Count);
		Assert.True(ComboManager.Instance.GetUserDeckPower(SavedDeck("BaseUserDeck")) > power);
		Assert.True(InGameDeckEditorPanel.Instance.IsShowing());
		Assert.False(DeckOptimizerPanel.Instance.IsShowing());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResearchAllMakesEveryComboKnown()
	{
		StartAtLevel(1);
		Send("MainMenuPanel", "ShowUpgrade");
		Click("GaragePanel/researchButton");
		Send("ComboResearchPanel", "ResearchAllClicked");
		Assert.Equal(ComboManager.Instance.GetTotalComboCount(), ComboManager.Instance.GetTotalDiscoveredComboCount());
	}

	// A match on the first district's first level, up to the opening hand.
	void StartMatch()
	{
		// Zero-based, so the first district opens; the wait ends once the hand is ready for play.
		MapPanel.Instance.WorldButtonHit(0);
		Step();
		Click("LevelSelectPanel/LevelInspector1/playButton");
		RunUntil(() => PlayerHandPanel.Instance.IsShowing() && PlayerHandPanel.Instance.readyToPlay);
		Engine.Exceptions.Clear();
	}

	[Fact]
	public void OpeningHandIsRedrawn()
	{
		StartAtLevel(1);
		StartMatch();
		// After the redraw each old transform equals null through Unity's ==, so every first-hand
		// card was destroyed, and a full hand is dealt again.
		Transform[] first = PlayerHandPanel.Instance.cards.ToArray();
		Click("PlayerHandPanel/drawPhase/keepHandChoice/redrawButton");
		RunUntil(() => PlayerHandPanel.Instance.readyToPlay);

		Assert.All(first, c => Assert.True(c == null));
		Assert.Equal(GameConstants.maxCardsInHand, PlayerHandPanel.Instance.cards.Count(c => c != null));
		Assert.Equal(GameConstants.maxCardsInHand, CurrentGameData.Instance.userData.deck.cardsInHand.Count);
		Assert.False(PlayerHandPanel.Instance.keepHandChoice.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MatchSpeedChangesAndSuperSpeedWaitsForLevel6()
	{
		// At level 5 super speed is refused and time scale stays at base speed, while fast speed
		// is allowed.
		StartAtLevel(5);
		StartMatch();
		Click("MainGameGUIPanel/menuButton");
		Assert.True(MainGameMenuPanel.Instance.speedLock.activeSelf);
		Click("MainGameMenuPanel/superSpeedButton");
		Assert.Equal("FEATURE LOCKED", DialogueDisplayPanel.Instance.msgTitle.text);
		Assert.Equal(GameConstants.baseSpeedTimeScale, Time.timeScale);

		Send("DialogueDisplayPanel", "DoneViewingMessage");
		Click("MainGameMenuPanel/fastSpeedButton");
		Assert.Equal(GameConstants.medSpeedTimeScale, Time.timeScale);

		// One level's XP reaches level 6 mid-match, and the next super speed tap works with the
		// menu still open.
		PlayerLevelManager.Instance.GainExperience(PlayerLevelManager.Instance.GetRequiredXPtoLevelUp());
		Click("MainGameMenuPanel/superSpeedButton");
		Assert.Equal(GameConstants.superSpeedTimeScale, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DefeatShowsOneTipWhoseButtonOpensItsScreen()
	{
		StartAtLevel(1);
		StartMatch();
		Click("MainGameGUIPanel/loseButton");
		SmartDefeatScreen tip = EndGamePanel.Instance.smartDefeatContainer;
		// The tip text fills in after the end screen shows; the extra 1.5 seconds lets the rest of
		// the screen finish first.
		RunUntil(() => tip.messageLabel.text != "");
		RunFor(1.5f);

		Assert.Equal("DEFEAT!", EndGamePanel.Instance.title.text);
		Assert.Equal("RESEARCH NEW COMBOS IN THE WORKSHOP!", tip.messageLabel.text);
		// Filtering the four tip messages by activeSelf and comparing with a one-item array proves
		// the research tip is the only one shown.
		Assert.Equal(new[] { tip.researchMessage }, new[] { tip.storeMessage, tip.upgradeMessage, tip.researchMessage, tip.powersMessage }.Where(m => m.activeSelf));
		Click("EndGamePanel/smartDefeatContainer/yesButton");
		Assert.True(ComboResearchPanel.Instance.IsShowing());
		Assert.False(EndGamePanel.Instance.IsShowing());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelUpIsShownAtTheEndOfAMatch()
	{
		StartAtLevel(1);
		StartMatch();
		// Winning from level 1 reaches level 2; the label shows XP against 20, and the reward
		// reads 5 bolts.
		Click("MainGameGUIPanel/winButton");
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);

		LevelupContainerEndGame levelUp = EndGamePanel.Instance.levelupContainer;
		Assert.Equal(2, PlayerLevelManager.Instance.GetCurrentLevel());
		Assert.Equal("LEVEL UP 2!", levelUp.playerLevel.text);
		Assert.Equal(PlayerLevelManager.Instance.GetCurrentXP() + "/20", levelUp.totalExpAmnt.text);
		Assert.Equal("YOU GOT 5 BOLTS!", levelUp.nextLevelUpRewardTitle.text);
		Assert.Empty(Engine.Exceptions);
	}
}
