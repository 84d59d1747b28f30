// Stand-in for what the MainGame scene file holds for the workshop and the end of a match, in its plainest working form:
//   - GaragePanel's buttons (research, upgrade, back) and its upgrade and lock icons;
//   - UpgradePanel's buttons (X, sort, quick sell: a toggle whose "on" sprite is off at load) and the chip that flies
//     to the counter when a card is salvaged (a prefab with a UITexture);
//   - CardEnchantPanel's upgrade, salvage and X buttons (buy needs a UIButton; upgrade and salvage with their prices and
//     the chip counter under a holder, so the panel's Show leaves them as the archive hides them) and the level numbers
//     2-5 its animation shows, each with its alpha tween, in a panel moved by a transform tween;
//   - ComboResearchPanel's X and its debug RESEARCH ALL button; DeckOptimizerPanel's apply and X buttons;
//   - the end screen's smart-defeat tip: its yes/no buttons and its four targets, hidden until a defeat picks one;
//   - the in-match menu's lock over the super speed button.
// The inspector wiring fills every other field (labels, anchors, the level-up container's parts).
using UnityEngine;

public static partial class Scenes
{
	static partial void Workshop(SceneContent scene)
	{
		if (scene.Name != MainGame)
			return;

		GaragePanel garage = scene.Get<GaragePanel>();
		LabelButton(scene, garage.gameObject, "researchButton", "RESEARCH", garage.gameObject, "ShowResearch");
		GameObject upgradeButton = LabelButton(scene, garage.gameObject, "upgradeButton", "UPGRADE", garage.gameObject, "ShowUpgrade").gameObject;
		LabelButton(scene, garage.gameObject, "backButton", "BACK", garage.gameObject, "BackHit");
		garage.upgradeIcon = Sprite(scene, upgradeButton, "upgradeIcon", "Icon_upgrade").gameObject;
		garage.lockIcon = Sprite(scene, upgradeButton, "lockIcon", "Icon_lock").gameObject;

		UpgradePanel upgrade = scene.Get<UpgradePanel>();
		upgrade.xButton = LabelButton(scene, upgrade.gameObject, "xButton", "X", upgrade.gameObject, "OnCloseClicked").gameObject;
		upgrade.sortButton = Button(scene, upgrade.gameObject, "sortButton", upgrade.gameObject, "SortToggle");
		upgrade.SortDisplayLabel = Label(scene, upgrade.sortButton, "SortDisplayLabel", "");
		upgrade.quickSellButton = Button(scene, upgrade.gameObject, "quickSellButton", upgrade.gameObject, "ToggleClicked");
		upgrade.toggleLabel = Label(scene, upgrade.quickSellButton, "toggleLabel", "QUICK SELL");
		upgrade.quickSellToggle = MetaToggle(scene, upgrade.quickSellButton, false);
		upgrade.chipParticle = scene.Prefab("chipParticle");
		upgrade.chipParticle.AddComponent<UITexture>();

		CardEnchantPanel enchant = scene.Get<CardEnchantPanel>();
		GameObject controls = scene.Child(enchant.gameObject, "controls");
		enchant.buttonBuy = LabelButton(scene, controls, "buttonBuy", "UPGRADE", enchant.gameObject, "BuyCard").gameObject;
		enchant.buyPrice = Label(scene, enchant.buttonBuy, "buyPrice", "");
		enchant.buttonSell = LabelButton(scene, controls, "buttonSell", "SALVAGE", enchant.gameObject, "SellCard").gameObject;
		enchant.sellPrice = Label(scene, enchant.buttonSell, "sellPrice", "");
		enchant.chipCounter = scene.Child(controls, "chipCounter");
		enchant.deckCount = Label(scene, enchant.chipCounter, "deckCount", "");
		LabelButton(scene, enchant.gameObject, "xButton", "X", enchant.gameObject, "DoneWithCard");
		enchant.numberPanel = scene.Child(enchant.gameObject, "numberPanel");
		enchant.numberPosTween = enchant.numberPanel.AddComponent<TweenTransform>();
		enchant.numbers = new GameObject[4];
		enchant.numberAlphaTween = new TweenAlpha[4];
		for (int i = 0; i < 4; i++)
		{
			enchant.numbers[i] = Hidden(Label(scene, enchant.numberPanel, "number" + (i + 2), (i + 2).ToString()).gameObject);
			enchant.numberAlphaTween[i] = enchant.numbers[i].AddComponent<TweenAlpha>();
		}

		ComboResearchPanel research = scene.Get<ComboResearchPanel>();
		LabelButton(scene, research.gameObject, "xButton", "X", research.gameObject, "OnCloseClicked");
		LabelButton(scene, research.gameObject, "researchAllButton", "RESEARCH ALL", research.gameObject, "ResearchAllClicked");

		DeckOptimizerPanel optimizer = scene.Get<DeckOptimizerPanel>();
		LabelButton(scene, optimizer.gameObject, "applyButton", "APPLY", optimizer.gameObject, "ApplyNewDeck");
		LabelButton(scene, optimizer.gameObject, "xButton", "X", optimizer.gameObject, "OnCloseClicked");

		EndGamePanel end = scene.Get<EndGamePanel>();
		SmartDefeatScreen defeat = end.smartDefeatContainer = scene.Child(end.gameObject, "smartDefeatContainer").AddComponent<SmartDefeatScreen>();
		LabelButton(scene, defeat.gameObject, "yesButton", "YES", defeat.gameObject, "YesClicked");
		LabelButton(scene, defeat.gameObject, "noButton", "NO", defeat.gameObject, "NoClicked");
		defeat.storeMessage = Hidden(scene.Child(defeat.gameObject, "storeMessage"));
		defeat.upgradeMessage = Hidden(scene.Child(defeat.gameObject, "upgradeMessage"));
		defeat.researchMessage = Hidden(scene.Child(defeat.gameObject, "researchMessage"));
		defeat.powersMessage = Hidden(scene.Child(defeat.gameObject, "powersMessage"));

		MainGameMenuPanel menu = scene.Get<MainGameMenuPanel>();
		menu.speedLock = Sprite(scene, menu.superSpeedButton.gameObject, "speedLock", "Icon_lock").gameObject;
	}
}
