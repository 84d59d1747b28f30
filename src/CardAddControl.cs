using UnityEngine;

/// <summary>
/// Each child of this object is a card container made from cardPrefab, with the pooled card as its
/// first child. Container names are the sort keys, so Sort and AddCard rename containers rather
/// than moving them.
/// </summary>
public class CardAddControl : MonoBehaviour {
	public GameObject cardPrefab;
	public UIDraggablePanel draggablePanel; //needs this to check card grabbed
	string MAIN_USER_DECKNAME = GameConstants.MainUserDeckName;

    const float cardZPos = 253.0f;

	UIGrid grid;

	void Awake() {
		grid = GetComponent<UIGrid>();
	}

	public void UpdateCardPositions() {
		// This can be called before Awake has run, so the grid is fetched again here.
		if(grid == null) {
			grid = GetComponent<UIGrid>();
		}

		// Sort depends on this call to lay out containers by their new names.
		grid.Reposition();
	}

	public void ClearCards() {
		if(transform.childCount == 0 ) { return; }
		// The children are copied into an array first, so the destroy loop does not read the
		// hierarchy while containers are being destroyed.
		Transform[] children = new Transform[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)		
		{
		  children[i] = transform.GetChild(i);
		}
		 
		for (int i = 0; i < children.Length; i++)
		{
			if(children[i] != null) {
				if(children[i].childCount != 0) {
					// Only the first child goes back to the pool; the container is destroyed along
					// with anything else inside it.
					InGameCardContainer.Instance.DestroyCard(children[i].GetChild(0).gameObject);	

				}

				Destroy(children[i].gameObject);
			}
		}
	}
	
	public Transform[] GetCardContainerList() {
		Transform[] children = new Transform[this.transform.childCount];
		for (int i = 0; i < this.transform.childCount; i++)		
		{
			children[i] = this.transform.GetChild(i);
		}
		return children;
	}
	
	public bool IsVisible(Transform targetCard, Transform leftAnchor, Transform rightAnchor) {
		// The comparisons are strict, so a card exactly on an anchor counts as visible here.
		if(targetCard.position.x < leftAnchor.position.x ||  //if we're side and to the left, OR
			targetCard.position.x > rightAnchor.position.x) { //if we're side and to the right
			
			//not visible
			return false;
		}
		else {
			//visible
			return true;
		}
	}

    public void UpdateCardVisibility(Transform leftAnchor, Transform rightAnchor) {
        for (int i = 0; i < transform.childCount; i++) {
			if(transform.GetChild(i).position.x < leftAnchor.position.x ||  //if we're side and to the left, OR
				transform.GetChild(i).position.x > rightAnchor.position.x) { //if we're side and to the right

				//OFF SCREEN               if the container has children
				if(transform.GetChild(i).childCount > 0) {
			
					// Only the card is toggled; the container stays active.
					transform.GetChild(i).GetChild(0).gameObject.SetActive(false);
				}
			}
			else {
				//IF ON SCREEN if container has children
				if(transform.GetChild(i).childCount > 0) {

					transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
				}
			}
		}
		
	}
	
	//checks visibility in a given card container
	public bool CardIsVisible(Transform leftAnchor, Transform rightAnchor, string cardName) {
		//check all card containers
		for (int i = 0; i < transform.childCount; i++) {
			// A container exactly on an anchor is not visible here, unlike IsVisible. Names are
			// matched by substring, so prefixes added by Sort still match.
			float containerValue = transform.GetChild(i).position.x;
			if(containerValue < rightAnchor.position.x) {
				if(containerValue > leftAnchor.position.x) {
					if(transform.GetChild(i).name.Contains(cardName)) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	//Returns the relative position of a card to the anchors (-1 to the left, 0 on screen, 1 to the right)
	public int GetRelativeCardPosition(Transform leftAnchor, Transform rightAnchor, string cardName) {
		//-1 off on the left, 0 = on screen, 1 = off on the right
		
		for(int i = 0; i < transform.childCount; i++) {
			// The first container whose name contains cardName decides. One exactly on an anchor
			// passes none of the checks, so the search moves on; no match returns 0, the same as
			// on screen.
			if(transform.GetChild(i).name.Contains(cardName)) {
				float containerValue = transform.GetChild(i).position.x;
			if(containerValue < rightAnchor.position.x) {

					if(containerValue > leftAnchor.position.x) {
						return 0;
					}
				}
			
				if(containerValue < leftAnchor.position.x) {
					return -1;
				}
			
				if(containerValue > rightAnchor.position.x) {
					return 1;
				}
			}
		}
		return 0;
	}
	
	public void RemoveCard(GameObject card) {
		
		for (int i = 0; i < this.transform.childCount; i++) {
			//just sets the game parent of the card to null, doesn't destroy, just removes communication
			if(card == this.transform.GetChild(i).gameObject) {

				UIDragPanelContents dragParent =
					this.transform.GetChild(i).gameObject.GetComponent<UIDragPanelContents>();
				// The container's panel reference is cleared so the panel stops dragging it before
				// it is destroyed.
				dragParent.draggablePanel = null;

                GameObject cardContainerObj = transform.GetChild(i).gameObject;

                //loop through cards and assess if destroy or return to container
			    for (int j = 0; j < cardContainerObj.transform.childCount; j++) {
					// Cards with a GameCard go back to the pool; any other child is destroyed.
					if(cardContainerObj.transform.GetChild(j).GetComponent<GameCard>() != null) {
						InGameCardContainer.Instance.DestroyCard(cardContainerObj.transform.GetChild(j).gameObject);
					}
					else {
						Destroy(cardContainerObj.transform.GetChild(j).gameObject);
					}
				}
				
				//finally, destroy the card container because all the cards should be
				// taken care of one way or another
				Destroy(cardContainerObj);
			
			}
		}
	}

    /// <summary>
    /// The badge is hidden only when deckName is the main deck; other decks behave as in AddCard.
    /// </summary>
    public void AddCardNoDeckBadge(CardInfo card, string deckName)
    {
        AddCard(card, deckName, true);
    }

	/// <summary>
	/// cardPrefab must carry UIButtonMessage, CardDeckEditContainer and UIDragPanelContents, all of
	/// which are read below.
	/// </summary>
	public void AddCard(CardInfo card, string deckName = null, bool hideDeckBadge = false)
    {
		//starting by making an empty gameobject container
		GameObject tempHolder = (GameObject)Instantiate(cardPrefab, transform.position, transform.rotation);
		tempHolder.transform.parent = transform;
		// Setting parent keeps the world scale, so the local scale is reset to 1 after
		// reparenting.
		tempHolder.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

		//then spawns card from object pool
		GameObject cardObj = InGameCardContainer.Instance.GetCard();

		cardObj.transform.parent = tempHolder.transform;
		cardObj.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		cardObj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		
        //placed card
		GameCard newDeckCard = cardObj.GetComponent<GameCard>();

		//sets up card
		newDeckCard.SetupCard(card);
		newDeckCard.SetSelected(false);
		newDeckCard.SetNoComboBlockerActive(false);
        newDeckCard.SetBtn(false, tempHolder, 0);
		if(deckName != null) {
			newDeckCard.setContainingDeck(deckName);
            
            // set "in deck" badge
            if(deckName == GameConstants.MainUserDeckName)
                newDeckCard.cardObj.inDeckSashObj.SetActive(!hideDeckBadge);
            else if(isaNewCard(newDeckCard.cardName) && deckName.Equals("PlayerCollection")) {
                newDeckCard.cardObj.newCardSash.SetActive(true);
			}
		}		
		
		tempHolder.GetComponent<UIButtonMessage>().target = newDeckCard.gameObject;
		//set our names so when changing to *deck view* we sort by type and not by cardname
		if(tempHolder.GetComponent<CardDeckEditContainer>().inResearch) {
			if(newDeckCard.cardType == 0) {
				tempHolder.name = newDeckCard.cardName;
			}
			else {
				// The "zzz" prefix sorts cards whose type is not 0 after the type-0 cards.
				tempHolder.name = "zzz" + newDeckCard.cardName;
				newDeckCard.SetIsFinalFormOverlayActive(true);
			}
		}
		else {
			tempHolder.name = newDeckCard.cardName;
		}
		
		tempHolder.GetComponent<CardDeckEditContainer>().gameCard = newDeckCard;

		UIDragPanelContents dragParent = tempHolder.GetComponent<UIDragPanelContents>();
		dragParent.draggablePanel = draggablePanel;
	}

	/// <summary>
	/// This matches AddCard, except that it also calls FlipCard(false, 0.0f) and never sets a sash.
	/// </summary>
	public void AddHiddenCard(CardInfo card, string deckName = null)
	{
		//starting by making an empty gameobject container
		GameObject tempHolder = (GameObject)Instantiate(cardPrefab, transform.position, transform.rotation);
		tempHolder.transform.parent = transform;
		tempHolder.transform.localScale = new Vector3(1.0f,1.0f,1.0f);

		//then spawns card from object pool
		GameObject cardObj = InGameCardContainer.Instance.GetCard();

		cardObj.transform.parent = tempHolder.transform;
		cardObj.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		cardObj.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		
        //placed card
		GameCard newDeckCard = cardObj.GetComponent<GameCard>();

		//sets up card
		newDeckCard.SetupCard(card);
		newDeckCard.SetSelected(false);
		newDeckCard.SetNoComboBlockerActive(false);
		newDeckCard.SetBtn(false, tempHolder, 0);
		newDeckCard.FlipCard(false, 0.0f);
		if(deckName != null) {
			newDeckCard.setContainingDeck(deckName);
		}		
		
		tempHolder.GetComponent<UIButtonMessage>().target = newDeckCard.gameObject;
		//set our names so when changing to *deck view* we sort by type and not by cardname
		if(tempHolder.GetComponent<CardDeckEditContainer>().inResearch) {
			if(newDeckCard.cardType == 0) {
				tempHolder.name = newDeckCard.cardName;
			}
			else {
				tempHolder.name = "zzz" + newDeckCard.cardName;
				newDeckCard.SetIsFinalFormOverlayActive(true);
			}
		}
		else {
			tempHolder.name = newDeckCard.cardName;
		}
		
		tempHolder.GetComponent<CardDeckEditContainer>().gameCard = newDeckCard;

		UIDragPanelContents dragParent = tempHolder.GetComponent<UIDragPanelContents>();
		dragParent.draggablePanel = draggablePanel;
		
	}
	
	/// <summary>
	/// The stored value is one string of names. The first substring match is removed, and the
	/// trimmed result is always written back. Example: "Bolt Spark" minus "Bolt" is stored as
	/// "Spark".
	/// </summary>
	bool isaNewCard(string cardName) {
		bool ret = false;
		
		string newCards = KeychainPrefs.GetString(DataKeys.NEW_DECK_CARDS_KEY, string.Empty);
		
		if(newCards.Contains(cardName))
        {
			ret = true;
			newCards = newCards.Remove(newCards.IndexOf(cardName), cardName.Length);
		}
		
		newCards = newCards.Trim();
		KeychainPrefs.SetString(DataKeys.NEW_DECK_CARDS_KEY, newCards);
		
		return ret;
	}

	public enum SortType {
		Alphabetical, Deck, Atk, Def, Level, Rarity
	}

	/// <summary>
	/// Containers without a card keep their current name, and they are still included when the grid
	/// repositions.
	/// </summary>
	public void Sort(CardAddControl.SortType sortBy, bool lowToHigh = false) {
		if(transform.childCount == 0 ) { return; }
        for (int i = 0; i < transform.childCount; i++) {
			Transform cardContainer = transform.GetChild(i);
			if(cardContainer == null) { continue; }
			if(cardContainer.childCount <= 0) { continue; }
			if(cardContainer.GetChild(0) == null) { continue; }
			GameCard currCardInfo = cardContainer.GetChild(0).GetComponent<GameCard>();
			cardContainer.name = GetSortedCardName(currCardInfo, sortBy, lowToHigh);
		}
		UpdateCardPositions();
	}

	// from left to right, the lower the number, the more left that card group will be
	string GetSortedCardName(GameCard cardInfo, CardAddControl.SortType sortBy, bool lowToHigh) {
		//unplaceholder'd cards are sorted seperately
		if(cardInfo == null) {
			// "z" groups containers without a GameCard toward the end of the order.
			return "z";
		}
		string retval = string.Empty;
		switch(sortBy) {
		case CardAddControl.SortType.Alphabetical: {
			// The deck name is a tiebreaker, so equal card names keep a stable order across decks.
			retval = cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			break;
		}
		case CardAddControl.SortType.Deck: {
			retval =  cardInfo.GetContainingDeck() + " " + cardInfo.cardName;
			
			// Prefixes order the groups: new cards first ("0 "), then the collection ("1 "), then
			// other decks. A new card in the collection becomes "0 1 ...".
			if(cardInfo.GetContainingDeck() == "PlayerCollection") {
				retval = "1 " + retval;
			}
			if(cardInfo.cardObj.newCardSash.activeSelf) {
				retval = "0 " + retval;
			}
			break;
		}
		case CardAddControl.SortType.Atk: {
			if(lowToHigh) {
				retval = cardInfo.atk.ToString("00") + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			else {
				int temp = 99-cardInfo.atk;
				retval = temp.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			break;
		}
		case CardAddControl.SortType.Def: {
			if(lowToHigh) {
				retval = cardInfo.def.ToString("00") + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			else {
				int temp = 99-cardInfo.def;
				retval = temp.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			break;
		}
		case CardAddControl.SortType.Level: {
			if(lowToHigh) {
				retval = cardInfo.level.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			else {
				int temp = 9-cardInfo.level;
				retval = temp.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			break;
		}
		case CardAddControl.SortType.Rarity: {
			if(lowToHigh) {
				retval = cardInfo.rarity.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			else {
				int temp = 9-cardInfo.rarity;
				retval = temp.ToString() + " " + cardInfo.cardName + " " + cardInfo.GetContainingDeck();
			}
			break;
		}
		}
		return retval;
	}
}
