/*
 * Drives one player's HUD panel and writes HP and shield changes directly into the PlayerData it
 * is given. SetupDisplay must run first, because it caches the damage label state that later
 * popups reuse. TakeDamage drains the shield one point per 0.1 s in a coroutine before any
 * remainder reaches HP. HP changes use two sliders: one jumps to the new value and the other
 * tweens after it.
 */
using UnityEngine;
using System.Collections;

public class PlayerInformationDisplay : MonoBehaviour
{
	public UITexture playerTexture;
	public UISprite bgFill;
	public UISprite playerPowerActivatorIcon;
	public UILabel playerName;
	public UILabel playerDeckCount;

	public UILabel hpVal;

	public UILabel shieldVal;

	public UILabel damageDone;
	public GameObject shieldObject;
	private Color damageColor;
	private Vector3 damageLocalPos;
	
	public UISlider mainHPSlider;
	public UISlider secondaryHPSlider;

	public GameObject[] comboPointHolders;
	
	public Transform activatorSymbolAnimStart;
	public Transform activatorSymbolAnimEnd;

	public void SetupDisplay(PlayerData data,UITexture powerCharacter){
		// Caches the label's color with alpha 0 and its resting local position, and
		// TakeRemainingDamage restarts each popup from these.
		damageColor = damageDone.color;
		damageColor.a = 0;
		damageDone.color = damageColor;
		damageLocalPos = damageDone.transform.localPosition;
		
		ClearComboPoints();
		
		playerName.text = data.playerName;
		hpVal.text = data.baseHP.ToString();
		playerDeckCount.text = data.deck.cardsInDeck.Count.ToString();
		
		if(bgFill!=null)
		{
			// Only Adventure matches show the tint, which is taken from the map world whose index
			// is stored under DataKeys.CURRENT_SINGLEPLAYER_WORLD.
			if(CurrentGameData.Instance.gameData.currentMatchType!=MatchType.Adventure)
			{
				bgFill.gameObject.SetActive(false);
			}
			else
			{
				bgFill.gameObject.SetActive(true);
				bgFill.color = MapPanel.Instance.worlds[KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD)].sectorColor;
			}
		}
		
		playerTexture.mainTexture = (Texture2D)(Resources.Load(GameConstants.playerAvatarStoragePath+data.userTexId+"_head"));
		powerCharacter.mainTexture = data.userImage;
		
		shieldObject.SetActive(false);
		// Blue shows the yellow symbol, Green the cyan and Red the magenta; any other type keeps
		// the current sprite.
		if(data.activatorType == PlayerActivatorType.Blue)
		{
			playerPowerActivatorIcon.spriteName = "Yellow-Energy-Symbol";
		}
		else if(data.activatorType == PlayerActivatorType.Green)
		{
			playerPowerActivatorIcon.spriteName = "Cyan-Energy-Symbol";
		}
		else if(data.activatorType == PlayerActivatorType.Red)
		{
			playerPowerActivatorIcon.spriteName = "Magenta-Energy-Symbol";
		}
	}
	
	public void TakeDamage(int damage,PlayerData data)
	{
		// Negative damage is healing and skips the shield; only a positive hit with shield left
		// starts the coroutine.
		if(data.currentShield>0 && damage>0)
		{
			StartCoroutine(DecrementShield(data, damage));
		}
		else
		{
			TakeRemainingDamage(damage, data);
		}
	}

	private void TakeRemainingDamage (int damage,PlayerData data)
	{
		// Zero damage only refreshes the HP text, with no slider or effect change.
		data.currentHP-= damage;
		hpVal.text = data.currentHP.ToString();

		float tweenTime = 0;
		if(damage>0)
		{
			damageDone.transform.localPosition = damageLocalPos;
			damageDone.text = "-"+damage.ToString();
			
			damageColor.a = 1;
			damageDone.color = damageColor;
			TweenController.Instance.TweenAlpha(damageDone,0,1.2f);
			TweenController.Instance.TweenTransToLocalPos(damageDone.transform,damageLocalPos+ new Vector3(0,-70,-5),1.2f);
			
			// The main bar jumps down and the red secondary bar tweens after it. With 30 base HP,
			// going from 30 to 24 gives 0.8, and the gap of 0.2 takes 0.2 / 0.75, about 0.27 s.
			mainHPSlider.sliderValue = Mathf.Clamp((float)data.currentHP/(float)data.baseHP,0,1);
			tweenTime = ((mainHPSlider.sliderValue - secondaryHPSlider.sliderValue))/GameConstants.hpBarTweenSpeed;
			tweenTime = Mathf.Abs(tweenTime);
			Debug.Log("Tween Time: "+ tweenTime);
			TweenController.Instance.TweenSliderToValue(secondaryHPSlider,mainHPSlider.sliderValue,tweenTime);
			secondaryHPSlider.foreground.GetComponent<UISprite>().color = Color.red;
			
			GameEffectController.Instance.PlayEffect(playerTexture.transform.position+(Vector3.forward*-.5f),EffectId.PlayerDamageTaken,playerTexture.transform);
		}
		else if(damage<0)
		{
			// Healing swaps the roles: the secondary bar jumps up in the heal color and the main
			// bar tweens up to meet it.
			secondaryHPSlider.sliderValue = Mathf.Clamp((float)data.currentHP/(float)data.baseHP,0,1);
			tweenTime = ((secondaryHPSlider.sliderValue - mainHPSlider.sliderValue))/GameConstants.hpBarTweenSpeed;
			tweenTime = Mathf.Abs(tweenTime);
			Debug.Log("Tween Time: "+ tweenTime);
			TweenController.Instance.TweenSliderToValue(mainHPSlider,secondaryHPSlider.sliderValue,tweenTime);
			secondaryHPSlider.foreground.GetComponent<UISprite>().color = GameConstants.comboPowerColors[1];
			GameEffectController.Instance.PlayEffect(playerTexture.transform.position+(Vector3.forward*-.5f),EffectId.PlayerHealed,playerTexture.transform);
		}
	}
	
	
	
	private IEnumerator DecrementShield(PlayerData data, int dmg)
	{
		
		int absorbed = 0;
		// Removes one shield point per step, 0.1 s apart, and stops early when the shield reaches
		// 0.
		for(absorbed=1;absorbed<=dmg;absorbed++)
		{
			data.currentShield--;
			shieldVal.text = data.currentShield.ToString();
			if(data.currentShield<=0)
				break;
			yield return new WaitForSeconds(.1f);
		}
		
		if(data.currentShield<=0)
			RemoveShield(data);
		
		// When the shield outlasts the hit, absorbed ends at dmg + 1 and the clamp floors the rest
		// at 0, so dmg 2 on shield 5 leaves a shield of 3. When the shield runs out, the loop
		// breaks: dmg 5 on shield 3 stops at absorbed 3, so 2 reaches HP.
		TakeRemainingDamage(Mathf.Clamp(dmg-absorbed,0,100),data);
		
	}
	
	public void CreateShield(int shield, PlayerData data)
	{
		shieldObject.SetActive(true);
		// Resets the scale and color tweens to their start so the shield animates in each time;
		// RemoveShield plays them backwards.
		TweenScale sc = shieldObject.GetComponent<TweenScale>();
		sc.ResetAsForward();
		sc.Play(true);
		TweenColor c = shieldObject.GetComponent<TweenColor>();
		c.ResetAsForward();
		c.Play(true);
		data.currentShield = shield;
		shieldVal.text = data.currentShield.ToString();
		
	}
	public void RemoveShield(PlayerData data)
	{
		data.currentShield = 0;
		shieldObject.GetComponent<TweenScale>().Play(false);
		shieldObject.GetComponent<TweenColor>().Play(false);
	}
	
	public Transform GetAvailableComboSlot()
	{
		Transform t = null;
		
		for(int i=0;i<comboPointHolders.Length;i++)
		{
			// Returns the first holder with exactly one child, falling back to the last holder; an
			// empty array gives null.
			if(comboPointHolders[i].transform.childCount==1 || i==comboPointHolders.Length-1)
			{
				t = comboPointHolders[i].transform;
				break;
			}
		}
		
		return t;
	}
	
	public void ClearComboPoints()
	{
		for(int j=0;j<comboPointHolders.Length;j++)
		{
			for(int i=0;i<comboPointHolders[j].transform.childCount;i++)
			{
				// Destroy takes effect at the end of the frame, so child count and indices stay
				// stable during the loop, and only children tagged ComboPoint are removed.
				if(comboPointHolders[j].transform.GetChild(i).tag=="ComboPoint")
					Destroy(comboPointHolders[j].transform.GetChild(i).gameObject);
			}
		}
	}
	
	
	public void ResetValues()
	{
		// Refills both bars without touching the player's HP values.
		mainHPSlider.sliderValue = 1.0f;
		secondaryHPSlider.sliderValue = 1.0f;
	}
}
