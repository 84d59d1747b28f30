// Scene content for the cards (stands in for the card prefab and the card screens' parts of the MainGame scene file):
//   - InGameCardContainer's card prefab: GameCard with a UIPanel, its button (-> CardHit) and glow, and its CardObj:
//     front (rarity frame, art, name, attack and defense, activator cube), back, flash overlay, and the overlays,
//     banners and sashes, hidden until the screens show them;
//   - the card lists of the deck editor, archive, research, upgrade and optimizer screens: a UIGrid with the
//     CardAddControl (and its UIDraggablePanel), whose item prefab takes the click (UIButtonMessage -> GameCard.CardHit ->
//     CardDeckEditContainer.CardSelected, flagged for its screen); CardEnchantPanel's display card;
//   - the buttons of those screens: the deck editor's X and its two sides under a holder (hidden with the editor), one
//     shown at a time (the deck: its list, count, sort, COLLECTION and OPTIMIZE; the collection: its list, count, sort
//     and DECK, back to the deck), the archive's sort and X, research's START, the RETURN of its left and right card,
//     its sort and X; each sort label starts at A-Z, where its toggle's cycle starts;
//   - the research slots of ComboResearchPanel (three ComboResearchButtons; slots 2 and 3 locked below levels 4/8,
//     their lock a ResearchLockedButton that tells so and, while it shows, takes the slot's taps) and the combo dialogs
//     of DialogueDisplayPanel (ComboRevealDialog; the purchase's button says yes to the dialog and shows its price,
//     the reveal's OK closes it);
//   - RewardPanel's pack view: four card anchors, its continue button, and rebuy and done under the holder it shows
//     for a bought pack;
//   - the screen edges of those lists (wide: nothing scrolls here);
//   - the references the scene leaves empty: the research screen's chosen cards, the list items' card (set when filled),
//     the archive's debug target;
//   - CardContainer and ComboManager live across scenes from Splash (the cloud restore there writes to them); MainGame
//     holds them too, as in the editor, and its copies remove themselves when Splash's came along.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void Cards(SceneContent scene)
	{
		if (scene.Name != MainGame)
			return;
		scene.Add(typeof(CardContainer));
		scene.Add(typeof(ComboManager));
		scene.Get<InGameCardContainer>().cardPrefab = CardPrefab(scene);

		InGameDeckEditorPanel editor = scene.Get<InGameDeckEditorPanel>();
		GameObject e = editor.gameObject;
		GameObject deckItem = CardItem(scene, "DeckCardItem", c => { });
		editor.deckAddControl = CardList(scene, editor, "deckAddControl", deckItem, out editor.deckUIGrid);
		editor.collectionAddControl = CardList(scene, editor, "collectionAddControl", deckItem, out editor.collectionUIGrid);
		ScreenEdges(scene, editor, out editor.screenLeft, out editor.screenRight);
		editor.deckCount = Label(scene, e, "deckCount", "");
		editor.collectionCount = Label(scene, e, "collectionCount", "");
		editor.sortDeckDisplayLabel = SortButton(scene, editor, "sortDeckButton", "SORT A-Z", "SortDeckToggle", out editor.sortDeckLabel);
		editor.sortCollectionDisplayLabel = SortButton(scene, editor, "sortCollectionButton", "SORT A-Z", "SortCollectionToggle", out editor.sortCollectionLabel);
		editor.backButton = LabelButton(scene, e, "xButton", "X", e, "OnCloseClicked").gameObject;
		editor.deckEditDisplays = new[] { editor.deckAddControl.transform, editor.deckCount.transform, editor.sortDeckDisplayLabel.transform,
			LabelButton(scene, e, "collectionButton", "COLLECTION", e, "SwitchViewCollection").transform, LabelButton(scene, e, "optimizeButton", "OPTIMIZE", e, "OptimizeDeck").transform };
		editor.collectionEditDisplays = new[] { editor.collectionAddControl.transform, editor.collectionCount.transform, editor.sortCollectionDisplayLabel.transform,
			LabelButton(scene, e, "deckButton", "DECK", e, "SwitchViewDeck").transform };
		GameObject views = scene.Child(e, "views");
		foreach (Transform side in editor.deckEditDisplays.Concat(editor.collectionEditDisplays))
			side.SetParent(views.transform, false);

		ArchivePanel archive = scene.Get<ArchivePanel>();
		archive.deckAddControl = CardList(scene, archive, "deckAddControl", CardItem(scene, "ArchiveCardItem", c => c.inArchive = true), out archive.deckUIGrid);
		ScreenEdges(scene, archive, out archive.screenLeft, out archive.screenRight);
		scene.None(archive, "targetTrans");
		archive.SortDisplayLabel = SortButton(scene, archive, "sortButton", "SORT A-Z", "SortToggle", out archive.SortLabel);
		LabelButton(scene, archive.gameObject, "xButton", "X", archive.gameObject, "OnCloseClicked");

		ResearchSelectPanel research = scene.Get<ResearchSelectPanel>();
		research.cardViewAddControl = CardList(scene, research, "cardViewAddControl", CardItem(scene, "ResearchCardItem", c => c.inResearch = true), out research.cardViewGrid);
		ScreenEdges(scene, research, out research.cardLeftMax, out research.cardRightMax);
		scene.None(research, "leftCard", "rightCard", "primaryGameCard");
		research.startResearchBtn = LabelButton(scene, research.gameObject, "startResearchBtn", "START", research.gameObject, "StartResearch");
		LabelButton(scene, research.gameObject, "returnLeftButton", "RETURN", research.gameObject, "ReturnLeftCard");
		LabelButton(scene, research.gameObject, "returnRightButton", "RETURN", research.gameObject, "ReturnRightCard");
		LabelButton(scene, research.gameObject, "xButton", "X", research.gameObject, "OnCloseClicked");
		// its toggle never changes the display label, so that one just says SORT
		research.SortDisplayLabel = SortButton(scene, research, "sortButton", "SORT", "SortToggle", out research.SortLabel);

		UpgradePanel upgrade = scene.Get<UpgradePanel>();
		upgrade.deckAddControl = CardList(scene, upgrade, "deckAddControl", CardItem(scene, "UpgradeCardItem", c => c.inUpgrade = true), out upgrade.deckUIGrid);
		ScreenEdges(scene, upgrade, out upgrade.screenLeft, out upgrade.screenRight);

		DeckOptimizerPanel optimizer = scene.Get<DeckOptimizerPanel>();
		optimizer.deckAddControl = CardList(scene, optimizer, "deckAddControl", CardItem(scene, "OptimizerCardItem", c => c.inOptimize = true), out optimizer.deckUIGrid);

		CardEnchantPanel enchant = scene.Get<CardEnchantPanel>();
		enchant.cardDisplayAddControl = scene.Child(enchant.gameObject, "cardDisplayAddControl").AddComponent<CardDisplayAddControl>();
		GameObject displayItem = CardItem(scene, "DisplayCardItem", c => { });
		displayItem.GetComponent<UIButtonMessage>().functionName = "";
		enchant.cardDisplayAddControl.cardPrefab = displayItem;

		ComboResearchPanel researchPanel = scene.Get<ComboResearchPanel>();
		researchPanel.cardRarityOutlines = new[] { "Research_outline_bronze", "Research_outline_silver", "Research_outline_gold", "Research_outline_rainbow" };
		researchPanel.comboBtns = new ComboResearchButton[3];
		researchPanel.flashObject = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = scene.Child(researchPanel.gameObject, "comboBtn" + i);
			// Slot 0 never gets a cover, so its taps always go to ComboResearchButtonHit.
			scene.None(slot.AddComponent<CoveredSlot>(), "cover");
			researchPanel.comboBtns[i] = slot.AddComponent<ComboResearchButton>();
			researchPanel.comboBtns[i].comboResearchPanel = researchPanel.gameObject;
			researchPanel.comboBtns[i].comboBtn = i;
			researchPanel.comboBtns[i].noResearchObject = Label(scene, slot, "noResearchObject", "RESEARCH").gameObject;
			researchPanel.flashObject[i] = Hidden(scene.Child(slot, "flashObject"));
		}
		researchPanel.locks = new GameObject[2];
		researchPanel.lockLabels = new UILabel[2];
		for (int i = 0; i < 2; i++)
		{
			researchPanel.lockLabels[i] = Label(scene, researchPanel.comboBtns[i + 1].gameObject, "lockLabel", "LEVEL " + (i == 0 ? 4 : 8));
			// the lock over the slot takes its taps: ShowLockedResearchMessage names level 4 for 0, level 8 for 1
			researchPanel.locks[i] = Button(scene, researchPanel.comboBtns[i + 1].gameObject, "lock", null, "ResearchLockedButtonHit");
			researchPanel.comboBtns[i + 1].GetComponent<CoveredSlot>().cover = researchPanel.locks[i];
			researchPanel.locks[i].AddComponent<UISprite>().spriteName = "Icon_lock";
			ResearchLockedButton locked = researchPanel.locks[i].AddComponent<ResearchLockedButton>();
			locked.target = researchPanel.gameObject;
			locked.level = i;
		}

		DialogueDisplayPanel dialogue = scene.Get<DialogueDisplayPanel>();
		ComboDialogs(scene, dialogue);

		RewardPanel reward = scene.Get<RewardPanel>();
		PackRewardView packView = reward.packRewardScreen = scene.Child(reward.gameObject, "packRewardScreen").AddComponent<PackRewardView>();
		packView.cardAnchors = new Transform[4];
		for (int i = 0; i < 4; i++)
			packView.cardAnchors[i] = scene.Child(packView.gameObject, "cardAnchor" + i).transform;
		packView.continueBtn = LabelButton(scene, packView.gameObject, "continueBtn", "CONTINUE", reward.gameObject, "DoneViewingReward");
		packView.rebuyObject = scene.Child(packView.gameObject, "rebuyObject");
		packView.rebuyButtons = new[] { LabelButton(scene, packView.rebuyObject, "rebuyButton", "REBUY", reward.gameObject, "Rebuy"), LabelButton(scene, packView.rebuyObject, "doneButton", "DONE", reward.gameObject, "DoneViewingReward") };
	}

	static GameObject CardPrefab(SceneContent scene)
	{
		GameObject card = scene.Prefab("Card");
		GameCard gameCard = card.AddComponent<GameCard>();
		card.AddComponent<UIPanel>();
		gameCard.cardBtn = Button(scene, card, "cardBtn", card, "CardHit");
		gameCard.glowParticle = Hidden(scene.Child(card, "glowParticle"));

		CardObj obj = scene.Child(card, "cardObj").AddComponent<CardObj>();
		gameCard.cardObj = obj;
		GameObject front = obj.front = scene.Child(obj.gameObject, "front");
		obj.frontBG = Sprite(scene, front, "frontBG", "Card_frame_bronze");
		obj.img = scene.Child(front, "img").AddComponent<UITexture>();
		obj.nameLabel = Label(scene, front, "nameLabel", "");
		obj.atkObj = scene.Child(front, "atkObj").transform;
		obj.atkIconTrans = Sprite(scene, obj.atkObj.gameObject, "atkIconTrans", "Icon_attack").transform;
		obj.atk = Label(scene, obj.atkObj.gameObject, "atk", "0");
		obj.defObj = scene.Child(front, "defObj").transform;
		obj.defIconTrans = Sprite(scene, obj.defObj.gameObject, "defIconTrans", "Icon_shield").transform;
		obj.def = Label(scene, obj.defIconTrans.gameObject, "def", "0");
		obj.attackStartAnchor = scene.Child(front, "attackStartAnchor").transform;
		obj.activeObj = scene.Child(front, "activeObj").transform;
		obj.activLetter = Sprite(scene, obj.activeObj.gameObject, "activLetter", "cube_gray");
		obj.activLetter2 = Sprite(scene, obj.activeObj.gameObject, "activLetter2", "cube_gray");
		Hidden(obj.activLetter2.gameObject);
		obj.activeLetterCenter = scene.Child(obj.activeObj.gameObject, "activeLetterCenter").transform;
		obj.back = Hidden(scene.Child(obj.gameObject, "back"));
		obj.backBG = Sprite(scene, obj.back, "backBG", "Card_back");
		obj.whiteOverlay = Sprite(scene, obj.gameObject, "whiteOverlay", "Card_white");
		Hidden(obj.whiteOverlay.gameObject);

		obj.cardSelectedObj = Hidden(Sprite(scene, obj.gameObject, "cardSelectedObj", "Card_selected").gameObject);
		obj.noComboCardBlocker = Hidden(Button(scene, obj.gameObject, "noComboCardBlocker", card, "NoComboBlockerHit"));
		obj.researchComboBlocker = Hidden(Button(scene, obj.gameObject, "researchComboBlocker", card, "ResearchBlockerHit"));
		foreach (GameObject blocker in new[] { obj.noComboCardBlocker, obj.researchComboBlocker })
			blocker.AddComponent<UISprite>().spriteName = "Card_blocker";
		obj.isFinalFormOverLay = Hidden(Sprite(scene, obj.gameObject, "isFinalFormOverLay", "Card_prism_overlay").gameObject);
		obj.comboLearnedBanner = Hidden(Label(scene, obj.gameObject, "comboLearnedBanner", "LEARNED").gameObject);
		obj.researchingBanner = Hidden(Label(scene, obj.gameObject, "researchingBanner", "RESEARCHING").gameObject);
		obj.noComboBanner = Hidden(Label(scene, obj.gameObject, "noComboBanner", "NO COMBO").gameObject);
		obj.inDeckSashObj = Hidden(Label(scene, obj.gameObject, "inDeckSashObj", "IN DECK").gameObject);
		obj.newCardSash = Hidden(Label(scene, obj.gameObject, "newCardSash", "NEW!").gameObject);
		return card;
	}

	// The item a card list makes for each card: its click goes to the card (CardHit), which calls CardSelected here.
	static GameObject CardItem(SceneContent scene, string name, Action<CardDeckEditContainer> flag)
	{
		GameObject item = scene.Prefab(name);
		item.AddComponent<UIButtonMessage>().functionName = "CardHit";
		CardDeckEditContainer container = item.AddComponent<CardDeckEditContainer>();
		scene.None(container, "gameCard");
		flag(container);
		item.AddComponent<UIDragPanelContents>();
		// the edge colliders sit on the item itself: the lists take an item's first child for its card
		CardEdgeColliderControl edges = item.AddComponent<CardEdgeColliderControl>();
		edges.leftCollider = item.AddComponent<Collider>();
		edges.rightCollider = item.AddComponent<Collider>();
		return item;
	}

	static CardAddControl CardList(SceneContent scene, Component panel, string name, GameObject item, out UIGrid grid)
	{
		GameObject list = scene.Child(panel.gameObject, name);
		grid = list.AddComponent<UIGrid>();
		CardAddControl control = list.AddComponent<CardAddControl>();
		control.cardPrefab = item;
		control.draggablePanel = list.AddComponent<UIDraggablePanel>();
		return control;
	}

	// The edges past which a list hides its cards: nothing scrolls here, so the screen is as wide as the longest list.
	static void ScreenEdges(SceneContent scene, Component panel, out Transform left, out Transform right)
	{
		left = scene.Child(panel.gameObject, "screenLeft").transform;
		left.localPosition = new Vector3(-100f, 0f, 0f);
		right = scene.Child(panel.gameObject, "screenRight").transform;
		right.localPosition = new Vector3(100000f, 0f, 0f);
	}

	// A sort button: its label (the toggle writes "SORT " and the value there) over the label holding the value the toggle
	// cycles from.
	static UILabel SortButton(SceneContent scene, Component panel, string name, string text, string function, out UILabel value)
	{
		UILabel display = LabelButton(scene, panel.gameObject, name, text, panel.gameObject, function).GetComponent<UILabel>();
		value = Label(scene, display.gameObject, "sortLabel", "A-Z");
		return display;
	}

	// The combo dialogs, under a holder, so the panel's Show (which shows its children) leaves them hidden until asked
	// for: the reveal's button (OK) closes it, the purchase's says yes to it and shows its price (costTxt: FINISH NOW FOR n).
	static void ComboDialogs(SceneContent scene, DialogueDisplayPanel dialogue)
	{
		GameObject dialogs = scene.Child(dialogue.gameObject, "comboDialogs");
		dialogue.comboRevealMessage = ComboDialog(scene, dialogs, "comboRevealMessage", dialogue.gameObject, "CloseComboReveal").transform;
		ComboRevealDialog purchase = ComboDialog(scene, dialogs, "comboCompletePurchaseMessage", dialogue.gameObject, "YesToMessage");
		dialogue.comboCompletePurchaseMessage = purchase.transform;
		purchase.costTxt = purchase.button.GetComponent<UILabel>();
	}

	static ComboRevealDialog ComboDialog(SceneContent scene, GameObject holder, string name, GameObject dialogue, string function)
	{
		ComboRevealDialog dialog = Hidden(scene.Child(holder, name)).AddComponent<ComboRevealDialog>();
		dialog.button = LabelButton(scene, dialog.gameObject, "button", "OK", dialogue, function);
		return dialog;
	}

	static GameObject Button(SceneContent scene, GameObject parent, string name, GameObject target, string function)
	{
		GameObject button = scene.Child(parent, name);
		button.AddComponent<UIButton>();
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return button;
	}

	static UISprite Sprite(SceneContent scene, GameObject parent, string name, string spriteName)
	{
		UISprite sprite = scene.Child(parent, name).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	static UILabel Label(SceneContent scene, GameObject parent, string name, string text)
	{
		UILabel label = scene.Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}
}

// A research slot's touch: the lock lying over a locked slot takes it (NGUI's camera hits the topmost collider), so while
// the lock shows a click on the slot is the lock's; else it opens the slot (ComboResearchButtonHit).
public class CoveredSlot : MonoBehaviour
{
	public GameObject cover;

	void OnClick()
	{
		if (cover != null && cover.activeInHierarchy)
			cover.SendMessage("OnClick");
		else
			SendMessage("ComboResearchButtonHit");
	}
}
