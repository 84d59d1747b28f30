using System.Collections;
using UnityEngine;

/// <summary>
/// The visual part of a card (GameCard.cardObj, on the card prefab): its front (art, name, rarity frame, attack and
/// defense, activator cube) and back, a flash overlay, and the overlays, banners and sashes the screens switch on.
/// </summary>
public class CardObj : MonoBehaviour
{
	//Faces
	public GameObject front;
	public GameObject back;
	public UISprite frontBG;
	public UISprite backBG;
	public UITexture img;
	public UILabel nameLabel;
	public UISprite whiteOverlay;

	//Stats
	public UILabel atk;
	public UILabel def;
	public Transform atkObj;
	public Transform defObj;
	public Transform atkIconTrans;
	public Transform defIconTrans;
	public Transform attackStartAnchor;

	//Activator (combo point) cube
	public Transform activeObj;
	public UISprite activLetter;
	public UISprite activLetter2;
	public Transform activeLetterCenter;

	//Overlays, banners, sashes
	public GameObject cardSelectedObj;
	public GameObject noComboCardBlocker;
	public GameObject researchComboBlocker;
	public GameObject isFinalFormOverLay;
	public GameObject comboLearnedBanner;
	public GameObject researchingBanner;
	public GameObject noComboBanner;
	public GameObject inDeckSashObj;
	public GameObject newCardSash;

	//How much a stat grows while it is the focus of an attack
	public float focusScale = 1.5f;

	//Frame per CardRarity
	static readonly string[] rarityFrames = { "Card_frame_bronze", "Card_frame_silver", "Card_frame_gold", "Card_frame_rainbow" };

	private bool showingFront = true;
	private Transform focusedStat;
	private Vector3 focusedStatScale;

	public void SetupCardObj(CardInfo info)
	{
		img.mainTexture = info.cardTex;
		nameLabel.text = info.card.name;
		frontBG.spriteName = rarityFrames[(int)info.card.cardRarity];
	}

	public void SetShowingCardFront(bool showFront)
	{
		showingFront = showFront;
		front.SetActive(showFront);
		back.SetActive(!showFront);
	}

	//The background of the face shown
	public GameObject GetCurrentBG()
	{
		return showingFront ? frontBG.gameObject : backBG.gameObject;
	}

	//Flashes to bgCol, shows the alternate art (if any) and fades back
	public IEnumerator TransitionToAlternateTex(float T, Texture2D altTex, Color bgCol, float holdTime)
	{
		yield return FadeOverlay(bgCol, 1f, T / 2f);
		if (altTex != null)
		{
			img.mainTexture = altTex;
		}
		yield return new WaitForSeconds(holdTime);
		yield return FadeOverlay(bgCol, 0f, T / 2f);
	}

	public void SetWhiteOverLay(bool on, float T)
	{
		if (T > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeOverlay(Color.white, on ? 1f : 0f, T));
		}
		else
		{
			whiteOverlay.color = Color.white;
			whiteOverlay.alpha = on ? 1f : 0f;
			whiteOverlay.gameObject.SetActive(on);
		}
	}

	IEnumerator FadeOverlay(Color color, float alpha, float T)
	{
		float startAlpha = whiteOverlay.gameObject.activeSelf ? whiteOverlay.alpha : 0f;
		whiteOverlay.gameObject.SetActive(true);
		float startTime = Time.time;
		while (Time.time < startTime + T)
		{
			whiteOverlay.color = new Color(color.r, color.g, color.b, Mathf.Lerp(startAlpha, alpha, (Time.time - startTime) / T));
			yield return null;
		}
		whiteOverlay.color = new Color(color.r, color.g, color.b, alpha);
		whiteOverlay.gameObject.SetActive(alpha > 0f);
	}

	//Grows a stat (atkObj or defObj) while the attack is about it
	public void SetFocusStatTrans(Transform stat, float T)
	{
		focusedStat = stat;
		focusedStatScale = stat.localScale;
		TweenController.Instance.TweenTransToScale(stat, focusedStatScale * focusScale, T);
	}

	public void ResetFocusStatTrans(float T)
	{
		if (focusedStat != null)
		{
			TweenController.Instance.TweenTransToScale(focusedStat, focusedStatScale, T);
			focusedStat = null;
		}
	}
}
