/// <summary>
/// Pack kinds; PackGenerator gives Basic, RandomPack_1 and Award_Pack one card, others four.
/// </summary>
public enum PackType
{
	Basic,
	RandomPack_1,
	RandomPack_4,
	UncommonPack_4,
	RarePack_4,
	EpicPack_4,
	TutorialPack,
	Award_Pack
}
