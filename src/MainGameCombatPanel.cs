/*
 * Plays the combat exchange between the two final cards. SetupGameCombatPanel takes the cards from
 * ComboPowerActivationPanel and parents them to this panel's anchors, so it must run before
 * BeginCombat. BeginCombatPhase runs ExecuteCombat twice, user attacking first and opponent
 * second, and the shared isPlayer flag tells each pass which side attacks. Each pass subtracts
 * defense from attack and counts the shield down; if attack is left over, an attack icon flies to
 * the defender's display and deals damage. Afterwards both cards slide off, are destroyed and have
 * their shields removed, and GameEvents.CombatOver is raised.
 */
using System.Linq;
using System.Collections;
using UnityEngine;

public class MainGameCombatPanel : BasePanel
{
	public static MainGameCombatPanel Instance;

	#region Variables


	public Transform userCardAnchor;
	public Transform opponentCardAnchor;
	public Transform userCardOffscreenAnchor;
	public Transform opponentCardOffscreenAnchor;

	/// <summary>
	/// Prefab instantiated for the attack icon that travels from card to card and on to the
	/// defender.
	/// </summary>
	public GameObject attackParticle;
	
	//The user's final card
	private Transform userCard;
	//The opponent's final card
	private Transform opponentCard;
	/// <summary>
	/// Set by BeginCombatPhase before each ExecuteCombat: true while the user's card attacks. It
	/// decides how the attack icon is rotated.
	/// </summary>
	private bool isPlayer = false;

	#endregion

	#region Implementation

	private void Awake()
	{	
		Instance = this;
	}

	private void Start()
	{}
	
	protected override void OnShow()
	{}
	protected override void OnHide()
	{}

	#endregion
	
	#region Class Methods

	public void SetupGameCombatPanel()
	{
		//get both the final cards from the combo power panel
		userCard = ComboPowerActivationPanel.Instance.GetUserFinalCard();
		// Parenting keeps world position, so the cards stay where they are but now move with these
		// anchors.
		userCard.parent = userCardAnchor;
		
		opponentCard = ComboPowerActivationPanel.Instance.GetOpponentFinalCard();
		opponentCard.parent = opponentCardAnchor;
		// Cleared once the references are taken; from here on this panel holds the cards and
		// destroys them in ResetFinalCards.
		ComboPowerActivationPanel.Instance.ResetFinalCards();
	}
	
	public void BeginCombat()
	{
		BackButtonManager.Instance.OnBackButtonPressed(null);
		StartCoroutine(BeginCombatPhase());
	}

	/// <summary>
	/// Resolves one attack. Leftover attack goes to the defender through TakeDamage, and leftover
	/// defense stays on the defending card.
	/// </summary>
	private IEnumerator ExecuteCombat(GameCard attackingCard, GameCard defendingCard,
		PlayerData defenderData, PlayerInformationDisplay defenderDisplay)
	{
		float focusTime = 0.6f;
		CardObj attackingObj = attackingCard.cardObj;
		CardObj defendingObj = defendingCard.cardObj;

		// Both stats are brought into focus, and the coroutine waits focusTime (0.6 s) for that
		// tween before the attack plays.
		attackingObj.SetFocusStatTrans(attackingObj.atkObj, focusTime);
		defendingObj.SetFocusStatTrans(defendingObj.defObj, focusTime);
		
		yield return new WaitForSeconds(focusTime);
		
		//play attack sound
		yield return new WaitForSeconds(0.25f);

		//Manually play lazer sounds
		string[] lazerSounds = new string[]
		{
			GameConstants.laser1Path,
			GameConstants.laser2Path,
			GameConstants.laser3Path
		};

		string sound = lazerSounds[Random.Range(0, lazerSounds.Length)];


		SoundManager.GetInstance.PlaySoundFromResources(sound,
			SoundManager.SoundType.GUISounds, 1f, 1f);

		//preform the attack here
		//transition the attack icon

		GameObject tweeningInitialAttackEffect = (GameObject)Instantiate(attackParticle,
			attackingCard.GetAttackStartAnchor().position - Vector3.forward * 0.5f,
			Quaternion.identity);


		// Parented under the attacker's defense object with scale reset to 1. For the opponent's
		// attack the child graphic is turned 180 degrees so it points the other way.
		tweeningInitialAttackEffect.transform.parent = attackingObj.defObj;
		tweeningInitialAttackEffect.transform.localScale = new Vector3(1, 1, 1);

		if (!isPlayer)
		{
			tweeningInitialAttackEffect.transform.GetChild(0).transform.Rotate(new Vector3(0, 0, 180));
		}

		TweenController.Instance.TweenTransToPos(tweeningInitialAttackEffect.transform,
			defendingCard.GetDefenseAnchor().position - Vector3.forward * 0.5f, 0.25f);
		
		yield return new WaitForSeconds(0.25f);

		//preform the damage against the defender

		int prevAttack = attackingCard.atk;
		int prevDef = defendingCard.def;

		// Clamped at zero so neither value goes negative. For example, attack 5 against defense 3
		// gives finalAttck 2 and finalDef 0, while attack 2 against defense 5 gives 0 and 3.
		int finalAttck = Mathf.Clamp(prevAttack - prevDef, 0, int.MaxValue);
		int finalDef = Mathf.Clamp(prevDef - prevAttack, 0, int.MaxValue);

		// Only the attack label is written here. The defense label is counted down by
		// DecrementShield, which is started without waiting so it runs alongside the hit.
		attackingObj.atk.text = finalAttck.ToString();
		attackingCard.atk = finalAttck;
		defendingCard.def = finalDef;
		
		StartCoroutine(DecrementShield(defendingObj.def, prevDef, finalDef));

		//if the final attack is greater than zero, it does damage,
		//otherwise it bounces off the shield and hits the 
		//attacking card

		//when the attack hits, send particle effects and play a sound effect

		GameEffectController.Instance.PlayEffect(
			defendingCard.GetDefenseAnchor().position - Vector3.forward * 0.5f, EffectId.ShieldBlock);

		// Leftover attack breaks the shield and carries on to the defender. Otherwise a quieter,
		// higher-pitched ting plays and the attack stops at the shield.
		if (finalAttck > 0)
		{
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.shieldExplodePath,
				SoundManager.SoundType.GUISounds, 1f, 1f);

			defendingCard.HideDefenseIcon();

			// Show Shield break effect
			GameEffectController.Instance.PlayEffect(
				defendingCard.GetDefenseAnchor().position - Vector3.forward * 0.5f, EffectId.ExplodingShield);

			// Unity's Destroy takes effect at the end of the frame, so the next statement can
			// still read the effect's position to spawn the second icon.
			Destroy(tweeningInitialAttackEffect);
			
			GameObject tweeningAttackIcon = (GameObject)Instantiate(attackParticle, 
				tweeningInitialAttackEffect.transform.position, 
				Quaternion.identity);
			
			
			//rotate texture to look at opponent
			tweeningAttackIcon.transform.parent = attackingObj.defObj;
			tweeningAttackIcon.transform.localScale = new Vector3(1, 1, 1);
			
			// Vector3.Angle is unsigned (0 to 180), so both branches measure the same angle
			// between the icon-to-defender direction and the X axis. The player's icon turns by
			// that angle minus 10 degrees, the opponent's by plus 10.
			if (isPlayer)
			{
				tweeningAttackIcon.transform.GetChild(0).transform.Rotate(
					new Vector3(0, 0, Vector3.Angle(-tweeningAttackIcon.transform.position + 
					                                defenderDisplay.playerTexture.transform.position,
						new Vector3(1, 0, 0)) - 10));
			}
			else
			{
				tweeningAttackIcon.transform.GetChild(0).transform.Rotate(
					new Vector3(0, 0, Vector3.Angle(tweeningAttackIcon.transform.position -
					                                defenderDisplay.playerTexture.transform.position,
						new Vector3(-1, 0, 0)) + 10));
			}
			
			
			
			Destroy(tweeningInitialAttackEffect);
			
			
			//send it toward the user's texture
			Vector3 finalAttkPos = defenderDisplay.playerTexture.transform.position;
			// z is taken from the icon, so it stays in its own depth plane while it shrinks toward
			// the defender's portrait.
			finalAttkPos.z = tweeningAttackIcon.transform.position.z;
			TweenController.Instance.TweenTransToScale(tweeningAttackIcon.transform, new Vector3(0.1f, 0.1f, 1f), 0.5f);
			TweenController.Instance.TweenTransToPos(tweeningAttackIcon.transform, finalAttkPos, 0.5f);
			yield return new WaitForSeconds(0.5f);
			
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.hitHeavySoundPath,
				SoundManager.SoundType.GUISounds, 1f, 1f);
			//shake the user's card
			TweenController.Instance.ShakeTransformRot(defenderDisplay.transform, 
				new Vector3(0, 0, 1f), 40f, 0.2f);
			// Damage is applied only after the 0.5 s flight, together with the hit sound and the
			// shake.
			defenderDisplay.TakeDamage(finalAttck, defenderData);

			Destroy(tweeningAttackIcon);
			yield return new WaitForSeconds(0.25f);
		}
		else
		{
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.shieldTingPath,
				SoundManager.SoundType.GUISounds, 0.25f, 1.75f);

			GameEffectController.Instance.PlayEffect(
				defendingCard.GetDefenseAnchor().position - Vector3.forward * 0.5f, EffectId.ShieldStrongerThanAttack);

			Destroy(tweeningInitialAttackEffect);
			yield return new WaitForSeconds(0.25f);
		}


		//attacking card focus
		attackingObj.ResetFocusStatTrans(focusTime);
		defendingObj.ResetFocusStatTrans(focusTime);

		// Waits for both focus resets before returning, so the next pass starts with the stats at
		// rest.
		yield return new WaitForSeconds(focusTime);
	}

	/// <summary>
	/// Each pass is awaited, so the opponent's attack starts only after the user's has finished.
	/// </summary>
	private IEnumerator BeginCombatPhase()
	{
		GameCard userGameCard = userCard.GetComponent<GameCard>();
		GameCard opponentGameCard = opponentCard.GetComponent<GameCard>();

		isPlayer = true;
		yield return StartCoroutine(ExecuteCombat(userGameCard, opponentGameCard,
			 CurrentGameData.Instance.opponentData, MainGameGUIPanel.Instance.opponentInfoDisplay));
		
		//do it for opponent
		isPlayer = false;
		yield return StartCoroutine(ExecuteCombat(opponentGameCard, userGameCard,
			CurrentGameData.Instance.userData, MainGameGUIPanel.Instance.userInfoDisplay));
		
		//at the end transition back
		TweenController.Instance.TweenTransToPos(userCard, userCardOffscreenAnchor.position, 0.35f);
		TweenController.Instance.TweenTransToPos(opponentCard, opponentCardOffscreenAnchor.position, 0.35f);

		// Waits 0.5 s, longer than the 0.35 s slide, before the cards are destroyed.
		yield return new WaitForSeconds(0.5f);
		ResetFinalCards();

		MainGameGUIPanel.Instance.opponentInfoDisplay.RemoveShield(CurrentGameData.Instance.opponentData);
		MainGameGUIPanel.Instance.userInfoDisplay.RemoveShield(CurrentGameData.Instance.userData);

		GameEvents.Instance.CombatOver();

		yield break;
	}

	/// <summary>
	/// Returns both cards to InGameCardContainer and clears the references; both cards must have
	/// been set by SetupGameCombatPanel first.
	/// </summary>
	public void ResetFinalCards()
	{
		InGameCardContainer.Instance.DestroyCard(opponentCard.gameObject);
		InGameCardContainer.Instance.DestroyCard(userCard.gameObject);
		opponentCard = null;
		userCard = null;
	}
	
	/// <summary>
	/// Decrements a shield's value over a period of time
	/// during combat
	/// </summary>
	/// <param name="shieldValLabel"></param>
	/// <param name="shieldStart"></param>
	/// <param name="shieldEnd"></param>
	/// <returns></returns>
	private IEnumerator DecrementShield(UILabel shieldValLabel, int shieldStart, int shieldEnd)
	{
		// Counts down one point every 0.05 s, so a shield going from 3 to 0 shows 2, 1, 0 over
		// 0.15 s. If shieldEnd is not lower than shieldStart, nothing changes.
		int currShield = shieldStart;

		while (currShield > shieldEnd)
		{
			currShield -= 1;
			shieldValLabel.text = currShield.ToString();
			yield return new WaitForSeconds(0.05f);
		}

		yield break;
	}

	#endregion
}
