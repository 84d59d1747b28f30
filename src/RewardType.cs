/// <summary>
/// Coins aliases Nuts (both 1), so Energy is 2 and Card 3.
/// </summary>
public enum RewardType
{
	Bolts,
	Nuts,
	Coins = Nuts,
	Energy,
	Card
}
