// Stand-in for what the MainGame scene file holds for online play: the VS server's app name (VSManager) and the
// Funderdome's screen (ArenaModePanel): X, the Enerjuice counter and the daily reward as buttons; under a holder (so
// the panel's Show leaves them as the panel last set them) SEARCH, NEW OPPONENT with its price, the no-connection and
// searching labels and the three opponent displays, a click on one battling it, its power's icon the one the profile
// shows for it.
using UnityEngine;

public static partial class Scenes
{
	static partial void Online(SceneContent scene)
	{
		VSManager vs = scene.Get<VSManager>();
		if (vs != null)
			vs.appName = "RainbowBots";
		ArenaModePanel arena = scene.Get<ArenaModePanel>();
		if (arena == null)
			return;
		GameObject a = arena.gameObject;
		LabelButton(scene, a, "closeButton", "X", a, "CloseArenaMode");
		arena.arenaEnergy = LabelButton(scene, a, "arenaEnergy", "", a, "ShowEnergyExplanation").GetComponent<UILabel>();
		LabelButton(scene, a, "dailyRewardButton", "DAILY REWARD", a, "ShowDailyRewards");
		GameObject views = scene.Child(a, "views");
		arena.searchButton = LabelButton(scene, views, "searchButton", "SEARCH", a, "FindOpponents").gameObject;
		arena.refreshSearchBtn = Button(scene, views, "refreshSearchBtn", a, "FindNewOpponents");
		arena.newOpponentText = Label(scene, arena.refreshSearchBtn, "newOpponentText", "");
		arena.noInternetWarning = Label(scene, views, "noInternetWarning", "NO CONNECTION").gameObject;
		arena.waitingOverlay = Label(scene, views, "waitingOverlay", "SEARCHING...").gameObject;
		arena.opponentDisplay = scene.Child(views, "opponentDisplay");
		arena.opponentDisplays = new ArenaOpponentDisplay[3];
		for (int i = 0; i < 3; i++)
		{
			ArenaOpponentDisplay display = arena.opponentDisplays[i] = scene.Child(arena.opponentDisplay, "Opponent" + (i + 1)).AddComponent<ArenaOpponentDisplay>();
			display.gameObject.AddComponent<ClickWithValue>().Set(a, "BattleOpponent", i);
			display.red = Sprite(scene, display.gameObject, "red", "Magenta-Energy-Symbol").gameObject;
			display.blue = Sprite(scene, display.gameObject, "blue", "Yellow-Energy-Symbol").gameObject;
			display.green = Sprite(scene, display.gameObject, "green", "Cyan-Energy-Symbol").gameObject;
		}
	}
}
