/*
 * Runs a popup where the player inspects a card from their hand and, if it is a combo piece, pairs
 * it with a second piece to preview and play the combined result. SetInspectedCard is the entry
 * point: it builds the hand copies through SetupHand and then opens either the pairing view or a
 * single-card view for other card types. Hand copies and the two piece slots are given integer ids
 * through SetBtn, and CardSelected reads those ids to update the left and right pieces, the combo
 * flags on the hand and the result card. PlayPressed writes the chosen cards into the shared user
 * data and hides the panel. OnHide destroys every spawned card, raises the closed event with
 * whether a play happened, and resets all state for the next show.
 */
using UnityEngine;
using System.Collections;

public class ComboInspectionPanel : BasePanel
{
	/// <summary>
	/// Receives true only when the panel closed through PlayPressed; a cancel or any other hide
	/// passes false.
	/// </summary>
	public delegate void ComboInspectionPanelClosed(bool wasPlayed);
	/// <summary>
	/// Set in Awake, so it holds whichever panel awoke last.
	/// </summary>
	public static ComboInspectionPanel Instance;
	public static ComboInspectionPanelClosed OnComboInspectionPanelClosed;

	public Transform cardInspectingAnchorPos;
	public Transform finalComboResultAnchor;
	public Transform leftComboPieceAnchor;
	public Transform rightComboPieceAnchor;
	/// <summary>
	/// One anchor per hand slot. SetupHand indexes this by hand position, so it needs at least as
	/// many entries as the hand has cards, and HighlightCard uses the same positions.
	/// </summary>
	public Transform[] handCardPlaces;

	public UIButton playBtn;

	public GameObject comboInspection;
	public GameObject finalFormInspection;

	public Transform finalFormComboResultAnchor;

	public GameObject inspectedHandAnchor;
	public Transform inspectedHandContainer;
	public GameObject blocker;
	public UILabel rightSelectLabel;

	public GameObject autoButton;
	public GameObject autoOn;
	public GameObject autoOff;

	//hand members
	private bool handSetup = false;
	/// <summary>
	/// handInfo and hand are parallel arrays: entry i of hand is the spawned copy built from entry
	/// i of handInfo, and i is also the button id that copy is given.
	/// </summary>
	private CardInfo[] handInfo;
	private GameCard[] hand;

	//display members
	private GameCard mainGameCard;
	private GameCard leftGameCard;
	private GameCard rightGameCard;

	/// <summary>
	/// Hand positions of the cards shown in the left and right piece slots, or -1 when a slot is
	/// empty; CardSelected compares against them to tell a second tap on a chosen card from a new
	/// choice.
	/// </summary>
	private int storedLeftCardIndex = -1;
	private int storedRightCardIndex = -1;

	/// <summary>
	/// The piece whose partner is being looked for; DisplayInitialBestCombo scores candidates
	/// against it, and CardSelected uses it to decide which slot a new choice fills.
	/// </summary>
	private GameCard primaryCard;
	private GameCard editCard;


	/// <summary>
	/// Button ids for the two piece slots. They lie outside the range of hand positions, so
	/// CardSelected can tell a slot id from a hand position.
	/// </summary>
	private const int LEFTCARDINDEX = -25;
	private const int RIGHTCARDINDEX = 25;

	/// <summary>
	/// Public, and loaded from KeychainPrefs in Start; when true, DisplayInitialBestCombo selects
	/// the best partner by itself.
	/// </summary>
	public bool shouldAutoCombo = false;

	/// <summary>
	/// Set just before Hide in PlayPressed and read in OnHide, which then clears it, so the flag
	/// covers a single show.
	/// </summary>
	private bool wasPlayed = false;

	private void Awake()
	{
		Instance = this;
	}

    private void Start()
    {
		// ToggleAutoCombo writes this value as 1 or 0; a missing key reads as 0 and leaves auto
		// combo off.
		if(KeychainPrefs.GetInt(DataKeys.AUTO_COMBO, 0) == 1)
        {
			shouldAutoCombo = true;
        }
		else
        {
			shouldAutoCombo = false;
        }
    }

    protected override void OnShow()
    {
        // Registers CancelPressed as the popup back handler while the panel is up; PlayPressed
        // clears it again.
        BackButtonManager.Instance.OnPopupBackButtonPressed(CancelPressed);
		UpdateAutoButton();
    }

    private void UpdateAutoButton()
    {
		// Below player level 5 the auto toggle is hidden, although shouldAutoCombo keeps whatever
		// value was loaded.
		if(PlayerLevelManager.Instance.GetCurrentLevel() < 5)
        {
			autoButton.SetActive(false);
			return;
        }
		if(shouldAutoCombo)
        {
			autoButton.SetActive(true);
			autoOn.SetActive(true);
			autoOff.SetActive(false);
        }
		else
        {
			autoButton.SetActive(true);
			autoOn.SetActive(false);
			autoOff.SetActive(true);
		}
    }

    protected override void OnHide()
    {
	// The hand copies are destroyed first. They sit under handCardPlaces, not under the piece
	// anchors, so FailSafeClearCards would not reach them.
	if (null != hand)
	{
	        for (int index = 0; index < hand.Length; ++index)
	        {
	            if (null != hand[index])
	            {
	                InGameCardContainer.Instance.DestroyCard(hand[index].gameObject);
	                hand[index] = null;
	            }
	        }
	}


        // These calls only destroy the objects; the fields themselves are cleared further down.
        RemoveDisplayCard(leftGameCard);
        RemoveDisplayCard(mainGameCard);
        RemoveDisplayCard(rightGameCard);

        // Removes any card still parented under the piece or result anchors that the fields no
        // longer point to.
        FailSafeClearCards();

        if (null != OnComboInspectionPanelClosed)
        {
			// Raised before the reset so listeners get this show's wasPlayed value.
			OnComboInspectionPanelClosed(wasPlayed);
        }
		wasPlayed = false;
        //reset storage
        handSetup = false;
        hand = null;
        handInfo = null;
        primaryCard = null;
        editCard = null;

        leftGameCard = null;
        rightGameCard = null;
        mainGameCard = null;
        storedLeftCardIndex = -1;
        storedRightCardIndex = -1;
    }

    /// <summary>
    /// Destroys the card through the container. Assigning null here only changes the parameter, so
    /// callers clear their own field when they need it empty.
    /// </summary>
    private void RemoveDisplayCard(GameCard card)
    {
        if (null != card)
        {
            InGameCardContainer.Instance.DestroyCard(card.gameObject);
            card = null;
        }
    }

    /// <summary>
    /// Quick way to make sure that no cards get left behind in our display panel
    /// </summary>
    private void FailSafeClearCards()
    {
        // GetComponentInChildren returns a single card, so each of the three anchors loses at most
        // one leftover per call.
        GameCard checkCard = leftComboPieceAnchor.GetComponentInChildren<GameCard>();
        if (null != checkCard)
        {
            RemoveDisplayCard(checkCard);
        }
        checkCard = rightComboPieceAnchor.GetComponentInChildren<GameCard>();
        if (null != checkCard)
        {
            RemoveDisplayCard(checkCard);
        }
        checkCard = finalComboResultAnchor.GetComponentInChildren<GameCard>();
        if (null != checkCard)
        {
            RemoveDisplayCard(checkCard);
        }
    }

    /// <summary>
    /// Will properly setup the inspected card
    /// </summary>
    /// <param name="gameCard"></param>
    public void SetInspectedCard(GameCard gameCard, int index)
    {      
        // index is a position in the caller's order; both views flip it with 4 - index before
        // reading the hand.
        gameCard.RegisterAsComboInspected();
		wasPlayed = false;

        // Leftovers are cleared before anything new is spawned under the anchors.
        FailSafeClearCards();

        MainGameGUIPanel.Instance.SetMenuButton(false);
        // Both views and the hand anchor start hidden, so only the branch chosen below becomes
        // visible.
        comboInspection.SetActive(false);
        finalFormInspection.SetActive(false);
        inspectedHandAnchor.SetActive(false);

        // Combo pieces open the pairing view; every other card type gets the single-card
        // explanation.
        if (gameCard.cardType == GlobalDefines.CardType.ComboPiece)
        {
            ShowComboSelection(gameCard, index);
        }
        else
        {
            ShowFinalFormExplanation(gameCard, index);
        }

        // Started after the view is built, so the coroutine sees the cards created here.
        StartCoroutine(DoubleCheckEnableCards());
    }

    private IEnumerator DoubleCheckEnableCards()
    {
        // Waits 0.05 seconds, then sets each display card and each hand copy active again,
        // skipping any that are null.
        yield return new WaitForSeconds(.05f);
        if (null != leftGameCard)
        {
            leftGameCard.gameObject.SetActive(true);
        }
        if (null != mainGameCard)
        {
            mainGameCard.gameObject.SetActive(true);
        }
        if (null != rightGameCard)
        {
            rightGameCard.gameObject.SetActive(true);
        }
        if (null != hand)
        {
            for (int index = 0; index < hand.Length; ++index)
            {
                if (null != hand[index])
                {
                    hand[index].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Shows the inital inspected combo piece as well as setups up the hand cards for combo match up
    /// </summary>
    /// <param name="gameCard"></param>
    public void ShowComboSelection(GameCard gameCard, int index)
    {
        comboInspection.SetActive(true);
        inspectedHandAnchor.SetActive(true);

        // Must run before handInfo and hand are read below; on the first call of a show it spawns
        // the hand copies.
        SetupHand();

        // The caller counts positions the other way round. Index 0 becomes hand position 4, and
        // index 4 becomes 0. CardSelected applies the same 4 - x when it reports focus back to
        // PlayerHandPanel.
        index = 4 - index;

        CardInfo info = handInfo[index];
        // At first the result slot shows the inspected card alone, before any partner is chosen.
        GameObject resultCard = AddCardToTransform(finalComboResultAnchor);

        //set up main start card, and display it
        mainGameCard = resultCard.GetComponent<GameCard>();
        mainGameCard.SetupCard(info);
        mainGameCard.SetBtn(false, gameObject, 0);
        mainGameCard.SetSelected(false);
        mainGameCard.SetNoComboBlockerActive(false);

        //get the inspected card, setup a copy for match up
        CardInfo matchCard = handInfo[index];
        GameObject pieceCardObj = AddCardToTransform(leftComboPieceAnchor);
        leftGameCard = pieceCardObj.GetComponent<GameCard>();
        leftGameCard.SetupCard(matchCard);
        storedLeftCardIndex = index;
        // The left copy carries LEFTCARDINDEX, which CardSelected treats as a request to clear the
        // left slot.
        leftGameCard.SetBtn(true, gameObject, LEFTCARDINDEX);
        leftGameCard.SetSelected(false);
        leftGameCard.SetNoComboBlockerActive(false);

        // Marks the inspected card in the hand; its position is stored above so CardSelected can
        // recognise a second tap on it.
        hand[index].SetSelected(true);

        primaryCard = leftGameCard;

        //reset right card
        rightGameCard = null;
        editCard = rightGameCard;

        // Passing a real card and index takes the partner branch, which makes the hand cards with
        // known combos for this piece glow.
        SetupCombosAvailable(hand[index], index);

        // Must follow the availability pass, because it only considers hand cards flagged with
        // SetCanCombo(true).
        DisplayInitialBestCombo();

        CheckDisplayCardsSetup();

		// Play is allowed with a single piece; CardSelected turns play off only when no card is
		// shown at all.
		playBtn.isEnabled = true;
    }

    private void CheckDisplayCardsSetup()
    {
        if (null != mainGameCard)
        {
            mainGameCard.SetSelected(false);
            mainGameCard.SetNoComboBlockerActive(false);
        }
        if (null != leftGameCard)
        {
            leftGameCard.SetSelected(false);
            leftGameCard.SetNoComboBlockerActive(false);
        }
        if (null != rightGameCard)
        {
            rightGameCard.SetSelected(false);
            rightGameCard.SetNoComboBlockerActive(false);
        }

        //if neither are set, or both are set, remove glow
        if((leftGameCard == null && rightGameCard == null) || (leftGameCard != null && rightGameCard != null))
        {
            // Iterates hand without a null check, so this must only run after SetupHand has filled
            // it.
            foreach(GameCard card in hand)
            {
                card.SetGlow(false);
            }
        }


    }

	/// <summary>
	/// Looks for the hand card whose combination with primaryCard scores highest under
	/// GetTotalCardValue. It then either selects that card (auto mode or forced) or only updates
	/// the prompt label.
	/// </summary>
	public void DisplayInitialBestCombo(bool forced = false)
    {
		//with no card chosen there is no partner to find
		if (null == primaryCard)
			return;

		// Both start at -1, so the first usable candidate always becomes the baseline. The hand
		// position of primaryCard, on whichever side it sits, is left out of the search.
		int bestCardIndex = -1;
		int bestScore = -1;
		//the primary card is the one its partner is found for, on either side
		int primaryIndex = (primaryCard == rightGameCard) ? storedRightCardIndex : storedLeftCardIndex;
		//loop through all cards, try to find one to glow
		for (int index = 0; index < hand.Length; ++index)
		{
			//next card is a useable combo
			if (hand[index].GetCanCombo())
			{
				//check that card should not be skipped
				if(bestCardIndex == -1 && index != primaryIndex)
                {
					// The first usable card other than the primary sets the baseline score.
					bestCardIndex = index;
					CardInfo check = new CardInfo(primaryCard.GetCardInfo(), hand[index].GetCardInfo());
					bestScore = GetTotalCardValue(check);
					continue;
				}
				if(index != primaryIndex)
                {
					CardInfo check = new CardInfo(primaryCard.GetCardInfo(), hand[index].GetCardInfo());
					int checkScore = GetTotalCardValue(check);
					// The test is strictly greater, so a tie keeps the earlier card. Candidates at
					// positions 1, 2 and 3 scoring 7, 9 and 9 leave bestCardIndex at 2.
					if(checkScore > bestScore)
                    {
						bestCardIndex = index;
						bestScore = checkScore;
                    }
					continue;
                }

			}
		}

		// During the tutorial's matching step, the tutorial highlights its next card whether or
		// not a partner was found.
		if (TutorialPanel.Instance.IsMatchSequence())
        {
			TutorialPanel.Instance.HighlightNextCard();
		}

        // Defaults to the no-combo prompt, which is replaced only when a candidate exists.
        rightSelectLabel.text = "NO\nCOMBOS\nAVAILABLE";
        //we found a spot to glow!

        if (bestCardIndex != -1)
        {
			if (shouldAutoCombo || forced)
			{
				// Uses the same path as a tap on a hand card, so the chosen card fills the slot
				// opposite primaryCard.
				CardSelected(bestCardIndex);
			}

			rightSelectLabel.text = "SELECT\nA\nCARD";
        }
	}


	public void ToggleAutoCombo()
    {
		// The new setting is saved at once, so the next Start picks it up.
		shouldAutoCombo = !shouldAutoCombo;
		if (shouldAutoCombo)
		{
			Debug.LogError("Activate");
			KeychainPrefs.SetInt(DataKeys.AUTO_COMBO, 1);
		}
		else
		{
			Debug.LogError("Deactivate");
			KeychainPrefs.SetInt(DataKeys.AUTO_COMBO, 0);
			//since we turned it off, we should check to if we need to deselect a second card, as we only do that automatically
			if (mainGameCard == leftGameCard)
            {
				RemoveDisplayCard(rightGameCard);
            }
			else if (mainGameCard == rightGameCard)
            {
				RemoveDisplayCard(leftGameCard);
            }

			
		}
		// Forced, so the best partner is selected right away even when the toggle has just been
		// turned off.
		DisplayInitialBestCombo(true);
		// Refreshes the on and off graphics to match the new value.
		UpdateAutoButton();
	}

	//pretty simple way to check which combos to show for likes and upgrades :3
	public int GetTotalCardValue(CardInfo info)
    {
		// A combined card with def 3 and atk 4 scores 7.
		return info.card.def + info.card.atk;
    }

    /// <summary>
    /// gameCard is only checked for null; the hand position in index decides which card counts as
    /// primary.
    /// </summary>
    private void SetupCombosAvailable(GameCard gameCard, int index)
    {
		//if we are running totally fresh, setup all applicable combos
        if (null == gameCard || index < 0)
        {
            for (int handIndex = 0; handIndex < hand.Length; ++handIndex)
            {
                // With no primary, every combo piece in the hand is selectable, and every other
                // card shows the no-combo blocker.
                if (hand[handIndex].GetCardInfo().cardType == GlobalDefines.CardType.ComboPiece)
                {
                    hand[handIndex].SetResearchBlockerActive(false);
                    hand[handIndex].SetNoComboBlockerActive(false);
                    hand[handIndex].SetCanCombo(true);
                }
                else
                {
                    hand[handIndex].SetResearchBlockerActive(false);
                    hand[handIndex].SetNoComboBlockerActive(true);
                    hand[handIndex].SetCanCombo(false);
                }
            }
        }
        else
        {
			//setup game card as primal, and toggle it
            hand[index].SetSelected(true);


            // Each hand card is checked against the primary card's id through ComboManager.
            int primaryCardId = hand[index].GetCardInfo().cardId;

            for (int handIndex = 0; handIndex < hand.Length; ++handIndex)
            {
                bool comboExists = false;
                bool comboKnown = false;

                // Cards that are not combo pieces keep both flags false and drop to the no-combo
                // branch below, unless they are the primary itself.
                if (hand[handIndex].GetCardInfo().cardType == GlobalDefines.CardType.ComboPiece)
                {
                    int matchCardId = hand[handIndex].GetCardInfo().cardId;
 

                    comboExists = ComboManager.Instance.ComboExists(primaryCardId, matchCardId);
                    comboKnown = ComboManager.Instance.ComboKnown(primaryCardId, matchCardId);
                }

                // The primary card stays selectable so a second tap can deselect it, but only its
                // partners glow.
                if ((comboExists && comboKnown) || handIndex == index)
                {
                    hand[handIndex].SetNoComboBlockerActive(false);
                    hand[handIndex].SetResearchBlockerActive(false);
                    hand[handIndex].SetCanCombo(true);

                    hand[handIndex].SetGlow(handIndex != index);
                }
                else if (comboExists && (comboKnown == false))
                {
                    hand[handIndex].SetNoComboBlockerActive(false);
                    hand[handIndex].SetResearchBlockerActive(true);
                    hand[handIndex].SetCanCombo(false);
                }
                else if (comboExists == false)
                {
                    hand[handIndex].SetNoComboBlockerActive(true);
                    hand[handIndex].SetResearchBlockerActive(false);
                    hand[handIndex].SetCanCombo(false);
                }

            }

        }
    }

    /// <summary>
    /// Shows the explanation for the final form after combining
    /// </summary>
    /// <param name="gameCard"></param>
    public void ShowFinalFormExplanation(GameCard gameCard, int index)
    {
        // Builds or resets the hand even though the hand anchor stays hidden in this view, so that
        // handInfo is filled for the lookup below.
        SetupHand();
        finalFormInspection.SetActive(true);
        inspectedHandAnchor.SetActive(false);

        // Same reversed position mapping as in ShowComboSelection.
        index = 4 - index;

        CardInfo info = handInfo[index];
        GameObject resultCard = AddCardToTransform(finalFormComboResultAnchor);

        //set up main start card, and display it
        mainGameCard = resultCard.GetComponent<GameCard>();
        mainGameCard.SetupCard(info);
        mainGameCard.SetBtn(false, gameObject, 0);
        mainGameCard.SetSelected(false);
        mainGameCard.SetNoComboBlockerActive(false);
        // Base cards take the colour of the player's activator type, as the hand copies do in
        // SetupHand.
        if (mainGameCard.cardType == GlobalDefines.CardType.Base)
            mainGameCard.SetComboColor(CurrentGameData.Instance.userData.activatorType);

        //get the inspected card, setup a copy for match up
		CardInfo matchCard = handInfo[index];

        //show how we get to this evolved card by adding this guy on, and hid it
        GameObject pieceCardObj = AddCardToTransform(finalFormComboResultAnchor);
        leftGameCard = pieceCardObj.GetComponent<GameCard>();
		leftGameCard.SetupCard(info);
		leftGameCard.SetBtn(false, gameObject, 0);
        leftGameCard.SetSelected(false);
        leftGameCard.SetNoComboBlockerActive(false);

        leftGameCard.transform.position = new Vector3(999, 999, 999);

    }

    /// <summary>
    /// Callback for when a card in a hand is selected
    /// </summary>
    /// <param name="card"></param>
    private void CardSelected(int card)
    {
        // card is either a hand position or one of the slot ids LEFTCARDINDEX and RIGHTCARDINDEX.
        bool skip_remainder = false;
        // Tapping the right slot, or the hand card already shown in it, clears the right side and
        // makes the left piece primary again.
        if (card == RIGHTCARDINDEX || card == storedRightCardIndex)
        {
            primaryCard = leftGameCard;
            if (null != rightGameCard)
            {
                InGameCardContainer.Instance.DestroyCard(rightGameCard.gameObject);
                rightGameCard = null;
                hand[storedRightCardIndex].SetSelected(false);
            }
            editCard = rightGameCard;
            storedRightCardIndex = -1;
            SetupCombosAvailable(primaryCard, storedLeftCardIndex);
            skip_remainder = true;
        }
        // This is a separate if, not part of the test above, so it is still checked after a
        // right-side clear. The else below runs only when neither clear happened.
        if(card == LEFTCARDINDEX || card == storedLeftCardIndex)
        {
            // If the right slot is empty, primaryCard becomes null and storedRightCardIndex is -1,
            // so SetupCombosAvailable takes its fresh branch.
            primaryCard = rightGameCard;
            if (null != leftGameCard)
            {
                InGameCardContainer.Instance.DestroyCard(leftGameCard.gameObject);
                leftGameCard = null;
                hand[storedLeftCardIndex].SetSelected(false);
            }
            editCard = leftGameCard;
            storedLeftCardIndex = -1;
            SetupCombosAvailable(primaryCard, storedRightCardIndex);
            skip_remainder = true;
        }
        else if (false == skip_remainder)
        {
            //start over on the left if nothing is set or there is no primary card
            if ((null == leftGameCard && null == rightGameCard) || primaryCard == null)
            {
                // When starting over, an existing left slot is reused and only its content
                // changes.
                if (null == leftGameCard)
                {
                    //we need to add a card to the left pos
                    leftGameCard = AddCardToTransform(leftComboPieceAnchor).GetComponent<GameCard>();
					hand[card].SetGlow(false);

                }

                leftGameCard.SetupCard(hand[card].GetCardInfo());
                storedLeftCardIndex = card;
                hand[card].SetSelected(true);

                primaryCard = leftGameCard;

                //setup selected button and other allowed combos
                leftGameCard.SetBtn(true, gameObject, LEFTCARDINDEX);
                SetupCombosAvailable(primaryCard, storedLeftCardIndex);
            }
                
            else if (primaryCard == rightGameCard)
            {           
                //need to deselect primary left card, and make this one primary after setting everything up
                if(null == leftGameCard)
                {
                    // With the right piece primary, a new choice replaces the left piece.
                    leftGameCard = AddCardToTransform(leftComboPieceAnchor).GetComponent<GameCard>();
                    hand[card].SetGlow(false);
                }
                else
                {
                    //deselect old left card
                    hand[storedLeftCardIndex].SetSelected(false);
					// The replaced card is deselected and glows again as a candidate.
					hand[storedLeftCardIndex].SetGlow(true);
				}
                leftGameCard.SetupCard(hand[card].GetCardInfo());
                storedLeftCardIndex = card;
                hand[card].SetSelected(true);

                //setup selected button and other allowed combos
                leftGameCard.SetBtn(true, gameObject, LEFTCARDINDEX);

                editCard = leftGameCard;
            }
            else if(primaryCard == leftGameCard)
            {
                //same as left, just repeat
                if (null == rightGameCard)
                {
                    // The usual path after the first pick: the chosen card fills or replaces the
                    // right slot.
                    rightGameCard = AddCardToTransform(rightComboPieceAnchor).GetComponent<GameCard>();
                    hand[card].SetGlow(false);
                }
                else
                {
                    hand[storedRightCardIndex].SetSelected(false);
                    hand[storedRightCardIndex].SetGlow(true);
                }

                rightGameCard.SetupCard(hand[card].GetCardInfo());
                storedRightCardIndex = card;
                hand[card].SetSelected(true);

                //setup selected button and other allowed combos
                rightGameCard.SetBtn(true, gameObject, RIGHTCARDINDEX);

                editCard = rightGameCard;

            }

        }

		//update which card is focused in the hand
		PlayerHandPanel.Instance.SetFocusedL(4 - storedLeftCardIndex);
		// Both focus calls flip back to the caller's order; an empty slot's -1 is passed as 4 -
		// (-1) = 5.
		PlayerHandPanel.Instance.SetFocusedR(4 - storedRightCardIndex);

        //now time to update the combo result, if necessary
        if (null != mainGameCard)
        {
            // The result card is rebuilt from scratch after every selection change.
            InGameCardContainer.Instance.DestroyCard(mainGameCard.gameObject);
            mainGameCard = null;
        }

        if (null != leftGameCard && null != rightGameCard)
        {
            //find out which card value goes where
            mainGameCard = AddCardToTransform(finalComboResultAnchor).GetComponent<GameCard>();

            CardInfo leftInfo = hand[storedLeftCardIndex].GetCardInfo();
            CardInfo rightInfo = hand[storedRightCardIndex].GetCardInfo();

            // Built from the hand copies at the stored positions, which hold the same info the
            // slot cards were set up with.
            CardInfo final = new CardInfo(leftInfo, rightInfo);
            mainGameCard.SetupCard(final);
            mainGameCard.SetBtn(false, gameObject, 0);
            // Only a combined result gets the activator colour here; a single chosen piece is
            // shown as it is.
            mainGameCard.SetComboColor(CurrentGameData.Instance.userData.activatorType);
        }
        else if (null != leftGameCard)
        {
            mainGameCard = AddCardToTransform(finalComboResultAnchor).GetComponent<GameCard>();

           mainGameCard.SetupCard(hand[storedLeftCardIndex].GetCardInfo());
            mainGameCard.SetBtn(false, gameObject, 0);
        }
        else if(null != rightGameCard)
        {
            mainGameCard = AddCardToTransform(finalComboResultAnchor).GetComponent<GameCard>();
            mainGameCard.SetupCard(hand[storedRightCardIndex].GetCardInfo());
            mainGameCard.SetBtn(false, gameObject, 0);
        }
        else
        {
            //user deselect all cards, and empty buttons!!
        }

        // With no card chosen there is nothing to play.
        if (mainGameCard == null)
        {
            playBtn.isEnabled = false;
        }
        else
        {
            playBtn.isEnabled = true;
        }

        // Runs last, so the glow reset sees the final state of both slots.
        CheckDisplayCardsSetup();
    }

    /// <summary>
    /// On first pass, builds all needed cards in hand, on second pass hides them, so that we can show them again when needed
    /// </summary>
    private void SetupHand()
    {
        // Later calls within the same show only reset the flags; OnHide clears handSetup, so each
        // show builds the hand once.
        if(handSetup)
        {
            for (int index = 0; index < hand.Length; ++index)
            {
                hand[index].SetSelected(false);
                hand[index].SetNoComboBlockerActive(false);
                hand[index].SetResearchBlockerActive(false);
            }
        }
        else
        {
            // ToArray copies the list, so later changes to the deck's hand during this show are
            // not reflected here.
            handInfo = CurrentGameData.Instance.userData.deck.cardsInHand.ToArray();
            hand = new GameCard[handInfo.Length];

            for (int index = 0; index < handInfo.Length; ++index)
            {
                GameObject card = AddCardToTransform(handCardPlaces[index]);



                hand[index] = card.GetComponent<GameCard>();
                hand[index].SetupCard(handInfo[index]);
                hand[index].SetSelected(false);
                hand[index].SetNoComboBlockerActive(false);
                hand[index].SetResearchBlockerActive(false);
                // The button id is the hand position, which CardSelected uses to index hand.
                hand[index].SetBtn(true, gameObject, index);
                card.name = hand[index].cardName;

                if (hand[index].cardType == GlobalDefines.CardType.Base)
                {
                    hand[index].SetComboColor(CurrentGameData.Instance.userData.activatorType);
                }
            }

            handSetup = true;
        }
    }

    /// <summary>
    /// Adds the card to the trans and changes local pos and scale to reflect 1:1
    /// </summary>
    /// <param name="trans"></param>
    /// <returns></returns>
    public GameObject AddCardToTransform(Transform trans)
    {
        // The world position is copied and the scale reset to 1, so the card sits exactly on the
        // anchor wherever the container had kept it.
        GameObject card = InGameCardContainer.Instance.GetCard();
        card.transform.parent = trans;
        card.transform.position = trans.transform.position;
        card.transform.localScale = new Vector3(1, 1, 1);
        return card;
    }

    /// <summary>
    /// sets the states of all buttons so when you hit play it launches the combo properly
    /// </summary>
    private void PlayPressed()
    {
        // If the tutorial refuses the pair, a message is shown and the panel stays open.
        if(!TutorialPanel.Instance.AllowPlay(leftGameCard, rightGameCard))
        {
			
            DialogueDisplayPanel.Instance.ShowMessage("Disabled", "Tap on another card to form a combo!", false);
            
            return;
        }

        PlayerHandPanel.Instance.CardPlayed();
        // An empty slot is stored as null, so a single piece is recorded without a partner.
        CurrentGameData.Instance.userData.userLeftCombo = (leftGameCard != null) ? leftGameCard.GetCardInfo() : null;
        CurrentGameData.Instance.userData.userRightCombo = (rightGameCard != null) ? rightGameCard.GetCardInfo() : null;
        CurrentGameData.Instance.userData.userFinalCombo = (mainGameCard != null) ? mainGameCard.GetCardInfo() : null;

        PlayerHandPanel.Instance.RemoveInspectedCardsFromHand();

        string finalCardName = (mainGameCard != null) ? mainGameCard.cardName : null;
        string leftCardName = (leftGameCard != null) ? leftGameCard.cardName : null;
        string rightCardName = (rightGameCard != null) ? rightGameCard.cardName : null;
        GameEvents.Instance.PlayerPlayChosen(leftCardName, rightCardName, finalCardName);

        // Both back handlers are cleared before hiding, so the cancel handler registered in OnShow
        // cannot fire after a play.
        BackButtonManager.Instance.OnBackButtonPressed(null);
        BackButtonManager.Instance.OnPopupBackButtonPressed(null);
		// Must be set before Hide, because OnHide reports it to listeners and then clears it.
		wasPlayed = true;
        Hide();
    }

    /// <summary>
    /// Hides panel, sets as back button pressed and returns to stage
    /// </summary>
    private void CancelPressed()
    {
        // During the tutorial's matching step the panel cannot be cancelled.
        if(TutorialPanel.Instance.IsMatchSequence())
        {
            DialogueDisplayPanel.Instance.ShowMessage("Disabled", "This button is disabled during the tutorial.", false);
            return;
        }
        MainGameGUIPanel.Instance.SetMenuButton(true);
        // Hide runs OnHide with wasPlayed still false, and then the hand panel is shown again.
        Hide();
        PlayerHandPanel.Instance.Show();
    }

    //animscontroller just needs to control the card stuff
    public void HighlightCard(string card)
    {
        // If no name matches, position 0 is highlighted; with duplicate names the last match wins.
        int cardIndex = 0;
        for (int i = 0; i < hand.Length; i++)
        {
            if (hand[i].cardName == card)
                cardIndex = i;
        }
        HighlightController.Instance.HighlightCard(handCardPlaces[cardIndex], card);
    }

    /// <summary>
    /// Highlights the given object directly, without looking anything up in the hand.
    /// </summary>
    public void HighlightCard(GameObject card)
    {
        HighlightController.Instance.HighlightCard(card);
    }
}
