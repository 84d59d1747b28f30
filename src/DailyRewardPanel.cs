/*
 * Tracks a five-step daily login reward streak and shows it as a row of reward boxes. The last
 * collection time and the current step are saved in KeychainPrefs. Start loads the time, and
 * CheckIfEarnedDailyReward uses the hours since then to grant the next step, restart the streak or
 * do nothing. A grant goes through EarnDailyReward, which pays out at once and then runs the
 * DisplayDailyReward coroutine; only that coroutine advances the stored step, after its animation.
 * Update keeps a countdown label current while the panel shows, and IsRewardAvailable limits how
 * often the panel is offered, using shownOnMainToday.
 */
using UnityEngine;
using System;
using System.Collections;

public class DailyRewardPanel : BasePanel
{
    public static DailyRewardPanel Instance = null;
    public UILabel timeLeftLabel, playAgainLabel;
    public ToggleButton[] rewardBoxes;
    public UISlicedSprite[] frames;
    public UISprite[] rewards;
    public UILabel[] amounts;
    public UILabel[] days;
    public GameObject[] checks;
    public GameObject okayButton;
    public GameObject goToArenaButton, exitXButton;
    /// <summary>
    /// Length of one reward period; every check below works in hours since lastRewardTime.
    /// </summary>
    public const float hoursInDay = 24f;
    /// <summary>
    /// Last collection time. It is DateTime.MinValue when nothing is stored or the stored text
    /// won't parse, which makes every elapsed-time check treat the reward as long overdue.
    /// </summary>
    DateTime lastRewardTime;
    /// <summary>
    /// Last time the panel was offered through DisplayWithBattleButton or IsRewardAvailable; it
    /// starts at MinValue so the first check passes.
    /// </summary>
    DateTime shownOnMainToday = DateTime.MinValue;
    public bool showing;

    public Color whiteColor = new Color(1f,1f,1f,1f);
    /// <summary>
    /// Alpha is halved as well as brightness, so greyed items also look faded.
    /// </summary>
    public Color greyedColor = new Color(0.5f,0.5f,0.5f,0.5f);

    /// <summary>
    /// Nuts for the first step. Step n (counting from 0, below 4) pays baseReward times n+1, so
    /// step 2 pays 60.
    /// </summary>
    public static int baseReward = 20;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        showing = false;
        if (KeychainPrefs.HasKey(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY))
        {
            Debug.Log("Found Key");
            if(DateTime.TryParse(KeychainPrefs.GetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY), out lastRewardTime) == false)
            {
                lastRewardTime = DateTime.MinValue;
            }
        }
        else
        {
            lastRewardTime = DateTime.MinValue;
        }    
        SetupRewards();
    }

    public void DisplayWithBattleButton()
    {
        shownOnMainToday = DateTime.Now;
        goToArenaButton.SetActive(true);
        exitXButton.SetActive(true);
        Show();
    }
    protected override void OnShow()
    {
        showing = true;
        SetupRewards();
        BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingReward);
    }

    private void SetupRewards()
    {
        int dailyRewardCount = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        TimeSpan timeSinceReward = DateTime.Now - lastRewardTime;
        // hoursRemaining is 24 minus the hours elapsed, so 30 hours after a reward gives -6,
        // meaning a reward is due. Below -24, i.e. more than 48 hours, the shown streak resets to
        // 0 and is saved.
        float hoursRemaining = hoursInDay - (float)(timeSinceReward.TotalHours);
        if(hoursRemaining < -hoursInDay)
        {
            dailyRewardCount = 0;
            KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        }
        // Five fixed slots. Earlier steps are white and checked, the current step is white and
        // checked only once due, and later steps are greyed and unchecked.
        for (int i = 0; i < 5; i++)
        {
            if (i < dailyRewardCount)
            {
                GreyOut(i,true);
                Check(i,true);
            }
            else if (i == dailyRewardCount)
            {
                GreyOut(i,true);
                if (hoursRemaining <= 0)
                {
                    Check(i,true);
                }
                else
                {
                    Check(i,false);
                }
            }
            else
            {
                Check(i,false);
                GreyOut(i,false);
            }

        }
    }

    /// <summary>
    /// true paints the frame, icon, amount and day label white; false greys the first three but
    /// keeps the day label white.
    /// </summary>
    public void GreyOut(int index, bool isActive)
    {
        if (isActive == true)
        {
            frames[index].color = whiteColor;
            rewards[index].color = whiteColor;
            amounts[index].color = whiteColor;
            days[index].color = whiteColor;
        }
        else
        {
            frames[index].color = greyedColor;
            rewards[index].color = greyedColor;
            amounts[index].color = greyedColor;
            days[index].color = whiteColor;
        }
    }

    public void Check(int index, bool isActive)
    {
        checks[index].SetActive(isActive);
    }

    void Update()
    {
        if (showing)
        {
            TimeSpan timeSinceReward = DateTime.Now - lastRewardTime;
            float hoursRemaining = hoursInDay - (float)(timeSinceReward.TotalHours);
            if (hoursRemaining > 0)
            {
                // The "0." format rounds to a whole number, so 5.6 hours shows as 6.
                timeLeftLabel.text = hoursRemaining.ToString("0.") + " HOURS UNTIL NEXT REWARD ";
            }
            else
            {
                timeLeftLabel.text = "PLAY TODAY TO EARN A REWARD!";
            }
        }
    }

    public bool IsRewardAvailable()
    {
        TimeSpan timeSinceReward = DateTime.Now - lastRewardTime;
        float hoursRemaining = hoursInDay - (float)(timeSinceReward.TotalHours);
        TimeSpan timeSinceShown = DateTime.Now - shownOnMainToday;
        float hoursUntilShownAgain = 10f - (float)(timeSinceShown.TotalHours);
        // Both conditions must hold: 24 hours since the last reward and 10 hours since the panel
        // was last offered. A true result stamps shownOnMainToday, so a second call right after
        // returns false.
        if(hoursRemaining > 0)
        {
            return false;
        }
        if(hoursUntilShownAgain > 0)
        {
            return false;
        }
        shownOnMainToday = DateTime.Now;
        return true;
    }

    public void CheckIfEarnedDailyReward()
    {
        int dailyRewardCount = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        TimeSpan timeSinceReward = DateTime.Now - lastRewardTime;
        Debug.Log("Check for DailyReward "+timeSinceReward.TotalHours);
        // More than 48 hours means the streak has lapsed. A streak in progress restarts through
        // ResetDailyRewards, and a streak still at 0 just earns step 0. A first-ever call, with
        // lastRewardTime at MinValue, lands here and pays step 0.
        if((float)(timeSinceReward.TotalHours) > 48f)
        {
            lastRewardTime = DateTime.Now;
            KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            if(dailyRewardCount != 0)
            {
                ResetDailyRewards();
                lastRewardTime = DateTime.Now;
                KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            }
            else
            {
                lastRewardTime = DateTime.Now;
                KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
                EarnDailyReward();
            }
        }
        else if ((float)(timeSinceReward.TotalHours) >= hoursInDay)
        {
            lastRewardTime = DateTime.Now;
            KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            // Between 24 and 48 hours the next step is earned, except that a count above 4 (all
            // five collected) restarts the streak. For example, count 2 after 30 hours pays step
            // 2, which is 60 nuts.
            if (dailyRewardCount > 4)
            {
                ResetDailyRewards();
            }
            else
            {
                EarnDailyReward();
                lastRewardTime = DateTime.Now;
                KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
            }
        }
    }

    public void EarnDailyReward()
    {
        Show();
        // Reads the step before DisplayDailyReward increments it, so the amount paid and the box
        // animated belong to the same step.
        int dailyRewardCount = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        int rewardAmount;
        // Steps 0 to 3 pay rising nut amounts and are also reported to EndGamePanel; step 4 pays
        // one bolt, and any higher count pays nothing here.
        if (dailyRewardCount < 4)
        {
            rewardAmount = baseReward * (dailyRewardCount + 1);
			InventoryManager.Instance.AwardCurrency(CurrencyType.Nuts, CurrencyAwardType.Earned, rewardAmount);
			EndGamePanel.Instance.AddDailyCurrency(rewardAmount);
        }
        else if (dailyRewardCount == 4)
        {
            rewardAmount = 1;
            InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Earned, rewardAmount);
        }
        lastRewardTime = DateTime.Now;
        KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, lastRewardTime.ToString());
        // The stored step is advanced inside this coroutine, after about two seconds of animation,
        // not here.
        StartCoroutine(DisplayDailyReward());
    }

    public void ResetDailyRewards()
    {
        Show();
        StartCoroutine(DisplayResetDailyRewards());
    }

    IEnumerator DisplayResetDailyRewards()
    {
        okayButton.SetActive(false);
        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        for (int i = 0; i < rewardBoxes.Length; i++)
        {
            // Turns off the box for every step already collected, so count 3 turns off boxes 0, 1
            // and 2.
            if (i <= currentReward - 1)
            {
                rewardBoxes[i].Toggle(false);
            }
        }
        
        // Zeroing the count before EarnDailyReward makes the restarted streak pay step 0.
        KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        yield return new WaitForSeconds(0f);
        EarnDailyReward();
    }

  
    IEnumerator DisplayDailyReward()
    {
        okayButton.SetActive(false);

        int currentReward = KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, 0);
        Debug.Log("Current Reward: "+currentReward);
        yield return new WaitForSeconds(.5f);
        // rewardBoxes is indexed by the stored step, which CheckIfEarnedDailyReward keeps at 4 or
        // below by restarting larger counts.
        rewardBoxes[currentReward].Toggle(true);
        GameEffectController.Instance.PlayEffect(rewardBoxes[currentReward].gameObject.transform.position, EffectId.RedEffect);
        yield return new WaitForSeconds(1.5f);

        int currencyReward;
        if (currentReward < 4) // we increment the award after we get here.
        {
            currencyReward = baseReward * (currentReward + 1);
            RewardPanel.Instance.ShowCurrencyReward(CurrencyType.Nuts, currencyReward);
        }
        else if (currentReward == 4)
        {
            currencyReward = 1;
            RewardPanel.Instance.ShowCurrencyReward(CurrencyType.Bolts, currencyReward);
        }
        
        okayButton.SetActive(true);
        // Advanced after the payout, so step 4 becomes 5, which the next due check treats as a
        // finished streak to restart.
        currentReward++;
        KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, currentReward);
        lastRewardTime = DateTime.Now;
    }

    protected override void OnHide()
    {

    }

    public void GoToArena()
    {
        DoneViewingReward();
        // SendMessage calls ShowArenaMode by name on the menu panel's GameObject.
        MainMenuPanel.Instance.SendMessage("ShowArenaMode");
    }

    public void DoneViewingReward()
    {
        Close();
    }

    void Close()
    {
        // Hides the extra buttons shown by DisplayWithBattleButton, and clearing showing stops
        // Update's countdown.
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
        goToArenaButton.SetActive(false);
        exitXButton.SetActive(false);
        showing = false;
        Hide();
    }
}
