/*
 * Shows the two source cards of a combo research and reveals the card they make. Cards are taken
 * from the shared in-game card pool and must be handed back with ReturnCards. SetupPanel places
 * the left, right and final cards, with the final card hidden. SetupTimer reads the stored end
 * time for a slot, and Update then counts down to it every frame. ShowCombo runs a timed animation
 * that merges the two cards into the final one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComboRevealDialog : MonoBehaviour {
    public UISprite rarityBG;
    public UISprite rarityBG2;
    public UISprite rarityBG3;
    public UILabel costTxt;
    public UILabel timerTxt;
    public UIButton button;

    public Transform leftCardAnchor;
    public Transform rightCardAnchor;
    public Transform finalCardAnchor;

    GameCard leftCard;
    GameCard rightCard;
    GameCard finalCard;

    /// <summary>
    /// A value of -1 means no slot is linked, and Update does nothing until SetupTimer sets it.
    /// </summary>
    int btnId = -1;

    /// <summary>
    /// DateTime.MinValue stands for "no end time". It stays that way if the stored string cannot be
    /// parsed.
    /// </summary>
    DateTime researchEdnTime = DateTime.MinValue;

    public void SetupTimer(int btn) {
        btnId = btn;
        // Each slot keeps its end time as a string under a per-slot key. If parsing fails, the
        // earlier end time is kept.
        string timeStr = KeychainPrefs.GetString("RAINBOWBOTS_Research_EndTime_Slot_" + btn.ToString());

        DateTime dt = DateTime.MinValue;
        if(DateTime.TryParse(timeStr, out dt)) {
            researchEdnTime = dt;
        }
    }

    void Update() {
        if(btnId != -1 && researchEdnTime != DateTime.MinValue) {
            // Time from the network time service is preferred. If it returns MinValue, the local
            // clock is used instead.
            DateTime serverTime = FetchTime.GetInstance().GetNtpTime();
            if(serverTime != DateTime.MinValue) {
    
            }
            else {
                serverTime = DateTime.Now;
            }
            TimeSpan timeRemaining = researchEdnTime - serverTime;
            // The finish cost is the whole hours left minus one, rounded up, and never below 1.
            // For example, 2.5 hours left gives 1.5, so the cost is 2. Also, 0.5 hours left clamps
            // to 0 and is then raised to 1.
            double hours = Mathf.Clamp((float) timeRemaining.TotalHours-1, 0.0f, float.MaxValue);
            string hourstr = string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeRemaining.TotalHours), timeRemaining.Minutes, timeRemaining.Seconds);
            if((timeRemaining.TotalSeconds > 0) && (hours >= 0)) {
                timerTxt.text = hourstr;
                costTxt.text = "FINISH NOW FOR " + Mathf.Clamp(Mathf.CeilToInt((float)hours), 1, int.MaxValue);
            }
            else {
                // Once no time is left, the timer shows DONE and the dialog is closed. This
                // repeats every frame for as long as the object stays active.
                timerTxt.text = "DONE!!";
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
        }
    }
	
    /// <summary>
    /// The final card is set up here but kept hidden, so ShowCombo can reveal it later. All three
    /// backgrounds use the final card's rarity.
    /// </summary>
    public void SetupPanel(string left, string right, string final, bool buttonEnabled = false) {
        leftCard = SetupCard(left, leftCardAnchor);
        rightCard = SetupCard(right, rightCardAnchor);
        finalCard = SetupCard(final, finalCardAnchor);

        leftCardAnchor.gameObject.SetActive(true);
		rightCardAnchor.gameObject.SetActive(true);
		finalCardAnchor.gameObject.SetActive(false);

        if(rarityBG != null) {
            rarityBG.spriteName = GetRarityBgName(finalCard.rarity);
        }
        if(rarityBG2 != null) {
            rarityBG2.spriteName = GetRarityBgName(finalCard.rarity);
        }
        if(rarityBG3 != null) {
            rarityBG3.spriteName = GetRarityBgName(finalCard.rarity);
        }

		button.isEnabled = buttonEnabled;
    }

    /// <summary>
    /// Rarities 0 to 3 map to bronze, silver, gold and rainbow frames. Any other value gives an
    /// empty sprite name.
    /// </summary>
    string GetRarityBgName(int rarity) {
        string ret = string.Empty;
        if(rarity == 0) {
            ret = "Dialog_frame_bronze";
        }
        if(rarity == 1) {
            ret = "Dialog_frame_silver";
        }
        if(rarity == 2) {
            ret = "Dialog_frame_gold";
        }
        if(rarity == 3) {
            ret = "Dialog_frame_rainbow";
        }
        return ret;
    }

    /// <summary>
    /// Takes a card from the pool, fills it from the card data looked up by name, and parents it at
    /// the anchor's origin at unit scale.
    /// </summary>
    public GameCard SetupCard(string card, Transform anchor) {
        GameObject newCard = InGameCardContainer.Instance.GetCard();
        GameCard cardComp = newCard.GetComponent<GameCard>();
        cardComp.SetBtn(false, gameObject, 0);
        cardComp.SetCanCombo(true);
        cardComp.SetSelected(false);
        cardComp.SetIsFinalFormOverlayActive(false);
        cardComp.SetupCard(CardContainer.Instance.GetCard(card));
        cardComp.transform.parent = anchor;
        cardComp.transform.localPosition = Vector3.zero;
        cardComp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        return cardComp;
    }

    /// <summary>
    /// Each card goes back to the pool at most once, because its field is cleared afterwards.
    /// Clearing the end time and slot also stops the countdown in Update.
    /// </summary>
    public void ReturnCards() {
        if(leftCard != null) {
            InGameCardContainer.Instance.DestroyCard(leftCard.gameObject);
            leftCard = null;
        }
        if(rightCard != null) {
            InGameCardContainer.Instance.DestroyCard(rightCard.gameObject);
            rightCard = null;
        }
        if(finalCard != null) {
            InGameCardContainer.Instance.DestroyCard(finalCard.gameObject);
            finalCard = null;
        }
        researchEdnTime = DateTime.MinValue;
        btnId = -1;
    }

    public void ShowCombo() {
        //something happens and it reveals the combo
        StartCoroutine(ShowComboReveal());
    }

    /// <summary>
    /// The button stays disabled for the whole animation, which lasts about two seconds. After 0.75
    /// s the two cards move to the final anchor over 0.25 s. The anchors are swapped only after
    /// that same 0.25 s wait, so the move finishes before the final card appears.
    /// </summary>
    IEnumerator ShowComboReveal() {
        button.isEnabled = false;
		button.gameObject.SetActive(false);
		button.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.75f);

		TweenController.Instance.TweenTransToPos(leftCard.transform, finalCardAnchor.transform.position, 0.25f);
        TweenController.Instance.TweenTransToPos(rightCard.transform, finalCardAnchor.transform.position, 0.25f);

		yield return new WaitForSeconds(0.25f);

        leftCardAnchor.gameObject.SetActive(false);
		rightCardAnchor.gameObject.SetActive(false);
		finalCardAnchor.gameObject.SetActive(true);
        // The effect is placed half a unit along negative z from the final anchor.
        GameEffectController.Instance.PlayEffect(finalCardAnchor.position - Vector3.forward * 0.5f, EffectId.ComboResearched);
        SoundManager.GetInstance.PlaySoundWithDelay(GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, GameConstants.fireworksSoundDelay);
        yield return new WaitForSeconds(1.0f);
		button.isEnabled = true;
    }
}
