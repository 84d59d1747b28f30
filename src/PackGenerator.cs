using UnityEngine;

/// <summary>
/// Card packs: each card's rarity is rolled with GameConstants' randomPack chances (epic, rare, uncommon, else
/// common), then a card of that rarity is drawn from the whole card set, at level 1.
/// Basic, Award_Pack and RandomPack_1 hold one card, the others four. An Uncommon/Rare/Epic pack's last card is at
/// least of that rarity; the tutorial pack's second card is a rare.
/// </summary>
public class PackGenerator : MonoBehaviour
{
	public static PackGenerator Instance;

	void Awake()
	{
		Instance = this;
	}

	public CardInfo[] GetPack(PackType type)
	{
		bool single = type == PackType.Basic || type == PackType.Award_Pack || type == PackType.RandomPack_1;
		CardInfo[] pack = new CardInfo[single ? 1 : 4];
		for (int i = 0; i < pack.Length; i++)
		{
			pack[i] = RandomCard(RollRarity());
		}

		CardRarity least = CardRarity.Common;
		if (type == PackType.UncommonPack_4)
		{
			least = CardRarity.Uncommon;
		}
		else if (type == PackType.RarePack_4)
		{
			least = CardRarity.Rare;
		}
		else if (type == PackType.EpicPack_4)
		{
			least = CardRarity.Epic;
		}
		CardRarity last = pack[pack.Length - 1].card.cardRarity;
		if (last < least)
		{
			pack[pack.Length - 1] = RandomCard(least);
		}

		if (type == PackType.TutorialPack)
		{
			pack[1] = RandomCard(CardRarity.Rare);
		}
		return pack;
	}

	CardRarity RollRarity()
	{
		float roll = Random.value;
		if (roll < GameConstants.randomPackEpicChance)
		{
			return CardRarity.Epic;
		}
		if (roll < GameConstants.randomPackEpicChance + GameConstants.randomPackRareChance)
		{
			return CardRarity.Rare;
		}
		if (roll < GameConstants.randomPackEpicChance + GameConstants.randomPackRareChance + GameConstants.randomPackUncommonChance)
		{
			return CardRarity.Uncommon;
		}
		return CardRarity.Common;
	}

	CardInfo RandomCard(CardRarity rarity)
	{
		CardInfo[] cards = System.Array.FindAll(CardContainer.Instance.GetAllCards(), c => c.card.cardRarity == rarity);
		return cards[Random.Range(0, cards.Length)];
	}
}
