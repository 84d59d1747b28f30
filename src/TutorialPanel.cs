/*
 * Runs a three-track onboarding flow as a singleton panel: a main walkthrough, an arena intro and
 * a scripted match. It shows one message at a time from fixed arrays. Step picks the message at
 * the active track's current position. ShowMessage sets up the popup, arrow and pulled-forward
 * button and runs per-message setup. CloseMessage runs per-message teardown, raises MessageClosed,
 * advances the counter with Increment, then shows the next message or hides. Progress is kept in
 * three counters and in KeychainPrefs keys, which CheckForTutorialProgress reads at start to
 * resume, restart or skip. Per-message actions switch on each message's index value, while
 * counters, Step and body rewrites use array positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPanel : BasePanel
{
    /// <summary>
    /// Set in Awake; DelayNextMessage calls back through this static rather than through the
    /// current object.
    /// </summary>
    public static TutorialPanel Instance;
    /// <summary>
    /// When true, every sequence entry point returns early and every Is*Sequence query returns
    /// false. CheckForTutorialProgress also writes the finished key at start, so later starts take
    /// the finished branch even after the flag is cleared.
    /// </summary>
    public bool ignoreTutorial;
    /// <summary>
    /// Name of the card the player is expected to pick next; the close actions and
    /// HighlightNextCard overwrite it before each highlight.
    /// </summary>
    public string cardToSelect = "Hipster";

    public UILabel largeMessage;
    public GameObject okButton;
    public GameObject popupObject;
    public TweenScale smallPopupTween;
    public Transform arrow;
    public Transform nameInputObject;
    public UIInput nameInput;

    /// <summary>
    /// Looked up by a message's button key in PullButton, PositionArrow and the return bookkeeping,
    /// so any key used with an arrow must lie within this array.
    /// </summary>
    public TutorialButton[] tutorialButtons;

    /// <summary>
    /// Active track. Step dispatches on it, while NextMessage and Increment dispatch on the shown
    /// message's own section. So setting this to None stops later Step calls but does not stop the
    /// counter advance of the message being closed.
    /// </summary>
    public TutorialSequence currentTutorialSequence;
    /// <summary>
    /// Last message passed to ShowMessage; CloseMessage and NextMessage read its index, section and
    /// follow-up flag.
    /// </summary>
    public TutorialMessage currentlyShownMessage;

    public int currentArenaStep;
    /// <summary>
    /// Array position into mainMessages, not a message index. Increment saves it under
    /// TUTORIAL_CURRENT_STEP and MainSequenceCheckpoint restores it.
    /// </summary>
    public int currentTutorialStep;
    /// <summary>
    /// Array position into matchMessages; AllowPlay starts enforcing combos once it reaches 9.
    /// </summary>
    public int currentMatchStep;
    /// <summary>
    /// Which scripted combo the match is on, from 0 to 3. It is set when match messages 11, 14, 17
    /// and 20 close, and HighlightNextCard and AllowPlay read it.
    /// </summary>
    public int comboCardStep;
    /// <summary>
    /// Set true by every stage of StartTutorialGame.
    /// </summary>
    public bool isTutorialMatch;

    /// <summary>
    /// Combo pair chosen by SetComboCards from the starter deck; it fills message text and is used
    /// by the close actions for indices 33 and 34.
    /// </summary>
    private string leftComboCardName = string.Empty;
    private string rightComboCardName = string.Empty;

    /// <summary>
    /// Main walkthrough script of 70 entries, walked by position. The first constructor argument is
    /// the index that SpecialActions and SpecialCloseActions switch on, and after the first three
    /// entries it differs from the position: position 3 holds index 4 and position 6 holds index 3.
    /// Indices repeat (44 twice, and 22 to 36 in two runs), so their actions fire for each copy.
    /// Bodies at positions 20, 22 and 39 to 41 are rewritten at runtime.
    /// </summary>
    public TutorialMessage[] mainMessages = new TutorialMessage[]{
        new TutorialMessage(0, "HELLO FRIEND!\nTHE GAYBOTS NEED YOUR HELP!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(1, "OUR WORLD IS BEING CORRUPTED BY A VIRUS FROM THE EVIL ROBOPHOBES!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(2, "PLEASE TELL ME YOUR NAME...\n\n", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(4, "NOW, CHOOSE YOUR AVATAR!", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(5, "HERE ARE SOME CARDS! LET'S TRY A MATCH.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(48, "IN THE NEXT MATCH I WILL SHOW YOU HOW WE CAN COMBINE OUR BOTS TOGETHER.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(3, "FIRST CHOOSE YOUR SPECIAL ABILITY. DONT WORRY YOU CAN CHANGE IT LATER!", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(6, "OK! LETS TRY ANOTHER MATCH!", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(50, "I'M GOING TO GIVE YOU A DECK OF YOUR OWN, FEEL FREE TO LOOK AROUND.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(49, "WHEN YOU WANT TO TRY A PRACTICE MATCH ON YOUR OWN, JUST TAP THE BIG PLAY BUTTON.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(51, "WELCOME TO THE STORE! THIS IS WHERE YOU CAN GET NEW CARDS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(52, "CARD PACKS COST COINS OR BOLTS. YOU CAN BUY NEW BOLTS HERE TOO.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(53, "TRY BUYING A CARD PACK NOW!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(54, string.Empty, true, true, false, 1, TutorialSequence.Main),
        new TutorialMessage(55, string.Empty, false, true, false, 2, TutorialSequence.Main),
        new TutorialMessage(11, "NOW THAT YOU HAVE SOME NEW CARDS, LET'S UPGRADE ONE!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(15, "TO UPGRADE A CARD YOU WILL FIRST NEED SOME CHIPS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(16, "FIND AND TAP THE HIPSTER CARD!", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(17, "SALVAGE THE CARD TO EARN UPGRADE CHIPS.", true, true, false, 5, TutorialSequence.Main),
        new TutorialMessage(18, "NOW THAT YOU HAVE SOME CHIPS, LET'S UPGRADE YOUR RARE CARD!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(19, "FIND AND TAP THE CARD CALLED HIPSTER.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(20, "YOU DON'T HAVE ENOUGH CHIPS TO UPGRADE THIS CARD, SO HERE IS A FEW ON ME!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(21, "TAP HERE TO IMPROVE THE POWER OF HIPSTER!", false, true, true, 6, TutorialSequence.Main),
        new TutorialMessage(57, "THIS IS THE DECK EDITOR.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(39, "FROM HERE YOU CAN ADD OR REMOVE CARDS FROM YOUR DECK.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(40, "TAP HERE TO VIEW CARDS THAT HAVENT YET BEEN ADDED TO THE DECK.", true, true, true, 11, TutorialSequence.Main),
        new TutorialMessage(41, "FIND THE CARD HIPSTER AND TAP IT TO ADD IT TO THE DECK.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(22, "THIS IS WHERE YOU CAN RESEARCH NEW GAYBOT COMBOS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(23, "RESEARCH TAKES TIME AND YOU CAN ONLY RESEARCH A FEW AT ONCE.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(56, "LETS TRY RESEARCHING ONE NOW!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(58, string.Empty, true, true, false, 8, TutorialSequence.Main),
        new TutorialMessage(24, "FIND TWO COMPATIBLE CARDS AND YOU CAN START RESEARCHING THEIR COMBO.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(25, "FIRST FIND AND TAP LOVE BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(26, "NEXT FIND AND TAP TV BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(27, string.Empty, true, true, false, 9, TutorialSequence.Main),
        new TutorialMessage(28, "THIS RESEARCH TAKES 1 HOUR TO COMPLETE, BUT YOU CAN SPEED IT UP WITH BOLTS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(29, "HERE IS A FREE BOLT! COMPLETE THE RESEARCH NOW!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(30, string.Empty, false, true, false, 8, TutorialSequence.Main),
        new TutorialMessage(31, "SOME COMBOS TAKE LONGER TO RESEARCH THAN OTHERS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(32, "TRY MAKING A COMBO WITH BUILD BOT AND HOT BOT.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(33, "FIND AND TAP BUILD BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(34, "FIND AND TAP HOT BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(35, string.Empty, false, true, false, 9, TutorialSequence.Main),
        new TutorialMessage(36, "LEVEL UP TO UNLOCK NEW RESEARCH SLOTS!", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(42, "NOW YOU ARE READY TO HELP SAVE THE PLANET FROM THE EVIL ROBOPHOBES!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(43, string.Empty, false, true, false, 12, TutorialSequence.Main),
        new TutorialMessage(44, "THE ROBOPHOBE VIRUS IS INFECTING THE CITY. FREE GAYBOTS TO UNLOCK NEW DISTRICTS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(45, string.Empty, true, true, false, 13, TutorialSequence.Main),
        new TutorialMessage(46, "SAVE EACH GAYBOT IN THIS DISTRICT. BATTLE THEM MULTIPLE TIMES TO LEVEL UP AND GET NUTS!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(44, string.Empty, false, true, false, 16, TutorialSequence.Main),
        new TutorialMessage(7, string.Empty, true, true, true, 0, TutorialSequence.Main),
        new TutorialMessage(8, string.Empty, true, true, false, 1, TutorialSequence.Main),
        new TutorialMessage(9, string.Empty, true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(10, string.Empty, false, true, false, 2, TutorialSequence.Main),
        new TutorialMessage(22, string.Empty, false, true, false, 7, TutorialSequence.Main),
        new TutorialMessage(23, "HERE YOU CAN RESEARCH NEW GAYBOT COMBOS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(24, string.Empty, false, true, false, 8, TutorialSequence.Main),
        new TutorialMessage(25, "FIRST FIND AND TAP LOVE BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(26, "NEXT FIND AND TAP TV BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(27, string.Empty, false, true, false, 9, TutorialSequence.Main),
        new TutorialMessage(28, "THIS RESEARCH TAKES 1 HOUR TO COMPLETE, BUT YOU CAN SPEED IT UP WITH BOLTS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(29, "HERE IS A FREE BOLT! COMPLETE THE RESEARCH NOW!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(30, string.Empty, false, true, false, 8, TutorialSequence.Main),
        new TutorialMessage(31, "SOME COMBOS TAKE LONGER TO RESEARCH THAN OTHERS.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(32, "TRY MAKING A COMBO WITH BUILD BOT AND HOT BOT.", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(33, "FIND AND TAP BUILD BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(34, "FIND AND TAP HOT BOT.", false, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(35, string.Empty, false, true, false, 9, TutorialSequence.Main),
        new TutorialMessage(36, "LEVEL UP TO UNLOCK NEW RESEARCH SLOTS!", true, false, true, 100, TutorialSequence.Main),
        new TutorialMessage(59, string.Empty, false, true, false, 2, TutorialSequence.Main)
    };

    /// <summary>
    /// Arena script whose index values equal their positions 0 to 5; NextMessage relies on this
    /// when it uses index + 1 as the next position.
    /// </summary>
    public TutorialMessage[] arenaMessages = new TutorialMessage[]{
        new TutorialMessage(0, "WELCOME TO THE FUNDERDOME!", true, false, true, 100, TutorialSequence.Arena),
        new TutorialMessage(1, "HERE YOU CAN CHALLENGE OTHER BOTS TO WIN COINS.", true, false, true, 100, TutorialSequence.Arena),
        new TutorialMessage(2, string.Empty, false, true, false, 14, TutorialSequence.Arena),
        new TutorialMessage(3, "HARDER OPPONENTS GIVE MORE COINS.", true, false, true, 100, TutorialSequence.Arena),
        new TutorialMessage(4, "TRY PLAYING AGAINST THE EASIER OPPONENT NOW!", true, false, true, 100, TutorialSequence.Arena),
        new TutorialMessage(5, string.Empty, true, true, false, 15, TutorialSequence.Arena)
    };

    /// <summary>
    /// Match script of 17 entries. Position 8 holds index 11, and closing it moves currentMatchStep
    /// to 9, where AllowPlay starts enforcing combos. The last two entries both carry index 20, and
    /// NextMessage clears the track when it moves onto the last one.
    /// </summary>
    public TutorialMessage[] matchMessages = new TutorialMessage[]{
        new TutorialMessage(0, "HERE WE CAN DO BATTLE BY PLAYING CARDS.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(1, "EACH CARD HAS AN ATTACK VALUE INDICATED BY THE RED LASER GUN.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(2, "THE HIGHER YOUR ATTACK POWER, THE MORE DAMAGE YOU CAN DEAL TO YOUR OPPONENT.", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(3, "DID YOU NOTICE I WAS ABLE TO DEFEND?", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(4, "EACH CARD HAS A DEFENSE VALUE INDICATED BY THE BLUE ENERGY SHIELD.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(5, "THE HIGHER YOUR DEFENCE POWER, THE LESS DAMAGE YOU WILL TAKE.", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(8, "PLAY RARE STRONGER CARDS TO DEAL MORE DAMAGE!", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(10, "SOME CARDS CAN BE COMBINED TO FORM A MORE POWERFUL COMBO CARD.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(11, "TRY COMBINING DANCE BOT WITH BUILD BOT.", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(12, "MAKING COMBOS WILL BUILD COMBO POINTS, WHICH ACTIVATE YOUR SPECIAL POWER.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(13, "MORE COMBO POINTS GIVE YOU A STRONGER POWER.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(14, "TRY COMBINING HOT BOT WITH COOL BOT TO RAISE YOUR POWER LEVEL.", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(15, "FAILING TO MAKE A COMBO RESETS YOUR COMBO POINTS.", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(17, "TRY PLAYING PARTY BOT ON ITS OWN.", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(18, "YOU CANNOT MAKE EVERY COMBO RIGHT NOW. YOU WILL HAVE TO LEARN MORE LATER!", true, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(20, "TRY COMBINING LOVE BOT WITH SMART BOT FOR THE FINAL ATTACK!", false, false, true, 100, TutorialSequence.Match),
        new TutorialMessage(20, "SOMETHING WENT WRONG.", false, false, true, 100, TutorialSequence.Match)
    };

    public delegate void OnMessageClose();
    /// <summary>
    /// Raised by CloseMessage after the close actions and before Increment, so subscribers still
    /// see the counters pointing at the message being closed.
    /// </summary>
    public OnMessageClose MessageClosed;

    void Awake()
    {
        // Awake runs before this object's Start, so Instance is set before
        // CheckForTutorialProgress runs.
        Instance = this;
    }

    void Start()
    {
        // Decides at scene start whether to resume, restart or skip the tutorial.
        CheckForTutorialProgress();
    }

    protected override void OnShow()
    {
        // Each show redisplays the message at the active track's current position; this is how the
        // sequence entry points put a message up through Show.
        Step();
    }

    protected override void OnHide()
    {
    }

    public void MainSequence()
    {
        if (ignoreTutorial) return;
        // Main key absent means no main progress exists. The position is reset to 0, the pull
        // distance set, and the main, step and started keys written with 0. The presence of the
        // started key is what CheckForTutorialProgress later treats as in progress.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_MAIN))
        {
            currentTutorialSequence = TutorialSequence.Main;
            currentTutorialStep = 0;
            pullDistance = 2000;
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_MAIN, 0);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_CURRENT_STEP, 0);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_STARTED_KEY, 0);
            Show();
        }
        else if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_SEQUENCE_MAIN) == 0)
        {
            // A main key holding 0 means unfinished, so the walkthrough reshows at whatever
            // currentTutorialStep holds. Any other stored value leaves the panel hidden.
            currentTutorialSequence = TutorialSequence.Main;
            Show();
        }
    }

    public bool IsMainSequence()
    {
        if (ignoreTutorial) return false;
        return currentTutorialSequence == TutorialSequence.Main;
    }

    public void ArenaSequence()
    {
        if (ignoreTutorial) return;
        // Arena key absent: start at position 0 and write 0. Increment stores 1 after all six
        // arena messages, after which neither branch shows the panel.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_ARENA))
        {            
            currentTutorialSequence = TutorialSequence.Arena;
            currentArenaStep = 0;
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_ARENA, 0);
            Show();
        }
        else if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_SEQUENCE_ARENA) == 0)
        {
            currentTutorialSequence = TutorialSequence.Arena;
            Show();
        }
    }

    public bool IsArenaSequence()
    {
        if (ignoreTutorial) return false;
        return currentTutorialSequence == TutorialSequence.Arena;
    }

    public void MatchSequence()
    {
        if (ignoreTutorial) return;
        // TUTORIAL_MATCH_STARTED marks that the match script began. TUTORIAL_MATCH_FINISHED is
        // written when the stage 2 game starts. Only key presence is tested, so its stored 0 still
        // counts as finished.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_MATCH_STARTED))
        {
            currentTutorialSequence = TutorialSequence.Match;
            currentMatchStep = 0;
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_STARTED, 1);
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_MATCH, 0);
            Show();
        }
        else if(KeychainPrefs.HasKey(DataKeys.TUTORIAL_MATCH_STARTED) && !KeychainPrefs.HasKey(DataKeys.TUTORIAL_MATCH_FINISHED))
        {
            currentTutorialSequence = TutorialSequence.Match;
            Show();
        }
        else
        {
            // Started and finished keys both present: nothing to show, so the active track is
            // cleared.
            currentTutorialSequence = TutorialSequence.None;
        }
    }

    public bool IsMatchSequence()
    {
        if (ignoreTutorial) return false;
        return currentTutorialSequence == TutorialSequence.Match;
    }

    public bool IsFirstMatchSequence()
    {
        if (ignoreTutorial) return false;
        // True only inside the match track once Increment has stored 1 under
        // TUTORIAL_SEQUENCE_MATCH after the last match position. MatchSequence writes 0 there on
        // first entry.
        return (currentTutorialSequence == TutorialSequence.Match) && KeychainPrefs.GetInt(DataKeys.TUTORIAL_SEQUENCE_MATCH) == 1;
    }

    /// <summary>
    /// How far PullButton shifts a button along local z. MainSequence's first run and SkipToStep
    /// set it to 2000, main message 7 sets 1000 and message 8 sets 2000 again; it is 0 until one of
    /// these runs.
    /// </summary>
    private float pullDistance;
    private string playerName;
    /// <summary>
    /// The button pulled by the last arrow message and the flag telling CloseMessage to hand it
    /// back. ShowMessage and the setup for message 7 set both together.
    /// </summary>
    private TutorialButton buttonToReturn;
    private bool returnButton;

    // Do Next Message
    public void Step()
    {
        // Shows the message at the active track's position. It does nothing when the track is None
        // or the position has run past its array, e.g. currentTutorialStep 70 in the 70-entry main
        // array.
        if (currentTutorialSequence == TutorialSequence.Arena)
        {
            if (currentArenaStep < arenaMessages.Length)
            {
                ShowMessage(arenaMessages[currentArenaStep]);
            }
        }
        else if (currentTutorialSequence == TutorialSequence.Main)
        {
            if (currentTutorialStep < mainMessages.Length)
            {
                ShowMessage(mainMessages[currentTutorialStep]);
            }
        }
        else if (currentTutorialSequence == TutorialSequence.Match)
        {
            if(currentMatchStep < matchMessages.Length)
            {
                ShowMessage(matchMessages[currentMatchStep]);
            }
        }
    }
    //Adjust setting based on current message
    public void ShowMessage(TutorialMessage message)
    {
        currentlyShownMessage = message;
        // The OK button is hidden whenever an arrow points at a button the player must tap
        // instead.
        popupObject.SetActive(message.showDialog);
        okButton.SetActive(!message.usesArrow);
        // Bodies are uppercased here, so card names injected by ChangeBotStrings in mixed case
        // still display in capitals.
        largeMessage.text = message.body.ToUpper();
        if (message.usesArrow)
        {
            // In the match track no button is pulled and the arrow keeps whatever state it had.
            if(!IsMatchSequence())
            {
                PullButton(message.buttonKey);
                returnButton = true;
                // Recorded so CloseMessage can call ReturnButton on it.
                buttonToReturn = tutorialButtons[message.buttonKey];
            }
        }
        else
        {
            HideArrow();            
        }

        // Setup runs after the popup is configured, so setup that pulls its own button, as message
        // 7 does, replaces the button recorded above.
        SpecialActions(message.index);
        // Passes null to BackButtonManager each time a message appears. Closing main message 49
        // passes MainMenuPanel.QuitGame instead.
        BackButtonManager.Instance.OnBackButtonPressed(null);
    }

    // Manual Next button display
    public void NextMessage()
    {
        // Unlike CloseMessage, this only changes what is displayed: no counter is incremented, and
        // no close actions or MessageClosed callbacks run.
        if (!currentlyShownMessage.hasFollowUp)
        {
            Hide();
            return;
        }
        else
        {
            if (currentlyShownMessage.section == TutorialSequence.Arena)
            {
                // The arena branch uses the shown message's index as a position, which works
                // because arena indices equal positions; main and match use their counters
                // instead.
                if (currentlyShownMessage.index < arenaMessages.Length - 1)
                {
                    ShowMessage(arenaMessages[currentlyShownMessage.index + 1]);
                }
                else
                {
                    currentTutorialSequence = TutorialSequence.None;
                    Hide();
                }
            }
            else if (currentlyShownMessage.section == TutorialSequence.Main)
            {
                if (currentTutorialStep < mainMessages.Length - 1)
                {
                    ShowMessage(mainMessages[currentTutorialStep + 1]);
                }
                else
                {
                    currentTutorialSequence = TutorialSequence.None;
                    Hide();
                }
            }
            else if (currentlyShownMessage.section == TutorialSequence.Match)
            {
                if (currentMatchStep < matchMessages.Length - 1)
                {
                    ShowMessage(matchMessages[currentMatchStep + 1]);
                    // Moving onto the final match entry clears the track while leaving the panel
                    // up; e.g. currentMatchStep 15 shows position 16 and sets None.
                    if (currentMatchStep + 1 == matchMessages.Length - 1)
                    {
                        currentTutorialSequence = TutorialSequence.None;
                    }
                }
                else
                {
                    currentTutorialSequence = TutorialSequence.None;
                    Hide();
                }
            }
        }
    }

    // Increment to next tutorial message
    public void Increment()
    {
        // Advances the counter for the shown message's section, not the active track. So a close
        // action that sets the track to None, as indices 21 and 36 do, still advances the main
        // step.
        if (currentlyShownMessage.section == TutorialSequence.Arena)
        {
            currentArenaStep++;
            if (currentArenaStep >= arenaMessages.Length)
            {
                KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_ARENA, 1);
                EndSequence();
            }
        }
        else if (currentlyShownMessage.section == TutorialSequence.Main)
        {
            currentTutorialStep++;
            // Saved on every step so MainSequenceCheckpoint can resume from it on a later launch.
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_CURRENT_STEP, currentTutorialStep);
            if (currentTutorialStep >= mainMessages.Length)
            {
                // Main completion only hides; unlike arena and match, it writes no completion key
                // here.
                EndSequence();
            }
        }
        else if (currentlyShownMessage.section == TutorialSequence.Match)
        {
            currentMatchStep++;
            if (currentMatchStep >= matchMessages.Length)
            {
                // Match completion clears the track without calling Hide.
                KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_MATCH, 1);
                currentTutorialSequence = TutorialSequence.None;
            }
        }
    }

    public void EndSequence()
    {
        currentTutorialSequence = TutorialSequence.None;
        Hide();
    }

    public void PullButton(int buttonId)
    {
        tutorialButtons[buttonId].SetButton();
        Transform buttonTransform = tutorialButtons[buttonId].buttonTransform;
        // Reparents the button beside the popup and shifts it by pullDistance on negative local z.
        // CloseMessage later calls ReturnButton on the recorded TutorialButton.
        buttonTransform.parent = popupObject.transform.parent;
        buttonTransform.localPosition += new Vector3(0.0f, 0.0f, -pullDistance);
        // Toggling the active state makes Unity run OnDisable and then OnEnable on the button's
        // components after the reparent.
        buttonTransform.gameObject.SetActive(false);
        buttonTransform.gameObject.SetActive(true);
        PositionArrow(buttonId);
    }

    public void PositionArrow(int buttonKey)
    {
        arrow.gameObject.SetActive(true);
        // The arrow is placed at the button's arrowPosition marker, read after the button has been
        // moved.
        arrow.position = tutorialButtons[buttonKey].arrowPosition.position;
    }

    public void HideArrow()
    {
        arrow.gameObject.SetActive(false);
    }

    // Close message and show next message
    public void CloseMessage()
    {
        // Position 2 is the name prompt. An invalid trimmed name shows the error popup and returns
        // with the message still open and no counter change.
        if(currentTutorialStep == 2 && !IsValidName(nameInput.label.text.Trim()))
        {
            ShowInvalidPopup();
            return;
        }
        if (returnButton)
        {
            buttonToReturn.ReturnButton();
        }

        // Close actions run before Increment, so they see the message being closed. Several of
        // them, such as the match start at index 5, start coroutines that carry on after this
        // method returns.
        SpecialCloseActions(currentlyShownMessage.index);

        if (MessageClosed != null)
        {
            MessageClosed();
        }
        Increment();
        // With a follow-up, Step shows the next position. If a close action has set the track to
        // None, nothing appears and the panel is left as it is.
        if (currentlyShownMessage.hasFollowUp)
        {
            Step();
        }
        else
        {
            Hide();
        }
    }

    // Load based on current tutorial progress
    // Defaults to starting over if no progress was made
    public void CheckForTutorialProgress()
    {
        if (ignoreTutorial)
        {
            // Writing the finished key means later launches take the finished branch even without
            // the flag.
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
            currentTutorialSequence = TutorialSequence.None;
        }
        else
        {
            if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_STARTED_KEY) && !KeychainPrefs.HasKey(DataKeys.TUTORIAL_FINISHED_KEY))
            {
                // Started but not finished: resume from the saved checkpoint.
                MainSequenceCheckpoint();
            }
            else if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_FINISHED_KEY))
            {
                currentTutorialSequence = TutorialSequence.None;
            }
            else
            {
                // Neither key is present, meaning a first run, which MainSequence starts from
                // position 0.
                MainSequence();
            }

        }
    }

    private void SkipToStep(int step)
    {
        if (ignoreTutorial) return;
        // Sets the position, then defers to MainSequence. That shows it only if the main key
        // exists with value 0; if the key is absent, MainSequence resets the position to 0
        // instead.
        currentTutorialSequence = TutorialSequence.Main;
        currentTutorialStep = step;
        pullDistance = 2000;
        MainSequence();
    }

    /// <summary>
    /// Stages 0 and 1 load fixed tutorial decks. Stage 2 loads the starter deck for the colour
    /// stored under TUTORIAL_TYPE_CHOSEN_KEY. Stage 1 marks three combos as researching and known;
    /// stage 2 clears those three before marking seven colour-specific ones. The combo arguments
    /// are id pairs interpreted by ComboManager.
    /// </summary>
    public void SetDeck(int stage)
    {
        string deckName = string.Empty;
        if (stage == 0)
        {
            deckName = "Tutorial_Player_01";
        }
        else if (stage == 1)
        {
            deckName = "Tutorial_Player_02";

            ComboManager.Instance.SetComboResearching(4, 6);
            ComboManager.Instance.SetComboKnown(4, 6);
            ComboManager.Instance.SetComboResearching(5, 11);
            ComboManager.Instance.SetComboKnown(5, 11);
            ComboManager.Instance.SetComboResearching(7, 8);
            ComboManager.Instance.SetComboKnown(7, 8);
        }
        else if (stage == 2)
        {
            PlayerActivatorType type = (PlayerActivatorType)KeychainPrefs.GetInt(DataKeys.TUTORIAL_TYPE_CHOSEN_KEY);
            ComboManager.Instance.SetComboUnknown(4, 6);
            ComboManager.Instance.SetComboUnknown(5, 11);
            ComboManager.Instance.SetComboUnknown(7, 8);
            if (type == PlayerActivatorType.Blue)
            {
                deckName = "Starter_Damage";

                ComboManager.Instance.SetComboResearching(1, 14);
                ComboManager.Instance.SetComboResearching(1, 8);
                ComboManager.Instance.SetComboResearching(4, 10);
                ComboManager.Instance.SetComboResearching(4, 14);
                ComboManager.Instance.SetComboResearching(8, 13);
                ComboManager.Instance.SetComboResearching(10, 11);
                ComboManager.Instance.SetComboResearching(11, 13);
                ComboManager.Instance.SetComboKnown(1, 14);
                ComboManager.Instance.SetComboKnown(1, 8);
                ComboManager.Instance.SetComboKnown(4, 10);
                ComboManager.Instance.SetComboKnown(4, 14);
                ComboManager.Instance.SetComboKnown(8, 13);
                ComboManager.Instance.SetComboKnown(10, 11);
                ComboManager.Instance.SetComboKnown(11, 13);
            }
            else if (type == PlayerActivatorType.Red)
            {
                deckName = "Starter_Healing";

                ComboManager.Instance.SetComboResearching(0, 14);
                ComboManager.Instance.SetComboResearching(2, 8);
                ComboManager.Instance.SetComboResearching(3, 2);
                ComboManager.Instance.SetComboResearching(3, 8);
                ComboManager.Instance.SetComboResearching(3, 10);
                ComboManager.Instance.SetComboResearching(14, 10);
                ComboManager.Instance.SetComboResearching(7, 7);
                ComboManager.Instance.SetComboKnown(0, 14);
                ComboManager.Instance.SetComboKnown(2, 8);
                ComboManager.Instance.SetComboKnown(3, 2);
                ComboManager.Instance.SetComboKnown(3, 8);
                ComboManager.Instance.SetComboKnown(3, 10);
                ComboManager.Instance.SetComboKnown(14, 10);
                ComboManager.Instance.SetComboKnown(7, 7);
            }
            else if (type == PlayerActivatorType.Green)
            {
                deckName = "Starter_Boost";

                ComboManager.Instance.SetComboResearching(5, 8);
                ComboManager.Instance.SetComboResearching(5, 9);
                ComboManager.Instance.SetComboResearching(6, 6);
                ComboManager.Instance.SetComboResearching(6, 9);
                ComboManager.Instance.SetComboResearching(6, 10);
                ComboManager.Instance.SetComboResearching(6, 12);
                ComboManager.Instance.SetComboResearching(12, 9);
                ComboManager.Instance.SetComboKnown(5, 8);
                ComboManager.Instance.SetComboKnown(5, 9);
                ComboManager.Instance.SetComboKnown(6, 6);
                ComboManager.Instance.SetComboKnown(6, 9);
                ComboManager.Instance.SetComboKnown(6, 10);
                ComboManager.Instance.SetComboKnown(6, 12);
                ComboManager.Instance.SetComboKnown(12, 9);
            }
        }
        // Order matters here. The source deck is read right after it is loaded and before the main
        // user deck is loaded, because the overwrite and save calls follow the main deck's load.
        DeckEditor.LoadDeck(deckName);
        RawDeck deck = DeckEditor.GetLoadedDeck();
        DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
        DeckEditor.OverwriteLoadedDeckContents(deck);
        DeckEditor.SaveDeckChanges();
        CardContainer.Instance.ResetDiscoveredCardsDict(deckName);
        // After the copy, the collection deck is loaded and emptied, and the in-game editor panel
        // is rebuilt.
        DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
        DeckEditor.EmptyDeck();
        DeckEditor.SaveDeckChanges();
        InGameDeckEditorPanel.Instance.SetupPanel();
    }

    //Start battle with tutorial settings
    private IEnumerator StartTutorialGame(int stage)
    {
        // Shows the loading screen and hides this panel and the menus before a one second wait,
        // then sets up the opponent and hands off to Main.StartTutorialGame.
        LoadScreenPanel.Instance.Show();
        GameEvents.Instance.LogTutorialProgression(0, true);
        Hide();
        WorldSelectPanel.Instance.Hide();
        MainMenuPanel.Instance.Hide();
        yield return new WaitForSeconds(1.0f);
        var opponentData = new SinglePlayerOpponentInformation();
        opponentData.name = "COOLBOT";
        // The opponent deck name comes from the stage, e.g. stage 1 gives Tutorial_Cool_02.
        opponentData.deck = "Tutorial_Cool_0" + (stage + 1);
        if (stage == 0)
        {
            isTutorialMatch = true;
            // Stages 0 and 1 install their tutorial deck here. Stage 2 calls no SetDeck and plays
            // with whatever the main user deck holds.
            SetDeck(0);
            opponentData.startingHealth = 10;
            opponentData.coinReward = 10;
            opponentData.expReward = 2;
            currentTutorialSequence = TutorialSequence.Match;
        }
        else if (stage == 1)
        {
            isTutorialMatch = true;
            SetDeck(1);
            opponentData.startingHealth = 20;
            opponentData.coinReward = 20;
            opponentData.expReward = 3;
            currentTutorialSequence = TutorialSequence.Match;
        }
        else if (stage == 2)
        {
            isTutorialMatch = true;
            opponentData.startingHealth = 15;
            opponentData.coinReward = 30;
            opponentData.expReward = 5;
            // Writing this key makes MatchSequence treat the match script as finished from now on.
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_FINISHED, 0);
            currentTutorialSequence = TutorialSequence.None;
        }
        // Single-player flag, opponent name and stage are saved before the game is started.
        KeychainPrefs.SetInt(DataKeys.IS_SINGLEPLAYER_GAME, 1);
        KeychainPrefs.SetString(DataKeys.SINGLEPLAYER_OPPONENTNAME, opponentData.name);
        KeychainPrefs.SetInt(DataKeys.TUTORIAL_MATCH_STAGE, stage);
        Main.Instance.StartTutorialGame(opponentData);
        LoadScreenPanel.Instance.Hide();
    }

    // Get user name
    private void OnNameSubmit()
    {
        // Stores the name trimmed and uppercased, e.g. " robo " becomes "ROBO". It then closes
        // through CloseMessage, which validates again at position 2.
        if(IsValidName(nameInput.label.text.Trim()))
        {
            playerName = nameInput.label.text.Trim().ToUpper();
            ProfileEditPanel.Instance.PlayerNameChanged(playerName);
            CloseMessage();
        }
        else
        {
            ShowInvalidPopup();
        }
    }

    // Validate intended name
    public bool IsValidName(string attemptedName)
    {
        // Rejects a name that equals any illegal name ignoring case, or that is shorter than three
        // characters. Callers trim first, so " AB " fails with length 2.
        foreach(string illegalName in GameConstants.illegalNames)
        {
            if(attemptedName.ToUpper() == illegalName.ToUpper() || attemptedName.Length < 3)
            {
                return false;
            }
        }
        return true;
    }

    // Replace default combo cards with cards from respective deck
    public void SetComboCards()
    {
        // Picks a combo pair by the starter deck name stored under TUTORIAL_DECK_CHOSEN_KEY and
        // makes sure the player owns both cards. It resets matching combos to unknown and quits
        // research slot 0, then writes the pair into main positions 39 to 41, which hold indices
        // 32 to 34.
        string deck = KeychainPrefs.GetString(DataKeys.TUTORIAL_DECK_CHOSEN_KEY);
        if (deck == "Starter_Damage")
        {
            ComboManager.Instance.SetComboUnknown(8, 8);
            leftComboCardName = "Love Bot";
            rightComboCardName = "Love Bot";
            if (!DeckEditor.PlayerOwns(leftComboCardName, 1))
            {
                DeckEditor.AddCardToPlayerCollection(leftComboCardName);
            }
            // Both names are Love Bot here, so the second check asks for two copies, where the
            // other decks ask for one copy of each card.
            if (!DeckEditor.PlayerOwns(leftComboCardName, 2))
            {
                DeckEditor.AddCardToPlayerCollection(leftComboCardName);
            }
        }
        else if (deck == "Starter_Boost")
        {
            ComboManager.Instance.SetComboUnknown(9, 10);
            leftComboCardName = "Music Bot";
            rightComboCardName = "Party Bot";
            if (!DeckEditor.PlayerOwns(leftComboCardName, 1))
            {
                DeckEditor.AddCardToPlayerCollection(leftComboCardName);
            }
            if (!DeckEditor.PlayerOwns(rightComboCardName, 1))
            {
                DeckEditor.AddCardToPlayerCollection(rightComboCardName);
            }
        }
        else if (deck == "Starter_Healing")
        {
            ComboManager.Instance.SetComboUnknown(4, 11);
            leftComboCardName = "Build Bot";
            rightComboCardName = "Hot Bot";
            if (!DeckEditor.PlayerOwns(leftComboCardName, 1))
            {
                DeckEditor.AddCardToPlayerCollection(leftComboCardName);
            }
            if (!DeckEditor.PlayerOwns(rightComboCardName, 1))
            {
                DeckEditor.AddCardToPlayerCollection(rightComboCardName);
            }
        }
        ComboManager.Instance.SetComboUnknown(8, 14);
        ComboResearchPanel.Instance.QuitResearch(0);

        // These are positions, not indices: position 39 holds index 32, whose default text names
        // Build Bot and Hot Bot.
        mainMessages[39].body = "TRY MAKING A COMBO WITH " + leftComboCardName.ToUpper() + " AND " + rightComboCardName.ToUpper() + ".";
        mainMessages[40].body = "FIND AND TAP " + leftComboCardName.ToUpper() + ".";
        mainMessages[41].body = "FIND AND TAP " + rightComboCardName.ToUpper() + ".";
    }

    // Display text for users deck selection
    public void ChangeBotStrings()
    {
        // Falls back to Hipster when no card is stored. It writes positions 20 and 22, which hold
        // indices 19 and 21 of the upgrade walkthrough.
        string card = KeychainPrefs.GetString(DataKeys.TUTORIAL_CARD, "Hipster");
        mainMessages[20].body = "FIND AND TAP THE BOT CALLED " + card + ".";
        mainMessages[22].body = "TAP HERE TO IMPROVE THE POWER OF " + card + "!";
    }

    // Special code that fires off before message update
    private void SpecialActions(int messageIndex)
    {
        // Runs on every ShowMessage and switches on the message index, so both copies of a
        // repeated index trigger it. Only the main track has setup actions.
        if (IsMainSequence())
        {
            if (messageIndex == 2 && currentTutorialSequence == TutorialSequence.Main)
            {
                nameInputObject.gameObject.SetActive(true);
                // Started by name so SpecialCloseActions can stop it with StopCoroutine(string),
                // which only stops coroutines started through the string overload.
                StartCoroutine("DelayKeyboardOpen");
            }
            else if (messageIndex == 7 && currentTutorialSequence == TutorialSequence.Main)
            {
                // Message 7 installs the starter deck and pulls button 0 at half the usual
                // distance; message 8 restores 2000.
                pullDistance = 1000;
                SetDeck(2);
                PullButton(0);
                returnButton = true;
                buttonToReturn = tutorialButtons[0];
            }
            else if (messageIndex == 8)
            {
                pullDistance = 2000;
            }
            else if (messageIndex == 14)
            {
                DialogueDisplayPanel.Instance.ShowSmallMessage("TAP HERE TO UPGRADE YOUR GAYBOTS.");
            }
            else if (messageIndex == 26 || 
                messageIndex == 27 || 
                messageIndex == 34)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
            else if (messageIndex == 35)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
                KeychainPrefs.SetInt("Rainbowbots_TutorialResearch_Stopped", 0);
            }
            else if (messageIndex == 47)
            {
                ProfileHUDPanel.Instance.Show();
            }
            else if (messageIndex == 43)
            {
                DialogueDisplayPanel.Instance.ShowSmallMessage("TAP HERE TO GO TO THE MAP.");
            }
            else if (messageIndex == 57)
            {
                // Showing index 57 adds another Hipster card to the player's collection.
                DeckEditor.AddCardToPlayerCollection("Hipster");
            }
        }
    }

    // Special code that fires off after message update
    private void SpecialCloseActions(int messageIndex)
    {
        // Runs from CloseMessage before Increment. In the main track every close is logged with
        // its index. The branches open panels, start the three tutorial games (indices 5, 6 and 47
        // for stages 0, 1 and 2), highlight cards and award currency. In the match track they set
        // the card to highlight and the combo step.
        if(IsMainSequence())
        {
            GameEvents.Instance.LogTutorialProgression(messageIndex, false);
            if (messageIndex == 2)
            {
                nameInputObject.gameObject.SetActive(false);
                StopCoroutine("DelayKeyboardOpen");
            }
            else if (messageIndex == 3)
            {
                ComboPowerSelectionPanel.Instance.Show();
            }
            else if (messageIndex == 4)
            {
                WorldSelectPanel.Instance.Hide();
                MainMenuPanel.Instance.Hide();
                UserAvatarSelectionPanel.Instance.Show();
            }
            else if (messageIndex == 5)
            {
                StartCoroutine(StartTutorialGame(0));
            }
            else if (messageIndex == 14)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
            else if (messageIndex == 16)
            {
                cardToSelect = "Hipster";
                UpgradePanel.Instance.HighlightCard("Hipster");
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED HIPSTER");
            }
            else if (messageIndex == 19)
            {
                // Reads the card stored under TUTORIAL_CARD, the same key ChangeBotStrings uses
                // for its message text.
                cardToSelect = KeychainPrefs.GetString(DataKeys.TUTORIAL_CARD);
                HighlightController.Instance.DestroyHighlight();
                UpgradePanel.Instance.HighlightCard(cardToSelect);
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
            }
            else if (messageIndex == 20)
            {
                HighlightController.Instance.DestroyHighlight();
                // Five free chips, granted each time index 20 closes.
                InventoryManager.Instance.AwardCurrency(CurrencyType.Chips, CurrencyAwardType.Free, 5);
                CardEnchantPanel.Instance.RefreshValues();
            }
            else if (messageIndex == 21)
            {
                // Clearing the track means Step shows nothing after Increment, so the walkthrough
                // pauses until a main entry point runs again.
                currentTutorialSequence = TutorialSequence.None;
            }
            else if (messageIndex == 22)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
            else if (messageIndex == 25)
            {
                cardToSelect = "Love Bot";
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
                ResearchSelectPanel.Instance.HighlightCard(cardToSelect);
            }
            else if (messageIndex == 26)
            {
                cardToSelect = "TV Bot";
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
                ResearchSelectPanel.Instance.HighlightCard(cardToSelect);
            }
            else if (messageIndex == 30)
            {
                HighlightController.Instance.DestroyHighlight();
            }
            else if (messageIndex == 29)
            {
                // Index 29 sits at positions 36 and 61. The TUTORIAL_BOLT_AWARDED key limits the
                // free bolt to one award across both copies and across launches.
                if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_BOLT_AWARDED))
                {
                    InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Free, 1);
                    KeychainPrefs.SetInt(DataKeys.TUTORIAL_BOLT_AWARDED, 1);
                    ComboResearchPanel.Instance.currencyDisplay.UpdateCounters();
                }
            }
            else if (messageIndex == 33)
            {
                cardToSelect = leftComboCardName;
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
                ResearchSelectPanel.Instance.HighlightCard(cardToSelect);
            }
            else if (messageIndex == 34)
            {
                cardToSelect = rightComboCardName;
                HighlightController.Instance.DestroyHighlight();
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
                ResearchSelectPanel.Instance.HighlightCard(cardToSelect);
            }
            else if (messageIndex == 35)
            {
                HighlightController.Instance.DestroyHighlight();
                // After a two second pause showing the research duration note, DelayNextMessage
                // calls MainSequence to show the message at the position Increment has by then
                // reached.
                StartCoroutine(DelayNextMessage(true, 2));
            }
            else if (messageIndex == 36)
            {
                currentTutorialSequence = TutorialSequence.None;
            }
            else if (messageIndex == 41)
            {
                cardToSelect = "Hipster";
                DialogueDisplayPanel.Instance.ShowSmallMessage("FIND AND TAP THE CARD NAMED " + cardToSelect.ToUpper());
                InGameDeckEditorPanel.Instance.HighlightCard(cardToSelect);
            }
            else if (messageIndex == 42)
            {
                HighlightController.Instance.DestroyHighlight();
            }
            else if (messageIndex == 6)
            {
                StartCoroutine(StartTutorialGame(1));
            }
            else if (messageIndex == 47)
            {
                StartCoroutine(StartTutorialGame(2));
            }
            else if (messageIndex == 43)
            {
                DialogueDisplayPanel.Instance.DoneViewingMessage();
            }
            else if (messageIndex == 50)
            {
                SetDeck(2);
                HighlightController.Instance.DestroyHighlight();
            }
            else if (messageIndex == 49)
            {
                // These keys unlock JumpToStore and JumpToResearch, which return early while their
                // keys are absent.
                KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_STORE, 0);
                KeychainPrefs.SetInt(DataKeys.TUTORIAL_SEQUENCE_RESEARCH, 0);
                BackButtonManager.Instance.OnBackButtonPressed(MainMenuPanel.Instance.QuitGame);
                currentTutorialSequence = TutorialSequence.None;
                MainMenuPanel.Instance.CheckTutorial();
            }
        }
        else if(IsMatchSequence())
        {
            // Single-card messages highlight one card in the hand. Combo messages 11, 14, 17 and
            // 20 also set comboCardStep for HighlightNextCard and AllowPlay.
            if (messageIndex == 2)
            {
                cardToSelect = "Rave";
                PlayerHandPanel.Instance.HighlightCard("Rave");
            }
            else if (messageIndex == 5)
            {
                cardToSelect = "Bath House";
                PlayerHandPanel.Instance.HighlightCard("Bath House");
            }
            else if (messageIndex == 8)
            {
                cardToSelect = "Truth Bomb";
                PlayerHandPanel.Instance.HighlightCard("Truth Bomb");
            }
            else if (messageIndex == 11)
            {
                cardToSelect = "Dance Bot";
                PlayerHandPanel.Instance.HighlightCard("Dance Bot");
                comboCardStep = 0;
            }
            else if (messageIndex == 14)
            {
                cardToSelect = "Hot Bot";
                PlayerHandPanel.Instance.HighlightCard("Hot Bot");
                comboCardStep = 1;
            }
            else if (messageIndex == 17)
            {
                cardToSelect = "Party Bot";
                PlayerHandPanel.Instance.HighlightCard("Party Bot");
                comboCardStep = 2;
            }
            else if (messageIndex == 20)
            {
                cardToSelect = "Love Bot";
                PlayerHandPanel.Instance.HighlightCard("Love Bot");
                comboCardStep = 3;
            }
        }
    }

    // Highlights the correct card for combos during battle
    public void HighlightNextCard()
    {
        // Picks the partner for the first card of the current scripted combo; e.g. step 0 pairs
        // Build Bot with the Dance Bot highlighted at message 11. Step 2 is Party Bot played
        // alone, so there is no partner and nothing is highlighted. Any other value re-highlights
        // whatever cardToSelect holds.
        if (comboCardStep == 0)
        {
            cardToSelect = "Build Bot";
        }
        else if (comboCardStep == 1)
        {
            cardToSelect = "Cool Bot";
        }
        else if (comboCardStep == 2)
        {
            return;
        }
        else if (comboCardStep == 3)
        {
            cardToSelect = "Smart Bot";
        }
        ComboInspectionPanel.Instance.HighlightCard(cardToSelect);
    }

    // Display next message after time
    public IEnumerator DelayNextMessage(bool showSmallMessage, float duration)
    {
        // With the flag set, the research panel is locked for the wait and unlocked afterwards;
        // the note text is fixed whichever combo is being researched. The method ends by calling
        // MainSequence on the singleton.
        if (showSmallMessage)
        {
            DialogueDisplayPanel.Instance.ShowSmallMessage("THIS COMBO TAKES 6 HOURS TO RESEARCH.");
            ComboResearchPanel.Instance.LockInteraction(true);
        }
        yield return new WaitForSeconds(duration);
        if (showSmallMessage)
        {
            ComboResearchPanel.Instance.LockInteraction(false);
            DialogueDisplayPanel.Instance.DoneViewingMessage();
        }
        Instance.MainSequence();
    }

    public void HighlightComboCard(GameObject card)
    {
    }

    // Enforce card placement during match
    public bool AllowPlay(GameCard leftCard, GameCard rightCard)
    {
        // Restrictions start only at match position 9, reached by closing index 11 at position 8,
        // the same close that sets comboCardStep 0. Steps 0, 1 and 3 need both slots filled. Step
        // 2 only refuses a play with both slots empty; e.g. Party Bot on the left with the right
        // slot null is allowed. Any other step value allows every play.
        if (!IsMatchSequence() || currentMatchStep < 9) return true;

        if (comboCardStep == 0)
        {
            if (leftCard == null || rightCard == null) return false;
        }
        else if (comboCardStep == 1)
        {
            if (leftCard == null || rightCard == null) return false;
        }
        else if (comboCardStep == 2)
        {
            if (leftCard == null && rightCard == null) return false;
        }
        else if (comboCardStep == 3)
        {
            if (leftCard == null || rightCard == null) return false;
        }
        return true;
    }
    
    // Start practice match
    public void PracticeMatch()
    {
        // Reuses the stage 2 tutorial game, which also marks the match script finished.
        StartCoroutine(StartTutorialGame(2));
    }
    
    // Show tutorial complete message
    public void ShowLastMessage()
    {
        DialogueDisplayPanel.Instance.ShowMessage("PRACTICE COMPLETED", "YOU HAVE NOW COMPLETED THE TUTORIAL MATCHES. GO SAVE THE GAYBOTS!", false);
    }

    // Jump functions
    public void JumpToResearch()
    {        
        // Bot strings are rewritten before the key check, so they change even when the jump is
        // refused. Position 27 holds index 22, the research intro.
        ChangeBotStrings();
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_RESEARCH)) return;
        SetComboCards();
        SkipToStep(27);
    }
    public void JumpToUpgrade()
    {
        // Position 15 holds index 11, the upgrade intro.
        ChangeBotStrings();
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_UPGRADE)) return;
        SkipToStep(15);
    }
    public void JumpToEditor()
    {
        // Position 23 holds index 57, the deck editor intro.
        ChangeBotStrings();
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_EDITOR)) return;
        SkipToStep(23);
    }
    public void JumpToStore()
    {
        // Position 11 holds index 52, the message after the store welcome at position 10.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_STORE)) return;
        SkipToStep(11);
    }
    public void JumpToArena()
    {
        // Needs the arena key that ArenaSequence writes on first entry. The step is reset to 0,
        // but ArenaSequence shows it only while the stored value is still 0.
        if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_ARENA)) return;
        currentArenaStep = 0;
        ArenaSequence();
    }

    // Update main sequence back to checkpoint
    public void MainSequenceCheckpoint()
    {
        // Position 9, holding index 49, is the only resume point. A saved step below it resets
        // currency, level, name, power type and avatar to defaults and restarts at 0, e.g. a saved
        // 5; a saved 40 resumes at 9.
        if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_FINISHED_KEY)) return;
        currentTutorialStep = KeychainPrefs.GetInt(DataKeys.TUTORIAL_CURRENT_STEP);
        if (currentTutorialStep < 9)
        {
            InventoryManager.Instance.SetupBaseCurrency();
            PlayerLevelManager.Instance.InitializePlayerLevel();
            KeychainPrefs.DeleteKey(DataKeys.USER_NAME_KEY);
            KeychainPrefs.DeleteKey(DataKeys.USER_POWERTYPE_KEY);
            KeychainPrefs.DeleteKey(DataKeys.USER_AVATARID_KEY);
            KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, GameConstants.defaultPlayerName);
            KeychainPrefs.SetInt(DataKeys.USER_POWERTYPE_KEY, 0);
            KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar);
            ProfileHUDPanel.Instance.SetupProfileHUD();
            SkipToStep(0);
        }
        else
        {
            SkipToStep(9);
        }
    }

    //This is used to make the keyboard open in an area that wont block users from showing the keyboard by pushing away the username input box
    private IEnumerator DelayKeyboardOpen()
    {
        // Re-checks the step after the wait so the field is not focused once the name prompt has
        // closed; a field that is already selected is left alone.
        yield return new WaitForSeconds(2.0f);
        if (!nameInput.selected && currentTutorialStep == 2)
        {
            nameInput.OnSelect(true);
        }
    }

    // Make small error message box appear
    private void ShowInvalidPopup()
    {
        // Cancels a pending delayed hide, which works because KillPopupDelayed is started by name,
        // then replays the tween from its start.
        StopCoroutine("KillPopupDelayed");
        smallPopupTween.ResetAsForward();
        smallPopupTween.Play(true);
    }

    private void DisablePopup()
    {
        StartCoroutine("KillPopupDelayed");
    }

    /// <summary>
    /// Plays the tween in reverse two seconds after DisablePopup starts it; ShowInvalidPopup can
    /// cancel it during that wait.
    /// </summary>
    private IEnumerator KillPopupDelayed()
    {
        yield return new WaitForSeconds(2);
        smallPopupTween.Play(false);
    }
}
