using UnityEngine;

/// <summary>
/// Makes the card objects the screens show: each a fresh copy of the card prefab (GameCard, its CardObj and a
/// UIPanel), so no state of an earlier use (rotation, flipped icons, banners) carries over.
/// </summary>
public class InGameCardContainer : MonoBehaviour
{
	public static InGameCardContainer Instance;

	public GameObject cardPrefab;

	void Awake()
	{
		Instance = this;
	}

	//A new card at the root; the caller parents it and calls GameCard.SetupCard
	public GameObject GetCard()
	{
		return (GameObject)Instantiate(cardPrefab);
	}

	//Out of the hierarchy and hidden at once (callers look for cards under their anchors right after), destroyed at
	//the end of the frame
	public void DestroyCard(GameObject card)
	{
		card.SetActive(false);
		card.transform.parent = null;
		Destroy(card);
	}
}
