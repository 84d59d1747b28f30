/*
 * Plays the card reveal sequence once both players have their combos. RevealCombos starts a
 * coroutine that works through these steps. First it spawns the user's left card and optional
 * right card from InGameCardContainer and slides them together. It then replaces them with the
 * user's final card and spawns the opponent's final card, moves both to their end anchors, and
 * runs the activator-letter merge and FinalForm transformation where they apply. All card data
 * comes from CurrentGameData. The two final card transforms stay reachable through the getters
 * until ResetFinalCards clears them, and the sequence ends by raising
 * GameEvents.CardRevealsComplete.
 */
using System.Collections;
using UnityEngine;

public class ComboRevealPanel : BasePanel
{
	/// <summary>
	/// Set in Awake, so it is valid only after this panel has awakened; a later instance would
	/// overwrite it.
	/// </summary>
	public static ComboRevealPanel Instance;

	public Transform rightCardStart;
	public Transform leftCardStart;
	public Transform cardFinalPosition;
	public Transform opponentCardStartPosition;
	public Transform opponentCardEndPosition;
	public Transform playerCardEndPosition;
	/// <summary>
	/// Stored near the end of RevealCombosProcedure; null before the first reveal and again after
	/// ResetFinalCards.
	/// </summary>
	private Transform userFinalCard;
	private Transform opponentFinalCard;
	/// <summary>
	/// Base duration in seconds; most steps use half of it, so 0.5 gives 0.25 s slides and flips.
	/// </summary>
	public float cardTweenTime = 0.5f;

	private void Awake()
	{	
		Instance = this;
	}

	protected override void OnShow()
	{
	}

	protected override void OnHide()
	{}

	public void RevealCombos()
	{
		StartCoroutine(RevealCombosProcedure());
	}

	/// <summary>
	/// Returns null without touching the container when cardInfo is null. Otherwise it takes a card
	/// from InGameCardContainer, places it on the anchor and sets it up as a non-interactive,
	/// unselected card with the second activator letter showing. Opponent cards also get their
	/// attack icon flipped.
	/// </summary>
	private GameCard CreateAndSetupCard(Transform cardStart, CardInfo cardInfo, bool isOpponentsCard=false)
	{
		GameCard gCard = null;
		if (cardInfo != null)
		{
			gCard = InGameCardContainer.Instance.GetCard().GetComponent<GameCard>();
			// Position is set before parenting, and assigning parent keeps world position, so the
			// card stays on the anchor; localScale is then forced back to 1 to undo whatever scale
			// the parent implies.
			gCard.transform.position = cardStart.position;
			gCard.transform.parent = cardStart;
			gCard.transform.localScale = new Vector3(1, 1, 1);

			gCard.SetupCard(cardInfo);
			gCard.cardObj.activLetter2.gameObject.SetActive(true);
			gCard.SetBtn(false, gameObject);
			gCard.SetNoComboBlockerActive(false);
			gCard.SetSelected(false);

			if (isOpponentsCard)
			{
				gCard.FlipAttkIcon();
			}
		}
		return gCard;
	}

	/// <summary>
	/// Timeline with cardTweenTime 0.5: the source cards slide and flip for 0.25 s, then the final
	/// card appears and the sequence waits 0.5 s. A two-card user merge adds about 0.85 s. The
	/// opponent card then slides for 0.25 s, lands, waits another 0.25 s, and the opponent merge
	/// and transformation follow before the completion event.
	/// </summary>
	private IEnumerator RevealCombosProcedure()
	{
		//Start by getting the cards
		Transform leftCard = null;
		Transform rightCard = null;
		leftCard = CreateAndSetupCard(leftCardStart, CurrentGameData.Instance.userData.userLeftCombo).transform;

		if (CurrentGameData.Instance.userData.userRightCombo != null)
		{
			rightCard = CreateAndSetupCard(rightCardStart, CurrentGameData.Instance.userData.userRightCombo).transform;
		}
		
		TweenController.Instance.TweenTransToPos(leftCard, cardFinalPosition.position, cardTweenTime * 0.5f);
		TweenController.Instance.TweenTransToPos(rightCard, cardFinalPosition.position, cardTweenTime * 0.5f);

		// Only a two-card combo flashes and spins, and the cards turn in opposite directions (+180
		// and -180) so they meet mirrored.
		if (CurrentGameData.Instance.userData.userLeftCombo != null &&
			CurrentGameData.Instance.userData.userRightCombo != null)
		{
			GameCard leftGameCard = leftCard.GetComponent<GameCard>();
			GameCard rightGameCard = rightCard.GetComponent<GameCard>();
			
			leftGameCard.SetFlashOverlay(true, cardTweenTime * 0.4f);
			rightGameCard.SetFlashOverlay(true, cardTweenTime * 0.4f);
			
			TweenController.Instance.TweenTransToRot(leftCard, Quaternion.Euler(new Vector3(0, 0, 180)), cardTweenTime * 0.5f);
			TweenController.Instance.TweenTransToRot(rightCard, Quaternion.Euler(new Vector3(0, 0, -180)), cardTweenTime * 0.5f);
		}

		yield return new WaitForSeconds(cardTweenTime * 0.5f);

		// A merge plays the transform sound. A single card plays the activator landing sound when
		// the final combo is FinalForm, and otherwise one landing sound picked at random.
		if (leftCard != null && rightCard != null)
		{
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.transformSoundPath, SoundManager.SoundType.GUISounds, 1, 1);
		}
		else if (rightCard == null)
		{
			if (CurrentGameData.Instance.userData.userFinalCombo.cardType == CardType.FinalForm)
			{
				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.activatorCardLand, SoundManager.SoundType.GUISounds, 1, 1);
			}
			else
			{
				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cardLandSounds[Random.Range(0, GameConstants.cardLandSounds.Length)], SoundManager.SoundType.GUISounds, 1, 1);
			}
		}
		
		// The final card is created at the centre while the source cards are still there, so the
		// swap happens under the flash effect.
		GameCard userCard = CreateAndSetupCard(cardFinalPosition, CurrentGameData.Instance.userData.userFinalCombo);

		if (leftCard != null && rightCard != null)
		{
			GameEffectController.Instance.PlayEffect(cardFinalPosition.position + (Vector3.forward * -1.5f), EffectId.ComboWhiteFlash, cardFinalPosition.transform);
			// Turning the overlay on with zero duration and then off over half the tween time
			// makes the new card fade out of a full flash.
			userCard.SetFlashOverlay(true, 0f);
			userCard.SetFlashOverlay(false, cardTweenTime * 0.5f);
		}
		else
		{
			GameEffectController.Instance.PlayEffect(cardFinalPosition.position + (Vector3.forward * -1.5f), EffectId.ComboMade, cardFinalPosition.transform);
		}

		// Cached because leftCard and rightCard are cleared just below, yet the later merge step
		// still needs to know whether two cards were combined.
		bool showMerge = leftCard != null && rightCard != null;

		if (showMerge)
		{
			userCard.cardObj.activLetter2.gameObject.SetActive(true);
			userCard.cardObj.activLetter2.enabled = true;
		}
		
		// The source cards go back to InGameCardContainer once the final card covers them.
		if (leftCard != null) 
		{
			InGameCardContainer.Instance.DestroyCard(leftCard.gameObject);
			leftCard = null;
		}

		if (rightCard != null)
		{
			InGameCardContainer.Instance.DestroyCard(rightCard.gameObject);
			rightCard = null;
		}
		
		yield return new WaitForSeconds(cardTweenTime);
		
		if (showMerge)
		{
			yield return StartCoroutine(PlayPrismMerge(userCard, CurrentGameData.Instance.userData));
		}

		//setup opponents card
		
		CardInfo opponentFinalCombo = CurrentGameData.Instance.opponentData.userFinalCombo;

		Transform opponentCardTrans = CreateAndSetupCard(opponentCardStartPosition, opponentFinalCombo, true).transform;

		GameCard oppCard = opponentCardTrans.GetComponent<GameCard>();

		bool showOppMerge = CurrentGameData.Instance.opponentData.userLeftCombo != null &&
			CurrentGameData.Instance.opponentData.userRightCombo != null;

		// A single-card FinalForm shows the opponent's activator colour straight away. Otherwise
		// PlayerActivatorType.Count is passed, and a merged card gets its colour later from
		// PlayPrismMerge.
		if (!showOppMerge && opponentFinalCombo.card.cardType == CardType.FinalForm)
		{
			oppCard.SetComboColor(CurrentGameData.Instance.opponentData.activatorType);
		}
		else
		{
			oppCard.SetComboColor(PlayerActivatorType.Count);
		}

		// Outside arena games, a merged or FinalForm opponent card gets handicap -1 and any other
		// card gets 0; arena games always use 0.
		if (!CurrentGameData.Instance.gameData.IsArenaGame)
		{
			if ((CurrentGameData.Instance.opponentData.userLeftCombo != null &&
				CurrentGameData.Instance.opponentData.userRightCombo != null) || 
				opponentFinalCombo.card.cardType == CardType.FinalForm)
			{
				oppCard.ApplyCardHandicap(-1);
			}
			else
			{
				oppCard.ApplyCardHandicap(0);
			}
		}
		else
		{
			oppCard.ApplyCardHandicap(0);
		}



		
		if (showOppMerge)
		{
			oppCard.cardObj.activLetter2.gameObject.SetActive(true);
			oppCard.cardObj.activLetter2.enabled = true;
		}

		TweenController.Instance.TweenTransToPos(userCard.transform, playerCardEndPosition.position, cardTweenTime * 0.5f);
		TweenController.Instance.TweenTransToPos(opponentCardTrans, opponentCardEndPosition.position, cardTweenTime * 0.5f);
		
		// Stored here so GetUserFinalCard and GetOpponentFinalCard return the cards that now sit
		// at their end positions.
		userFinalCard = userCard.transform;
		opponentFinalCard = opponentCardTrans;

		yield return new WaitForSeconds(cardTweenTime * 0.5f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cardLandSounds[Random.Range(0, GameConstants.cardLandSounds.Length)], SoundManager.SoundType.GUISounds, 1, 1);
		
		yield return new WaitForSeconds(cardTweenTime * 0.5f);

		//now do the prism merge for opponent
		if (showOppMerge)
		{
			yield return StartCoroutine(PlayPrismMerge(oppCard, CurrentGameData.Instance.opponentData));
		}

		//transform card to power card
		if (opponentFinalCombo.card.cardType == CardType.FinalForm && 
			!TutorialPanel.Instance.IsMatchSequence() &&
			!TutorialPanel.Instance.isTutorialMatch)
		{
			// Skipped in tutorial matches and match sequences. Otherwise the opponent card shakes
			// while TransitionToAlternateTex swaps its image, and the wait of imageTweenTime plus
			// 0.5 s covers the swap.
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.transformDownSoundPath, SoundManager.SoundType.GUISounds, 1, 1);

			float imageTweenTime = 0.75f;
			//play effect on the card
			GameEffectController.Instance.PlayEffect(opponentCardEndPosition.position + (Vector3.forward * -1.5f), EffectId.RoboPhobeTransformation, opponentCardEndPosition.transform);

			//shake it 
			TweenController.Instance.ShakeTransformRot(opponentFinalCard, new Vector3(0, 0, 1.5f), 35f, 0.5f);
			//load the right texture
			oppCard.TransitionToAlternateTex(imageTweenTime, 0.5f);

			yield return new WaitForSeconds(imageTweenTime + 0.5f);
		}

		// Raised last, after every wait, so listeners run only when both final cards are in place.
		GameEvents.Instance.CardRevealsComplete();
	}

	/// <summary>
	/// Slides both activator letters to the card's centre over 0.35 s, plays the merge effect and
	/// applies the player's activator colour. It then hides the second letter and puts it back at
	/// its start position, and finally slides the first letter back over 0.3 s, for about 0.85 s in
	/// total.
	/// </summary>
	private IEnumerator PlayPrismMerge(GameCard card, PlayerData playerData)
	{
		//some additional attributes
		float prismTweenTime = 0.35f;

		// Start positions are captured before the tweens move the letters, so both can be restored
		// afterwards.
		Vector3 startActivPos = card.cardObj.activLetter.transform.localPosition;
		Vector3 startActivPos2 = card.cardObj.activLetter2.transform.localPosition;
		
		//tween both cards together
		TweenController.Instance.TweenTransToPos(card.cardObj.activLetter.transform, card.cardObj.activeLetterCenter.position, prismTweenTime);
		TweenController.Instance.TweenTransToPos(card.cardObj.activLetter2.transform, card.cardObj.activeLetterCenter.position, prismTweenTime);
		
		yield return new WaitForSeconds(prismTweenTime);
		
		//play effect on combined card, set to active letter prefer
		GameEffectController.Instance.PlayEffect(card.cardObj.activeLetterCenter.position + (Vector3.forward * -1.5f), EffectId.PrismMerge, card.cardObj.activeLetterCenter.transform);
		
		//when effect is played, change the activation color based on the player color
		card.SetComboColor(playerData.activatorType);
		
		//disable the other letter
		card.cardObj.activLetter2.gameObject.SetActive(false);
		card.cardObj.activLetter2.enabled = false;
		card.cardObj.activLetter2.transform.localPosition = startActivPos2;

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.boostEffectPath, SoundManager.SoundType.GUISounds, 1, 1);
		
		//wait a short period of time
		yield return new WaitForSeconds(0.2f);
		
		TweenController.Instance.TweenTransToLocalPos(card.cardObj.activLetter.transform, startActivPos, 0.3f);
		yield return new WaitForSeconds(0.3f);
	}

	public Transform GetUserFinalCard()
	{
		return userFinalCard;
	}

	public Transform GetOpponentFinalCard()
	{
		return opponentFinalCard;
	}

	/// <summary>
	/// Clears only the references; the card objects are not destroyed here.
	/// </summary>
	public void ResetFinalCards()
	{
		opponentFinalCard = null;
		userFinalCard = null;
	}
}
