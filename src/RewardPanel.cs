/*
 * Shows one of two reward views, a pack reveal or a currency reveal. Each Show method opens the
 * panel, turns on the matching view and hands it the reward. Hiding turns both views off.
 * Finishing resets both views and, during the tutorial main sequence, closes the store, shows the
 * main menu and moves the tutorial on.
 */
using UnityEngine;

/*Draws the screen that reveals pack and currency rewards.
 */
public class RewardPanel : BasePanel {

	public static RewardPanel Instance;

	public PackRewardView packRewardScreen;
	public CurrencyRewardView currencyRewardScreen;

	public UILabel newCardsLabel;

	private void Awake () {
		Instance = this;
	}
	
	protected override void OnShow() {
	}
	
	protected override void OnHide() {
		packRewardScreen.gameObject.SetActive(false);
		currencyRewardScreen.gameObject.SetActive(false);
	}


	public void ShowPackReward(CardInfo[] pack, PackType packType, bool isReward = false) {
		Show();
		
		packRewardScreen.gameObject.SetActive(true);
        // Basic and award packs get the singular label, and every other pack type gets the plural.
        newCardsLabel.text = (packType == PackType.Basic || packType == PackType.Award_Pack) ? "NEW CARD!" : "NEW CARDS!";
		packRewardScreen.RevealPack(pack, packType, isReward);
	}
	
	public void ShowCurrencyReward(CurrencyType currency, int amnt) {
		Show();
		packRewardScreen.gameObject.SetActive(false);
		currencyRewardScreen.gameObject.SetActive(true);
		
		currencyRewardScreen.RevealCurrency(currency, amnt);
	}

	public void ShowNoAdsReward() {
		Show();
		currencyRewardScreen.gameObject.SetActive(true);

		currencyRewardScreen.RevealNoAds();
	}
	
	/// <summary>
	/// Closes the reward first, then asks the store to buy the last pack again.
	/// </summary>
	private void Rebuy () {
		DoneViewingReward();
		StorePanel.Instance.RebuyLastPack();
	}
	
	private void DoneViewingReward() {
		Hide();
		currencyRewardScreen.Reset();
		packRewardScreen.Reset();

		if(TutorialPanel.Instance.IsMainSequence()) {
			StorePanel.Instance.BackHit();
			StorePanel.Instance.Hide();
		
			MainMenuPanel.Instance.Show();
			
			TutorialPanel.Instance.MainSequence();
		}
		
	}
	
}
