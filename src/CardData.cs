using System;

//The template data of a card, as read from StreamingAssets/Cards.json (atk and def are the values at level 1)
[Serializable]
public class CardData
{
	public string name;
	public int atk;
	public int def;
	public CardRarity cardRarity;
	public CardType cardType;
	public int cardValue;

	public CardData Copy()
	{
		return (CardData)MemberwiseClone();
	}
}
