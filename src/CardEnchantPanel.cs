/*
 * Shows one card for inspection and lets the player upgrade it with chips or salvage it, while
 * UpgradePanel does the deck edits and the chip animation. UpgradePanel.SelectCard calls
 * InspectCard, or InspectArchiveCard for a view-only card. Either one stores the card, its object
 * and its deck name, fills the display and shows the panel. SellCard and BuyCard then act on that
 * stored card, and DoneWithCard clears the display and gives card selection back to UpgradePanel
 * after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class CardEnchantPanel : BasePanel
{
    public static CardEnchantPanel Instance;

    public CardDisplayAddControl cardDisplayAddControl;
    public UILabel cardName;
    public UILabel sellPrice;
    public UILabel buyPrice;
    public UILabel labelQuantity;

    private int sellValue;
    private int buyValue;

    private GameCard gameCard;
    private GameObject cardObject;

    public GameObject buttonSell;
    public GameObject buttonBuy;

    private string deckContainingName = string.Empty;

    public GameObject salvageFlashParticle;
    public GameObject upgradeFlashParticle;

    public GameObject chipCounter;

    public GameObject numberPanel;
    public TweenTransform numberPosTween;
    public TweenAlpha[] numberAlphaTween;
    public GameObject[] numbers;

    public UILabel deckCount;

    /// <summary>
    /// Set for the whole of AnimateLevelNumber; while true, SellCard, BuyCard and DoneWithCard
    /// return at once, so the card cannot change or close mid-animation.
    /// </summary>
    private bool lockControls = false;



    protected override void OnShow()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            salvageFlashParticle.SetActive(false);
            upgradeFlashParticle.SetActive(false);
        }
        RefreshValues();
    }

    /// <summary>
    /// Set by SellCard and cleared by InspectCard; DoneWithCard waits 0.75 s after a sale before
    /// card selection is re-enabled, and 0.1 s otherwise.
    /// </summary>
    private bool didSell = false;

    //call manually when you need certain events to trigger upon refresh
    public void RefreshValues()
    {
        // Updates this panel's chip label and UpgradePanel's too, which resets its displayedChips
        // to the inventory count.
        deckCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips).ToString();
        UpgradePanel.Instance.RefreshValues();
    }

    protected override void OnHide()
    {
        
    }

	void Awake(){

		Instance = this; //Singleton
	}

    /// <summary>
    /// Fills the panel for an owned card; deckstring is both the upper-case title and the deck that
    /// SellCard and BuyCard later edit, so it must name the deck that holds the card.
    /// </summary>
    public void InspectCard(GameCard card, GameObject cardObj, string deckstring)
    {
        chipCounter.SetActive(true);
        didSell = false;
        cardObject = cardObj;
        gameCard = card;
        
        cardName.text = deckstring.ToUpper();

        CardInfo info = gameCard.GetCardInfo();
        deckContainingName = deckstring;

        cardDisplayAddControl.AddCard(info);

        // Prices are read from the card at its current level and cached, so BuyCard charges the
        // value shown here until it re-reads them after an upgrade.
        buyValue = card.getUpgradeCost();
        sellValue = card.getSellValue();

        buyPrice.text = buyValue.ToString();

        // At the maximum level the price reads MAX and the buy button is disabled; below it the
        // button is enabled again, because the same panel is reused for each card.
        if (card.level==GameConstants.maxCardLevel){
            buyPrice.text = "MAX";
            buttonBuy.GetComponent<UIButton>().isEnabled = false;
            buttonBuy.GetComponent<UIButton>().enabled = true;
            buttonBuy.GetComponent<UIButton>().enabled = false;
        }

        else
        {
            buttonBuy.GetComponent<UIButton>().isEnabled = true;
            buttonBuy.GetComponent<UIButton>().enabled = true;
        }

        sellPrice.text = sellValue.ToString();


        buttonBuy.SetActive(true);
        buttonSell.SetActive(true);
        Show();

        // In the main tutorial sequence the tutorial advances instead of the back button being
        // registered, so back cannot close the panel there.
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.MainSequence();
        }
        else
        {
            BackButtonManager.Instance.OnPopupBackButtonPressed(DoneWithCard);
        }
    }

    /// <summary>
    /// View-only inspection: the chip counter and both buttons are hidden, so the only way out is
    /// the back button through DoneWithCard.
    /// </summary>
    public void InspectArchiveCard(GameCard card, GameObject cardObj)
    {
        chipCounter.SetActive(false);
        cardObject = cardObj;
        gameCard = card;
        CardInfo info = gameCard.GetCardInfo();

        cardDisplayAddControl.AddCard(info);

        buttonBuy.SetActive(false);
        buttonSell.SetActive(false);

        Show();
        BackButtonManager.Instance.OnPopupBackButtonPressed(DoneWithCard);
    }

    private void DoneWithCard()
    {
        if (lockControls)
        {
            return;
        }

        // Clears the shown card, then starts UpgradePanel's delayed re-enable of the card
        // selection that SelectCard blocked when it opened this panel.
        cardDisplayAddControl.ClearCards();
        StartCoroutine(UpgradePanel.Instance.DelayReEnableCardSelect(didSell ? 0.75f : 0.1f));
        Hide();
    }

    //removes card permanently from deck
    public void SellCard()
    {
        if (lockControls)
        {
            return;
        }

        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.CloseMessage();
        }
        GameEvents.Instance.CardSalvaged();
        // UpgradePanel's counter is refreshed before SalvageCard, so its displayedChips holds the
        // pre-sale total that the chip animation counts up from.
        UpgradePanel.Instance.RefreshValues();
        UpgradePanel.Instance.SalvageCard(gameCard,cardObject,deckContainingName);
        didSell = true;
        DoneWithCard();
    }

    public void BuyCard()
    {

        if (lockControls)
        {
            return;
        }
        //upgrade
        if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips) >= buyValue)
        {
            if (gameCard.level < GameConstants.maxCardLevel)
            {
                GameEvents.Instance.CardUpgraded();
                InventoryManager.Instance.SpendCurrency(CurrencyType.Chips, -buyValue);
                
                cardDisplayAddControl.UpgradeDisplayCard();

                // Persists the upgrade by replacing the card in deckContainingName with a copy one
                // level higher; the prices below are then re-read from gameCard.
                UpgradePanel.Instance.LevelUpCard(gameCard,deckContainingName);

                GameEffectController.Instance.PlayEffect(cardDisplayAddControl.transform.gameObject.transform.position - Vector3.forward * 1.15f, EffectId.UpgradeCard);
                SoundManager.GetInstance.PlaySoundWithDelay(GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, 0.7f);

                StartCoroutine(AnimateLevelNumber(gameCard.level));

                buyValue = gameCard.getUpgradeCost();
                sellValue = gameCard.getSellValue();
                sellPrice.text = sellValue.ToString();
                buyPrice.text = buyValue.ToString();

                if (gameCard.level == GameConstants.maxCardLevel)
                {
                    buyPrice.text = "MAX";
                    buttonBuy.GetComponent<UIButton>().isEnabled = false;
                }

                if (TutorialPanel.Instance.IsMainSequence())
                {
                    UpgradePanel.Instance.EnableButtons(true);
                    TutorialPanel.Instance.CloseMessage();
                }
            }
            else
            {
                Debug.Log("LEVEL 5 IS MAX LEVEL");
                DialogueDisplayPanel.Instance.ShowMessage("MAX LEVEL", "THIS CARD IS ALREADY AT THE MAXIMUM LEVEL", false);
            }
        }
        else
        {
            //show message that the user does not have enough to upgrade
            DialogueDisplayPanel.Instance.ShowMessage("SORRY", "YOU DO NOT HAVE ENOUGH CHIPS TO UPGRADE THIS CARD", false);
        }

        RefreshValues();
    }

    /// <summary>
    /// Numbers are indexed by level minus 2, so level 2 uses numbers[0] and level 3 uses
    /// numbers[1]; the controls stay locked through the 0.5, 1.5 and 0.1 s waits, about 2.1 s in
    /// all.
    /// </summary>
    private IEnumerator AnimateLevelNumber(int level)
    {
        LockControls(true);
        int numberIdx = level - 2;
        numbers[numberIdx].SetActive(true);

        numberPosTween.duration = 1.0f;
        numberPosTween.Play(true);
        numberAlphaTween[numberIdx].Play(true);

        GameCard inspectedCard = cardDisplayAddControl.transform.GetChild(0).GetComponent<CardDeckEditContainer>().gameCard;
        inspectedCard.SetFlashOverlay(true, 0.5f);

        yield return new WaitForSeconds(0.5f);

        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.levelUpSoundPath, SoundManager.SoundType.GUISounds, 1, 1);

        inspectedCard.SetFlashOverlay(false, 1f);

        yield return new WaitForSeconds(1.5f);

        ResetNumber(numberIdx);
        yield return new WaitForSeconds(0.1f);
        LockControls(false);
    }

    /// <summary>
    /// Rewinds both tweens and hides the number so the next upgrade starts from the same state.
    /// </summary>
    private void ResetNumber(int numberIdx)
    {
        numberPosTween.Reset();
        numberAlphaTween[numberIdx].Reset();
        numbers[numberIdx].SetActive(false);
    }

    private IEnumerator DelayCloseMessage()
    {
        TutorialPanel.Instance.CloseMessage();
        TutorialPanel.Instance.Hide();
        yield return new WaitForSeconds(3);
        DoneWithCard();
        UpgradePanel.Instance.OnCloseClicked();
    }

    private void LockControls(bool isLocked)
    {
        lockControls = isLocked;
    }
}
