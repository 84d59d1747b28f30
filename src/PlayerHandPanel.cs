/*
 * Manages the player's on-screen hand during a match. cards has one slot per hand anchor, with
 * null marking an empty slot. RefillHandRoutine compacts the cards toward the highest slots, then
 * draws one card every 0.35 s until the hand is full or the deck is empty. It then offers a
 * keep-or-redraw choice once per ResetHand, which is skipped in the tutorial match sequence. Card
 * buttons stay inactive until the hand is kept, readyToPlay blocks CardSelected until the refill
 * coroutine finishes, and GetRealCardIndex maps slot indices to indices in the deck's cardsInHand
 * list when a card is played.
 */
using UnityEngine;
using System.Collections;

public class PlayerHandPanel : BasePanel
{		
	public static PlayerHandPanel Instance;
	
	public GameObject keepHandChoice;
	public GameObject drawPhaseClickBlocker;
	
	public float cardTweenSpeed = 6f;
	
	public Transform offScreenCardPos;
	public Transform[] cardHandPositionAnchors;
	/// <summary>
	/// Index i pairs with cardHandPositionAnchors[i]; the button on each card reports this slot
	/// index.
	/// </summary>
	public Transform[] cards = new Transform[GameConstants.maxCardsInHand];

	public Transform handContainer;
	public GameObject blocker;
	
	bool hasCheckedKeepHand;
	bool cardBtnsActive;
	public bool readyToPlay;

	/// <summary>
	/// Nullable slot indices of the cards under inspection; OnShow resets both to null even though
	/// they start at 0.
	/// </summary>
	int ? currentlyInspectedL = 0;
	int ? currentlyInspectedR = 0;
	/// <summary>
	/// Slot of the last removal, read by GetRealCardIndex; RemoveInspectedCardsFromHand clears it
	/// after its removals.
	/// </summary>
	int ? lastRemovedIndex = null;

	void Awake()
	{
		Instance = this;		
	}

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i] = null;
		}
	}

	//call on drawphase begin
	protected override void OnShow()
	{
		currentlyInspectedL = null;
		currentlyInspectedR = null;
	}

	protected override void OnHide()
	{
	}

	public void SetFocusedL(int foc)
	{
		// -1 clears the left focus; SetFocusedR treats -1 the same way.
		if (foc == -1)
		{
			currentlyInspectedL = null;
			return;
		}

		currentlyInspectedL = foc;
	}

	public void SetFocusedR(int foc)
	{
		if (foc == -1)
		{
			currentlyInspectedR = null;
			return;
		}
		currentlyInspectedR = foc;
	}

	public void ResetHand()
	{	
		hasCheckedKeepHand = false;
		cardBtnsActive = false;
		ClearHand();
	}

	void ClearHand()
	{
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] != null)
			{
				InGameCardContainer.Instance.DestroyCard(cards[i].gameObject);
				cards[i] = null;
			}
		}
		// After the card objects are destroyed, the deck itself is reset and reshuffled.
		CurrentGameData.Instance.userData.deck.ResetAndReshuffleCards();
	}

	public void CardSelected(int card)
	{
		// Taps are ignored until the refill has finished; selecting a card focuses it on the left
		// and clears the right.
		if (!readyToPlay) return;

		currentlyInspectedL = card;
		currentlyInspectedR = null;
		ComboInspectionPanel.Instance.SetInspectedCard(cards[card].GetComponent<GameCard>(), card);
		this.Hide();
		ComboInspectionPanel.Instance.Show();
	}

	public void RefillHand()
	{
		StartCoroutine(RefillHandRoutine());
	}

	IEnumerator RefillHandRoutine()
	{
		readyToPlay = false;
		SlideCardsToNewPositions();

		// An empty hand turns the click blocker on; CheckKeepHand or HandKept sets it later.
		if (CurrentGameData.Instance.userData.deck.cardsInHand.Count == 0)
		{
			drawPhaseClickBlocker.SetActive(true);
		}
			
		yield return null;
		// For example, if maxCardsInHand were 5, with 2 cards in hand and 10 in the deck this
		// draws 3 cards 0.35 s apart; with 1 card left in the deck, it draws only 1.
		while (CurrentGameData.Instance.userData.deck.cardsInHand.Count < GameConstants.maxCardsInHand && CurrentGameData.Instance.userData.deck.cardsInDeck.Count > 0)
		{
			AddCardToHand();
			
			yield return new WaitForSeconds(0.35f);
		}


		if (TutorialPanel.Instance.IsMatchSequence())
		{
			HandKept();
		}
		else
		{
			CheckKeepHand();

			BackButtonManager.Instance.OnBackButtonPressed(MainGameGUIPanel.Instance.OpenGameMenu);
		}
			
		// readyToPlay turns true 0.7 s after the keep prompt appears or the hand is kept.
		yield return new WaitForSeconds(0.7f);

		readyToPlay = true;
	}

	void CheckKeepHand()
	{
		// Only the first refill after ResetHand prompts; after a redraw the new hand is kept at
		// once, so a player gets at most one redraw.
		if (hasCheckedKeepHand)
		{
			HandKept();
			return;
		}
		
		// Pressing back while the prompt is up keeps the hand.
		BackButtonManager.Instance.OnPopupBackButtonPressed(HandKept);
		
		keepHandChoice.SetActive(true);
		drawPhaseClickBlocker.SetActive(true);
		hasCheckedKeepHand = true;
		return;
	}

	/// <summary>
	/// ClearHand resets the deck and RefillHand draws again; because hasCheckedKeepHand is already
	/// true, the new hand goes straight to HandKept.
	/// </summary>
	void RedrawHand()
	{
		ClearHand();
		RefillHand();
		keepHandChoice.SetActive(false);
		drawPhaseClickBlocker.SetActive(false);
		GameEvents.Instance.PlayerRedrawingHand();
	}

	void HandKept()
	{
		GameEvents.Instance.PlayerHandKept();
		keepHandChoice.SetActive(false);
		drawPhaseClickBlocker.SetActive(false);
		// Card buttons are enabled only here, once the hand is kept.
		cardBtnsActive = true;
		SetCardBtns();

		if (TutorialPanel.Instance.IsMatchSequence())
		{
			TutorialPanel.Instance.MatchSequence();
		}
	}

	public void AddCardToHand()
	{
		// Uses the same guard as the refill loop, so calling this on a full hand or an empty deck
		// does nothing.
		if (CurrentGameData.Instance.userData.deck.cardsInHand.Count < GameConstants.maxCardsInHand && CurrentGameData.Instance.userData.deck.cardsInDeck.Count > 0)
		{						
			GameObject cardObject = InGameCardContainer.Instance.GetCard();
			
			int nextOpen = GetOpenIndex(); 
			
			cards[nextOpen] = cardObject.transform;		   
			
			// Scale is set while the card is parented to the anchor, and Unity keeps world
			// position, rotation and scale on reparenting, so the card ends up at the anchor's
			// scale under the anchor's parent, starting off-screen.
			cards[nextOpen].transform.parent = cardHandPositionAnchors[nextOpen];	   
			
			cards[nextOpen].transform.position = offScreenCardPos.transform.position;		 
			cards[nextOpen].transform.localScale = new Vector3(1,1,1);

			cards[nextOpen].transform.parent = cardHandPositionAnchors[nextOpen].parent;	  	 
			
			CardInfo drawnCard = CurrentGameData.Instance.userData.deck.DrawRandomCard();
			
			GameCard card = cardObject.GetComponent<GameCard>();
			card.SetupCard(drawnCard);			
			card.SetSelected(false);		   	   
			card.SetNoComboBlockerActive(false);
			card.SetBtn(cardBtnsActive, this.gameObject, nextOpen);
			// The card is placed face down at once and flipped face up 0.5 s later by
			// FlipCardDelay.
			card.FlipCard(false, 0f);							   
			
			//set name to real card name for comparison
			cardObject.name = drawnCard.card.name;
			
			if (card.cardType == (int)CardType.FinalForm)
			{
				card.SetComboColor(CurrentGameData.Instance.userData.activatorType);
			}
			
			//broadcast event
			GameEvents.Instance.CardDrawn(drawnCard.card.name);
			
			SlideCardToNewPosition(nextOpen);
			
			MainGameGUIPanel.Instance.userInfoDisplay.playerDeckCount.text = CurrentGameData.Instance.userData.deck.cardsInDeck.Count.ToString();			   
			
			StartCoroutine(FlipCardDelay(card, 0.5f));
		}
	}

	IEnumerator FlipCardDelay(GameCard gameCard, float delay)
	{
		yield return new WaitForSeconds(delay);
		gameCard.FlipCard(true, 0.35f);
		yield return new WaitForSeconds(0.1f);
		gameCard.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		gameCard.gameObject.SetActive(true);
	}

	/// <summary>
	/// Removes the left card before the right one; each removal sets lastRemovedIndex, so the right
	/// card's index translation takes the left removal into account.
	/// </summary>
	public void RemoveInspectedCardsFromHand()
	{
		if (currentlyInspectedL != null)
		{
			RemoveCardFromHand((int)currentlyInspectedL);
		}
		
		if (currentlyInspectedR != null)
		{
			RemoveCardFromHand((int)currentlyInspectedR);
		}

		lastRemovedIndex = null;
	}

	public void SetCardBtns()
	{
		for (int i = 0; i < cards.Length; i++)
		{
			SetCardBtnActive(cardBtnsActive, i);
		}
	}

	void SetCardBtnActive(bool active, int index)
	{
		if (cards[index] != null)
		{
			GameCard card = cards[index].GetComponent<GameCard>();
			card.SetBtn(active, this.gameObject, index);
		}
	}

	/// <summary>
	/// Returns the highest empty slot, which matches the direction SlideCardsToNewPositions packs
	/// toward; it returns 0 when no slot is empty.
	/// </summary>
	int GetOpenIndex()
	{
		int indx = 0;
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] == null)
			{
				indx = i;
			}
		}
		return indx;
	}

	public GameObject RemoveCardFromHand(int index)
	{
		GameObject cardRemoved = null;

		// An out-of-range index or an empty slot removes nothing and returns null, but
		// lastRemovedIndex is still updated below.
		if (index < cards.Length && index >= 0 && cards[index] != null)
		{		
			Debug.Log("Card Real Index: " + index);
			Debug.Log("Removing Card: " + GetRealCardIndex(index));
			
			// The deck records the play using the translated list index before the card object is
			// destroyed.
			CurrentGameData.Instance.userData.deck.PlayCard(CurrentGameData.Instance.userData.deck.cardsInHand[GetRealCardIndex(index)]);   
			
			cardRemoved = cards[index].gameObject;

			InGameCardContainer.Instance.DestroyCard(cardRemoved);
			
			cards[index] = null;
		}

		lastRemovedIndex = index;

		return cardRemoved;
	}

	/// <summary>
	/// Example with maxCardsInHand 5: with a full hand, slot 4 maps to 0 and slot 0 maps to 4. With
	/// 4 cards, slot 2 maps to 4-3=1 if lastRemovedIndex is 3, otherwise to 4-2=2. The result is
	/// then clamped to 0..cardCount.
	/// </summary>
	int GetRealCardIndex(int index)
	{
		int cardCount = CurrentGameData.Instance.userData.deck.cardsInHand.Count;
		
		int realIndex = index;
		
		if (cardCount == GameConstants.maxCardsInHand)
		{
			//set real index to be the opposite of the (5 - current register real index)
			realIndex = (cardCount - 1) - realIndex;
			
		}
		else
		{
			//check against last removed in hand - removes list index issue
			if (lastRemovedIndex != null && (int)lastRemovedIndex > realIndex)
			{
				realIndex = cardCount - (realIndex + 1);
			}
			else
			{
				//set realindex to (count - index pressed)
				realIndex = cardCount - realIndex;
			}
		}

		//Do the clamping after calculation
		realIndex = Mathf.Clamp(realIndex, 0, cardCount);

		return realIndex;
	}

	/// <summary>
	/// Counts null slots only; it does not check the deck.
	/// </summary>
	public int GetBlankCardsCount()
	{
		int count = 0;
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] == null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Removes the first slot in index order whose GameCard.cardName matches. Unlike the index
	/// overload, it does not call the deck's PlayCard or change lastRemovedIndex.
	/// </summary>
	public GameObject RemoveCardFromHand(string name)
	{
		GameObject cardRemoved = null;

		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] == null) continue;
			GameObject card = cards[i].gameObject;
			string cardName = card.GetComponent<GameCard>().cardName;			
			if (name == cardName)
			{
				cardRemoved = card;
				InGameCardContainer.Instance.DestroyCard(cardRemoved);
				cards[i] = null;
				break;
			}
		}

		return cardRemoved;
	}

	/// <summary>
	/// Packs the cards toward the highest slots. Example with 5 slots [A,_,B,_,_]: i=4 takes B from
	/// slot 2, giving [A,_,_,_,B]; i=3 then takes A, giving [_,_,_,A,B]. The deck is told once for
	/// each card moved.
	/// </summary>
	public void SlideCardsToNewPositions()
	{
		int c = cards.Length - 1;
		for (int i = c; i >= 0; i--)
		{
			if (cards[i] == null)
			{
				for (int j = i; j >= 0; j--)
				{
					if (cards[j] != null)
					{
						cards[i] = cards[j];
						cards[j] = null;
						CurrentGameData.Instance.userData.deck.SlideCardsInHandToNewPosition();
						SlideCardToNewPosition(i);
						break;
					}
				}
			}
		}
	}

	public void SlideCardToNewPosition(int index)
	{
		SetCardBtnActive(cardBtnsActive, index);
		TweenCardToPos(cards[index], cardHandPositionAnchors[index].position);
	}

	/// <summary>
	/// Duration is distance over speed, so the speed stays constant: 3 units at the default 6 gives
	/// a 0.5 s tween. An empty slot (null card) is skipped.
	/// </summary>
	void TweenCardToPos(Transform card, Vector3 pos)
	{
		if (card != null)
		{
			Vector3 curPos = card.position;
			float duration = 0f;
			float dist = Vector3.Distance(curPos, pos);
			duration = dist / cardTweenSpeed;

			TweenController.Instance.TweenTransToPos(card, pos, duration);
			StartCoroutine(ForceCardPanelRefresh(card, duration));
		}
	}
	
	/// <summary>
	/// Waits for the tween duration plus two frames before refreshing the card's UIPanel.
	/// </summary>
	IEnumerator ForceCardPanelRefresh(Transform card, float wait)
	{
		yield return new WaitForSeconds(wait);
		yield return null;
		yield return null;
		
		UIPanel panel = card.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Refresh();
		}
		else
		{
			Debug.LogError("Couldn't get panel on card to refresh");
		}		
	}

	public void HighlightCard(string cardName)
	{
		// The blocker stays on while a card is highlighted; CardPlayed turns it off and destroys
		// the highlight.
		blocker.SetActive(true);
		HighlightController.Instance.HighlightCard(handContainer, cardName);
	}

	public void CardPlayed()
	{
		blocker.SetActive(false);
		HighlightController.Instance.DestroyHighlight();
	}
}
