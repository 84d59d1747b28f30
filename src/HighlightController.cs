/*
 * Highlights one card at a time by adding a ping-pong position tween to it and spawning a copy of
 * the particle effect beside it. Each highlight call first runs DestroyHighlight, which uses the
 * stored card, tween and effect to undo the previous highlight. Callers reach it through the
 * static Instance, which is only set once Awake has run.
 */
using System;
using UnityEngine;

public class HighlightController : MonoBehaviour
{
	
	/// <summary>
	/// Assigned in Awake, so a second controller overwrites the first.
	/// </summary>
	public static HighlightController Instance;
	[SerializeField]
	public ParticleSystem cardHighlightEffect;
	private TweenPosition currentHighlight;
	private ParticleSystem currentEffect;
	private GameObject currentCard;
	private int currentPullDistance;
	
	public HighlightController()
	{
	}
	
	private void Awake()
	{
		Instance = this;
	}
	
	public void HighlightCard(GameObject card)
	{
		// Clearing first keeps at most one tween and one effect alive.
		DestroyHighlight();
		currentCard = card;
		currentHighlight = currentCard.AddComponent<TweenPosition>();
		currentHighlight.duration = 0.4f;
		// The tween sets local x to 0, bobs y between 0 and 25, and holds z 100 below the card's
		// current local z, e.g. z 0 becomes -100.
		currentHighlight.from = new Vector3(0f, 0f, currentCard.transform.localPosition.z - 100f);
		currentHighlight.to = new Vector3(0f, 25f, currentCard.transform.localPosition.z - 100f);
		currentHighlight.style = UITweener.Style.PingPong;
		currentHighlight.Play(true);
		currentEffect = UnityEngine.Object.Instantiate(cardHighlightEffect);
		currentEffect.transform.parent = currentCard.transform.parent;
		currentEffect.transform.position = currentCard.transform.position;
		// The effect sits at the card's world position, then is moved 10 lower on local z.
		currentEffect.transform.localPosition += new Vector3(0f, 0f, -10f);
		currentEffect.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void HighlightCard(Transform container, String cardName)
	{
		DestroyHighlight();
		// Targets the first child of the named entry and activates it; Transform.Find returns null
		// for an unknown name, so GetChild would then throw.
		currentCard = container.Find(cardName).GetChild(0).gameObject;
		currentCard.gameObject.SetActive(true);
		currentHighlight = currentCard.AddComponent<TweenPosition>();
		currentHighlight.duration = 0.4f;
		currentHighlight.from = new Vector3(0f, 0f, currentCard.transform.localPosition.z - 100f);
		currentHighlight.to = new Vector3(0f, 25f, currentCard.transform.localPosition.z - 100f);
		currentHighlight.style = UITweener.Style.PingPong;
		currentHighlight.Play(true);
		currentEffect = UnityEngine.Object.Instantiate(cardHighlightEffect);
		currentEffect.transform.parent = currentCard.transform.parent;
		currentEffect.transform.position = currentCard.transform.position;
		currentEffect.transform.localPosition += new Vector3(0f, 0f, -10f);
		currentEffect.transform.localScale = new Vector3(1f, 1f, 1f);
	}
	
	public void DestroyHighlight()
	{
		if (currentHighlight != null)
		{
			// Sets both ends to z plus 100 to offset the -100 applied when highlighting, then
			// calls Reset before the component is destroyed.
			currentHighlight.from = new Vector3(0f, 0f, currentCard.transform.localPosition.z + 100f);
			currentHighlight.to = new Vector3(0f, 0f, currentCard.transform.localPosition.z + 100f);
			currentHighlight.Reset();
			UnityEngine.Object.Destroy(currentHighlight);
		}
		if (currentEffect != null)
		{
			UnityEngine.Object.Destroy(currentEffect.gameObject);
		}
	}
}
