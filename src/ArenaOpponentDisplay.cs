/*
 * Fills an arena opponent card with a portrait, name and reward count, and shows the colour badge
 * for the opponent's power type. The portrait is loaded by ID from Resources under Art/Characters.
 */
using UnityEngine;

public class ArenaOpponentDisplay : MonoBehaviour {

	public UILabel opponentPowerDisplay;
    public UILabel opponentNameDisplay;
    public UITexture opponentTexture;
    public UILabel opponentRewardDisplay;

	public GameObject green;
	public GameObject blue;
	public GameObject red;

    public void SetupOpponentDisplay(string name, PlayerActivatorType powerType, string texID, int rewardAmnt)
    {
        opponentTexture.mainTexture = (Texture2D)Resources.Load("Art/Characters/" + texID);
        opponentNameDisplay.text = name;
        opponentRewardDisplay.text = rewardAmnt.ToString();

        // Red, Blue and Green each switch on their own object and switch off the other two. Any
        // other power type leaves the three objects in whatever state they were already in.
        if(powerType == PlayerActivatorType.Red)
        {
            green.SetActive(false);
            blue.SetActive(false);
            red.SetActive(true);
        }
        else if(powerType == PlayerActivatorType.Blue)
        {
            green.SetActive(false);
            blue.SetActive(true);
            red.SetActive(false);
        }
        else if(powerType == PlayerActivatorType.Green)
        {
            green.SetActive(true);
            blue.SetActive(false);
            red.SetActive(false);
        }

	}
}
