/*
 * Runs the combo research screen, where each slot button researches a pair of cards into a result
 * card over a number of hours that depends on the result's rarity. Each slot's left, right and
 * result card ids, rarity and end time are saved in KeychainPrefs under keys ending in the slot
 * index. A slot counts as researching exactly when its end-time key exists. Update refreshes a
 * shared current time every frame and passes it to the researching buttons, and StartResearch
 * measures new end times from that same value. Finishing early goes ShowPurchaseCompleteOption,
 * ResearchCompleteRequested, then ResearchCompleteSucceeded or ResearchCompleteFailed, with the
 * slot and price carried between these callbacks in curBtn and storedResearchCost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ComboResearchPanel : BasePanel
{
    /// <summary>
    /// Set in Awake so other panels and dialogue callbacks can reach this panel; LockInteraction
    /// also goes through it.
    /// </summary>
    public static ComboResearchPanel Instance = null;

    /// <summary>
    /// Slot whose early completion is being offered, or -1 when none. It is stored here because the
    /// dialogue callbacks take no slot argument.
    /// </summary>
    private int curBtn = -1;
    public ComboResearchButton[] comboBtns;
    public string[] cardRarityOutlines;

    public GameObject[] locks;
    public UILabel[] lockLabels;

    /// <summary>
    /// Per-slot key prefixes with the slot index appended, so slot 2's result card is stored under
    /// the result prefix plus "2". The end-time key is built inline the same way.
    /// </summary>
    private const string researchTypeKey    = "RAINBOWBOTS_Research_Type_Slot_";
    private const string researchLeftSlotKey = "RAINBOWBOTS_Research_Left_Slot_";
    private const string researchRightSlotKey = "RAINBOWBOTS_Research_Right_Slot_";
    private const string researchResultSlotKey = "RAINBOWBOTS_Research_Result_Slot_";

    /// <summary>
    /// Bolt price worked out by ResearchCompleteRequested and spent by ResearchCompleteSucceeded;
    /// it is zeroed when the offer ends either way.
    /// </summary>
    private int storedResearchCost = 0;

    public GameObject[] flashObject;
    /// <summary>
    /// Last value from UpdateCurrentTime. StartResearch measures end times from it, so it only
    /// holds a real time once Update has run.
    /// </summary>
    DateTime currentTime;

    public bool openTutorialMessage = true;

    public CurrencyDisplay currencyDisplay = null;

    /// <summary>
    /// While true, slot clicks, closing and completion requests all return early; it is set through
    /// LockInteraction.
    /// </summary>
    public bool lockInteraction = false;

    void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateCurrentTime();
    }

    protected override void OnShow()
    {
        GameEvents.Instance.ScreenVisited("Research");
        SetupResearchBtns();
        ComboManager.Instance.SaveUserComboList();
        // The research tutorial key gates both branches. During the main tutorial sequence the key
        // is written and the sequence advances. Outside it, the research tutorial is opened and
        // this branch does not write the key.
        if (TutorialPanel.Instance.IsMainSequence() && !KeychainPrefs.HasKey(DataKeys.TUTORIAL_RESEARCHING))
        {
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_RESEARCHING, 1);
            TutorialPanel.Instance.MainSequence();
        }
        else if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_RESEARCHING))
        {
            TutorialPanel.Instance.JumpToResearch();
        }
        currencyDisplay.Show();
        // Back is routed to OnCloseClicked, which respects lockInteraction.
        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
    }

    protected override void OnHide()
    {

    }

    public void SetupBadges()
    {
        SetupResearchBtns();
    }

    private void UpdateCurrentTime()
    {
        // Network time is preferred, and DateTime.MinValue means no answer came back. Only buttons
        // that are researching receive the new time.
        currentTime = FetchTime.GetInstance().GetNtpTime();
        if (currentTime == DateTime.MinValue)// If we didn't get an answer from the server
        {
            currentTime = DateTime.Now;// Just use system time
        }

        for (var x = 0; x < comboBtns.Length; x++)
        {
            if (comboBtns[x].isResearching == true)
            {
                comboBtns[x].UpdateCurrentTime(currentTime);
            }
        }
    }

    private void SetupResearchBtns()
    {
        for (int x = 0; x < comboBtns.Length; x++)
        {
            SetupResearchBtn(x);
        }
    }

    private void SetupResearchBtn(int btn)
    {
        // A slot counts as researching exactly when its end-time key exists, whatever the other
        // keys hold.
        comboBtns[btn].SetIsResearching(KeychainPrefs.HasKey("RAINBOWBOTS_Research_EndTime_Slot_" + btn));

        int playerLevel = PlayerLevelManager.Instance.GetCurrentLevel();

        // Unlocks go by player level and touch only the first two lock and flash entries,
        // whichever slot is being set up. Level 8 or more opens both, 4 to 7 opens the first, and
        // below 4 keeps both locked. For example, level 5 hides locks[0] and shows locks[1].
        if (playerLevel >= 8)
        {
            locks[0].SetActive(false);
            locks[1].SetActive(false);
            lockLabels[0].color = Color.white;
            lockLabels[1].color = Color.white;
            flashObject[0].SetActive(true);
            flashObject[1].SetActive(true);
        }
        else if (playerLevel >= 4)
        {
            locks[0].SetActive(false);
            lockLabels[0].color = Color.white;
            locks[1].SetActive(true);
            flashObject[0].SetActive(true);
            flashObject[1].SetActive(false);
        }
        else
        {
            locks[0].SetActive(true);
            locks[1].SetActive(true);
            flashObject[0].SetActive(false);
            flashObject[1].SetActive(false);
        }

        // A researching slot stops flashing and gets its rarity and end time back from the stored
        // keys.
        if (comboBtns[btn].isResearching)
        {
            flashObject[btn].SetActive(false);
            string dateStr = KeychainPrefs.GetString("RAINBOWBOTS_Research_EndTime_Slot_" + btn);
            int rarity = KeychainPrefs.GetInt(researchTypeKey + btn);
            comboBtns[btn].SetResearchRarity((CardRarity)rarity);

            DateTime parsedTime = DateTime.MinValue;
            // If the stored end-time text doesn't parse, the button keeps whatever end time it
            // already had and setup stops here.
            if (DateTime.TryParse(dateStr, out parsedTime))
            {
                comboBtns[btn].SetResearchEndTime(parsedTime);
            }
            else
            {
                return;
            }
        }
        else
        {

        }
    }

    public void LockInteraction(bool isLocked)
    {
        lockInteraction = isLocked;
        // Applies the lock to every slot button through the static Instance, as well as setting
        // the panel's own flag.
        for (int i = 0; i < Instance.comboBtns.Length; i++)
        {
            Instance.comboBtns[i].lockControl = isLocked;
        }
    }

    private void OnCloseClicked()
    {
        if (lockInteraction) { return; }

        Hide();
        GaragePanel.Instance.Show();
    }

    public void ResearchButtonHit(int btn)
    {
        if (lockInteraction) { return; }
        // The button's state picks the action. Done but no longer researching reveals the result.
        // Still researching and not done offers to pay to finish. Neither opens card selection for
        // this slot. A button that is both researching and done does nothing.
        if (!comboBtns[btn].isResearching && comboBtns[btn].isDone)
        {
            ViewCompletedResearch(btn);
        }
        else if (comboBtns[btn].isResearching && !comboBtns[btn].isDone)
        {
            ShowPurchaseCompleteOption(btn);
        }
        else if (!comboBtns[btn].isResearching && !comboBtns[btn].isDone)
        {
            ResearchSelectPanel.Instance.SetupButtonResearch(btn);
        }
    }

    public void ResearchAllClicked()
    {
        // Walks every ordered pair of cards, including a card paired with itself, and marks each
        // existing but unknown Mech-Mech combo as known. ComboManager is addressed by position in
        // the GetAllCards array here, so i and j follow that array's order.
        CardInfo[] cards = CardContainer.Instance.GetAllCards();

        for (int i = 0; i < cards.Length; ++i)
        {
            for (int j = 0; j < cards.Length; ++j)
            {
                CardInfo card1 = cards[i];
                CardInfo card2 = cards[j];

                CardType type1 = card1.card.cardType;
                CardType type2 = card2.card.cardType;

                if (type1 == CardType.Mech && type2 == CardType.Mech && ComboManager.Instance.ComboExists(i, j) && !ComboManager.Instance.ComboKnown(i,j))
                {
                    ComboManager.Instance.SetComboKnown(i, j);
                }
            }
        }
    }

    public void StartResearch(int btn, string leftCard, string rightCard, string resultCard)
    {

        // The end time is currentTime plus a number of hours looked up by the result card's rarity
        // cast to int. For example, if that rarity's offset is 4, research started at 10:00 ends
        // at 14:00.
        DateTime endTime = currentTime;
        CardRarity rarity = CardContainer.Instance.GetCard(resultCard).card.cardRarity;
        endTime = endTime.AddHours(GameConstants.rarityResearchOffsets[((int)rarity)]);

        KeychainPrefs.SetString(researchLeftSlotKey + btn, leftCard);
        KeychainPrefs.SetString(researchRightSlotKey + btn, rightCard);
        KeychainPrefs.SetString(researchResultSlotKey + btn, resultCard);

        // Stored as text via ToString; SetupResearchBtn and ResearchCompleteRequested read it back
        // with DateTime.TryParse.
        KeychainPrefs.SetString("RAINBOWBOTS_Research_EndTime_Slot_" + btn, endTime.ToString());
        KeychainPrefs.SetInt(researchTypeKey + btn, ((int)rarity));

        ComboManager.Instance.SetComboResearching(leftCard, rightCard);

        // Refreshing after the keys are written lets the button find the end-time key and switch
        // to researching.
        SetupResearchBtn(btn);
    }

    public void QuitResearch(int btn)
    {
        // Deletes the five keys StartResearch wrote, so the next SetupResearchBtn for this slot
        // treats it as idle. ComboManager and the button are not touched here.
        KeychainPrefs.DeleteKey(researchLeftSlotKey + btn);
        KeychainPrefs.DeleteKey(researchRightSlotKey + btn);
        KeychainPrefs.DeleteKey(researchResultSlotKey + btn);

        KeychainPrefs.DeleteKey("RAINBOWBOTS_Research_EndTime_Slot_" + btn);
        KeychainPrefs.DeleteKey(researchTypeKey + btn);
    }

	public int NumberOfCompletedResearch()
	{
		// Counts slots whose research has finished but whose result hasn't been viewed yet.
		int count = 0;
		for (int i = 0; i < comboBtns.Length; i++) 
		{
			if (!comboBtns [i].isResearching && comboBtns [i].isDone)
				count++;
		}
		return count;
	}

    private void ViewCompletedResearch(int btn)
    {
        if (lockInteraction) { return; }

        // Clearing isDone returns the button to the idle state, which ResearchButtonHit maps to
        // starting new research.
        comboBtns[btn].isDone = false;

        storedResearchCost = 0;
        curBtn = -1;

        // The card ids must be read before the keys are deleted below, since after that the slot
        // keeps no record of them.
        string leftCard = KeychainPrefs.GetString(researchLeftSlotKey + btn);
        string rightCard = KeychainPrefs.GetString(researchRightSlotKey + btn);
        string resultCard = KeychainPrefs.GetString(researchResultSlotKey + btn);
        ComboManager.Instance.SetComboKnown(leftCard, rightCard);

		GameEvents.Instance.ComboResearchCompleted ();

        KeychainPrefs.DeleteKey(researchLeftSlotKey + btn);
        KeychainPrefs.DeleteKey(researchRightSlotKey + btn);
        KeychainPrefs.DeleteKey(researchResultSlotKey + btn);

        KeychainPrefs.DeleteKey("RAINBOWBOTS_Research_EndTime_Slot_" + btn);
        KeychainPrefs.DeleteKey(researchTypeKey + btn);

        
        // The reveal uses the local copies because the stored keys are already gone.
        DialogueDisplayPanel.Instance.ShowComboReveal(leftCard, rightCard, resultCard);

        SetupResearchBtn(btn);
    }

    void ShowPurchaseCompleteOption(int btn)
    {
        if (lockInteraction) { return; }
        string leftCard = KeychainPrefs.GetString(researchLeftSlotKey + btn);
        string rightCard = KeychainPrefs.GetString(researchRightSlotKey + btn);
        string resultCard = KeychainPrefs.GetString(researchResultSlotKey + btn);
        // ResearchCompleteRequested is handed to the dialogue as a callback with no slot argument
        // and reads curBtn instead.
        curBtn = btn;
        DialogueDisplayPanel.Instance.ShowComboCompleteOption(leftCard, rightCard, resultCard, ResearchCompleteRequested, btn);
    }

    public void ResearchCompleteRequested()
    {
        if (lockInteraction) { return; }
        DateTime completeTime = DateTime.MinValue;
        // If the end time can't be parsed, completeTime stays MinValue, so the remaining time is
        // hugely negative and the price falls to the minimum.
        string dateStr = KeychainPrefs.GetString("RAINBOWBOTS_Research_EndTime_Slot_" + curBtn);
        DateTime parsedTime = DateTime.MinValue;
        if (DateTime.TryParse(dateStr, out parsedTime))
        {
            completeTime = parsedTime;
        }

        DateTime curDate = FetchTime.GetInstance().GetNtpTime();
        if (curDate == DateTime.MinValue)// If we didn't get an answer from the server
        {
            curDate = DateTime.Now;// Just use system time
        }

        TimeSpan remainingTime = completeTime - curDate;
		// The price is one bolt for each started hour beyond the first hour left, and never below
		// one. With 5.5 hours left, 4.5 rounds up to 5 bolts. With 0.5 hours left, -0.5 clamps to
		// 0, and the second clamp raises it to 1.
		double hours = Mathf.Clamp((float) remainingTime.TotalHours - 1, 0, float.MaxValue);
        int cost = Mathf.Clamp(Mathf.CeilToInt((float)hours), 1, int.MaxValue);

        // Kept for ResearchCompleteSucceeded, which runs later from the yes button.
        storedResearchCost = cost;
        if (cost > 0)
        {
            int currentBolts = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts);
            // With too few bolts only a message is shown; curBtn and storedResearchCost stay set
            // until the next offer overwrites them.
            if (currentBolts >= cost)
            {
                string costString = cost + ((cost > 1) ? " BOLTS?" : " BOLT?");
                DialogueDisplayPanel.Instance.ShowYesNo("COMPLETE NOW?", "ARE YOU SURE YOU WANT TO COMPLETE THIS RESEARCH NOW FOR " + costString, "YES", "NO", ResearchCompleteSucceeded, ResearchCompleteFailed);
            }
            else
            {
                DialogueDisplayPanel.Instance.ShowMessage("NEED MORE BOLTS", "YOU DO NOT HAVE ENOUGH BOLTS TO DO THAT! GET MORE AT THE STORE!", false);
            }
        }
    }

    private void ResearchCompleteFailed()
    {
        storedResearchCost = 0;
        curBtn = -1;
    }

    private void ResearchCompleteSucceeded()
    {
        // Passes the negated stored cost to SpendCurrency.
        InventoryManager.Instance.SpendCurrency(CurrencyType.Bolts, -storedResearchCost);

        // Runs before curBtn is cleared, because curBtn names the slot to reveal.
        ViewCompletedResearch(curBtn);

        currencyDisplay.UpdateCounters();

        storedResearchCost = 0;
        curBtn = -1;
    }

    private void ShowLockedResearchMessage(int button)
    {
        if (lockInteraction) { return; }
        string requirements = string.Empty;

        // Button 0 needs level 4 and button 1 needs level 8, matching the thresholds in
        // SetupResearchBtn; any other index leaves the level text empty.
        if (button == 0)
        {
            requirements = "4";
        }
        else if (button == 1)
        {
            requirements = "8";
        }

        DialogueDisplayPanel.Instance.ShowMessage("LOCKED", "YOU MUST BE LEVEL " + requirements + " TO UNLOCK THIS RESEARCH TAB!", false);
    }

    public DateTime GetCompletionTime()
    {
        // Returns the earliest end time still in the future among researching slots, or
        // DateTime.MaxValue if there is none. It compares against local DateTime.Now, not the
        // network time used elsewhere.
        DateTime soonestCompletionTime = DateTime.MaxValue;

        foreach (ComboResearchButton comboBtn in comboBtns)
        {
            DateTime nextCompleteTime = comboBtn.GetResearchEndTime();
            if (comboBtn.isResearching && nextCompleteTime > System.DateTime.Now && nextCompleteTime < soonestCompletionTime)
            {
                soonestCompletionTime = nextCompleteTime;
            }
        }

        return soonestCompletionTime;
    }

    public List<DateTime> GetCompletionTimes()
    {
        // Unlike GetCompletionTime, this includes end times that have already passed and skips
        // null entries.
        List<DateTime> timesList = new List<DateTime>();
        foreach (ComboResearchButton comboBtn in comboBtns)
        {
            if (comboBtn != null)
            {
                if (comboBtn.isResearching)
                {
                    timesList.Add(comboBtn.GetResearchEndTime());
                }
            }
        }
        return timesList;
    }
}
