using UnityEngine;

/// <summary>
/// Runs a match once the VS screen is done. Each turn the opponent picks its play (AiCardController) and the user
/// draws, keeps or redraws and plays (PlayerHandPanel, ComboInspectionPanel); then the plays are revealed
/// (ComboRevealPanel), the combo powers fire (ComboPowerActivationPanel) and the cards fight (MainGameCombatPanel).
/// The panels report through GameEvents; after each combat the HP decide between the next turn and the end.
/// Phase: Predraw while the user chooses, Actiondraw from the reveal to the end of combat, End once decided.
/// </summary>
public class GameController : MonoBehaviour
{
	public static GameController Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		GameEvents.Instance.OnPlayerPlayChosen += PlayerPlayChosen;
		GameEvents.Instance.OnCardRevealsComplete += CardRevealsComplete;
		GameEvents.Instance.OnComboPowersActivated += ComboPowersActivated;
		GameEvents.Instance.OnCombatOver += CombatOver;
		GameEvents.Instance.OnDoneViewingEndGame += DoneViewingEndGame;
	}

	public void StartGame()
	{
		MainGamePanel.Instance.Show();
		MainGamePanel.Instance.SetupMainGameUI();
		SoundManager.GetInstance.PlayInGameMusic();
		Time.timeScale = GameSpeedController.Instance.GetInGameSpeed();
		NextTurn();
	}

	void NextTurn()
	{
		CurrentGameData data = CurrentGameData.Instance;
		data.gameData.phase = GamePhase.Predraw;
		data.gameData.currentTurn++;

		//a deck that ran out goes back together with its hand and discards, reshuffled: the battle begets another round
		if (data.userData.deck.cardsInDeck.Count == 0)
		{
			PlayerHandPanel.Instance.ResetHand();
		}
		if (data.opponentData.deck.cardsInDeck.Count == 0)
		{
			data.opponentData.deck.ResetAndReshuffleCards();
		}

		AiCardController.Instance.ChoosePlay();
		MainGameGUIPanel.Instance.opponentInfoDisplay.playerDeckCount.text = data.opponentData.deck.cardsInDeck.Count.ToString();

		MainGameGUIPanel.Instance.SetMenuButton(true);
		PlayerHandPanel.Instance.Show();
		PlayerHandPanel.Instance.RefillHand();
	}

	void PlayerPlayChosen(string left, string right, string final)
	{
		CurrentGameData data = CurrentGameData.Instance;
		if (data.gameData.phase != GamePhase.Predraw)
		{
			return;
		}
		data.gameData.phase = GamePhase.Actiondraw;

		//a single card kept on the right-hand side is revealed like one kept on the left
		if (data.userData.userLeftCombo == null)
		{
			data.userData.userLeftCombo = data.userData.userRightCombo;
			data.userData.userRightCombo = null;
		}

		MainGameGUIPanel.Instance.SetMenuButton(false);
		ComboRevealPanel.Instance.Show();
		ComboRevealPanel.Instance.RevealCombos();
	}

	void CardRevealsComplete()
	{
		if (CurrentGameData.Instance.gameData.phase != GamePhase.Actiondraw)
		{
			return;
		}
		ComboPowerActivationPanel.Instance.Show();
		ComboPowerActivationPanel.Instance.SetupComboActivationPanel();
		ComboRevealPanel.Instance.Hide();
		ComboPowerActivationPanel.Instance.ActivatePlayerComboPowers();
	}

	void ComboPowersActivated()
	{
		if (CurrentGameData.Instance.gameData.phase != GamePhase.Actiondraw)
		{
			return;
		}
		MainGameCombatPanel.Instance.Show();
		MainGameCombatPanel.Instance.SetupGameCombatPanel();
		ComboPowerActivationPanel.Instance.Hide();
		MainGameCombatPanel.Instance.BeginCombat();
	}

	void CombatOver()
	{
		CurrentGameData data = CurrentGameData.Instance;
		if (data.gameData.phase != GamePhase.Actiondraw)
		{
			return;
		}
		MainGameCombatPanel.Instance.Hide();

		bool userDown = data.userData.currentHP <= 0;
		bool opponentDown = data.opponentData.currentHP <= 0;
		if (!userDown && !opponentDown)
		{
			NextTurn();
		}
		else
		{
			EndMatch(userDown && opponentDown ? GameEndType.Tie : (userDown ? GameEndType.Loss : GameEndType.Win));
		}
	}

	public void AutoWin()
	{
		EndMatch(GameEndType.Win);
	}

	public void AutoLose()
	{
		EndMatch(GameEndType.Loss);
	}

	void EndMatch(GameEndType end)
	{
		CurrentGameData.Instance.gameData.gameEnd = end;
		ShowEndGame();
	}

	//gameData.gameEnd is set (MainGameMenuPanel sets Quit before calling this)
	public void ShowEndGame()
	{
		GameData game = CurrentGameData.Instance.gameData;
		game.phase = GamePhase.End;

		BasePanel[] matchPanels = { MainGamePanel.Instance, MainGameGUIPanel.Instance, PlayerHandPanel.Instance, ComboInspectionPanel.Instance,
			ComboRevealPanel.Instance, ComboPowerActivationPanel.Instance, MainGameCombatPanel.Instance, MainGameMenuPanel.Instance };
		foreach (BasePanel panel in matchPanels)
		{
			panel.StopAllCoroutines();
			panel.Hide();
		}
		Time.timeScale = GameConstants.baseSpeedTimeScale;

		if (game.gameEnd != GameEndType.Win)
		{
			SoundManager.GetInstance.PlayDefeatMusic();
		}
		RecordMatch(game);
		EndGamePanel.Instance.Show();
	}

	void RecordMatch(GameData game)
	{
		bool won = game.gameEnd == GameEndType.Win;
		if (game.currentMatchType == MatchType.Adventure)
		{
			LevelSelectPanel.Instance.EndMatch(game.gameEnd);
			if (won)
			{
				int wins = CountUp(DataKeys.USER_WINSSINGLEPLAYER_KEY);
				if (GameServicesManager.Instance != null)
				{
					GameServicesManager.Instance.AdventureWins(wins);
				}
			}
		}
		else if (game.currentMatchType == MatchType.Arena)
		{
			if (game.gameEnd != GameEndType.Quit)
			{
				CountUp(DataKeys.USER_ARENAGAMES_COMPLETED);
			}
			if (won)
			{
				int wins = CountUp(DataKeys.USER_WINSARENA_KEY);
				if (GameServicesManager.Instance != null)
				{
					GameServicesManager.Instance.ArenaWins(wins);
				}
			}
		}
		else if (game.currentMatchType == MatchType.Tutorial && !OptionsPanel.Instance.replayingTutorial
			&& KeychainPrefs.GetInt(DataKeys.TUTORIAL_MATCH_STAGE) == 2)
		{
			//the practice match is the tutorial's last step
			KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_FINISHED, 1);
			KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		}
	}

	int CountUp(string key)
	{
		int count = KeychainPrefs.GetInt(key, 0) + 1;
		KeychainPrefs.SetInt(key, count);
		return count;
	}

	//leaves the match for where it was started from; from the smart defeat screen, that screen has opened the next panel
	void DoneViewingEndGame(bool fromSmartDefeat)
	{
		GameData game = CurrentGameData.Instance.gameData;
		bool replay = OptionsPanel.Instance.replayingTutorial;
		OptionsPanel.Instance.replayingTutorial = false;
		TutorialPanel.Instance.isTutorialMatch = false;
		EndGamePanel.Instance.Hide();
		SoundManager.GetInstance.PlayMenuMusic();
		if (fromSmartDefeat)
		{
			return;
		}

		if (game.currentMatchType == MatchType.Adventure)
		{
			LevelSelectPanel.Instance.Show();
		}
		else if (game.currentMatchType == MatchType.Arena)
		{
			ArenaModePanel.Instance.Show();
		}
		else
		{
			MainMenuPanel.Instance.Show();
			if (game.currentMatchType == MatchType.Tutorial && !replay)
			{
				if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_MATCH_STAGE) == 2)
				{
					TutorialPanel.Instance.ShowLastMessage();
				}
				else
				{
					TutorialPanel.Instance.MainSequence();
				}
			}
		}
	}
}
