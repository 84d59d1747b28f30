/// <summary>
/// A card's rarity; its number indexes CardObj's frames (Common bronze to Epic rainbow) and the
/// per-level stat increments, so order matters.
/// </summary>
public enum CardRarity
{
	Common,
	Uncommon,
	Rare,
	Epic
}
