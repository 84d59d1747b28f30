/*
 * Drives the single-player district screen: it reads the current world, unlock progress and
 * per-level win counts from KeychainPrefs, and fills the level markers, inspectors, headers and
 * district arrows from them. Choosing a level checks the unlock and the energy, stores the world
 * and level, and then starts a coroutine that spends energy and hands opponent data to Main.
 * EndMatch later writes the result back into the same keys: it raises the max level, adds a win
 * and sets the reward and avatar flags. OnShow then reads those flags to offer a new district, an
 * avatar unlock or a random card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelSelectPanel : BasePanel
{
    /// <summary>
    /// Set in Awake so other code, and this class's own callbacks, can reach the live panel.
    /// </summary>
    public static LevelSelectPanel Instance;

    /// <summary>
    /// Tinted with the inspected world's sectorColor by ResetLevelInspectors.
    /// </summary>
    public UISprite[] levelHeaders;
    public LevelContainer[] levelContainers;
    /// <summary>
    /// Indexed by level (0–2) in parallel with levelContainers[world].levelMarkers.
    /// </summary>
    public SinglePlayerLevelInspector[] levelInspector;
    /// <summary>
    /// Index 0 is the previous-district indicator and index 1 the next-district one;
    /// CheckUnlockedWorlds switches each pair.
    /// </summary>
    public GameObject[] lockedObj;
    public GameObject[] unlockedObj;
    public UILabel energyTotal;
    public UILabel energyTimer;

    public TweenPosition energyTween;

    /// <summary>
    /// -1 means no level chosen; the parameterless getters fall back to defaults in that case.
    /// </summary>
    [HideInInspector] public int currentInspectedLevel = -1;
    [HideInInspector] public int currentInspectedWorld = -1;

    public UILabel sectorName;
    public bool showUnlockedMessage;

    /// <summary>
    /// Holds "Level w-l" for the analytics call in StartSinglePlayerGame.
    /// </summary>
    public static string levelName = string.Empty;

    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Refreshes the energy count and recharge countdown every frame, but only while the panel
        // is visible.
        if (isShowing)
        {
            if (energyTotal != null)
            {
                energyTotal.text = SinglePlayerEnergyManager.Instance.GetCurrentEnergy().ToString();
            }
            if (energyTimer != null)
            {
                energyTimer.text = SinglePlayerEnergyManager.Instance.GetShortTimeUntilNextEnergyRecharge();
            }
        }


    }

    protected override void OnShow()
    {

        // Reading the world from KeychainPrefs must happen before the setup calls, because every
        // one of them indexes levelContainers by currentInspectedWorld.
        energyTotal.text = GetEnergyTotal().ToString();

        energyTween.Play(true);

        currentInspectedWorld = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD);


        SetupLevelMarkers();
        SetupContainers();

        CheckUnlockedWorlds();
        ResetLevelInspectors();
        sectorName.text = MapPanel.Instance.worlds[currentInspectedWorld].worldName;

        // Worlds run 0–4, so no next-district offer is made from the last one. While the dialogue
        // is shown, the card roll is skipped and REWARD_KEY stays for the next OnShow.
        if (showUnlockedMessage && currentInspectedWorld < 4)
        {
            DialogueDisplayPanel.Instance.ShowYesNo("NEW DISTRICT!", "YOU HAVE UNLOCKED THE NEXT DISTRICT! WOULD YOU LIKE TO GO THERE NOW?", string.Empty, string.Empty, NextWorld, Stay);
            showUnlockedMessage = false;
        }
        else
        {
            AwardRandomCard();
        }

        // Shows any avatar that EndMatch queued when a win streak reached 6, and then clears the
        // key so it appears only once.
        CheckForAvatarUnlock();

        BackButtonManager.Instance.OnBackButtonPressed(BackHit);
    }

    public void CheckForAvatarUnlock()
    {
        if (KeychainPrefs.HasKey(DataKeys.AVATAR_TO_UNLOCK))
        {
            DialogueDisplayPanel.Instance.ShowUnlock(KeychainPrefs.GetString(DataKeys.AVATAR_TO_UNLOCK));
            KeychainPrefs.DeleteKey(DataKeys.AVATAR_TO_UNLOCK);
        }
    }

    protected override void OnHide()
    {

    }

    private void BackHit()
    {
        Hide();
        MapPanel.Instance.Show();
    }

    /// <summary>
    /// Yes-callback of the new-district dialogue; FadeToNextWorld stores world+1 after half a
    /// second and shows the panel again.
    /// </summary>
    private void NextWorld()
    {
        StartCoroutine(FadeToNextWorld());
        Hide();
        Instance.Show();
    }

    IEnumerator FadeToNextWorld()
    {
        FadePanel.Instance.FastFade();

        yield return new WaitForSeconds(0.5f);

        Hide();
        // Stored rather than assigned because OnShow reloads the world from KeychainPrefs.
        KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, currentInspectedWorld + 1);

        Show();
    }

    private void Stay()
    {

    }

    void WorldArrowButtonHit(bool isLeftButton)
    {
        StartCoroutine(SwitchInspectedWorld(isLeftButton));
    }

    /// <summary>
    /// btn is the level slot 0–2; any other value only sets currentInspectedLevel and starts
    /// nothing.
    /// </summary>
    void LevelButtonHit(int btn)
    {
        currentInspectedLevel = btn;
        if (btn == 0)
        {

            StartLevel1();
        }
        else if (btn == 1)
        {
            StartLevel2();
        }
        else if (btn == 2)
        {
            StartLevel3();
        }

    }

    private void ShowLockedExplanation(int btn)
    {
        // Names the previous slot's opponent as the one to beat, so btn must be at least 1 for the
        // index to be valid.
        string lockDialogueString = "DEFEAT " + GetInspectedOpponentName(btn - 1) + " TO UNLOCK " + GetInspectedOpponentName(btn) + ".";
        DialogueDisplayPanel.Instance.ShowMessage("LOCKED", lockDialogueString, false);
    }
    private void ShowWorldLockedExplanation(bool isLeftHit)
    {
        // Arrows at the ends (world 0 left, world 4 right) give no message at all.
        if (isLeftHit && currentInspectedWorld == 0)
        {
            return;
        }
        if (!isLeftHit && currentInspectedWorld == 4)
        {
            return;
        }
        DialogueDisplayPanel.Instance.ShowMessage("DISTRICT LOCKED", "DEFEAT MORE BOTS TO UNLOCK THIS DISTRICT.", false);
    }

    public void ShowEnergyExplanation()
    {
        if (EnergyIsFull())
        {
            DialogueDisplayPanel.Instance.ShowMessage("ENERGY FULL!", "YOU USE ENERGY TO BATTLE. YOU HAVE FULL ENERGY! GO SAVE THE GAY BOTS!", false);
        }
        else if (EnergyIsEmpty())
        {
            DialogueDisplayPanel.Instance.ShowEnergyMessage(false, false);
        }
        else
        {
            DialogueDisplayPanel.Instance.ShowEnergyMessage(true, false);
        }
        // Stops the energy label's attention tween once the player has opened the explanation.
        energyTween.enabled = false;
    }

    void ShowNextEnergyRechargeMessage()
    {
        DialogueDisplayPanel.Instance.ShowEnergyMessage(true, false);
    }


    void SetupLevelMarkers()
    {
        // maxLevel is the highest playable slot. With maxLevel 1, markers 0 and 1 get SetBeaten
        // and marker 2 gets SetLocked.
        int maxLevel = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + currentInspectedWorld);

        for (int i = 0; i < levelContainers[currentInspectedWorld].levelMarkers.Length; i++)
        {
            if (i < maxLevel)//can be played
            {
                levelContainers[currentInspectedWorld].levelMarkers[i].SetBeaten();
            }
            else if (i == maxLevel)
            {//can be played
                levelContainers[currentInspectedWorld].levelMarkers[i].SetBeaten();
            }
            else//cant be played
            {
                levelContainers[currentInspectedWorld].levelMarkers[i].SetLocked();
            }
        }
    }

    /// <summary>
    /// Leaves only the inspected world's container active.
    /// </summary>
    void SetupContainers()
    {
        for (int i = 0; i < levelInspector.Length; i++)
        {
            for (int b = 0; b < levelContainers.Length; b++)
            {
                levelContainers[b].gameObject.SetActive(false);
            }
            levelContainers[currentInspectedWorld].gameObject.SetActive(true);
        }
    }

    public void ResetLevelInspectors()
    {
        // Overwrites the field from storage, so an unsaved change to currentInspectedWorld is
        // discarded here.
        currentInspectedWorld = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD);
        for (int i = 0; i < levelInspector.Length; i++)
        {
            // The stored win count doubles as the star count and drives the difficulty tier.
            int completionCount = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + currentInspectedWorld + DataKeys.LEVELINFIX + i);

            levelInspector[i].SetOpponentName(levelContainers[currentInspectedWorld].levelMarkers[i].opponentName);
            // Cost is startingEnergyCost + tier × energyCostPerDifficultyLevel; for example, start
            // 2, per-tier 1 and 3 wins (tier 1) give 3. Unlike GetEnergyRequiredForInspectedLevel,
            // a 0 is shown as is.
            levelInspector[i].SetEnergyCost(levelContainers[currentInspectedWorld].levelMarkers[i].startingEnergyCost + GetInspectedOpponentDifficultyLevel(i) * levelContainers[currentInspectedWorld].levelMarkers[i].energyCostPerDifficultyLevel);
            levelInspector[i].SetStarCount(completionCount);

            OpponentDifficultyLevel data = levelContainers[currentInspectedWorld].levelMarkers[i].difficultyLevels[GetInspectedOpponentDifficultyLevel(i)];
            Debug.Log("Reset opponent info: " + currentInspectedWorld + " " + data.coinReward);

            levelInspector[i].SetNutsReward(data.coinReward);
        }

        for (int i = 0; i < levelHeaders.Length; i++)
        {
            levelHeaders[i].color = MapPanel.Instance.worlds[currentInspectedWorld].sectorColor;
        }
    }

    IEnumerator SwitchInspectedWorld(bool isLeftButtonHit)
    {
        //switch inspected world
        if (isLeftButtonHit)
        {
            // Left from world 0 wraps to the last container; right uses modulo, so with 5
            // containers world 4 goes to 0.
            if (currentInspectedWorld == 0)
            {
                currentInspectedWorld = levelContainers.Length - 1; // loop around
            }
            else
            {
                currentInspectedWorld = (currentInspectedWorld - 1) % levelContainers.Length;
            }
        }
        else
        {

            currentInspectedWorld = (currentInspectedWorld + 1) % levelContainers.Length;
        }

        // Persisted before Show because OnShow reads the world back from KeychainPrefs.
        SetInspectedWorld(currentInspectedWorld);
        Show();

        yield break;
    }

    void CheckUnlockedWorlds()
    {
        // The previous-district indicator is hidden on world 0 and otherwise shown as unlocked;
        // lockedObj[0] is never activated here.
        if (currentInspectedWorld == 0)//reset "unlocks" 1 and 2
        {
            lockedObj[0].SetActive(false);
            unlockedObj[0].SetActive(false);
        }
        else
        {
            lockedObj[0].SetActive(false);
            unlockedObj[0].SetActive(true);
        }


        if (currentInspectedWorld == 4)
        {
            lockedObj[1].SetActive(false);
            unlockedObj[1].SetActive(false);
        }
        else
        {
            //last bot beaten: 1-1-2
            int completionCount = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + currentInspectedWorld + DataKeys.LEVELINFIX + "2");
            // The next district counts as open once the world's third level (slot 2) has at least
            // one win.
            if (completionCount > 0)
            {
                lockedObj[1].SetActive(false);
                unlockedObj[1].SetActive(true);
            }
            else
            {
                lockedObj[1].SetActive(true);
                unlockedObj[1].SetActive(false);
            }

        }
    }

    /// <summary>
    /// Single-slot version of the loop body in ResetLevelInspectors, using the same cost and reward
    /// formulas.
    /// </summary>
    public void SetupLevelInspector(int lvl)
    {
        levelInspector[lvl].SetOpponentName(levelContainers[currentInspectedWorld].levelMarkers[lvl].opponentName);
        levelInspector[lvl].SetEnergyCost(levelContainers[currentInspectedWorld].levelMarkers[lvl].startingEnergyCost + GetInspectedOpponentDifficultyLevel(lvl) * levelContainers[currentInspectedWorld].levelMarkers[lvl].energyCostPerDifficultyLevel);
        levelInspector[lvl].SetStarCount(KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + currentInspectedWorld + DataKeys.LEVELINFIX + lvl));
        Debug.Log("Setup opponent info: " + lvl + " " + levelContainers[currentInspectedWorld].levelMarkers[lvl].difficultyLevels[GetInspectedOpponentDifficultyLevel(lvl)].coinReward);
        levelInspector[lvl].SetNutsReward(levelContainers[currentInspectedWorld].levelMarkers[lvl].difficultyLevels[GetInspectedOpponentDifficultyLevel(lvl)].coinReward);
    }

    void StartLevel1()
    {
        currentInspectedLevel = 0;
        StartInspectedLevel();
    }
    void StartLevel2()
    {
        currentInspectedLevel = 1;
        StartInspectedLevel();
    }
    void StartLevel3()
    {
        currentInspectedLevel = 2;
        StartInspectedLevel();
    }

    public void SetInspectedWorld(int world)
    {
        KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, world);
        currentInspectedWorld = world;
    }

    /// <summary>
    /// Order matters: lock check first, then energy, and only then are the game keys written and
    /// the match coroutine started.
    /// </summary>
    void StartInspectedLevel()
    {
        if (currentInspectedLevel != -1)
        {
            // A slot above the stored max level is locked; the explanation names the previous
            // slot's opponent.
            if (KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + currentInspectedWorld) < currentInspectedLevel)
            {
                ShowLockedExplanation(currentInspectedLevel);
                return;
            }
            if (HasEnergyForLevel())
            {
                if (EnergyIsFull())
                {  //only fill from current time if you played while it was full
                    SinglePlayerEnergyManager.Instance.SetLastFillTimeToNow();
                }
                // World and level are stored because StartSinglePlayerGame and EndMatch read them
                // back from KeychainPrefs.
                KeychainPrefs.SetInt(DataKeys.IS_SINGLEPLAYER_GAME, 1);
                KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, currentInspectedWorld);
                KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL, currentInspectedLevel);

                StartCoroutine(StartSinglePlayerGame());

                Debug.Log("Starting match in world " + currentInspectedWorld + " and level " + currentInspectedLevel);
            }
            else
            {
                DialogueDisplayPanel.Instance.ShowMessage("NEED MORE ENERGY", "YOU NEED " + GetEnergyRequiredForInspectedLevel() + " ENERGY TO FACE " + GetInspectedOpponentName()
                + ", YOU ONLY HAVE " + GetEnergyTotal() + ".", false);
            }
        }
    }

    public void EnergyClicked()
    {
        ShowNextEnergyRechargeMessage();
    }

    void ResetEnergy()
    {
        SinglePlayerEnergyManager.Instance.ResetEnergy();
    }

    bool HasEnergyForLevel()
    {
        return GetEnergyTotal() >= GetEnergyRequiredForInspectedLevel();
    }
    bool EnergyIsFull()
    {
        // Full means exactly equal to the stored maximum; any amount above it does not count.
        return GetEnergyTotal() == KeychainPrefs.GetInt(DataKeys.MAXENERGY_KEY);
    }

    bool EnergyIsEmpty()
    {
        return GetEnergyTotal() == 0;
    }

    int GetEnergyTotal()
    {
        return (int)SinglePlayerEnergyManager.Instance.CurrentEnergy;
    }
    int GetEnergyRequiredForInspectedLevel()
    {
        // Starts at 1 so that "no level inspected" and a configured cost of 0 both charge at least
        // one energy.
        int energyCost = 1;

        if (currentInspectedLevel != -1)
        {
            //overworld data
            int opponentLevel = GetInspectedOpponentDifficultyLevel();

            energyCost = levelContainers[currentInspectedWorld].levelMarkers[currentInspectedLevel].startingEnergyCost + opponentLevel * levelContainers[currentInspectedWorld].levelMarkers[currentInspectedLevel].energyCostPerDifficultyLevel;
        }

        if (energyCost == 0)
        {
            energyCost = 1;
        }
        return energyCost;
    }

    /// <summary>
    /// Win-count tiers: 0–1 wins give 0, 2–3 give 1, 4 or more give 2. The tier picks an entry in
    /// difficultyLevels, which therefore needs at least three entries.
    /// </summary>
    public int GetInspectedOpponentDifficultyLevel()
    {
        int difficultyLevel = 0;

        if (currentInspectedLevel != -1)
        {
            //overworld data
            int winStreak = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + currentInspectedWorld + DataKeys.LEVELINFIX + currentInspectedLevel);

            if (winStreak >= 4)
            {//gg
                difficultyLevel = 2;
            }
            else if (winStreak >= 2)
            {//ggf
                difficultyLevel = 1;
            }
            else if (winStreak < 2)
            {
                difficultyLevel = 0;
            }

        }
        else { difficultyLevel = 0; }

        return difficultyLevel;
    }
    /// <summary>
    /// Same tiering as above, but for an explicit slot instead of currentInspectedLevel.
    /// </summary>
    int GetInspectedOpponentDifficultyLevel(int lvl)
    {
        int difficultyLevel = 0;
        //overworld data
        int winStreak = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + currentInspectedWorld + DataKeys.LEVELINFIX + lvl);
        if (winStreak >= 4)
        {//gg
            difficultyLevel = 2;
        }
        else if (winStreak >= 2)
        {//ggf
            difficultyLevel = 1;
        }
        else if (winStreak < 2)
        {
            difficultyLevel = 0;
        }

        return difficultyLevel;
    }
    OpponentDifficultyLevel GetInspectedOpponentDifficultyData(int difficultyLevel)
    {
        OpponentDifficultyLevel data = null;
        if (currentInspectedLevel != -1)
        {
            data = levelContainers[currentInspectedWorld].levelMarkers[currentInspectedLevel].difficultyLevels[difficultyLevel];
        }
        else
        {
            // Without an inspected level, a default-constructed entry is returned instead of
            // indexing the arrays.
            data = new OpponentDifficultyLevel();
        }
        return data;

    }
    string GetInspectedOpponentName()
    {
        string opponentName = string.Empty;

        if (currentInspectedLevel != -1)
        {
            //overworld data
            opponentName = levelContainers[currentInspectedWorld].levelMarkers[currentInspectedLevel].opponentName;
        }
        else
        {
            opponentName = "Invalid";
        }

        return opponentName;
    }
    string GetInspectedOpponentName(int lvl)
    {
        string opponentName = string.Empty;
        Debug.LogError("World " + currentInspectedWorld + " Level " + currentInspectedLevel);
        //overworld data
        opponentName = levelContainers[currentInspectedWorld].levelMarkers[lvl].opponentName;

        return opponentName;
    }

    int GetInspectedOpponentExpReward(int lvl)
    {
        int difficultyLevel = GetInspectedOpponentDifficultyLevel(lvl);
        return levelContainers[currentInspectedWorld].levelMarkers[lvl].difficultyLevels[difficultyLevel].expReward;
    }

    IEnumerator StartSinglePlayerGame()
    {
        // Energy is taken before the one-second wait, while currentInspectedLevel still holds the
        // chosen slot.
        LoadScreenPanel.Instance.Show();
        // Clears the back handler so the back button does nothing during loading.
        BackButtonManager.Instance.OnBackButtonPressed(null);

        Debug.LogError("Should remove " + GetEnergyRequiredForInspectedLevel());
        SinglePlayerEnergyManager.Instance.ConsumeEnergy(GetEnergyRequiredForInspectedLevel());

        KeychainPrefs.DeleteKey(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY);

        Hide();

        yield return new WaitForSeconds(1f);
        SinglePlayerOpponentInformation opponentData = new SinglePlayerOpponentInformation();

        int opponentLevel = GetInspectedOpponentDifficultyLevel();
        OpponentDifficultyLevel difficultyData = GetInspectedOpponentDifficultyData(opponentLevel);

        //inject the real info for the game to use
        opponentData.name = GetInspectedOpponentName();
        opponentData.deck = difficultyData.opponentDeck;
        opponentData.startingHealth = difficultyData.startingHealth;
        opponentData.coinReward = difficultyData.coinReward;
        opponentData.expReward = difficultyData.expReward;
        // Opponent textures follow the starting avatars, three per world: world 2, level 1 picks
        // startingNumberOfAvatars + 7, the same slot EndMatch flags in the avatar unlock string.
        opponentData.texID = UserAvatarSelectionPanel.Instance.selectableTextures[GameConstants.startingNumberOfAvatars + KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL) + 3 * KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD)].name;

        KeychainPrefs.SetInt(DataKeys.IS_SINGLEPLAYER_GAME, 1);
        KeychainPrefs.SetString(DataKeys.SINGLEPLAYER_OPPONENTNAME, opponentData.name);

        levelName = "Level " + currentInspectedWorld.ToString() + "-" + currentInspectedLevel.ToString();

        Dictionary<string, object> dict = ADBMobileHelper.GetDefaultHashmap();
        dict.Add("Level", levelName);
        ADBMobileHelper.TrackState("SinglePlayer", dict);

        Main.Instance.StartSinglePlayerGame(opponentData);

        // Refreshes the inspectors so the costs and rewards shown match the stored progress.
        ResetLevelInspectors();

        LoadScreenPanel.Instance.Hide();
    }

    /// <summary>
    /// Only wins change progress; any other result just logs the analytics state.
    /// </summary>
    public void EndMatch(GameEndType endType)
    {
        ADBMobileHelper.TrackState("End Match");

        if (endType != GameEndType.Win)
        {
            return;
        }

        int world = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD);
        int level = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL);

        int maxLevel = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + world);

        // Beating slot 2 of a world raises maxLevel to 3, which means all three levels are beaten
        // and flags the district-unlock dialogue for the next OnShow.
        if (level == maxLevel) //only unlock the next one if you are at the top
        {
            maxLevel++;

            KeychainPrefs.SetInt(DataKeys.SINGLEPLAYER_MAXLEVEL_WORLD + world, maxLevel);

            // Checks currentInspectedWorld, not the stored world that was just played.
            if (maxLevel == 3 && currentInspectedWorld < 4)
            {//unlock a district
                Instance.showUnlockedMessage = true;

            }
        }

        int currentWinStreak = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + world + DataKeys.LEVELINFIX + level); //store the wins so far

        // The pre-increment stores and keeps the new count; this count is also the level's star
        // total.
        KeychainPrefs.SetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + world + DataKeys.LEVELINFIX + level, ++currentWinStreak);

        KeychainPrefs.SetInt(DataKeys.IS_SINGLEPLAYER_GAME, 0);

        // Lets the next AwardRandomCard roll for a card once.
        KeychainPrefs.SetInt(DataKeys.REWARD_KEY, 1); //say that you beat someone

        // Only exactly 6 queues the dialogue, so it is not repeated on later wins.
        if (currentWinStreak == 6)
        {
            //unlock an avatar
            string opponentAvatar = GetOpponentName(world, level);
            KeychainPrefs.SetString(DataKeys.AVATAR_TO_UNLOCK, opponentAvatar);
        }

        string avatarUnlocks = KeychainPrefs.GetString(DataKeys.AVATARS_UNLOCKED_KEY, GameConstants.defaultAvatarsUnlockedString );

        string newAvatarUnlocks = string.Empty;

        // Same slot formula as the opponent texture: world 1, level 2 gives
        // startingNumberOfAvatars + 5.
        int lvlBeatenIndex = world * 3 + level + GameConstants.startingNumberOfAvatars;

        // Rebuilds the flag string character by character at the same length: kept '1's stay, and
        // the beaten level's slot turns to '1' once its streak is 6 or more.
        for (int i = 0; i < avatarUnlocks.Length; i++)
        {
            string remainingFlags = avatarUnlocks.Substring(i);

            if (remainingFlags.StartsWith("1"))
            {
                newAvatarUnlocks += "1";
            }
            else if (lvlBeatenIndex == i && currentWinStreak >= 6)
            {
                newAvatarUnlocks += "1";
            }
            else
            {
                newAvatarUnlocks += "0";
            }

        }

        KeychainPrefs.SetString(DataKeys.AVATARS_UNLOCKED_KEY, newAvatarUnlocks);

    }

    /// <summary>
    /// Each of the three levels adds at most 6 stars, so a world gives 0–18.
    /// </summary>
    public int GetWorldStarCount(int world)
    {
        int count = 0;

        for (int i = 0; i < 3; i++)
        {
            count += Mathf.Min(6, KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + world + DataKeys.LEVELINFIX + i));
        }

        return count;
    }

    public string GetCurrentWorldName()
    {
        return MapPanel.Instance.worlds[currentInspectedWorld].worldName;
    }

    public string GetOpponentName(int world, int level)
    {
        return levelContainers[world].levelMarkers[level].opponentName;
    }

    /// <summary>
    /// The base rate of 0.07 gains 0.01 per star: stars 4, 9 and 6 count as 4 + 6 + 6 = 16, giving
    /// 0.23, and the maximum is 0.25.
    /// </summary>
    public float GetCardDropRate(int world)
    {
        float rate = 0.07f;

        rate += ((float)GetWorldStarCount(world) / 100);

        return rate;
    }

    public void AwardRandomCard(bool guaranteedDrop = false)
    {
        // Without a win since the last roll there is nothing to award.
        if (!KeychainPrefs.HasKey(DataKeys.REWARD_KEY))
        {
            return;
        }

        float diceRoll = UnityEngine.Random.Range(0f, 1f);

        // The drop rate uses the inspected world, not necessarily the world where the win
        // happened.
        if (diceRoll < GetCardDropRate(currentInspectedWorld))
        {
            //give a pack
            CardInfo[] rewardPack = PackGenerator.Instance.GetPack(PackType.Award_Pack);

            DeckEditor.LoadDeck("PlayerCollection");

            // Only the pack's first card goes into the saved player collection, even though the
            // whole pack is shown.
            DeckEditor.AddCardToDeck(rewardPack[0].card.name, 1, 0f, false);

            DeckEditor.SaveDeckChanges();

            RewardPanel.Instance.ShowPackReward(rewardPack, PackType.Award_Pack, true);
        }


        // Deleted whether or not the roll hit, so each win gives one chance.
        KeychainPrefs.DeleteKey(DataKeys.REWARD_KEY);
    }


}
