/*
 * Plays the end-of-round combo step for both players using the final cards taken from
 * ComboRevealPanel. For each side it first updates that player's combo points from the card type
 * (gain one, keep, or lose all). If any points remain, it shows that side's power character and
 * applies the power matching the activator type: green raises the card's atk/def, red damages the
 * other player, and blue gives the player a shield. SetupComboActivationPanel must run before
 * ActivatePlayerComboPowers, because UpdateUser and UpdateOpponent read the cards it stores.
 * currentPowerCharacter is shared state: the update methods set it, and the red and blue power
 * methods read it. GameEvents.ComboPowersActivated fires only after both sides have finished.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class updates the combo power amount
/// </summary>
public class ComboPowerActivationPanel : BasePanel
{
	/// <summary>
	/// Assigned in Awake, so it is only valid once this component has woken; a second instance
	/// would replace it.
	/// </summary>
	public static ComboPowerActivationPanel Instance;
	public Transform userCardAnchor;
	public Transform opponentCardAnchor;
	public ComboPowerCharacterController userPowerCharacter;
	public ComboPowerCharacterController opponentPowerCharacter;
	public GameObject fireBallObj;
	public UILabel powerActivationText;
	public GameObject powerActivationObj;
	public UISprite playerActivationIcon;

	/// <summary>
	/// Set by UpdateUser or UpdateOpponent just before any power runs; ActivatePlayerRedPowers and
	/// ActivatePlayerBluePowers read it, so calling those directly first would use an unset or
	/// stale character.
	/// </summary>
	private ComboPowerCharacterController currentPowerCharacter;

	/// <summary>
	/// Card references taken over from ComboRevealPanel; ResetFinalCards clears only these
	/// references, and the card objects stay where they are parented.
	/// </summary>
	private Transform userCard;
	private Transform opponentCard;
	#region Unity lifecycle

	private void Awake()
	{
		Instance = this;
	}

	private void Start ()
	{

	}

	protected override void OnShow()
	{
	
	}

	protected override void OnHide()
	{
	}

	#endregion

	#region public methods

	/// <summary>
	/// Reads both final cards from the reveal panel before calling ResetFinalCards on it, then
	/// parents each card to its anchor so it sits in this panel's layout.
	/// </summary>
	public void SetupComboActivationPanel()
	{
		userCard = ComboRevealPanel.Instance.GetUserFinalCard();
		userCard.parent = userCardAnchor;
		opponentCard = ComboRevealPanel.Instance.GetOpponentFinalCard();
		opponentCard.parent = opponentCardAnchor;

		ComboRevealPanel.Instance.ResetFinalCards();
	}

	/// <summary>
	/// Runs on this component, so the sequence stops if this GameObject is deactivated before it
	/// finishes.
	/// </summary>
	public void ActivatePlayerComboPowers()
	{
		StartCoroutine(ShowComboPointPowerActivation());
	}

	public Transform GetUserFinalCard()
	{
		return userCard;
	}

	public Transform GetOpponentFinalCard()
	{
		return opponentCard;
	}

	public void ResetFinalCards()
	{
		userCard = null;
		opponentCard = null;
	}

	#endregion

	/// <summary>
	/// Three cases: a ComboPiece card while both userLeftCombo and userRightCombo are set adds one
	/// point, a Base card only flashes the current points, and any other case (including a
	/// ComboPiece missing either combo) clears all points and the shield.
	/// </summary>
	public IEnumerator UpdatePlayerComboPoints(Transform card, PlayerInformationDisplay infoDisplay, PlayerData data)
	{
		GameCard gameCard = card.gameObject.GetComponent<GameCard>();
		int type = gameCard.cardType;

		float activatorTravelTime = 0.5f;
		if ((type == GlobalDefines.CardType.ComboPiece
		   && data.userLeftCombo != null && data.userRightCombo != null)
			|| type == GlobalDefines.CardType.Base)
		{
			if (type == GlobalDefines.CardType.ComboPiece)
			{
				Transform comboPointParent = infoDisplay.GetAvailableComboSlot();
				// When the free slot already has more than one child, the flying clone is only a
				// visual and is destroyed after the flashes.
				bool destroyOnLand = (comboPointParent.childCount > 1);

				GameObject go = GameObject.Instantiate(gameCard.cardObj.activeObj.gameObject, gameCard.cardObj.activeObj.transform.position, gameCard.cardObj.activeObj.transform.rotation) as GameObject;
				Transform point = go.transform;
				// Parenting to the slot and then back to the card's parent keeps world scale, so
				// the localScale read afterwards is the size the clone must reach to look
				// unit-sized inside the slot.
				point.parent = comboPointParent;
				point.transform.localScale = new Vector3(1f, 1f, 1f);
				point.parent = gameCard.cardObj.activeObj.parent;

				Vector3 trueTargetScale = point.transform.localScale;
				// Resets to unit scale so the clone starts at the card icon's size and grows or
				// shrinks to trueTargetScale during the flight.
				point.transform.localScale = new Vector3(1f, 1f, 1f);

				// Hides the original icon so only the clone appears to travel.
				gameCard.cardObj.activeObj.gameObject.SetActive(false);

				// Uses the slot's x and y but keeps the clone's own z, so its depth does not
				// change during the tween.
				Vector3 trueParentPos = new Vector3(comboPointParent.transform.position.x,
					comboPointParent.transform.position.y,
					point.transform.position.z);


				TweenController.Instance.TweenTransToScale(point, trueTargetScale, activatorTravelTime);
				TweenController.Instance.TweenTransToPos(point, trueParentPos, activatorTravelTime);

				// The wait equals the tween time, so the landing sound and effect play on arrival.
				yield return new WaitForSeconds(activatorTravelTime);

				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.comboUpPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
				GameEffectController.Instance.PlayEffect(point.position + Vector3.forward * -0.5f,
					EffectId.ComboPointLanded);

				// Snaps the clone into the slot at its exact position with unit local scale,
				// removing any offset left by the world-space tween.
				point.parent = comboPointParent;
				point.gameObject.SetActive(false);
				point.gameObject.SetActive(true);
				point.transform.position = comboPointParent.transform.position;
				point.transform.localScale = new Vector3(1f, 1f, 1f);

				yield return new WaitForSeconds(activatorTravelTime * 0.25f);

				// Capped at maxComboPoints; at the cap the point still flies and lands, but the
				// count stays the same.
				if (data.currentComboPoints < GameConstants.maxComboPoints)
				{
					data.currentComboPoints += 1;
				}
				yield return new WaitForSeconds(0.5f);

				float spriteFlashTime = 0.75f;
				// comboPointHolders must hold at least currentComboPoints entries. The flashes are
				// started and not awaited, so they run alongside the waits below. Holders with no
				// child get only the white-flash effect.
				for (int i = 0; i < data.currentComboPoints; i++)
				{
					GameEffectController.Instance.PlayEffect(infoDisplay.comboPointHolders[i].transform.position + Vector3.forward * -0.5f,
						EffectId.ComboPointWhiteFlash, infoDisplay.comboPointHolders[i].transform);
					if (infoDisplay.comboPointHolders[i].transform.childCount > 0)
					{
						StartCoroutine(FlashSprite(infoDisplay.comboPointHolders[i].transform.GetChild(0).GetComponent<UISprite>(), spriteFlashTime, data));
					}
				}
								
				if (destroyOnLand)
					Destroy(point.gameObject);
				

				gameCard.cardObj.activeObj.gameObject.SetActive(false);
				yield return new WaitForSeconds(activatorTravelTime);
			}
			else
			{
				// Base card: the points are unchanged; the code waits one full flash time so the
				// flashes finish before returning.
				float spriteFlashTime = 0.75f;
				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.activatorSlidePath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
				GameEffectController.Instance.PlayEffect(gameCard.cardObj.activeObj.position
				                                         + Vector3.forward * -0.5f, EffectId.ComboPointWhiteFlash,
				                                         gameCard.cardObj.activeObj);
				gameCard.cardObj.activeObj.gameObject.SetActive(false);
				
				for (int i = 0; i < data.currentComboPoints; i++)
				{
					GameEffectController.Instance.PlayEffect(infoDisplay.comboPointHolders[i].transform.position + Vector3.forward * -0.5f,
					                                     EffectId.ComboPointWhiteFlash, infoDisplay.comboPointHolders[i].transform);
					if (infoDisplay.comboPointHolders[i].transform.childCount > 0)
					{
						StartCoroutine(FlashSprite(infoDisplay.comboPointHolders[i].transform.GetChild(0).GetComponent<UISprite>(), spriteFlashTime, data));
					}
				}
								
				yield return new WaitForSeconds(spriteFlashTime);
			}
		}
		else
		{
			// The loss effects are placed on each held point before ClearComboPoints runs, while
			// the holders still show the points.
			for (int i = 0; i < data.currentComboPoints; i++)
			{
				GameEffectController.Instance.PlayEffect(infoDisplay.comboPointHolders[i].transform.position + Vector3.forward * -0.5f,
					EffectId.PlayerComboPointsLost_Bar, infoDisplay.comboPointHolders[i].transform);
			}

			GameEffectController.Instance.PlayEffect(gameCard.cardObj.activeObj.transform.position + Vector3.forward * -0.5f,
				EffectId.PlayerComboPointsLost_CardIcon, gameCard.cardObj.activeObj.transform);

			gameCard.cardObj.activeObj.gameObject.SetActive(false);

			infoDisplay.ClearComboPoints();
			infoDisplay.RemoveShield(data);
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.comboLostPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
			// Resets to baseComboPoints rather than zero, so a nonzero base still lets the power
			// step run afterwards.
			data.currentComboPoints = data.baseComboPoints;
			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// Splits tweenTime into two halves, white to the activator's power colour and back. For
	/// example, 0.75 gives two 0.375-second fades. A null sprite ends at once.
	/// </summary>
	public IEnumerator FlashSprite(UISprite sprite, float tweenTime, PlayerData data)
	{
		if (sprite == null)
		{
			yield break;
		}

		Color startingCol = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Color finalCol = GameConstants.comboPowerColors[(int)data.activatorType];

		float tweenStartTime = Time.time;

		float realTweenTime = tweenTime / 2.0f;
		
		// t rises from 0 but the last frame in the loop can stop short of 1, so the colour is set
		// exactly to finalCol afterwards.
		while (tweenStartTime + realTweenTime > Time.time)
		{
			float t = (Time.time - tweenStartTime) / realTweenTime;

			sprite.color = Color.Lerp(startingCol, finalCol, t);
			
			yield return null;
			
		}

		tweenStartTime = Time.time;
		
		sprite.color = finalCol;
		
		while (tweenStartTime + realTweenTime > Time.time)
		{
			float t = (Time.time - tweenStartTime) / realTweenTime;

			sprite.color = Color.Lerp(finalCol, startingCol, t);
			
			yield return null;
			
		}

		// Ensures the sprite ends at plain white even if the last frame of the fade back stopped
		// short.
		sprite.color = startingCol;
	}

	/// <summary>
	/// Boost table, from combo points to (atk, def): 1→(1,1), 2→(2,1), 3→(2,2), 4→(3,2), 5→(3,3).
	/// Any other count gives (0,0), but the effects and sound still play. For example, 4 points
	/// adds 3 atk and 2 def.
	/// </summary>
	public IEnumerator ActivatePlayerGreenPowers(int comboPoints, Transform card, Vector3 effectSpawnPoint, Vector3 effectDestination)
	{
		int atkChange = 0;
		int defChange = 0;

		if (comboPoints == 1)
		{
			atkChange = 1;
			defChange = 1;
		}
		if (comboPoints == 2)
		{
			atkChange = 2;
			defChange = 1;
		}
		if (comboPoints == 3)
		{
			atkChange = 2;
			defChange = 2;
		}
		if (comboPoints == 4)
		{
			atkChange = 3;
			defChange = 2;
		}
		if (comboPoints == 5)
		{
			atkChange = 3;
			defChange = 3;
		}

		GameCard gameCard = card.GetComponent<GameCard>();

		// The first effect travels to effectDestination over 0.5s on the atk object; the second
		// plays at the spawn point under the def object.
		GameEffectController.Instance.PlayEffect(effectSpawnPoint,
			EffectId.GreenEffect, gameCard.cardObj.atkObj.transform, effectDestination, 0.5f);
		GameEffectController.Instance.PlayEffect(effectSpawnPoint,
			EffectId.GreenEffect, gameCard.cardObj.defObj.transform);

		// The stats change 0.4s in, roughly as the travelling effect arrives.
		yield return new WaitForSeconds(0.4f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.boostEffectPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);

		gameCard.atk += atkChange;
		gameCard.def += defChange;
		gameCard.UpdateCardStats();

		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Damage equals comboPoints; for example, 3 points calls TakeDamage(3) on the target. The
	/// fireball starts at the current power character's collect point and is parented to the card
	/// while it tweens to the target's portrait.
	/// </summary>
	public IEnumerator ActivatePlayerRedPowers(int comboPoints, PlayerInformationDisplay toDamageDisplay, PlayerData toDamageData, Transform card)
	{
		GameEffectController.Instance.PlayEffect(currentPowerCharacter.collectComboTarget.position + Vector3.forward * -1.0f,
			EffectId.RedEffect, currentPowerCharacter.transform);

		float fireBallTravelTime = 0.75f;

		GameObject fireBall = GameObject.Instantiate(fireBallObj,
			currentPowerCharacter.collectComboTarget.position + Vector3.forward * -1.0f, Quaternion.identity) as GameObject;

		fireBall.transform.parent = card.transform;
		fireBall.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		TweenController.Instance.TweenTransToPos(fireBall.transform,
			toDamageDisplay.playerTexture.transform.position + Vector3.forward * -1.0f,
			fireBallTravelTime);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.fireEffectPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);

		// Waits the full travel time, so the fireball is destroyed and the damage applied only on
		// arrival.
		yield return new WaitForSeconds(fireBallTravelTime);

		Destroy(fireBall);
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.hitHeavySoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);

		int damage = comboPoints;

		toDamageDisplay.TakeDamage(damage, toDamageData);
		TweenController.Instance.ShakeTransformRot(toDamageDisplay.transform, new Vector3(0.0f, 0.0f, 1.0f),
		                                           40.0f, 0.2f);

		yield return new WaitForSeconds(0.25f);
	}

	/// <summary>
	/// The shield amount equals comboPoints. CreateShield runs after a 0.5s wait, matching the 0.5s
	/// travel of the blue effect towards effectDestination.
	/// </summary>
	public IEnumerator ActivatePlayerBluePowers(int comboPoints, PlayerInformationDisplay toHealDisplay, PlayerData toHealData, Vector3 effectSpawnPoint, Vector3 effectDestination)
	{	
		GameEffectController.Instance.PlayEffect(effectSpawnPoint,
			EffectId.BlueEffect, currentPowerCharacter.transform, effectDestination, 0.5f);

		yield return new WaitForSeconds(0.5f);
		
		int healing = comboPoints;
		
		toHealDisplay.CreateShield(healing, toHealData);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.healEffectPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);

		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Waits for UpdatePlayerComboPoints to finish so the count read next already includes the gain
	/// or loss. With zero points, no character or power is shown.
	/// </summary>
	public IEnumerator UpdateUser()
	{
		yield return StartCoroutine(UpdatePlayerComboPoints(userCard,
			MainGameGUIPanel.Instance.userInfoDisplay, CurrentGameData.Instance.userData));


		float characterTweenTime = 0.5f;
		PlayerActivatorType activatorType = CurrentGameData.Instance.userData.activatorType;
		int comboPoints = CurrentGameData.Instance.userData.currentComboPoints;
		currentPowerCharacter = userPowerCharacter;

		if (comboPoints != 0)
		{
			// The name, colour and sprite lists are indexed by the activator type's integer value,
			// so each list must cover every type that reaches here.
			powerActivationText.text = GameConstants.comboPowerNames[(int)activatorType];
			powerActivationText.effectColor = GameConstants.comboPowerColors[(int)activatorType];
			playerActivationIcon.spriteName = GameConstants.comboSpriteNames[(int)activatorType];
			powerActivationObj.SetActive(true);
			currentPowerCharacter.SetShowCharacter(true, characterTweenTime);
			yield return new WaitForSeconds(characterTweenTime);

			currentPowerCharacter.ShakeCharacter(0.5f);
			yield return new WaitForSeconds(0.25f);

			// Hides the activation banner before the points fly to the character.
			powerActivationObj.SetActive(false);

			yield return StartCoroutine(PlayCollectComboEffect(MainGameGUIPanel.Instance.userInfoDisplay,
				currentPowerCharacter, comboPoints));

			Vector3 comboParticleSpawn = currentPowerCharacter.collectComboTarget.position + Vector3.forward * -0.5f;
			Vector3 comboParticleDest = MainGameGUIPanel.Instance.userInfoDisplay.shieldObject.transform.position
				+ Vector3.forward * -0.5f;
			// The green effect aims slightly left of and below the card centre.
			Vector3 comboParticleCardDest = userCard.position + Vector3.forward * -0.5f + new Vector3(-0.1f, -0.3f, 0f);

			if (activatorType == PlayerActivatorType.Green)
			{
				yield return StartCoroutine(ActivatePlayerGreenPowers(comboPoints, userCard, comboParticleSpawn, comboParticleCardDest));
			}
			else if (activatorType == PlayerActivatorType.Red)
			{
				// Red hits the opponent's display and data, while green and blue act on the user's
				// own card or display.
				yield return StartCoroutine(ActivatePlayerRedPowers(
					comboPoints, MainGameGUIPanel.Instance.opponentInfoDisplay, CurrentGameData.Instance.opponentData, userCard));
			}
			else if (activatorType == PlayerActivatorType.Blue)
			{
				yield return StartCoroutine(ActivatePlayerBluePowers(comboPoints,
					MainGameGUIPanel.Instance.userInfoDisplay, CurrentGameData.Instance.userData, comboParticleSpawn, comboParticleDest));
			}
						
			currentPowerCharacter.SetShowCharacter(false, characterTweenTime);
			yield return new WaitForSeconds(characterTweenTime);
		}
	}

	/// <summary>
	/// Same flow as UpdateUser for the opponent's side, without the activation banner; red damages
	/// the user.
	/// </summary>
	public IEnumerator UpdateOpponent()
	{
		yield return StartCoroutine(UpdatePlayerComboPoints(opponentCard,
			MainGameGUIPanel.Instance.opponentInfoDisplay, CurrentGameData.Instance.opponentData));

		float characterTweenTime = 0.5f;
		PlayerActivatorType activatorType = CurrentGameData.Instance.opponentData.activatorType;
		int comboPoints = CurrentGameData.Instance.opponentData.currentComboPoints;
		currentPowerCharacter = opponentPowerCharacter;
		if (comboPoints != 0)
		{
			currentPowerCharacter.SetShowCharacter(true, characterTweenTime);
			yield return new WaitForSeconds(characterTweenTime);
			
			currentPowerCharacter.ShakeCharacter(0.5f);
			yield return new WaitForSeconds(0.25f);
			
			yield return StartCoroutine(PlayCollectComboEffect(MainGameGUIPanel.Instance.opponentInfoDisplay,
			                                                    currentPowerCharacter, comboPoints));
			
			Vector3 comboParticleSpawn = currentPowerCharacter.collectComboTarget.position + Vector3.forward * -0.5f;
			Vector3 comboParticleShieldDest = MainGameGUIPanel.Instance.opponentInfoDisplay.shieldObject.transform.position
				+ Vector3.forward * -0.5f;
			Vector3 comboParticleCardDest = opponentCard.position + Vector3.forward * -0.5f + new Vector3(-0.1f, -0.3f, 0f);



			if (activatorType == PlayerActivatorType.Green)
			{
				yield return StartCoroutine(ActivatePlayerGreenPowers(comboPoints, opponentCard, comboParticleSpawn, comboParticleCardDest));
			}
			else if (activatorType == PlayerActivatorType.Red)
			{
				yield return StartCoroutine(ActivatePlayerRedPowers(
					comboPoints, MainGameGUIPanel.Instance.userInfoDisplay, CurrentGameData.Instance.userData, opponentCard));
			}
			else if (activatorType == PlayerActivatorType.Blue)
			{
				yield return StartCoroutine(ActivatePlayerBluePowers(comboPoints, MainGameGUIPanel.Instance.opponentInfoDisplay, CurrentGameData.Instance.opponentData,
					comboParticleSpawn, comboParticleShieldDest));
			}

			currentPowerCharacter.SetShowCharacter(false, characterTweenTime);
			yield return new WaitForSeconds(characterTweenTime);
		}
	}

	/// <summary>
	/// Sends one effect from each of the first comboPoints holders to the character's collect
	/// point, so the holders must have that many entries. The 0.75s wait is fixed and does not
	/// depend on the count.
	/// </summary>
	private IEnumerator PlayCollectComboEffect(PlayerInformationDisplay infoDisplay, ComboPowerCharacterController comboCharCtrl, 
	                                           int comboPoints)
	{		
		for (int i = 0; i < comboPoints; i++)
		{
			GameEffectController.Instance.PlayEffect(infoDisplay.comboPointHolders[i].transform.position + Vector3.forward * -0.5f,
				EffectId.CollectComboPower, comboCharCtrl.transform, comboCharCtrl.collectComboTarget.position + Vector3.forward * -0.5f, 0.5f,
				0.4f);
		}

		yield return new WaitForSeconds(0.75f);
	}

	/// <summary>
	/// Waits 0.25s, then runs the two sides one after the other. Every pairing except red user
	/// against blue opponent runs the user first.
	/// </summary>
	private IEnumerator ShowComboPointPowerActivation()
	{
		yield return new WaitForSeconds(0.25f);
		 
		PlayerActivatorType playerActivatorType = CurrentGameData.Instance.userData.activatorType;

		PlayerActivatorType opponentActivatorType = CurrentGameData.Instance.opponentData.activatorType;


		//This if is for blue card so it heals before and doesn't overwrite the user damage
		if (playerActivatorType == PlayerActivatorType.Red && opponentActivatorType == PlayerActivatorType.Blue)
		{
			yield return StartCoroutine(UpdateOpponent()); //blue activator
			yield return StartCoroutine(UpdateUser()); //red activator
		}
		else
		{
			yield return StartCoroutine(UpdateUser());
			yield return StartCoroutine(UpdateOpponent());
		}


		// Raised only after both sides' sequences have finished.
		GameEvents.Instance.ComboPowersActivated();
	}
}
