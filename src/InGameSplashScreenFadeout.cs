/*
 * Fades the screen to black over the splash, briefly shows and hides the enchant panel, hides the
 * splash, fades back to transparent and then destroys its own object. Start disables multi-touch
 * and runs this sequence as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameSplashScreenFadeout : MonoBehaviour
{
	
	public Texture2D blackTexture;
	public UITexture splashTex;
	public UITexture fadeTex;
	
	public void Start()
	{
		Input.multiTouchEnabled = false;
		StartCoroutine(FadeOnAwake());
	}
	
	public IEnumerator FadeOnAwake()
	{
		if (YerdyHandler.Instance == null)
		{
			SceneManager.LoadScene("LoadGame");
		}
		// Builds a transparent copy of the black texture, with the same size and format and alpha
		// zeroed, as both the start and the end frame of the fade.
		Texture2D blankTex = new Texture2D(blackTexture.width, blackTexture.height, blackTexture.format, false);
		Color[] cols = blackTexture.GetPixels();
		for (int i = 0; i < cols.Length; i++)
		{
			cols[i].a = 0f;
		}
		blankTex.SetPixels(cols);
		blankTex.Apply(false);
		fadeTex.mainTexture = blankTex;
		fadeTex.gameObject.SetActive(true);
		TweenController.Instance.TweenToNewImage(fadeTex, blackTexture, 1f);
		yield return new WaitForSeconds(1f);
		CardEnchantPanel.Instance.Show();
		yield return new WaitForSeconds(0.5f);
		CardEnchantPanel.Instance.Hide();
		splashTex.gameObject.SetActive(false);
		TweenController.Instance.TweenToNewImage(fadeTex, blankTex, 1f);
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
