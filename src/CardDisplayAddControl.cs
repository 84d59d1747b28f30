/*
 * Builds the large single-card display. A container prefab is created under this transform, and a
 * pooled card from InGameCardContainer is placed inside it and wired to the container's button.
 * The last card added is remembered as currentDisplayCard, so UpgradeDisplayCard levels up
 * whatever AddCard created most recently. ClearCards returns each pooled card and forgets the
 * current one.
 */
using UnityEngine;

public class CardDisplayAddControl : MonoBehaviour
{
	public GameObject cardPrefab;
	/// <summary>
	/// Local z offset of the card inside its container, which keeps it in front of the container's
	/// own visuals.
	/// </summary>
	private const float cardZPos = -201f;
	private GameCard currentDisplayCard;
	
	
	void Awake ()
	{

	}
	
	// Clears all cards in the DeckAddControl
	public void ClearCards()
	{
		// All children are collected before anything is destroyed, so the destroy loop works on a
		// fixed list. Each container is expected to hold its card as child 0. That card goes back
		// to the pool through DestroyCard, and the container itself is destroyed.
		Transform[] children = new Transform[transform.childCount];
		
		for(int i = 0; i < transform.childCount; i++)
		{
			children[i] = transform.GetChild(i);
		}
		
		for(int i = 0; i < children.Length; i++)
		{
			InGameCardContainer.Instance.DestroyCard(children[i].GetChild(0).gameObject);
			Destroy(children[i].gameObject);
		}
		
		currentDisplayCard = null;
	}
	
	public void AddCard(CardInfo card) {
		GameObject newContainer = GameObject.Instantiate(cardPrefab, transform.position, transform.rotation) as GameObject;
		newContainer.transform.parent = transform;
		newContainer.transform.localScale = new Vector3(1f, 1f, 1f);
		
		GameObject cardObj = InGameCardContainer.Instance.GetCard();
		cardObj.transform.parent = newContainer.transform;
		cardObj.transform.localPosition = new Vector3(0, 0, cardZPos);
		cardObj.transform.localScale = new Vector3(2, 2, 2);
		
		GameCard gameCard = cardObj.GetComponent<GameCard>();
		// Needed by UpgradeDisplayCard, which requires a card to have been added since the last
		// ClearCards.
		currentDisplayCard = gameCard;
		gameCard.SetupCard(card);
		gameCard.SetSelected(false);
		gameCard.SetNoComboBlockerActive(false);
		gameCard.SetBtn(false, newContainer, 0);
		
		// Clicks on the container are routed to the card object, and the container takes the
		// card's name.
		newContainer.GetComponent<UIButtonMessage>().target = gameCard.gameObject;
		newContainer.name = gameCard.cardName;
		
		newContainer.GetComponent<CardDeckEditContainer>().gameCard = gameCard;
	}
	
	public void UpgradeDisplayCard() {
		currentDisplayCard.LevelUp();
	}
	
	public void AddCard(string name) {
		GameObject newContainer = GameObject.Instantiate(cardPrefab, transform.position, transform.rotation) as GameObject;
		newContainer.transform.parent = transform;
		
		newContainer.transform.localPosition = new Vector3(0f, 0f, cardZPos);
		newContainer.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
	}
}
