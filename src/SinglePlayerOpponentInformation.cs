/// <summary>
/// Data record for one single-player opponent's setup and rewards.
/// </summary>
public class SinglePlayerOpponentInformation
{
    // name, deck, texID, health, coin, exp
    public string name;
    public string deck;
    public string texID;
    public int startingHealth;
    public int coinReward;
    public int expReward;
}
