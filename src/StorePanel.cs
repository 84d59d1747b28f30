using System.Collections.Generic;
using UnityEngine;

public class StorePanel : BasePanel
{
	static public StorePanel Instance;
	public GameObject storeButtonPrefab;
	public SimpleStoreItem[] storeItems;
	private SimpleStoreItemButton[] actualButtons;
	public Transform[] storeItemAnchors;
	public UILabel currencyLabelCoins;
	public UILabel currencyLabelGems;
	public UILabel nutCount;
	public UILabel boltCount;
	[HideInInspector]
	public Dictionary<string, SimpleStoreItem> prodIdToStoreItem = new Dictionary<string, SimpleStoreItem>();
	private SimpleStoreItemButton[] storeItemButtons;
	private SimpleStoreItem currentStoreItem;

	public GameObject mainButtons;
	public GameObject cardsButtons;
	public GameObject boltsButtons;
	public SimpleStoreItem noAdsItem;
	public GameObject noAdsActive;
	public GameObject noAdsInactive;
	public GameObject restoreButton;
	private bool buttonsSetup = false;

	public SimpleStoreItem lastPack;

	void Awake()
	{
		Instance = this;
	}

	private void Start ()
	{
		UnibillHelper.instance.OnPurchaseSuccess = InAppPurchaseSuccess;
		UnibillHelper.instance.OnPurchaseFail = InAppPurchaseFailed;
	}

	public void DoPurchaseRestore ()
	{
		Debug.Log ("DoPurchaseRestore()");
		UnibillHelper.instance.Restore ();
	}

	protected override void OnShow ()
	{
		GameEvents.Instance.ScreenVisited("Store");
		UpdateCurrencyDisplays ();
		SetupStoreScreen ();
		UpdateNoAds ();
		if(!KeychainPrefs.HasKey(DataKeys.TUTORIAL_CARD)){
			TutorialPanel.Instance.JumpToStore();
		}else{
			BackButtonManager.Instance.OnBackButtonPressed(BackHit);
		}
	}

	protected override void OnHide ()
	{
		foreach (SimpleStoreItem item in storeItems) {
			item.hasViewed = false;
		}
	}

	public void SetupStoreScreen ()
	{
		//  the buttons setup is rather complex.
		//  a bunch of store items exist in the scene.
		//  we need to instantiate a button for EACH item that is in the scene
		//  because each page of the store has different sized buttons, with 
		//  different positions

			if (!buttonsSetup) {
				storeItemButtons = new SimpleStoreItemButton[storeItems.Length];
				for (int i = 0; i < storeItems.Length; ++i) {
					GameObject buttonObject = (GameObject)Instantiate (storeButtonPrefab, Vector3.zero, Quaternion.identity); 
					buttonObject.transform.parent = storeItemAnchors [i]; 
					buttonObject.transform.localPosition = new Vector3 (0, 0, 0); 
					buttonObject.transform.localScale = new Vector3 (1, 1, 1); 

					SimpleStoreItemButton button = buttonObject.GetComponent<SimpleStoreItemButton> ();
					button.SetupStoreButton (storeItems [i]);
					button.buttonNeedsSetup = (!button.buttonItem) ? false : button.buttonItem.needsSetup;
					if (storeItems [i].costType == CurrencyType.RealMoney) {
						if (!prodIdToStoreItem.ContainsKey (storeItems [i].googlePlayId))
							prodIdToStoreItem.Add (storeItems [i].googlePlayId, storeItems [i]); 
					}
					if (button.buttonNeedsSetup == true) {
						button.itemPrice.text = "...";
					}
					storeItemButtons [i] = button;

					if (i == 2){
						button.frame.spriteName = "Dialog_frame_gold";
					}

				} 
			}
		if (UnibillHelper.instance.prodIdToPriceString.Count > 0) {
			UpdatePriceLabels (UnibillHelper.instance.prodIdToPriceString); 
		}
	
		UpdateCurrencyDisplays ();
	}

	public void UpdateNoAds ()
	{
		if (InventoryManager.Instance.HasNoAds ()) {
			noAdsActive.SetActive (false);
			noAdsInactive.SetActive (true);
			restoreButton.SetActive (false);
		} else {
			noAdsActive.SetActive (true);
			noAdsInactive.SetActive (false);
			restoreButton.SetActive (true);
		}
		restoreButton.SetActive (false);
#if UNITY_IPHONE
		restoreButton.SetActive(true);

#endif
	}

	//SELF BUTTON CALLBACKS----------------------------------

	public void BackHit ()
	{
		SoundManager.GetInstance.PlaySoundFromResources (GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		if (mainButtons.activeSelf) {
			Hide ();
			for(int i = 0; i < storeItemAnchors.Length; i++){
				Destroy(storeItemAnchors[i].transform.GetChild(0).gameObject);

			}
			lastPack = null;
			MainMenuPanel.Instance.Show ();
		} else {
			cardsButtons.SetActive (false);
			boltsButtons.SetActive (false);
			mainButtons.SetActive (true);
		}
	}

	private void NoAdsHit ()
	{
		SimpleStoreItem noAds = (SimpleStoreItem)Instantiate(noAdsItem);
		StoreButtonClicked(noAds);
	}

	private void CardsHit ()
	{
		if (TutorialPanel.Instance.IsMainSequence ()) {
			TutorialPanel.Instance.CloseMessage ();
		}
		mainButtons.SetActive (false);
		cardsButtons.SetActive (true);
	}

	private void BoltsHit ()
	{
		mainButtons.SetActive (false);
		boltsButtons.SetActive (true);
	}

	public void AwardPack (PackType packType)
	{
		CardInfo[] awardedCards = PackGenerator.Instance.GetPack (packType);
		if (TutorialPanel.Instance.IsMainSequence ()) {
			KeychainPrefs.SetString (DataKeys.TUTORIAL_CARD, awardedCards [1].card.name);
			TutorialPanel.Instance.ChangeBotStrings ();
		}
		DeckEditor.LoadDeck ("PlayerCollection");
		for (int i = 0; i < awardedCards.Length; ++i) {
			DeckEditor.AddCardToDeck (awardedCards [i].card.name, 1, 0f, false);
		}
		DeckEditor.SaveDeckChanges ();
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.cardPackOpenSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		GameEvents.Instance.CardPackOpened (packType);
		RewardPanel.Instance.ShowPackReward (awardedCards, packType, false);
	}

	public void AttemptInAppPurchase(string itemID){
		SimpleStoreItem item = GetSimpleItemFromId(itemID);
		Debug.Log("Attempting IAP");
		StoreButtonClicked(item);
	}

	private SimpleStoreItem GetSimpleItemFromId(string id){
		SimpleStoreItem item = null;
		for(int i = 0; i < storeItems.Length; i++){
			if(storeItems[i].googlePlayId == id){
				item = storeItems[i];
				break;
			}
		}
		return item;
	}

	//PUBLIC

	public void RebuyLastPack(){
		StoreButtonClicked(lastPack);
	}

	public bool CanAffordLastPack(){
		if(lastPack){
			return(CanIAffordIt((int)lastPack.costAmnt, lastPack.costType, false));
		}
		return false;
	}
	
	public void StoreButtonClicked (SimpleStoreItem item)
	{
		lastPack = item;
		if (TutorialPanel.Instance.IsMainSequence ()) {
			TutorialPanel.Instance.CloseMessage ();
		}
		if (item != null) {
			Debug.Log("ITEM IS NOT NULL");
			if (item.costType == CurrencyType.RealMoney) {
				Debug.Log("non-ios HandleInAppPurchase of "+item.itemTitle);
				HandleInAppPurchase (item);
			} else {
				Debug.Log("non-ios HandleVirtualPurchase of "+item.itemTitle);
				HandleVirtualPurchase (item);
			}
		}
	}

	public SimpleStoreItem GetCurrentStoreItem ()
	{
		return currentStoreItem;
	}

	// PRIVATE

	private void GiveBasicSinglePack(){
		AwardPack (PackType.RandomPack_1);
	}

	private void GiveBasicPack ()
	{
		AwardPack (PackType.RandomPack_4);
	}

	private void GiveUncommonPack ()
	{
		AwardPack (PackType.UncommonPack_4);
	}

	private void GiveRarePack ()
	{
		if(TutorialPanel.Instance.currentTutorialSequence == TutorialSequence.Main){
			AwardPack (PackType.TutorialPack);
		}else{
			AwardPack (PackType.RarePack_4);
		}
	}

	private void GiveEpicPack ()
	{
		AwardPack (PackType.EpicPack_4);
	}

	private void GiveSmallBoltPack(){
		AwardBolts(currentStoreItem.awardAmnt);
	}

	private void GiveNoAds(){
		AwardNoAds ();
	}


	private void AwardPurchase (SimpleStoreItem item, bool free = false)
	{
		if (item != null) {
			if (item.costAmnt > 0 && !free) {
				if (item.costType == CurrencyType.Nuts || item.costType == CurrencyType.Bolts) {
					if (InventoryManager.Instance.GetCurrencyCount (item.costType) >= item.costAmnt) {
						InventoryManager.Instance.SpendCurrency (item.costType, (int)-item.costAmnt);
					} else {	
						InventoryManager.Instance.SpendCurrency (item.costType, -InventoryManager.Instance.GetCurrencyCount (item.costType));
					}
				}
			}
			if (item.awardAmnt > 0 && item.costType != CurrencyType.RealMoney) {
				if ((item.awardCurrencyType == CurrencyType.Nuts || item.awardCurrencyType == CurrencyType.Bolts)) {
					InventoryManager.Instance.AwardCurrency (item.awardCurrencyType, CurrencyAwardType.Purchased, item.awardAmnt);
					DialogueDisplayPanel.Instance.ShowMessage ("PURCHASE COMPLETED!", item.awardAmnt.ToString () + " " + item.awardCurrencyType.ToString().ToUpper () + " AWARDED!", false);
				}
			}
			UpdateCurrencyDisplays ();
			switch (item.awardType) {
			case StoreItemAwardType.Basic_Single:
				GiveBasicSinglePack ();
				break;
			case StoreItemAwardType.Basic_Pack:
				GiveBasicPack ();
				break;
			case StoreItemAwardType.Uncommon_Pack:
				GiveUncommonPack ();
				break;
			case StoreItemAwardType.Rare_Pack:
				GiveRarePack ();
				break;
			case StoreItemAwardType.Epic_Pack:
				GiveEpicPack ();
				break;
			case StoreItemAwardType.SmallBoltPack:
				GiveSmallBoltPack();
				break;
			case StoreItemAwardType.MediumBoltPack:
				GiveSmallBoltPack();
				break;
			case StoreItemAwardType.LargeBoltPack:
				GiveSmallBoltPack();
				break;
			case StoreItemAwardType.No_Ads:
				GiveNoAds();
				break;
			}

			currentStoreItem = null;
		}
	}

	private bool CanIAffordIt (int itemCost, CurrencyType type, bool autoShowPopup = true)
	{
		if (itemCost <= InventoryManager.Instance.GetCurrencyCount (type)) {
			Debug.Log("YOU CAN AFFORD IT! "+itemCost+", "+InventoryManager.Instance.GetCurrencyCount (type));
			return true;
		} else {
			if(autoShowPopup){
				DialogueDisplayPanel.Instance.ShowMessage ("OOPS!", "YOU CANNOT AFFORD THIS ITEM.", false);
			}
			return false;
		}
	}

	private void AwardNoAds ()
	{
		InventoryManager.Instance.AwardNoAds ();
		RewardPanel.Instance.ShowNoAdsReward ();
		UpdateNoAds ();
	}

	private void AwardBolts ()
	{
		int awardAmount = 100;
		InventoryManager.Instance.AwardCurrency (CurrencyType.Bolts, CurrencyAwardType.Purchased, awardAmount);
		RewardPanel.Instance.ShowCurrencyReward (CurrencyType.Bolts, awardAmount);
		UpdateCurrencyDisplays ();
	}

	private void AwardBolts (int amount)
	{
		InventoryManager.Instance.AwardCurrency (CurrencyType.Bolts, CurrencyAwardType.Purchased, amount);
		RewardPanel.Instance.ShowCurrencyReward (CurrencyType.Bolts, amount);
		UpdateCurrencyDisplays ();
	}

	private void AwardChips ()
	{
		int awardAmount = 100;
		InventoryManager.Instance.AwardCurrency (CurrencyType.Chips, CurrencyAwardType.Free, awardAmount);
		UpdateCurrencyDisplays ();
	}

	private void AwardNuts ()
	{
		int awardAmount = 500;
		InventoryManager.Instance.AwardCurrency (CurrencyType.Nuts, CurrencyAwardType.Purchased, awardAmount);
		RewardPanel.Instance.ShowCurrencyReward (CurrencyType.Nuts, awardAmount);
		UpdateCurrencyDisplays ();
	}

	private void UpdateCurrencyDisplays ()
	{
		nutCount.text = ( InventoryManager.Instance.GetCurrencyCount (CurrencyType.Nuts)).ToString ();
		boltCount.text = ( InventoryManager.Instance.GetCurrencyCount (CurrencyType.Bolts)).ToString ();
	}

	//MESSAGE HANDLERS--------------------------------------------

	//InAppPurchaseSuccess(string productId): Success
	//The store is contacted and my store item is baught, ready to recieve it.

	private void InAppPurchaseSuccess (string productId)
	{
		DialogueDisplayPanel.Instance.ShowMessage ("PURCHASE COMPLETE", "YOUR PURCHASE WAS COMPLETED!", false);

		if (prodIdToStoreItem.ContainsKey (productId)) {
			AwardPurchase (prodIdToStoreItem [productId], false);
		}
		else {
			Debug.LogError("StorePanel - prodIdToStoreItem doesn't contain key: "+productId);
		}

		UpdateNoAds ();
		currentStoreItem = null;
	}


	private void VirtualPurchaseSuccess ()
	{
		AwardPurchase (currentStoreItem, false);
		currentStoreItem = null;
	}

	private void PurchaseCancelled ()
	{
		currentStoreItem = null;
	}


	private void InAppPurchaseConfirmed ()
	{
		currentStoreItem.hasViewed = true;
		Debug.Log("IN APP PURCHASE CONFIRMED");
		UnibillHelper.instance.InitiatePurchase (currentStoreItem.googlePlayId);
	}

	private void VirtualPurchaseConfirmed ()
	{
		currentStoreItem.hasViewed = true;
		VirtualPurchaseSuccess ();
	}
				
	public void InAppPurchaseFailed (string id)
	{
		DialogueDisplayPanel.Instance.ShowMessage ("PURCHASE INCOMPLETE", "YOUR PURCHASE WAS NOT COMPLETED, TRY AGAIN LATER!", false);
		currentStoreItem = null;
	}

    // UPDATE_BUTTONS: On Complete
    //
    // Updates the test of the button to show the item prices, and makes those buttons
    // no longer appear blank.

	public void UpdatePriceLabels (Dictionary<string, string> prodIdToPriceString)
	{
		for (int i = 0; i < storeItemButtons.Length; ++i) {
			if (storeItemButtons [i].buttonNeedsSetup == true) {
				storeItemButtons [i].itemPrice.text = prodIdToPriceString [storeItemButtons [i].buttonItem.googlePlayId];
				storeItemButtons [i].buttonNeedsSetup = false;
				
				// go through all the store item anchors
				// if the store item anchor handle is not null
				// and if the handles button item is not null
				// and if the handles button item's googlePlayId =
				// the storeItemButton[i]'s item's googlePlayId
				// then set its price.
				foreach (Transform t in storeItemAnchors) {
					SimpleStoreItemButton handle = t.GetComponentInChildren <SimpleStoreItemButton> ();
					if (handle != null && handle.buttonItem != null && handle.buttonItem.googlePlayId == storeItemButtons [i].buttonItem.googlePlayId) {
						handle.itemPrice.text = prodIdToPriceString [storeItemButtons [i].buttonItem.googlePlayId];
						handle.buttonNeedsSetup = false;
					}
				}
				
			} else {
				Debug.Log("[StorePanel].UpdatePriceLabels() - button doesn't beed setup " + storeItemButtons [i].buttonItem.name);
			}
		}
	}

	//PRIVATE

	private void HandleInAppPurchase (SimpleStoreItem item)
	{
		if (item.itemTitle == "NO ADS") {
			if (InventoryManager.Instance.HasNoAds ()) {
				DialogueDisplayPanel.Instance.ShowMessage ("ALEADY OWNED", "YOU ALREADY OWN NO ADS!", false);
				return;
			}
		}
		// if we have internet
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			currentStoreItem = item;
			if (!item.hasViewed) {
				Debug.Log("Show iap confirmation");
				DialogueDisplayPanel.Instance.ShowYesNo ("BUY " + item.itemTitle + "?", item.purchaseDescription, "Yes", "No", InAppPurchaseConfirmed, PurchaseCancelled);
			} else {
				Debug.Log(" iap confirmed");
				item.hasViewed = true;
				InAppPurchaseConfirmed ();
			}
			Debug.Log ("WE HAVE INTERNET");
		} else {
			Debug.Log ("WE HAVE NO INTERNET");
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				DialogueDisplayPanel.Instance.ShowMessage ("NETWORK ERROR", "YOU NEED TO BE CONNECTED TO THE INTERNET TO PURCHASE BOLTS!", false);
			}
			if (item.needsSetup) {
				DialogueDisplayPanel.Instance.ShowMessage ("STORE ERROR", "WE HAVE NOT RECIEVED A RESPONSE FROM THE SERVER. CHECK YOUR CONNECTION STRENGTH.", false);
			}
		}
	}

	private void HandleVirtualPurchase (SimpleStoreItem item)
	{
		if (InventoryManager.Instance.GetCurrencyCount (item.costType) >= (int)item.costAmnt) {
			currentStoreItem = item;
			if (!item.hasViewed ) {
				DialogueDisplayPanel.Instance.ShowYesNo ("BUY " + item.itemTitle.ToUpper() + "?", item.purchaseDescription.ToUpper(), "YES", "NO", VirtualPurchaseConfirmed, PurchaseCancelled);
			} else {
				item.hasViewed = true;
				VirtualPurchaseConfirmed ();
			}
		} else {
			if (item.costType == CurrencyType.Nuts) {
				DialogueDisplayPanel.Instance.ShowMessage ("NEED MORE NUTS", "YOU WILL NEED MORE NUTS TO PURCHASE THIS ITEM. GET THEM FROM ADVENTURE MODE!", false);
			}
			if (item.costType == CurrencyType.Bolts) {
				DialogueDisplayPanel.Instance.ShowMessage ("NEED MORE BOLTS", "YOU WILL NEED MORE BOLTS TO PURCHASE THIS ITEM. GET THEM FROM THE STORE!", false);
			}
		}
	}
}
