using System.Collections;
using UnityEngine;

// A black texture over the whole screen that fades in and out again while the panels behind it change.
public class FadePanel : BasePanel
{
	public static FadePanel Instance;

	public UITexture fadeTexture;

	private void Awake()
	{
		Instance = this;
		Hide();
	}

	// Black after 1 s (the zoom into a planet), clear again after 2 s.
	public void RegularFade()
	{
		Fade(1f);
	}

	// Black after 0.5 s, when the callers swap their panels, clear again after 1 s.
	public void FastFade()
	{
		Fade(0.5f);
	}

	private void Fade(float halfTime)
	{
		StopAllCoroutines();
		StartCoroutine(FadeOutAndIn(halfTime));
	}

	private IEnumerator FadeOutAndIn(float halfTime)
	{
		Show();
		for (float t = 0f; t < 2f * halfTime; t += Time.deltaTime)
		{
			fadeTexture.color = new Color(0f, 0f, 0f, 1f - Mathf.Abs(t / halfTime - 1f));
			yield return null;
		}
		Hide();
	}

	protected override void OnShow()
	{
	}

	protected override void OnHide()
	{
	}
}
