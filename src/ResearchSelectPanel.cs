/*
 * Lets the player pick two cards for combo research. On show, the main deck and the collection are
 * listed in a scrolling grid. Selecting a card checks the pair with ComboManager, and a usable
 * pick moves a copy from InGameCardContainer into the left or right slot while removing it from
 * the grid. Once both slots hold a pair with a combo result, the start button, flash and research
 * time appear, and StartResearch hands the pair to ComboResearchPanel under the slot index saved
 * by SetupButtonResearch. Slot copies go back to the grid when replaced and are destroyed when the
 * panel hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*Draws the screen to choose a combo to research.
 */
public class ResearchSelectPanel : BasePanel {

	public static ResearchSelectPanel Instance;
	
	public UIGrid cardViewGrid;
	/// <summary>
	/// Owns the grid's card list. Cards are added, removed, sorted and cleared through it.
	/// </summary>
	public CardAddControl cardViewAddControl;
	
	public Transform leftCardAnchor;
	public Transform rightCardAnchor;
	/// <summary>
	/// Bounds used each frame to decide which grid cards are visible.
	/// </summary>
	public Transform cardLeftMax;
	public Transform cardRightMax;
	
	public UIButton startResearchBtn;
	
	public GameObject researchTotalTime;
	public UISprite researchTotalTimeOutline;
	public UILabel researchTotalTimeLabel;
		
	/// <summary>
	/// Copies shown in the slots, not the grid objects themselves. primaryGameCard points at
	/// whichever slot card is compared against the grid for combo banners.
	/// </summary>
	public GameCard leftCard;
	public GameCard rightCard;
	public GameCard primaryGameCard;	
		
	/// <summary>
	/// Research slot index from SetupButtonResearch, forwarded unchanged to
	/// ComboResearchPanel.StartResearch.
	/// </summary>
	private int targetBtn;
	
	public UILabel SortLabel;
	public UILabel SortDisplayLabel;

	public GameObject flashObject;
	
	private void Awake () {
		Instance = this;
	} 
	
	/// <summary>
	/// Does nothing while hidden. While shown, it refreshes card visibility and, during the
	/// tutorial main sequence, moves the tutorial hand to match the grid.
	/// </summary>
	private void Update () {
		if(!IsShowing()) {
			return;
		}
		cardViewAddControl.UpdateCardVisibility(cardLeftMax, cardRightMax);
		if(TutorialPanel.Instance.IsMainSequence()){
			DialogueDisplayPanel.Instance.UpdateHand (cardViewAddControl, cardLeftMax, cardRightMax);
		}
	}
	
	protected override void OnShow() {
		SetupCards();
		UpdateChildColliders();
		
		// The start button stays off until SetupCurrentCombo finds a valid pair.
		startResearchBtn.isEnabled = false;
		
		flashObject.SetActive(false);
		researchTotalTime.SetActive(false);
		
		BackButtonManager.Instance.OnBackButtonPressed (OnCloseClicked);

	}
	
	/// <summary>
	/// Clears the grid and destroys both slot copies, nulling every slot reference so the next show
	/// starts with empty slots.
	/// </summary>
	protected override void OnHide() {
		cardViewAddControl.ClearCards(); 
		
		if(leftCard != null) {
			InGameCardContainer.Instance.DestroyCard(leftCard.gameObject);
			leftCard = null;
		}
		
		if(rightCard != null) {
			InGameCardContainer.Instance.DestroyCard(rightCard.gameObject);
			rightCard = null;
		}

		primaryGameCard = null;
	}
	
	/// <summary>
	/// Blocked during the tutorial main sequence. The left copy's card info goes back into the grid
	/// and the copy is destroyed. The primary card then becomes the right card if one is present,
	/// and the layout, combo state and banners are refreshed.
	/// </summary>
	private void ReturnLeftCard () {
		if(TutorialPanel.Instance.IsMainSequence()) {
			return;
		}
		
		if(leftCard != null) {
			cardViewAddControl.AddCard(leftCard.GetCardInfo(), null);		
			InGameCardContainer.Instance.DestroyCard(leftCard.gameObject);
			leftCard = null;
		} 
		
		if(rightCard != null) {
			primaryGameCard = rightCard;
		} else {
			primaryGameCard = leftCard;
		}
		
		StartCoroutine(DelayedReposition());
		
		SetupCurrentCombo();
		SetupAvailableComboVisiblity(primaryGameCard);		
	}
	
	private void ReturnRightCard () {
		if(TutorialPanel.Instance.IsMainSequence()) {
			return;
		}
		// Puts the right copy's card info back into the grid and destroys the copy.
		if(rightCard != null) {
			cardViewAddControl.AddCard(rightCard.GetCardInfo(), null);		
			InGameCardContainer.Instance.DestroyCard(rightCard.gameObject);
			rightCard = null;
		} 
		
		if(leftCard != null) {
			primaryGameCard = leftCard;
		} else {
			primaryGameCard = leftCard;
		}
		
		StartCoroutine(DelayedReposition());
		
		SetupCurrentCombo();
		SetupAvailableComboVisiblity(primaryGameCard);	
	}
	
	/// <summary>
	/// Base cards are refused before any pair check. With a primary card set, the pair's flags
	/// decide the outcome. Already researching or already researched shows a message and stops. A
	/// pair with no combo shows a message, marks the pair as researching so it gets the no-combo
	/// banner, refreshes the banners and stops without placing the card. Any other case falls
	/// through to placement.
	/// </summary>
	public void CardSelected(GameCard card, GameObject cardObj) {

		if(card.cardType == GlobalDefines.CardType.Base) {
			DialogueDisplayPanel.Instance.ShowMessage("No Combo".ToUpper(), "Prism Bots cannot be used in combos!".ToUpper(), false);
			return;
		}
		
		if(primaryGameCard != null) {
			bool comboExists = ComboManager.Instance.ComboExists(primaryGameCard.cardName, card.cardName);
			bool comboSearching = ComboManager.Instance.ComboResearching(primaryGameCard.cardName, card.cardName);
			bool comboKnown = ComboManager.Instance.ComboKnown(primaryGameCard.cardName, card.cardName);
			
			if(comboExists && !comboSearching && !comboKnown){
				//Who cares?
			} else if (comboExists && comboSearching && !comboKnown) {
				DialogueDisplayPanel.Instance.ShowMessage("Already Found".ToUpper(), "You are already researching that combo!".ToUpper(), false);
				return;
			} else if (comboExists && comboSearching && comboKnown) {
				DialogueDisplayPanel.Instance.ShowMessage("Already Found".ToUpper(), "You have already researched that combo!".ToUpper(), false);
				return;
			} else if(!comboExists && !comboSearching) {
				DialogueDisplayPanel.Instance.ShowMessage("No Combo".ToUpper(), "Those cards do not make a combo!".ToUpper(), false);
				ComboManager.Instance.SetComboResearching(primaryGameCard.cardName, card.cardName);
				SetupAvailableComboVisiblity(primaryGameCard);
				return;
			} else if(!comboExists && comboSearching) {
				DialogueDisplayPanel.Instance.ShowMessage("No Combo".ToUpper(), "Those cards do not make a combo!".ToUpper(), false);
				ComboManager.Instance.SetComboResearching(primaryGameCard.cardName, card.cardName);
				SetupAvailableComboVisiblity(primaryGameCard);
				return;
			}
		}		
		
		
		// Placement order: with no primary card, the pick goes left and becomes primary. Otherwise
		// it fills an empty left slot, then an empty right slot. When both are full, it replaces
		// the slot that is not primary.
		if(primaryGameCard == null) {//There are no cards in spots
			leftCard = SetupAndAddCardToTransform(card, leftCardAnchor);
			cardViewAddControl.RemoveCard(cardObj);
			primaryGameCard = leftCard;
		} else if(leftCard == null) {
			leftCard = SetupAndAddCardToTransform(card, leftCardAnchor);
			cardViewAddControl.RemoveCard(cardObj);
		} else if(rightCard == null) {
			rightCard = SetupAndAddCardToTransform(card, rightCardAnchor);
			cardViewAddControl.RemoveCard(cardObj);
		} else if(primaryGameCard == leftCard) {
			//Return the Right card and add the card to the Right
			ReturnRightCard();
			rightCard = SetupAndAddCardToTransform(card, rightCardAnchor);
			cardViewAddControl.RemoveCard(cardObj);
		} else if(primaryGameCard == rightCard) {
			//Return the Left Card and add the card to the Left
			ReturnLeftCard();			
			leftCard = SetupAndAddCardToTransform(card, leftCardAnchor);
			cardViewAddControl.RemoveCard(cardObj);
		} 
		
		StartCoroutine(DelayedReposition());
		
		SetupCurrentCombo();
		SetupAvailableComboVisiblity(primaryGameCard);
		// Moves the tutorial on after a pick, since the main sequence waits for this step.
		if(TutorialPanel.Instance.IsMainSequence()) { TutorialPanel.Instance.MainSequence(); }
	}
	
	/// <summary>
	/// Waits one frame before repositioning the grid, so the layout runs after this frame's card
	/// changes.
	/// </summary>
	private IEnumerator DelayedReposition () {
		yield return null;
			
		cardViewGrid.Reposition();
	}
	
	/// <summary>
	/// Takes a card object from InGameCardContainer, copies the picked card's info into it, turns
	/// off its button and selection, and parents it to the anchor at the anchor's position with
	/// unit scale. Removing the grid card is left to the caller.
	/// </summary>
	public GameCard SetupAndAddCardToTransform(GameCard card, Transform anchor) {
		GameObject objTarget = InGameCardContainer.Instance.GetCard();
		GameCard targetCard = objTarget.GetComponent<GameCard>();
		
		
		targetCard.SetupCard(card.GetCardInfo());
		targetCard.SetBtn(false, gameObject, 0);
		targetCard.SetSelected(false);
		
		targetCard.transform.parent = anchor;
		objTarget.transform.position = anchor.transform.position;
		objTarget.transform.localScale = new Vector3(1,1,1);
		
		return targetCard;
	}
	
	/// <summary>
	/// Enables research only when both slots are filled and ComboManager returns a result for the
	/// pair. The result card's rarity picks the outline sprite and the hour count from
	/// rarityResearchOffsets. An offset of 3 shows "3 HRS" and an offset of 1 shows "1 HR".
	/// </summary>
	private void SetupCurrentCombo () {
		if(leftCard != null && rightCard != null){
			//Make sure that the right + left card's combo is able to be researched
			if(ComboManager.Instance.GetComboResult(leftCard.cardName, rightCard.cardName) != null) {
				flashObject.SetActive(true);
				startResearchBtn.isEnabled = true;

				researchTotalTime.SetActive(true);
				CardRarity rarity = ComboManager.Instance.GetComboResult(leftCard.cardName, rightCard.cardName).card.cardRarity;
				researchTotalTimeOutline.spriteName = ComboResearchPanel.Instance.cardRarityOutlines[(int)rarity];
				researchTotalTimeLabel.text = ((int)GameConstants.rarityResearchOffsets[(int)rarity]).ToString() + ((GameConstants.rarityResearchOffsets[(int)rarity] > 1)?" Hrs":" Hr").ToUpper();
			} else {
				flashObject.SetActive(false);
				startResearchBtn.isEnabled = false;
				researchTotalTime.SetActive(false);
			}

		} else {
			flashObject.SetActive(false);

			startResearchBtn.isEnabled = false;
			researchTotalTime.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each non-Base grid card has all three banners cleared and then gets at most one. Researching
	/// goes to an existing, unfinished pair. Learned goes to an existing pair that is both
	/// researching and known. No-combo goes to a missing pair already marked researching. Without a
	/// primary card, the banners are only cleared.
	/// </summary>
	private void SetupAvailableComboVisiblity (GameCard currentPrimaryCard) {
		
		if(currentPrimaryCard != null) {
			Transform[] containers = cardViewAddControl.GetCardContainerList();

			foreach(Transform container in containers) {
				GameCard targetGameCard = container.GetComponent<CardDeckEditContainer>().gameCard;

				if(targetGameCard.cardType != GlobalDefines.CardType.Base){
					bool comboExists = ComboManager.Instance.ComboExists(currentPrimaryCard.cardName, targetGameCard.cardName);
					bool comboSearching = ComboManager.Instance.ComboResearching(currentPrimaryCard.cardName, targetGameCard.cardName);
					bool comboKnown = ComboManager.Instance.ComboKnown(currentPrimaryCard.cardName, targetGameCard.cardName);
			
					//Resetting every each time.
					targetGameCard.SetResearchingBanner(false);
					targetGameCard.SetLearnedComboBanner(false);
					targetGameCard.SetNoComboBanner(false);
					
					if(comboExists && !comboSearching && !comboKnown){
						//Who cares?
					} else if (comboExists && comboSearching && !comboKnown) {
						targetGameCard.SetResearchingBanner(true);
					} else if (comboExists && comboSearching && comboKnown) {
						targetGameCard.SetLearnedComboBanner(true);
					} else if(!comboExists && !comboSearching && !comboKnown) {
						//Who Cares?
					} else if(!comboExists && comboSearching && !comboKnown) {
						targetGameCard.SetNoComboBanner(true);
					}
				}
			}
			
		} else {
			Transform[] containers = cardViewAddControl.GetCardContainerList();
			foreach(Transform container in containers) {
				GameCard targetGameCard = container.GetComponent<CardDeckEditContainer>().gameCard;
				if(targetGameCard.cardType != GlobalDefines.CardType.Base){
					//Resetting every each time.
					targetGameCard.SetResearchingBanner(false);
					targetGameCard.SetLearnedComboBanner(false);
					targetGameCard.SetNoComboBanner(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the grid from the main user deck followed by the player collection, then lays out
	/// the card positions once at the end.
	/// </summary>
	public void SetupCards() {
	
		cardViewAddControl.ClearCards(); 
		
		Deck mainUserDeck = new Deck(GameConstants.MainUserDeckName);
		Deck playerCollection = new Deck("PlayerCollection");
		
		//USER STUFF
		
        if(mainUserDeck != null) {
            for(int i = 0; i < mainUserDeck.cardsInDeck.Count; i++) {
				
				cardViewAddControl.AddCard(mainUserDeck.cardsInDeck[i], null);
			}
		}
		
		//COLLECTION STUFF		
	
		if(playerCollection != null) {
			for(int i = 0; i < playerCollection.cardsInDeck.Count; i++) {
				cardViewAddControl.AddCard(playerCollection.cardsInDeck[i], null);
			}
		}
		cardViewAddControl.UpdateCardPositions();

	}	
	
	private void UpdateChildColliders () {
		cardViewGrid.Reposition();
		SetupUIGridChildren(cardViewGrid.transform);
	}
	
	/// <summary>
	/// Saves the slot index, then swaps panels behind the load screen.
	/// </summary>
	public void SetupButtonResearch(int btn){
		targetBtn = btn;
		StartCoroutine(ShowPanel());

	}
	
	/// <summary>
	/// The load screen covers the swap: after half a second the research panel hides and this one
	/// shows, and after another half second the load screen hides.
	/// </summary>
	private IEnumerator ShowPanel () {
		LoadScreenPanel.Instance.Show();
		yield return new WaitForSeconds(.5f);
		ComboResearchPanel.Instance.Hide();
		Show();
		yield return new WaitForSeconds(.5f);
		LoadScreenPanel.Instance.Hide();
	}
	
	/// <summary>
	/// Child 0 starts as both the leftmost and the rightmost, and because it equals itself it falls
	/// into the last branch. A child further left than the current leftmost switches off the old
	/// leftmost's colliders and replaces it, and the right side works the same way. Any other child
	/// switches off its own colliders.
	/// </summary>
	private void SetupUIGridChildren(Transform grid) {
		/*	Make sure the child gameobjects of the grid have their edge colliders switched off.
			
			First find the highest displayed and lowest displayed GameObject		
		*/
		
		Transform leftGameObject = null;
		Transform rightGameObject = null;
		
		if(grid.childCount != 0) {
			leftGameObject = grid.GetChild(0);
			rightGameObject = grid.GetChild(0);
		}
			
		for(int i = 0; i < grid.transform.childCount; i++) {
			Transform childTrans = grid.transform.GetChild(i);
			if(childTrans.localPosition.x < leftGameObject.localPosition.x) {
				//This is farther left. SwitchEdgeColliders			
				CardEdgeColliderControl control = leftGameObject.gameObject.GetComponent<CardEdgeColliderControl>();
				control.SetCollidersActive(false, false);

				leftGameObject = childTrans;
			} else if(childTrans.localPosition.x > rightGameObject.localPosition.x) {
				//This is farther Right 
				CardEdgeColliderControl control = rightGameObject.gameObject.GetComponent<CardEdgeColliderControl>();
				control.SetCollidersActive(false, false);
				
				rightGameObject = childTrans;
			} else {
				//Not the best for either. No colliders
				CardEdgeColliderControl control = childTrans.GetComponent<CardEdgeColliderControl>();
				control.SetCollidersActive(false, false);
			}	
			
			
		}
	}
	
	/// <summary>
	/// The label text holds the sort state and cycles A-Z, DECK, ATTACK, DEFENSE, LEVEL, RARITY,
	/// then back to A-Z. Each step applies the sort named by the new label. Label text outside this
	/// cycle does nothing.
	/// </summary>
	public void SortToggle () {
		if(TutorialPanel.Instance.IsMainSequence()) {
			return;
		}
		
		if(SortLabel.text == "A-Z") {
			cardViewAddControl.Sort(CardAddControl.SortType.Deck, true);
			SortLabel.text = "DECK";

		} else if(SortLabel.text == "DECK") {
			cardViewAddControl.Sort(CardAddControl.SortType.Atk);
			SortLabel.text = "ATTACK";
 
		} else if(SortLabel.text == "ATTACK") {
			cardViewAddControl.Sort(CardAddControl.SortType.Def);
			SortLabel.text = "DEFENSE";

		
		} else if(SortLabel.text == "DEFENSE") { 
			cardViewAddControl.Sort(CardAddControl.SortType.Level);
			SortLabel.text = "LEVEL";

		} else if(SortLabel.text == "LEVEL") {
			cardViewAddControl.Sort(CardAddControl.SortType.Rarity);				
			SortLabel.text = "RARITY";

	
		} else if(SortLabel.text == "RARITY") {
			cardViewAddControl.Sort(CardAddControl.SortType.Alphabetical);
			SortLabel.text = "A-Z";
		}
		
	}
	
	public void HighlightCard (string cardName) {
		HighlightController.Instance.HighlightCard (cardViewAddControl.transform, cardName);
	}

	/// <summary>
	/// Runs only after SetupCurrentCombo has enabled the button, so both slots hold a pair with a
	/// result. It logs the event, hands the pair and result name to the research panel for
	/// targetBtn, marks the pair as researching, then swaps back to the research panel.
	/// </summary>
	private void StartResearch() {
		if(TutorialPanel.Instance.IsMainSequence()) { TutorialPanel.Instance.CloseMessage(); }
	
		GameEvents.Instance.ComboResearchStarted(leftCard.cardName, rightCard.cardName, ComboManager.Instance.GetComboResult(leftCard.cardName, rightCard.cardName).card.name);
		
		ComboResearchPanel.Instance.StartResearch(targetBtn, leftCard.cardName, rightCard.cardName, ComboManager.Instance.GetComboResult(leftCard.cardName, rightCard.cardName).card.name);
		ComboManager.Instance.SetComboResearching(leftCard.cardName, rightCard.cardName);
		
		Hide();
		ComboResearchPanel.Instance.Show();
	}
	
	/// <summary>
	/// Closing is blocked during the tutorial main sequence. Otherwise it returns to the research
	/// panel.
	/// </summary>
	private void OnCloseClicked () {
		if(TutorialPanel.Instance.IsMainSequence()) {
			return;
		}
		Hide();
		ComboResearchPanel.Instance.Show();			
	}

}
