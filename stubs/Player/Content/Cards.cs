// Scene content for the cards (stands in for the card prefab and the card screens' parts of the MainGame scene file):
//   - InGameCardContainer's card prefab: GameCard with a UIPanel, its button (-> CardHit) and glow, and its CardObj:
//     front (rarity frame, art, name, attack and defense, activator cube), back, flash overlay, and the overlays,
//     banners and sashes, hidden until the screens show them;
//   - the card lists of the deck editor, archive, research, upgrade and optimizer screens: a UIGrid with the
//     CardAddControl (and its UIDraggablePanel), whose item prefab takes the click (UIButtonMessage -> GameCard.CardHit ->
//     CardDeckEditContainer.CardSelected, flagged for its screen); CardEnchantPanel's display card;
//   - the research slots of ComboResearchPanel (three ComboResearchButtons; slots 2 and 3 locked below levels 4/8)
//     and the combo dialogs of DialogueDisplayPanel (ComboRevealDialog; the purchase's button says yes to the dialog,
//     the reveal's closes it);
//   - RewardPanel's pack view: four card anchors, its continue, rebuy and done buttons;
//   - the screen edges of those lists (wide: nothing scrolls here);
//   - the references the scene leaves empty: the research screen's chosen cards, the list items' card (set when filled),
//     the archive's debug target;
//   - CardContainer and ComboManager live across scenes from Splash (the cloud restore there writes to them); MainGame
//     holds them too, as in the editor, and its copies remove themselves when Splash's came along.
using System;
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
		GameObject deckItem = CardItem(scene, "DeckCardItem", c => { });
		editor.deckAddControl = CardList(scene, editor, "deckAddControl", deckItem, out editor.deckUIGrid);
		editor.collectionAddControl = CardList(scene, editor, "collectionAddControl", deckItem, out editor.collectionUIGrid);
		ScreenEdges(scene, editor, out editor.screenLeft, out editor.screenRight);

		ArchivePanel archive = scene.Get<ArchivePanel>();
		archive.deckAddControl = CardList(scene, archive, "deckAddControl", CardItem(scene, "ArchiveCardItem", c => c.inArchive = true), out archive.deckUIGrid);
		ScreenEdges(scene, archive, out archive.screenLeft, out archive.screenRight);
		scene.None(archive, "targetTrans");

		ResearchSelectPanel research = scene.Get<ResearchSelectPanel>();
		research.cardViewAddControl = CardList(scene, research, "cardViewAddControl", CardItem(scene, "ResearchCardItem", c => c.inResearch = true), out research.cardViewGrid);
		ScreenEdges(scene, research, out research.cardLeftMax, out research.cardRightMax);
		scene.None(research, "leftCard", "rightCard", "primaryGameCard");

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
			slot.AddComponent<UIButtonMessage>().functionName = "ComboResearchButtonHit";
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
			researchPanel.locks[i] = Sprite(scene, researchPanel.comboBtns[i + 1].gameObject, "lock", "Icon_lock").gameObject;
		}

		DialogueDisplayPanel dialogue = scene.Get<DialogueDisplayPanel>();
		GameObject dialogs = scene.Child(dialogue.gameObject, "comboDialogs");
		dialogue.comboRevealMessage = ComboDialog(scene, dialogs, "comboRevealMessage", dialogue.gameObject, "CloseComboReveal");
		dialogue.comboCompletePurchaseMessage = ComboDialog(scene, dialogs, "comboCompletePurchaseMessage", dialogue.gameObject, "YesToMessage");

		RewardPanel reward = scene.Get<RewardPanel>();
		PackRewardView packView = reward.packRewardScreen = scene.Child(reward.gameObject, "packRewardScreen").AddComponent<PackRewardView>();
		packView.cardAnchors = new Transform[4];
		for (int i = 0; i < 4; i++)
			packView.cardAnchors[i] = scene.Child(packView.gameObject, "cardAnchor" + i).transform;
		packView.continueBtn = Button(scene, packView.gameObject, "continueBtn", reward.gameObject, "DoneViewingReward").GetComponent<UIButton>();
		packView.rebuyButtons = new[] { Button(scene, packView.gameObject, "rebuyButton", reward.gameObject, "Rebuy").GetComponent<UIButton>(), Button(scene, packView.gameObject, "doneButton", reward.gameObject, "DoneViewingReward").GetComponent<UIButton>() };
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

	// Under a holder, so the panel's Show (which shows its children) leaves it hidden until asked for.
	static Transform ComboDialog(SceneContent scene, GameObject holder, string name, GameObject dialogue, string function = "YesToMessage")
	{
		GameObject dialog = Hidden(scene.Child(holder, name));
		dialog.AddComponent<ComboRevealDialog>().button = Button(scene, dialog, "button", dialogue, function).GetComponent<UIButton>();
		return dialog.transform;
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
