/*
 * Holds the current match in a scene singleton that exposes GameData and both players' PlayerData
 * through a static Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public enum GamePhase {Invalid,Predraw,Actiondraw,End}
public enum GameEndType {Invalid,PlayerWin,PlayerLoss,AIWin,AILoss,Win,Loss,Tie,Quit}
public enum MatchType {Invalid,Adventure, Arena, FriendBattle, Tutorial}

public class Reward
{
 	/// <summary>
 	/// The default is the four-letter text "null", not a null reference, and the constructor always
 	/// overwrites it.
 	/// </summary>
 	public string rewardedThing="null";
	public int numberOfRewardedThings;
	public Reward(string name,int num){rewardedThing=name;numberOfRewardedThings=num;}
}

public class GameData
{
	/// <summary>
	/// Each enum field starts at Invalid, which marks it as not yet set.
	/// </summary>
	public GamePhase phase = GamePhase.Invalid;
	public GameEndType gameEnd = GameEndType.Invalid;
	public List<Reward> winRewards = new List<Reward>();
	public List<Reward> lossRewards = new List<Reward>();
	public MatchType currentMatchType = MatchType.Invalid;
	public bool IsAIGame = false, IsArenaGame = false, IsSinglePlayerGame = false;
	public int currentTurn = 0;
}

//The match being played: filled by Main, read by the match panels and GameController
public class CurrentGameData : MonoBehaviour
{
	public static CurrentGameData Instance;

	public GameData gameData;
	public PlayerData userData;
	public PlayerData opponentData;

	private void Awake()
	{
		// Each Awake overwrites Instance, so the last copy awakened wins, and reads made before
		// any Awake see null.
		Instance = this;
	}
}
