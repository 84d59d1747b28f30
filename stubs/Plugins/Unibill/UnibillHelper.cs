// Stand-in for the game's Unibill (in-app billing) helper, the scene object kept across scene loads: no store is
// reachable here, so prices stay unknown, nothing is owned to restore, and every purchase ends unpaid in
// OnPurchaseFail. Only a test may pay: UnibillHelper.PayForTest completes the purchase that is waiting.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnibillHelper : MonoBehaviour
{
	public static UnibillHelper instance;

	public Action<string> OnPurchaseSuccess;
	public Action<string> OnPurchaseFail;

	public Dictionary<string, string> prodIdToPriceString = new Dictionary<string, string>();

	string mPending;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Restore()
	{
		Debug.Log("[Unibill] restore: no purchases to restore");
	}

	// The store answers a frame later; unless paid by then, the purchase fails.
	public void InitiatePurchase(string productId)
	{
		Debug.Log("[Unibill] purchase of " + productId + " started");
		mPending = productId;
		StartCoroutine(FailUnpaid(productId));
	}

	IEnumerator FailUnpaid(string productId)
	{
		yield return null;
		if (mPending != productId) yield break;
		mPending = null;
		Debug.Log("[Unibill] purchase of " + productId + " failed: unpaid");
		if (OnPurchaseFail != null) OnPurchaseFail(productId);
	}

	// For tests only (static, so no message reaches it): pays the purchase that waits for the store's answer.
	public static bool PayForTest()
	{
		if (instance == null || instance.mPending == null) return false;
		string productId = instance.mPending;
		instance.mPending = null;
		Debug.Log("[Unibill] purchase of " + productId + " paid");
		if (instance.OnPurchaseSuccess != null) instance.OnPurchaseSuccess(productId);
		return true;
	}
}
