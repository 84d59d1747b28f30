using UnityEngine;

/// <summary>
/// One card: its template data, its id among the cards of its type (combo pieces and final forms are numbered
/// apart), its level, art and, for a card of a deck, the deck entry it came from.
/// </summary>
public class CardInfo
{
	public CardData card;
	public int cardId;
	public CardType cardType;
	public int cardLevel = GameConstants.baseCardLevel;
	public float valThroughLevel;
	public Texture2D cardTex;
	public RawDeckCard rawDeckCard;

	public CardInfo()
	{
	}

	//The combo result of two pieces: the final form they make, at the pieces' mean level. Its own type stays Normal
	//(a played combo earns a combo point and shows the player's colour); its data's type is FinalForm.
	public CardInfo(CardInfo left, CardInfo right)
	{
		CardInfo result = ComboManager.Instance.GetComboResult(left.card.name, right.card.name);
		card = result.card;
		cardId = result.cardId;
		cardTex = result.cardTex;
		cardType = CardType.Normal;
		cardLevel = (left.cardLevel + right.cardLevel) / 2;
	}

	//Attack plus defense at the card's level
	public int getValue()
	{
		return card.atk + card.def + 2 * (cardLevel - 1) * GameConstants.rarityStatIncrementVals[(int)card.cardRarity];
	}
}
