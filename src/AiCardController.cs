using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The opponent's play each turn: it fills its hand from its deck and plays the strongest combo it knows
/// (atk + def of the result), else its strongest final form alone (that keeps its combo points), else its strongest
/// card. Ties go to the first in hand, so with the tutorial's unshuffled decks the play is always the same.
/// </summary>
public class AiCardController : MonoBehaviour
{
	public static AiCardController Instance;

	//the combos the opponent knows; null: the combos known in this game (ComboManager)
	private List<CardCombo> comboList;

	private void Awake()
	{
		Instance = this;
	}

	public void SetComboList(List<CardCombo> combos)
	{
		comboList = combos;
	}

	public void ChoosePlay()
	{
		PlayerData ai = CurrentGameData.Instance.opponentData;
		List<CardCombo> known = comboList ?? ComboManager.Instance.GetDiscoveredComboList();
		ai.deck.DrawMaxCardsIntoHand();
		List<CardInfo> hand = ai.deck.cardsInHand;

		CardInfo left = null, right = null, final = null;
		for (int i = 0; i < hand.Count; i++)
		{
			for (int j = i + 1; j < hand.Count; j++)
			{
				if (Knows(known, hand[i], hand[j]))
				{
					CardInfo result = new CardInfo(hand[i], hand[j]);
					if (final == null || result.getValue() > final.getValue())
					{
						left = hand[i];
						right = hand[j];
						final = result;
					}
				}
			}
		}

		if (final == null)
		{
			foreach (CardInfo card in hand)
			{
				if (final == null || (card.cardType != final.cardType ? card.cardType == CardType.FinalForm : card.getValue() > final.getValue()))
				{
					final = card;
				}
			}
			left = final;
		}

		ai.deck.PlayCard(left);
		if (right != null)
		{
			ai.deck.PlayCard(right);
		}
		ai.userLeftCombo = left;
		ai.userRightCombo = right;
		ai.userFinalCombo = final;
	}

	bool Knows(List<CardCombo> known, CardInfo a, CardInfo b)
	{
		return a.cardType == CardType.Normal && b.cardType == CardType.Normal
			&& known.Exists(c => (c.cardL == a.cardId && c.cardR == b.cardId) || (c.cardL == b.cardId && c.cardR == a.cardId));
	}
}
