// The start's scene content for a match: what the saved MainGame scene holds for it, in its plainest working
// form. The adventure map's worlds and their levels (opponents, difficulty levels, decks Adventure_0<world+1>), the
// level screen's inspectors (PLAY, lock, stars) and arrows, the avatar textures the opponents take theirs from, and
// the match panels' arrays and parts the code indexes or needs a component on (with the combo inspector's AUTO and
// the debug WIN and LOSE). The inspector wiring fills every other field.
using UnityEngine;

public static partial class Scenes
{
	// The avatars: three a player starts with, then one for each adventure opponent (world * 3 + level + 3).
	static readonly string[] MatchStartingAvatars = { GameConstants.defaultPlayerAvatar, "KnowledgeBot", "ReligionBot" };

	static partial void Match(SceneContent scene)
	{
		if (scene.Name != MainGame)
			return;

		MapPanel map = scene.Get<MapPanel>();
		LevelSelectPanel levels = scene.Get<LevelSelectPanel>();
		map.worlds = new SingleplayerWorldMarker[GameConstants.numberOfSinglePlayerWorlds];
		levels.levelContainers = new LevelContainer[GameConstants.numberOfSinglePlayerWorlds];
		for (int w = 0; w < GameConstants.numberOfSinglePlayerWorlds; w++)
		{
			SingleplayerWorldMarker world = scene.Child(map.gameObject, "World" + (w + 1)).AddComponent<SingleplayerWorldMarker>();
			world.worldName = "DISTRICT " + (w + 1);
			world.worldIndex = w;
			world.sectorColor = new Color(0.2f * (w + 1), 0.9f - 0.15f * w, 0.6f);
			map.worlds[w] = world;

			LevelContainer container = scene.Child(levels.gameObject, "LevelContainer" + (w + 1)).AddComponent<LevelContainer>();
			container.levelMarkers = new SingleplayerLevelMarker[3];
			for (int l = 0; l < 3; l++)
			{
				SingleplayerLevelMarker marker = scene.Child(container.gameObject, "Level" + (l + 1)).AddComponent<SingleplayerLevelMarker>();
				marker.opponentName = GameConstants.singlePlayerOpponentNames[3 + w * 3 + l];
				marker.difficultyLevels = new OpponentDifficultyLevel[3];
				for (int d = 0; d < 3; d++)
				{
					marker.difficultyLevels[d] = new OpponentDifficultyLevel
					{
						opponentDeck = "Adventure_0" + (w + 1),
						startingHealth = 15 + 5 * w + 5 * d + l,
						coinReward = 10 + 5 * w + 5 * d + l,
						expReward = GameConstants.baseLoseConsolationExp + 5 * w + 5 * d
					};
				}
				container.levelMarkers[l] = marker;
			}
			levels.levelContainers[w] = container;
		}

		// each inspector's PLAY (LevelSelectButton) asks its marker's lock state, which the marker of every world shows on it
		levels.levelInspector = new SinglePlayerLevelInspector[3];
		for (int l = 0; l < 3; l++)
		{
			SinglePlayerLevelInspector inspector = scene.Child(levels.gameObject, "LevelInspector" + (l + 1)).AddComponent<SinglePlayerLevelInspector>();
			UIButton play = LabelButton(scene, inspector.gameObject, "playButton", "PLAY", null, "PressedLevelButton");
			inspector.playButton = play.gameObject.AddComponent<UISprite>();
			LevelSelectButton button = play.gameObject.AddComponent<LevelSelectButton>();
			button.target = levels.gameObject;
			button.level = l;
			button.unlockedObj = scene.Child(inspector.gameObject, "unlockedObj");
			button.lockedObj = Sprite(scene, inspector.gameObject, "lockedObj", "Icon_lock").gameObject;
			foreach (LevelContainer container in levels.levelContainers)
			{
				container.levelMarkers[l].unlockedObj = button.unlockedObj;
				container.levelMarkers[l].lockedObj = button.lockedObj;
			}
			inspector.stars = MatchChildren(scene, inspector.gameObject, "star", 6);
			foreach (Transform star in inspector.stars)
				star.gameObject.AddComponent<UISprite>().spriteName = "Icon_star";
			inspector.lockedStars = MatchChildren(scene, inspector.gameObject, "lockedStar", 6);
			inspector.Cards = MatchChildren(scene, inspector.gameObject, "card", 3);
			inspector.lockedCards = MatchChildren(scene, inspector.gameObject, "lockedCard", 3);
			levels.levelInspector[l] = inspector;
		}
		levels.lockedObj = new[] { MatchArrow(scene, levels, "leftLocked", "<", "ShowWorldLockedExplanation", true),
			MatchArrow(scene, levels, "rightLocked", ">", "ShowWorldLockedExplanation", false) };
		levels.unlockedObj = new[] { MatchArrow(scene, levels, "leftUnlocked", "<", "WorldArrowButtonHit", true),
			MatchArrow(scene, levels, "rightUnlocked", ">", "WorldArrowButtonHit", false) };

		UserAvatarSelectionPanel avatars = scene.Get<UserAvatarSelectionPanel>();
		avatars.selectableTextures = new Texture2D[MatchStartingAvatars.Length + GameConstants.singlePlayerOpponentAvatars.Length];
		for (int i = 0; i < avatars.selectableTextures.Length; i++)
		{
			// Each avatar is a blank 2x2 texture; only its name is set.
			avatars.selectableTextures[i] = new Texture2D(2, 2);
			avatars.selectableTextures[i].name = i < MatchStartingAvatars.Length ? MatchStartingAvatars[i] : GameConstants.singlePlayerOpponentAvatars[i - MatchStartingAvatars.Length];
		}

		// the hand: its five places (the cards sit beside them, in handContainer) and the parts it switches on itself
		PlayerHandPanel hand = scene.Get<PlayerHandPanel>();
		hand.handContainer = scene.Child(hand.gameObject, "handContainer").transform;
		hand.cardHandPositionAnchors = MatchChildren(scene, hand.handContainer.gameObject, "cardHandPosition", GameConstants.maxCardsInHand);
		for (int i = 0; i < GameConstants.maxCardsInHand; i++)
			hand.cardHandPositionAnchors[i].localPosition = new Vector3(i * 2f - 4f, -3f, 0f);
		GameObject drawPhase = scene.Child(hand.gameObject, "drawPhase");
		hand.keepHandChoice = HiddenChild(scene, drawPhase, "keepHandChoice");
		LabelButton(scene, hand.keepHandChoice, "keepButton", "KEEP", hand.gameObject, "HandKept");
		LabelButton(scene, hand.keepHandChoice, "redrawButton", "REDRAW", hand.gameObject, "RedrawHand");
		hand.drawPhaseClickBlocker = HiddenChild(scene, drawPhase, "drawPhaseClickBlocker");
		hand.blocker = HiddenChild(scene, drawPhase, "blocker");

		// the combo inspector: one view at a time (combo pieces with the hand, or a final form alone)
		ComboInspectionPanel inspection = scene.Get<ComboInspectionPanel>();
		GameObject views = scene.Child(inspection.gameObject, "views");
		inspection.comboInspection = HiddenChild(scene, views, "comboInspection");
		inspection.leftComboPieceAnchor = scene.Child(inspection.comboInspection, "leftComboPieceAnchor").transform;
		inspection.rightComboPieceAnchor = scene.Child(inspection.comboInspection, "rightComboPieceAnchor").transform;
		inspection.finalComboResultAnchor = scene.Child(inspection.comboInspection, "finalComboResultAnchor").transform;
		inspection.rightSelectLabel = Label(scene, inspection.comboInspection, "rightSelectLabel", "SELECT\nA\nCARD");
		inspection.finalFormInspection = HiddenChild(scene, views, "finalFormInspection");
		inspection.finalFormComboResultAnchor = scene.Child(inspection.finalFormInspection, "finalFormComboResultAnchor").transform;
		inspection.inspectedHandAnchor = HiddenChild(scene, views, "inspectedHandAnchor");
		inspection.handCardPlaces = MatchChildren(scene, inspection.inspectedHandAnchor, "handCardPlace", GameConstants.maxCardsInHand);
		inspection.autoButton = Hidden(LabelButton(scene, views, "autoButton", "AUTO", inspection.gameObject, "ToggleAutoCombo").gameObject);
		inspection.autoOn = Label(scene, inspection.autoButton, "autoOn", "ON").gameObject;
		inspection.autoOff = Label(scene, inspection.autoButton, "autoOff", "OFF").gameObject;
		inspection.blocker = HiddenChild(scene, views, "blocker");
		inspection.playBtn = LabelButton(scene, inspection.gameObject, "playBtn", "PLAY", inspection.gameObject, "PlayPressed");
		LabelButton(scene, inspection.gameObject, "cancelBtn", "CANCEL", inspection.gameObject, "CancelPressed");

		ComboPowerActivationPanel powers = scene.Get<ComboPowerActivationPanel>();
		powers.powerActivationObj = HiddenChild(scene, scene.Child(powers.gameObject, "banner"), "powerActivationObj");
		powers.powerActivationText = Label(scene, powers.powerActivationObj, "powerActivationText", "");

		// the in-match menu (its speed buttons show their state on their sprite) and the way out of the end screen
		MainGameMenuPanel menu = scene.Get<MainGameMenuPanel>();
		menu.normalSpeedButton = LabelButton(scene, menu.gameObject, "normalSpeedButton", "1X", menu.gameObject, "SetNormalSpeed");
		menu.fastSpeedButton = LabelButton(scene, menu.gameObject, "fastSpeedButton", "2.5X", menu.gameObject, "SetFastSpeed");
		menu.superSpeedButton = LabelButton(scene, menu.gameObject, "superSpeedButton", "4X", menu.gameObject, "SetSuperSpeed");
		foreach (UIButton speed in new[] { menu.normalSpeedButton, menu.fastSpeedButton, menu.superSpeedButton })
			speed.gameObject.AddComponent<UISprite>();
		LabelButton(scene, menu.gameObject, "quitButton", "QUIT", menu.gameObject, "QuitGame");
		LabelButton(scene, menu.gameObject, "returnButton", "RETURN", menu.gameObject, "ReturnToGame");
		MainGameGUIPanel gui = scene.Get<MainGameGUIPanel>();
		gui.menuButton = LabelButton(scene, gui.gameObject, "menuButton", "MENU", gui.gameObject, "OpenGameMenu");
		LabelButton(scene, gui.gameObject, "winButton", "WIN", gui.gameObject, "DebugVictory");
		LabelButton(scene, gui.gameObject, "loseButton", "LOSE", gui.gameObject, "DebugDefeat");
		EndGamePanel end = scene.Get<EndGamePanel>();
		end.continueBtn = LabelButton(scene, end.gameObject, "continueBtn", "CONTINUE", end.gameObject, "DoneViewingEndGame").gameObject;

		gui.userInfoDisplay = MatchHud(scene, gui.gameObject, "userInfoDisplay");
		gui.opponentInfoDisplay = MatchHud(scene, gui.gameObject, "opponentInfoDisplay");

		// effects the panels copy: the attack icon is turned through its first child
		GameObject attack = scene.Prefab("attackParticle");
		scene.Child(attack, "icon");
		scene.Get<MainGameCombatPanel>().attackParticle = attack;
		powers.fireBallObj = scene.Prefab("fireBall");
	}

	// A player's HUD: five combo point holders (each with its empty slot), HP bars with their fill, a shield that tweens.
	static PlayerInformationDisplay MatchHud(SceneContent scene, GameObject parent, string name)
	{
		PlayerInformationDisplay display = scene.Child(parent, name).AddComponent<PlayerInformationDisplay>();
		display.comboPointHolders = new GameObject[GameConstants.maxComboPoints];
		for (int i = 0; i < display.comboPointHolders.Length; i++)
		{
			display.comboPointHolders[i] = scene.Child(display.gameObject, "comboPointHolder" + (i + 1));
			scene.Child(display.comboPointHolders[i], "slot").AddComponent<UISprite>();
		}
		display.mainHPSlider = MatchSlider(scene, display.gameObject, "mainHPSlider");
		display.secondaryHPSlider = MatchSlider(scene, display.gameObject, "secondaryHPSlider");
		display.shieldObject = scene.Child(display.gameObject, "shieldObject");
		display.shieldObject.AddComponent<TweenScale>();
		display.shieldObject.AddComponent<TweenColor>();
		return display;
	}

	static UISlider MatchSlider(SceneContent scene, GameObject parent, string name)
	{
		UISlider slider = scene.Child(parent, name).AddComponent<UISlider>();
		GameObject fill = scene.Child(slider.gameObject, "foreground");
		fill.AddComponent<UISprite>();
		slider.foreground = fill.transform;
		return slider;
	}

	static GameObject HiddenChild(SceneContent scene, GameObject parent, string name)
	{
		GameObject child = scene.Child(parent, name);
		child.SetActive(false);
		return child;
	}

	// A button as NGUI makes it: its label, and a UIButtonMessage that sends the function to the target on a click.
	static UIButton LabelButton(SceneContent scene, GameObject parent, string name, string text, GameObject target, string function)
	{
		UILabel label = Label(scene, parent, name, text);
		UIButtonMessage message = label.gameObject.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return label.gameObject.AddComponent<UIButton>();
	}

	// A level screen arrow: its click sends the panel which side it is (left = true); no script of the game sends that bool.
	static GameObject MatchArrow(SceneContent scene, LevelSelectPanel levels, string name, string text, string function, bool left)
	{
		GameObject arrow = Label(scene, levels.gameObject, name, text).gameObject;
		arrow.AddComponent<ClickWithValue>().Set(levels.gameObject, function, left);
		return arrow;
	}

	static Transform[] MatchChildren(SceneContent scene, GameObject parent, string name, int count)
	{
		Transform[] children = new Transform[count];
		for (int i = 0; i < count; i++)
			children[i] = scene.Child(parent, name + (i + 1)).transform;
		return children;
	}
}

// A click that sends the target's handler a value (an arrow's side, an opponent's index), where NGUI's
// UIButtonMessage would send its own GameObject.
public class ClickWithValue : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public object value;

	public void Set(GameObject target, string functionName, object value)
	{
		this.target = target;
		this.functionName = functionName;
		this.value = value;
	}

	void OnClick()
	{
		target.SendMessage(functionName, value);
	}
}
