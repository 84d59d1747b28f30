// Stand-in for what the MainGame scene file holds for online play: the VS server's app name (VSManager) and the
// Funderdome's three opponent displays (ArenaModePanel).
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
		arena.opponentDisplay = scene.Child(arena.gameObject, "opponentDisplay");
		arena.opponentDisplays = new ArenaOpponentDisplay[3];
		for (int i = 0; i < 3; i++)
			arena.opponentDisplays[i] = scene.Child(arena.opponentDisplay, "Opponent" + (i + 1)).AddComponent<ArenaOpponentDisplay>();
	}
}
