/*
 * Drives one combo research slot button. Presses are forwarded to the ComboResearchPanel found on
 * the assigned object, and the button shows either a researching view or an idle view. While
 * research runs, the owner stores an end time here and then feeds in the current time, which
 * updates a countdown and marks the slot done once the end time passes.
 */
using System;
using UnityEngine;

public class ComboResearchButton : MonoBehaviour {
    public GameObject comboResearchPanel;
    public int comboBtn = 0;
    public UILabel comboTime;
    public UISprite rarityOutLine;
    public GameObject comboResearchingObject;
    public GameObject noResearchObject;
    public bool isResearching = false;
    public bool isDone = false;
    ComboResearchPanel researchPanel;
    public bool lockControl = false;

    /// <summary>
    /// The panel component is cached once here, so comboResearchPanel has to be assigned before
    /// Awake runs.
    /// </summary>
    void Awake() {
        researchPanel = comboResearchPanel.GetComponent<ComboResearchPanel>();
    }

    void ComboResearchButtonHit() {
        // While lockControl is set, presses are ignored. OpenComboSlot below skips this check.
        if(lockControl) {
            return;
        }
        // During the main tutorial sequence, the open tutorial message is closed before the slot
        // is opened.
        if(TutorialPanel.Instance.IsMainSequence())
        { TutorialPanel.Instance.CloseMessage(); }
        researchPanel.ResearchButtonHit(comboBtn);
    }
	
    public void OpenComboSlot() {
        researchPanel.ResearchButtonHit(comboBtn);
    }

    /// <summary>
    /// The researching and idle objects are always set to opposite states.
    /// </summary>
    public void SetIsResearching(bool researching) {
        comboResearchingObject.SetActive(researching);
        noResearchObject.SetActive(!researching);
        isResearching = researching;
    }

    public void SetResearchRarity(CardRarity rarity) {
		// The outline sprite is picked from the panel's list using the rarity's numeric value.
		rarityOutLine.spriteName = ComboResearchPanel.Instance.cardRarityOutlines[(int)rarity];
    }

    private DateTime researchEndTime;

    public void SetResearchEndTime(DateTime t) {
        researchEndTime = t;
    }

    public DateTime GetResearchEndTime() {
        return researchEndTime;
    }

    /// <summary>
    /// The countdown is given as whole hours, then minutes and seconds, so it can go past 24 hours.
    /// For example, 26h 5m 9s left shows as "26:05:09". Once the end time has passed, the floored
    /// hours become negative, and the slot switches to done.
    /// </summary>
    public void UpdateCurrentTime(DateTime t) {
        
        TimeSpan timeRemaining = researchEndTime - t;
        double hours = Math.Floor(timeRemaining.TotalHours);
        string hourstr = string.Format("{0:00}:{1:00}:{2:00}", hours, timeRemaining.Minutes, timeRemaining.Seconds);
        if((timeRemaining.TotalSeconds >= 0) && (hours >= 0)) {
            comboTime.text = hourstr;
        }
        else {
            isResearching = false;
            isDone = true;
            comboTime.text = "DONE!!";
        }
    }
}
