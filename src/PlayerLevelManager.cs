using System.Collections.Generic;
using UnityEngine;

// The player's level and the XP gained within it (KeychainPrefs). Level n needs 10 * n XP to go up; each level up
// grants the reward of the level left, from the table in StreamingAssets/LevelUpRewards.json, whose entry
// "level" is that level. The table's end is the top level.
public class PlayerLevelManager : MonoBehaviour
{
	public static PlayerLevelManager Instance;

	private List<LevelReward> levelRewards;
	private string lastCardRewarded;

	private void Awake()
	{
		Instance = this;
		levelRewards = StorageConstants.DeserializeObjectFromStore<List<LevelReward>>(Application.streamingAssetsPath + "/" + GameConstants.levelUpRewardsName + ".json");
	}

	public int GetCurrentLevel()
	{
		return KeychainPrefs.GetInt(DataKeys.PLAYER_LEVEL_KEY, 1);
	}

	public int GetCurrentXP()
	{
		return KeychainPrefs.GetInt(DataKeys.PLAYER_XP_KEY);
	}

	public int GetRequiredXPtoLevelUp()
	{
		return RequiredXP(GetCurrentLevel());
	}

	public void GainExperience(int xp)
	{
		int level = GetCurrentLevel();
		int levelXP = GetCurrentXP() + xp;
		while (levelXP >= RequiredXP(level) && GetLevelupRewardData(level) != null)
		{
			levelXP -= RequiredXP(level);
			GrantReward(GetLevelupRewardData(level));
			level++;
		}
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, level);
		KeychainPrefs.SetInt(DataKeys.PLAYER_XP_KEY, levelXP);
	}

	// The reward for going up from this level, or null.
	public LevelReward GetLevelupRewardData(int level)
	{
		return levelRewards.Find(r => r.level == level);
	}

	public string GetLastCardRewardedName()
	{
		return lastCardRewarded;
	}

	public void InitializePlayerLevel()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, 1);
		KeychainPrefs.SetInt(DataKeys.PLAYER_XP_KEY, 0);
	}

	private static int RequiredXP(int level)
	{
		return 10 * level;
	}

	private void GrantReward(LevelReward reward)
	{
		switch (reward.rewardType)
		{
			case RewardType.Bolts:
				InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Earned, reward.rewardAmount);
				break;
			case RewardType.Nuts:
				InventoryManager.Instance.AwardCurrency(CurrencyType.Nuts, CurrencyAwardType.Earned, reward.rewardAmount);
				break;
			case RewardType.Energy:
				KeychainPrefs.SetInt(DataKeys.MAXENERGY_KEY, SinglePlayerEnergyManager.Instance.MaxEnergy + reward.rewardAmount);
				break;
			case RewardType.Card:
				DeckEditor.AddCardToPlayerCollection(reward.cardname);
				lastCardRewarded = reward.cardname;
				break;
		}
	}
}
