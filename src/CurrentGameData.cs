using System.Collections.Generic;

public enum GamePhase {Invalid,Predraw,Actiondraw,End}
public enum GameEndType {Invalid,PlayerWin,PlayerLoss,AIWin,AILoss,Win,Loss,Tie,Quit}
public enum MatchType {Invalid,Adventure, Arena, FriendBattle, Tutorial}

public class Reward
{
 	public string rewardedThing="null";
	public int numberOfRewardedThings;
	public Reward(string name,int num){rewardedThing=name;numberOfRewardedThings=num;}
}

public class GameData
{
	public GamePhase phase = GamePhase.Invalid;
	public GameEndType gameEnd = GameEndType.Invalid;
	public List<Reward> winRewards = new List<Reward>();
	public List<Reward> lossRewards = new List<Reward>();
	public MatchType currentMatchType = MatchType.Invalid;
	public bool IsAIGame = false, IsArenaGame = false, IsSinglePlayerGame = false;
	public int currentTurn = 0;
}
