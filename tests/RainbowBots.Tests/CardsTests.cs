// Cards, combos and packs through the screens: the deck editor's rules, a combo researched and completed, a pack
// bought in the store, the archive's unknown cards.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game with StartGame, drives it with Send, Click, Tap, RunFor and Step, and
/// ends by asserting that Engine.Exceptions is empty, so any exception logged during the scenario
/// fails the test.
/// </summary>
public class CardsTests : GameTest
{
	// The game from its start (splash screen, then MainGame), for a player past the tutorial.
	new void StartGame()
	{
		// These keys are written before base.StartGame so the game starts already holding them.
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		KeychainPrefs.SetString(DataKeys.TUTORIAL_CARD, "Hipster");
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_RESEARCHING, 1);
		base.StartGame();
		// Exceptions from startup are cleared here, so the closing Assert.Empty(Engine.Exceptions)
		// of each test counts only what the scenario itself raised.
		Engine.Exceptions.Clear();
	}

	// A tap on the first card of that name in a card list
	static void Tap(CardAddControl list, string cardName)
	{
		// First throws InvalidOperationException when no card of that name is listed, so a missing
		// card fails the test at this point; SendMessage calls OnClick on that card's components,
		// as a tap would.
		list.GetCardContainerList().First(c => c.name == cardName).SendMessage("OnClick");
	}

	static int Count(RawDeck deck, string cardName)
	{
		// Counts every copy of the name, so duplicates in the deck each add one.
		return deck.cardsInDeck.Count(c => c.cardName == cardName);
	}

	static string MessageTitle()
	{
		return DialogueDisplayPanel.Instance.msgTitle.text;
	}

	[Fact]
	public void DeckEditorSavesBothDecksAndKeepsTheDeckRules()
	{
		StartGame();
		DeckEditor.AddCardToPlayerCollection("Love Bot");
		DeckEditor.AddCardToPlayerCollection("Love Bot");
		Send("MainMenuPanel", "ShowDeckEditor");
		RunFor(1.2f);
		InGameDeckEditorPanel editor = InGameDeckEditorPanel.Instance;

		// In the deck view a tap on Build Bot is expected to bring up the DECK SIZE message and
		// not to change the deck; the message is dismissed before going on.
		Tap(editor.deckAddControl, "Build Bot");
		Assert.Equal("DECK SIZE", MessageTitle());
		Send("DialogueDisplayPanel", "DoneViewingMessage");

		Click("InGameDeckEditorPanel/views/collectionButton");
		Tap(editor.collectionAddControl, "Love Bot");
		RunFor(1.2f);
		// Two Love Bots were added to the collection and one was moved, so the saved deck holds 26
		// cards with three Love Bots, and one copy stays in the collection.
		Assert.Equal(26, SavedDeck("BaseUserDeck").cardsInDeck.Count);
		Assert.Equal(3, Count(SavedDeck("BaseUserDeck"), "Love Bot"));
		Assert.Equal(1, Count(SavedDeck("PlayerCollection"), "Love Bot"));
		Assert.Equal("26", editor.deckCount.text);

		// The remaining collection copy would be a fourth Love Bot, so the tap is refused with
		// LIMIT REACHED and the saved deck keeps three.
		Tap(editor.collectionAddControl, "Love Bot");
		Assert.Equal("LIMIT REACHED!", MessageTitle());
		Assert.Equal(3, Count(SavedDeck("BaseUserDeck"), "Love Bot"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CollectionViewShowsOnlyTheCollectionAndItsCardMovesIntoTheDeck()
	{
		StartGame();
		DeckEditor.AddCardToPlayerCollection("Hipster");
		Send("MainMenuPanel", "ShowDeckEditor");
		RunFor(1.2f);
		InGameDeckEditorPanel editor = InGameDeckEditorPanel.Instance;
		Click("InGameDeckEditorPanel/views/collectionButton");
		// Switching to the collection view hides the deck list and shows the collection list.
		Assert.False(editor.deckAddControl.gameObject.activeInHierarchy);
		Assert.True(editor.collectionAddControl.gameObject.activeInHierarchy);

		// A click by hierarchy path on the only Hipster moves it, so the deck gains one copy and
		// the saved collection ends empty.
		Click("InGameDeckEditorPanel/views/collectionAddControl/Hipster");
		RunFor(1.2f);
		Assert.Equal(1, Count(SavedDeck("BaseUserDeck"), "Hipster"));
		Assert.Empty(SavedDeck("PlayerCollection").cardsInDeck);
		Click("InGameDeckEditorPanel/views/deckButton");
		Assert.True(editor.deckAddControl.gameObject.activeInHierarchy);
		Assert.Contains(editor.deckAddControl.GetCardContainerList(), c => c.name == "Hipster");
		Assert.Empty(Engine.Exceptions);
	}

	// The research screen for the first slot
	void OpenResearch()
	{
		Send("MainMenuPanel", "ShowComboResearch");
		Send("GaragePanel", "ShowResearch");
		Send("ComboResearchPanel/comboBtn0", "OnClick");
		RunFor(1.2f);
	}

	[Fact]
	public void ComboResearchedAndCompletedBecomesKnown()
	{
		StartGame();
		// One bolt is added before the research starts; after the finish-now purchase the test
		// expects the balance to be zero.
		InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Earned, 1);
		OpenResearch();
		Tap(ResearchSelectPanel.Instance.cardViewAddControl, "Love Bot");
		Tap(ResearchSelectPanel.Instance.cardViewAddControl, "TV Bot");
		Send("ResearchSelectPanel", "StartResearch");
		Assert.True(ComboManager.Instance.ComboResearching("TV Bot", "Love Bot"));
		Assert.False(ComboManager.Instance.ComboKnown("TV Bot", "Love Bot"));

		// A tap on the slot of a running research opens the finish-now dialog; its button then
		// asks for confirmation, which YesToMessage answers.
		Send("ComboResearchPanel/comboBtn0", "OnClick");
		Step();
		Assert.StartsWith("FINISH NOW FOR ", DialogueDisplayPanel.Instance.comboCompletePurchaseMessage.GetComponent<ComboRevealDialog>().button.GetComponent<UILabel>().text);
		Send("DialogueDisplayPanel/comboDialogs/comboCompletePurchaseMessage/button", "OnClick");
		Send("DialogueDisplayPanel", "YesToMessage");
		RunFor(1f);
		Assert.True(ComboManager.Instance.ComboKnown("TV Bot", "Love Bot"));
		Assert.Equal(0, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts));
		Assert.Empty(Engine.Exceptions);
	}

	// 40 minutes into a 6-hour research, its slot and its finish-now dialog count down from 5:19:59.
	[Fact]
	public void ResearchCountdownShowsTheWholeHoursLeft()
	{
		StartGame();
		OpenResearch();
		Tap(ResearchSelectPanel.Instance.cardViewAddControl, "Build Bot");
		Tap(ResearchSelectPanel.Instance.cardViewAddControl, "Hot Bot");
		Send("ResearchSelectPanel", "StartResearch");
		// Six hours minus 40 minutes is 5:20:00, so once any further second has passed the text
		// reads 05:19:xx; only that prefix is checked. The dialog is expected to give the
		// finish-now cost at this point as 5.
		Step(40 * 60);
		Assert.StartsWith("05:19:", ComboResearchPanel.Instance.comboBtns[0].comboTime.text);

		Send("ComboResearchPanel/comboBtn0", "OnClick");
		Step();
		ComboRevealDialog dialog = DialogueDisplayPanel.Instance.comboCompletePurchaseMessage.GetComponent<ComboRevealDialog>();
		Assert.StartsWith("05:19:", dialog.timerTxt.text);
		Assert.Equal("FINISH NOW FOR 5", dialog.costTxt.text);
		Assert.Empty(Engine.Exceptions);
	}

	// A locked slot's tap lands on its lock, which tells the level it opens at; an open slot's card list closes by its X.
	[Fact]
	public void LockedResearchSlotTellsItsLevelAndTheCardListClosesByItsX()
	{
		StartGame();
		Send("MainMenuPanel", "ShowComboResearch");
		Send("GaragePanel", "ShowResearch");
		// Slot 1 is locked for this player, so the click must not open the card list.
		Click("ComboResearchPanel/comboBtn1");
		Assert.Equal("YOU MUST BE LEVEL 4 TO UNLOCK THIS RESEARCH TAB!", DialogueDisplayPanel.Instance.msgBody.text);
		Assert.False(ResearchSelectPanel.Instance.IsShowing());

		// The lock message is dismissed first, so the next click reaches slot 0.
		Click("DialogueDisplayPanel/dialogs/okMessage/okMessageButton");
		Click("ComboResearchPanel/comboBtn0");
		RunFor(1.2f);
		Assert.True(ResearchSelectPanel.Instance.IsShowing());
		Click("ResearchSelectPanel/xButton");
		Assert.False(ResearchSelectPanel.Instance.IsShowing());
		Assert.True(ComboResearchPanel.Instance.IsShowing());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PairWithoutComboIsMarkedNoCombo()
	{
		StartGame();
		OpenResearch();
		CardAddControl cards = ResearchSelectPanel.Instance.cardViewAddControl;
		Tap(cards, "Love Bot");
		// Tapping the second card of a pair that has no combo is enough: the NO COMBO message
		// appears, the pair counts as researching without StartResearch, and the second card shows
		// the no-combo banner.
		Tap(cards, "Build Bot");
		Assert.Equal("NO COMBO", MessageTitle());
		Assert.True(ComboManager.Instance.ComboResearching("Build Bot", "Love Bot"));
		Assert.False(ComboManager.Instance.ComboKnown("Build Bot", "Love Bot"));
		GameCard buildBot = cards.GetCardContainerList().First(c => c.name == "Build Bot").GetComponent<CardDeckEditContainer>().gameCard;
		Assert.True(buildBot.cardObj.noComboBanner.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PackBoughtWithNutsJoinsTheCollection()
	{
		StartGame();
		SimpleStoreItem pack = new GameObject("pack").AddComponent<SimpleStoreItem>();
		pack.costType = CurrencyType.Nuts;
		// The cost is set 50 above the current nuts balance, so the first purchase fails with NEED
		// MORE NUTS and saves no collection. Awarding exactly 50 then makes the balance equal the
		// cost, which is why the test later expects zero nuts.
		pack.costAmnt = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts) + 50;
		pack.awardType = StoreItemAwardType.Basic_Pack;
		pack.itemTitle = "Card pack";
		pack.purchaseDescription = "Four cards";
		Send("MainMenuPanel", "ShowStore");

		StorePanel.Instance.StoreButtonClicked(pack);
		Assert.Equal("NEED MORE NUTS", MessageTitle());
		Assert.Null(SavedDeck("PlayerCollection"));

		Send("DialogueDisplayPanel", "DoneViewingMessage");
		InventoryManager.Instance.AwardCurrency(CurrencyType.Nuts, CurrencyAwardType.Earned, 50);
		StorePanel.Instance.StoreButtonClicked(pack);
		Send("DialogueDisplayPanel", "YesToMessage");
		RunFor(3f);
		// Both sides are sorted by name, so the four cards shown on the reward screen must match
		// the saved collection copy for copy. The collection was null before the purchase, so it
		// holds only the cards from the pack.
		string[] shown = RewardPanel.Instance.packRewardScreen.cards.Select(c => c.GetComponent<GameCard>().cardName).OrderBy(n => n).ToArray();
		Assert.Equal(4, shown.Length);
		Assert.Equal(shown, SavedDeck("PlayerCollection").cardsInDeck.Select(c => c.cardName).OrderBy(n => n));
		Assert.Equal(0, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ArchiveShowsUndiscoveredCardsAsUnknown()
	{
		StartGame();
		DeckEditor.AddCardToPlayerCollection("Hipster");
		Send("MainMenuPanel", "ShowArchive");
		RunFor(1.2f);
		CardAddControl archive = ArchivePanel.Instance.deckAddControl;
		// Hipster is in the collection and Prism Queen is expected never to have been found, so
		// only Hipster shows its card front.
		GameCard hipster = archive.GetCardContainerList().First(c => c.name == "Hipster").GetComponent<CardDeckEditContainer>().gameCard;
		GameCard queen = archive.GetCardContainerList().First(c => c.name == "Prism Queen").GetComponent<CardDeckEditContainer>().gameCard;
		Assert.True(hipster.cardObj.front.activeSelf);
		Assert.False(queen.cardObj.front.activeSelf);

		Tap(archive, "Hipster");
		Assert.True(CardEnchantPanel.Instance.IsShowing());
		// When opened from the archive, the card panel offers neither buying nor selling.
		Assert.False(CardEnchantPanel.Instance.buttonBuy.activeInHierarchy);
		Assert.False(CardEnchantPanel.Instance.buttonSell.activeInHierarchy);
		// Escape closes the card panel after one Step and leaves the archive showing.
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.False(CardEnchantPanel.Instance.IsShowing());
		Assert.True(ArchivePanel.Instance.IsShowing());

		// An undiscovered card does not open the card panel; it gives the UNKNOWN CARD message.
		Tap(archive, "Prism Queen");
		Assert.Equal("UNKNOWN CARD", MessageTitle());
		Assert.Empty(Engine.Exceptions);
	}
}
