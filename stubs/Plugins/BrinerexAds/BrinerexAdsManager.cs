// Stand-in for the Brinerex ads SDK's scene object (one for the whole run, kept across scene loads): no ad network
// is reachable here, so no video or interstitial is ever ready and showing one shows nothing.
using System;
using UnityEngine;

public class BrinerexAdsManager : MonoBehaviour
{
	// One ad placement; onReady tells when its readiness changes (it never becomes ready here).
	public class AdPlacement
	{
		public event Action<bool> onReady;

		public bool IsReady { get; private set; }

		internal void SetReady(bool ready)
		{
			bool changed = ready != IsReady;
			IsReady = ready;
			if (changed && onReady != null) onReady(ready);
		}
	}

	public static BrinerexAdsManager Instance;

	public AdPlacement video = new AdPlacement();
	public AdPlacement inter = new AdPlacement();

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsVideoAvailable()
	{
		return video.IsReady;
	}

	public bool HasInterstitial()
	{
		return inter.IsReady;
	}

	public void ShowVideo()
	{
		Debug.Log(video.IsReady ? "[BrinerexAds] showing video" : "[BrinerexAds] no video ready");
		video.SetReady(false);
	}

	public void ShowInterstitial()
	{
		Debug.Log(inter.IsReady ? "[BrinerexAds] showing interstitial" : "[BrinerexAds] no interstitial ready");
		inter.SetReady(false);
	}
}
