/*
 * Each Start method builds a GameData through NewGame with its match type and win rewards, then
 * hands Begin an opponent PlayerData. Begin writes the game, that opponent and a user PlayerData
 * read from KeychainPrefs into the CurrentGameData singleton, and only then shows the VS screen.
 * Every match is an AI game and gets the same consolation loss rewards. Single-player, tutorial
 * and test matches clear the AI combo list first; arena keeps the one set before it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Starts a match: fills CurrentGameData for the kind of match asked for and shows the VS screen,
/// whose sequence hands over to GameController.StartGame.
/// </summary>
public class Main : MonoBehaviour
{
	public static Main Instance;

	/// <summary>
	/// Used for the tutorial opponent when its own texID is null or empty, and for the test bot.
	/// </summary>
	const string tutorialOpponentTexID = "CoolBot";
	/// <summary>
	/// Deck name the test bot's Deck is built from.
	/// </summary>
	const string testOpponentDeck = "Adventure_01";

	private void Awake()
	{
		Instance = this;
	}

	public void StartSinglePlayerGame(SinglePlayerOpponentInformation opponent)
	{
		GameData game = NewGame(MatchType.Adventure, opponent.coinReward, opponent.expReward);
		game.IsSinglePlayerGame = true;
		AiCardController.Instance.SetComboList(null);
		// Random.Range with ints excludes the upper bound, so 0 to 2 gives Red, Blue or Green,
		// never Count.
		Begin(game, NewPlayer(opponent.name, opponent.texID, (PlayerActivatorType)Random.Range(0, 3), new Deck(opponent.deck), opponent.startingHealth));
	}

	//the opponent's combos were handed to AiCardController by ArenaModePanel
	public void StartArenaModeGame(ArenaOpponentInformation opponent)
	{
		GameData game = NewGame(MatchType.Arena, opponent.rewardAmnt, GameConstants.baseArenaModeExpReward);
		game.IsArenaGame = true;
		// Arena opponents take the activator from their info but always start at the base user HP.
		Begin(game, NewPlayer(opponent.name, opponent.texID, opponent.activatorType, new Deck(opponent.deck), GameConstants.baseUserHPVal));
	}

	//TutorialPanel (or OptionsPanel's replay) has already set the decks and the tutorial state
	public void StartTutorialGame(SinglePlayerOpponentInformation opponent)
	{
		GameData game = NewGame(MatchType.Tutorial, opponent.coinReward, opponent.expReward);
		game.IsSinglePlayerGame = true;
		AiCardController.Instance.SetComboList(null);
		string texID = string.IsNullOrEmpty(opponent.texID) ? tutorialOpponentTexID : opponent.texID;
		Begin(game, NewPlayer(opponent.name, texID, PlayerActivatorType.Blue, new Deck(opponent.deck), opponent.startingHealth));
	}

	//debug match from the main menu: no progress is recorded, only the consolation rewards are given
	public void StartTestGame()
	{
		// Win rewards are the loss consolation amounts, so winning and losing pay the same;
		// neither IsSinglePlayerGame nor IsArenaGame is set.
		GameData game = NewGame(MatchType.FriendBattle, GameConstants.baseLoseConsolationCoins, GameConstants.baseLoseConsolationExp);
		AiCardController.Instance.SetComboList(null);
		Begin(game, NewPlayer("TEST BOT", tutorialOpponentTexID, (PlayerActivatorType)Random.Range(0, 3), new Deck(testOpponentDeck), GameConstants.baseUserHPVal));
	}

	GameData NewGame(MatchType type, int winCoins, int winExp)
	{
		GameData game = new GameData();
		game.currentMatchType = type;
		game.IsAIGame = true;
		// Each reward list holds coins first, then experience.
		game.winRewards = Rewards(winCoins, winExp);
		game.lossRewards = Rewards(GameConstants.baseLoseConsolationCoins, GameConstants.baseLoseConsolationExp);
		return game;
	}

	List<Reward> Rewards(int coins, int exp)
	{
		List<Reward> rewards = new List<Reward>();
		rewards.Add(new Reward(GameConstants.coinRewardLabel, coins));
		rewards.Add(new Reward(GameConstants.expRewardLabel, exp));
		return rewards;
	}

	PlayerData NewPlayer(string name, string texID, PlayerActivatorType type, Deck deck, int hp)
	{
		PlayerData player = new PlayerData();
		player.playerName = name;
		player.userTexId = texID;
		// Resources.Load returns null when no asset is at the storage path plus texID, leaving
		// userImage null.
		player.userImage = (Texture2D)Resources.Load(GameConstants.playerAvatarStoragePath + texID);
		player.activatorType = type;
		player.deck = deck;
		player.baseHP = hp;
		// Players start at full health: currentHP equals baseHP.
		player.currentHP = hp;
		// E.g. the test opponent's message is "TEST BOT WINS!".
		player.victoryMessage = name + " WINS!";
		return player;
	}

	void Begin(GameData game, PlayerData opponent)
	{
		CurrentGameData data = CurrentGameData.Instance;
		data.gameData = game;
		data.opponentData = opponent;
		// Name and avatar fall back to the defaults when unset; the stored power type int is cast
		// straight to PlayerActivatorType.
		data.userData = NewPlayer(KeychainPrefs.GetString(DataKeys.USER_NAME_KEY, GameConstants.defaultPlayerName),
			KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar),
			(PlayerActivatorType)KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY),
			new Deck(GameConstants.MainUserDeckName), GameConstants.baseUserHPVal);
		// Show comes last, so the VS screen finds all three entries already filled.
		VSScreenPanel.Instance.Show();
	}
}
