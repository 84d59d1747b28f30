/*
 * Serializable reward record; the constructor empties the strings, sets amount 0 and rarity
 * Common, and leaves level and rewardType at their default values.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelReward
{
	
	public bool isUnfold;
	public String name;
	public String texID;
	public int rewardAmount;
	public int level;
	public String cardname;
	public RewardType rewardType;
	public CardRarity rewardCardRarity;
	
	public LevelReward()
	{
		isUnfold = false;
		texID = String.Empty;
		name = String.Empty;
		rewardAmount = 0;
		cardname = String.Empty;
		rewardCardRarity = CardRarity.Common;
	}
}
