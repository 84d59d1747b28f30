/*
 * When its container is selected, hands the stored card and this container's object to
 * UpgradePanel; the id argument is ignored.
 */
using UnityEngine;

public class CardDeckUpgradeContainer : MonoBehaviour
{
	public GameCard gameCard;
	
	public void CardSelected(int id) {
		UpgradePanel.Instance.SelectCard(gameCard, gameObject);
	}	
}
