/*
 * Shows one icon for a level reward: coins, bolts, energy or a card icon picked by rarity. It
 * hides the whole display when there is no reward or the type is not one of those four.
 */
using UnityEngine;

public class LevelRewardDisplay : MonoBehaviour
{
	public GameObject card_C,card_U,card_R,card_E;
	public GameObject energy;
	public GameObject bolt;
	public GameObject nut;
	
	public void SetupDisplay(LevelReward reward)
	{
		if(reward==null)//no rewards for this level
		{
			gameObject.SetActive(false);
			return;
		}
		
		// The Bolts, Coins and Energy branches each switch on one icon and switch off the other
		// six.
		if(reward.rewardType==RewardType.Bolts)
		{
			energy.SetActive(false);
			nut.SetActive(false);
			bolt.SetActive(true);
			card_C.SetActive(false);
			card_U.SetActive(false);
			card_R.SetActive(false);
			card_E.SetActive(false);
			gameObject.SetActive(true);
		}
		else if(reward.rewardType==RewardType.Coins)
		{
			energy.SetActive(false);
			// Coins are shown by the nut object.
			nut.SetActive(true);
			bolt.SetActive(false);
			card_C.SetActive(false);
			card_U.SetActive(false);
			card_R.SetActive(false);
			card_E.SetActive(false);
			gameObject.SetActive(true);
		}
		else if(reward.rewardType==RewardType.Energy)
		{
			energy.SetActive(true);
			nut.SetActive(false);
			bolt.SetActive(false);
			card_C.SetActive(false);
			card_U.SetActive(false);
			card_R.SetActive(false);
			card_E.SetActive(false);
			gameObject.SetActive(true);
		}
		else if(reward.rewardType==RewardType.Card)
		{
			// Rarity picks one of the four card icons, and the three currency icons are then all
			// switched off.
			if(reward.rewardCardRarity==CardRarity.Common)
			{
				card_C.SetActive(true);
				card_U.SetActive(false);
				card_R.SetActive(false);
				card_E.SetActive(false);
			}
			else if(reward.rewardCardRarity==CardRarity.Uncommon)
			{
				card_C.SetActive(false);
				card_U.SetActive(true);
				card_R.SetActive(false);
				card_E.SetActive(false);
			}
			else if(reward.rewardCardRarity==CardRarity.Rare)
			{
				card_C.SetActive(false);
				card_U.SetActive(false);
				card_R.SetActive(true);
				card_E.SetActive(false);
			}
			else if(reward.rewardCardRarity==CardRarity.Epic)
			{
				card_C.SetActive(false);
				card_U.SetActive(false);
				card_R.SetActive(false);
				card_E.SetActive(true);
			}
			
			energy.SetActive(false);
			nut.SetActive(false);
			bolt.SetActive(false);
			gameObject.SetActive(true);
		}else{
			// Any other reward type hides the display, as a null reward does.
			gameObject.SetActive(false);
		}
	}
}
