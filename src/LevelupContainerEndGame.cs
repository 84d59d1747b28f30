/*
 * Holds references for an experience readout: added and total labels, level label, next-reward
 * title, slider, a LevelRewardDisplay and an effect anchor.
 */
using UnityEngine;

public class LevelupContainerEndGame : MonoBehaviour
{
	public UILabel expAddedAmnt;
	public UILabel totalExpAmnt;
	public UILabel playerLevel;
	public UILabel nextLevelUpRewardTitle;
	public UISlider expSlider;	
	public LevelRewardDisplay levelRewardDisplay;
	public Transform levelUpEffectAnchor;//place these in the scene
}
