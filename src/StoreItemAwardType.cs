/// <summary>
/// Store item grants: basic cards, rarity packs, three bolt pack sizes, no ads.
/// </summary>
public enum StoreItemAwardType
{
	Basic_Single,
	Basic_Pack,
	Uncommon_Pack,
	Rare_Pack,
	Epic_Pack,
	SmallBoltPack,
	MediumBoltPack,
	LargeBoltPack,
	No_Ads
}
