/*
 * Drives a card-deck editor screen with two scrolling card rows: the player's main deck and the
 * full collection. Tapping a card moves it between the two. SwitchCardContainer updates the saved
 * decks through DeckEditor, and TransferDeckParent then animates the card object across. Only one
 * row's edit controls are active at a time. Four fields record that state: targetDeckName and
 * viewingDeckName, and the grids that go with them. SetupPanel, StartViewDeck, SwitchViewDeck and
 * SwitchViewCollection are the only methods that set those fields. Tutorial checks are spread
 * through the flow, and they hide or restore the back button and clear the tutorial sequence once
 * a card has moved.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameDeckEditorPanel : BasePanel
{
    #region Instance
    /// <summary>
    /// Set in Awake, so the most recently awakened panel is the one other code reaches.
    /// </summary>
    public static InGameDeckEditorPanel Instance;
    private void Awake()
    { Instance = this; }
    #endregion

    #region Vars
    [Header("Panel Anchors & Objects")]
    public Transform deckInViewAnchor;
    public Transform deckHiddenAnchor;
    /// <summary>
    /// The two CardAddControl fields each hold the card objects of one row. The matching UIGrid
    /// lays those cards out, and the matching UIDraggablePanel scrolls them.
    /// </summary>
    public Transform deckScreenTweenControl;

    public GameObject deckContainer;
    public GameObject collectionContainer;

    public CardAddControl deckAddControl;
    public CardAddControl collectionAddControl;

    public UIGrid deckUIGrid;
    public UIGrid collectionUIGrid;

    public UIDraggablePanel deckDraggablePanel;
    public UIDraggablePanel collectionDraggablePanel;

    public UILabel deckCount;
    public UILabel collectionCount;

    /// <summary>
    /// Screen bounds passed to the add controls each frame to decide which cards are visible.
    /// </summary>
    public Transform screenLeft;
    public Transform screenRight;

    /// <summary>
    /// Each entry's GameObject is switched on or off by SetDeckVisible, according to which row is
    /// being edited.
    /// </summary>
    public Transform[] deckEditDisplays;
    public Transform[] collectionEditDisplays;

    private bool targetDeckHasCardLimit = false;

    /// <summary>
    /// Deck a tapped card is moved into. It is always the opposite of viewingDeckName once one of
    /// the view methods has run.
    /// </summary>
    private string targetDeckName = "PlayerCollection";
    private UIGrid targetDeckGrid;

    /// <summary>
    /// Deck currently being edited, the one a tapped card is taken out of.
    /// </summary>
    private string viewingDeckName = "BaseUserDeck";
    private UIGrid viewingDeckGrid;

    [Header("Deck Edit Settings")]
    public UILabel sortDeckLabel;
    public UILabel sortCollectionLabel;

    public UILabel sortDeckDisplayLabel;
    public UILabel sortCollectionDisplayLabel;

    [Header("Tween Settings")]
    private bool tweening = false;

    public GameObject backButton;
    public GameObject sortButton;
    public GameObject optimizeButton;
    public GameObject deckTitle;
    public GameObject collectionTitle;

    public float deckTweenTime = 1f;
    #endregion
    #region FrameUpdates
    void Start()
    {

    }

    /// <summary>
    /// Runs every frame while shown and refreshes card visibility in both rows against the screen
    /// bounds. In the main tutorial sequence, while the collection is being viewed, it also keeps
    /// the dialogue hand pointer on the collection cards.
    /// </summary>
    void Update()
    {


        if (IsShowing() == false)
            return;

        deckAddControl.UpdateCardVisibility(screenLeft, screenRight);
        collectionAddControl.UpdateCardVisibility(screenLeft, screenRight);

        if (TutorialPanel.Instance.IsMainSequence())
        {

            if (viewingDeckName == "PlayerCollection")
            {
                DialogueDisplayPanel.Instance.UpdateHand(collectionAddControl, screenLeft, screenRight);
            }

        }
    }
    #endregion

    #region Panel
    /// <summary>
    /// The editor tutorial starts only when its sequence key exists and the edited key does not.
    /// Writing the edited key right away means it runs once. The back button stays hidden until
    /// TransferDeckParent re-enables it after the first card move.
    /// </summary>
    protected override void OnShow()
    {

        GameEvents.Instance.ScreenVisited("Deck Editor");

        if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_EDITOR))
        {

            if (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_EDITED))
            {

                KeychainPrefs.SetInt(DataKeys.TUTORIAL_EDITED, 0);
                TutorialPanel.Instance.JumpToEditor();

                backButton.SetActive(false);

            }

        }

        // The hardware back button closes the editor from the deck view. SwitchViewCollection and
        // SwitchViewDeck re-register it as the view changes.
        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);

        KeychainPrefs.DeleteKey("RAINBOWBOTS_CountOfNewCards");
    }

    protected override void OnHide()
    {
    }
    #endregion
    #region Input

    /// <summary>
    /// Fills both rows from the saved decks and starts in the deck view, with the collection as the
    /// destination. Each count label reads DeckEditor's current size right after the SetupDeck for
    /// that row.
    /// </summary>
    public void SetupPanel()
    {
        targetDeckName = "PlayerCollection";
        targetDeckGrid = collectionUIGrid;

        viewingDeckName = GameConstants.MainUserDeckName;
        viewingDeckGrid = deckUIGrid;

        SetupDeck(viewingDeckName, deckAddControl);
        deckCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();
        SetupDeck(targetDeckName, collectionAddControl);
        collectionCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();


        SetDeckVisible(true);

        UpdateChildColliders();

        StartViewDeck();
    }

    /// <summary>
    /// Activates the display objects of the side being edited, deactivates the other side's, and
    /// re-lays out both grids so the cards settle after objects change.
    /// </summary>
    private void SetDeckVisible(bool visible, bool animate = true)
    {
        Transform[] visibleDisplays = null;
        Transform[] nonVisibleDisplays = null;

        if (visible == true)
        {
            visibleDisplays = deckEditDisplays;
            nonVisibleDisplays = collectionEditDisplays;
        }
        else
        {
            visibleDisplays = collectionEditDisplays;
            nonVisibleDisplays = deckEditDisplays;
        }

        for (int i = 0; i < visibleDisplays.Length; i++)
        {
            visibleDisplays[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < nonVisibleDisplays.Length; i++)
        {
            nonVisibleDisplays[i].gameObject.SetActive(false);
        }
        deckUIGrid.Reposition();
        collectionUIGrid.Reposition();
    }

    private IEnumerator DelayedSetTweening(bool val, float T)
    {
        yield return new WaitForSeconds(T);
        tweening = val;
    }

    public void Show(string name, string source)
    {
        StartCoroutine(ShowPanel(name, source));
    }

    /// <summary>
    /// A loading screen covers the rebuild. Both rows are cleared first, then the panel is shown
    /// and filled after half a second, and the cover stays up for another half second while the
    /// grids reposition.
    /// </summary>
    IEnumerator ShowPanel(string name, string source)
    {
        LoadScreenPanel.Instance.Show();

        deckAddControl.ClearCards();
        collectionAddControl.ClearCards();

        yield return new WaitForSeconds(.5f);

        base.Show(name, source);

        SetupPanel();

        deckUIGrid.Reposition();
        collectionUIGrid.Reposition();


        yield return new WaitForSeconds(.5f);
        LoadScreenPanel.Instance.Hide();
    }

    /// <summary>
    /// Rebuilds one row from the saved deck: clears its cards, adds one card object per entry, then
    /// places them all.
    /// </summary>
    public void SetupDeck(string deckName, CardAddControl deckContainer)
    {
        deckContainer.ClearCards();

        Deck thisDeck = new Deck(deckName);

        if (thisDeck != null)
        {
            for (int i = 0; i < thisDeck.cardsInDeck.Count; i++)
            {
                deckContainer.AddCardNoDeckBadge(thisDeck.cardsInDeck[i], deckName);

            }
        }
        deckContainer.UpdateCardPositions();
    }

    public void HighlightCard(string cardName)
    {
        HighlightController.Instance.HighlightCard(collectionAddControl.transform, cardName);
    }

    /// <summary>
    /// Limits are checked before anything is written. Moving into the main deck is refused once the
    /// deck already holds maxOfSingleCardInDeck copies of that card. Moving out of the main deck is
    /// refused when it holds minDeckSize cards or fewer, so it never drops below the minimum.
    /// DeckEditor counts whichever deck was last loaded, which is why LoadDeck comes before each
    /// check and each label update.
    /// </summary>
    public void SwitchCardContainer(GameCard card, GameObject cardObj) // Start to Finish for card switch
    {

        if(targetDeckName != "PlayerCollection")
        {

            DeckEditor.LoadDeck(targetDeckName);

            if (DeckEditor.GetCountOfCardInCurrentDeck(card.cardName) >= GameConstants.maxOfSingleCardInDeck)
            {
                DialogueDisplayPanel.Instance.ShowMessage("LIMIT REACHED!",
                "YOUR DECK ALREADY CONTAINS " + GameConstants.maxOfSingleCardInDeck + " COPIES OF THIS CARD.", false);
                return;
            }
        }
        else
        {
            DeckEditor.LoadDeck(viewingDeckName);

            if (DeckEditor.GetCurrentlyLoadedDeckSize() <= GameConstants.minDeckSize)
            {
                DialogueDisplayPanel.Instance.ShowMessage("DECK SIZE",
                "YOUR DECK MUST CONTAIN AT LEAST " + GameConstants.minDeckSize + " CARDS.", false);
                return;
            }

        }

        // The card is added to the destination and saved first, then removed from the source and
        // saved. Each deck is reloaded afterwards so its count label shows the stored size.
        DeckEditor.LoadDeck(targetDeckName);
        DeckEditor.AddCardToDeck(card.cardName, card.level, card.GetCardInfo().valThroughLevel, true);
        DeckEditor.SaveDeckChanges();

        DeckEditor.LoadDeck(targetDeckName);
        if (targetDeckName == "PlayerCollection")
        {
            collectionCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();
        }
        else
        {
            deckCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();
        }

        DeckEditor.LoadDeck(viewingDeckName);
        DeckEditor.RemoveCardFromDeck(card.cardName, card.level, card.GetCardInfo().valThroughLevel);
        DeckEditor.SaveDeckChanges();

        DeckEditor.LoadDeck(viewingDeckName);
        if (viewingDeckName == "PlayerCollection")
        {
            collectionCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();
        }
        else
        {
            deckCount.text = DeckEditor.GetCurrentlyLoadedDeckSize().ToString();
        }

        StartCoroutine(TransferDeckParent(card, cardObj.transform));

    }

    /// <summary>
    /// Button messages are disabled so the card can't be tapped again while it moves. The
    /// destination panel and add control come from the side being viewed, and a deck add or remove
    /// event is raised.
    /// </summary>
    IEnumerator TransferDeckParent(GameCard card, Transform target)
    {
        UIDragPanelContents contents = target.gameObject.GetComponent<UIDragPanelContents>();
        UIButtonMessage msg = target.gameObject.GetComponent<UIButtonMessage>();
        CardAddControl addControl = null;

        msg.enabled = false;

        UIDraggablePanel panel = null;

        if (viewingDeckName == "PlayerCollection") // Moving from collection to deck
        {
            GameEvents.Instance.CardAddedToDeck();
            panel = deckDraggablePanel;
            addControl = deckAddControl;
        }
        else                                                     // Moving from deck to collection
        {
            GameEvents.Instance.CardRemovedFromDeck();
            panel = collectionDraggablePanel;
            addControl = collectionAddControl;
        }

        // The card slides 2.15 units down when it leaves the main deck and up when it leaves the
        // collection, over one second.
        StartCoroutine(TweenTransformToPos(target, viewingDeckName == GameConstants.MainUserDeckName ? target.position - (Vector3.up * 2.15f) : target.position + (Vector3.up * 2.15f), 1));

        yield return new WaitForSeconds(0.5f);

        // Halfway through the slide the card leaves the grid and its scroll panel, so the source
        // grid can close the gap while the card is still moving.
        target.parent = this.transform;
        contents.draggablePanel = null;
        viewingDeckGrid.Reposition();

        // With 0.5 plus 0.51 seconds the wait ends just after the one-second tween. The animated
        // object is then destroyed and a fresh card is built in the destination row.
        yield return new WaitForSeconds(0.51f);

        Destroy(target.gameObject);
        addControl.AddCard(card.GetCardInfo(), null, false);

        UpdateChildColliders();

        // Completing a move in the main tutorial ends the tutorial sequence and restores the back
        // button hidden in OnShow.
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.currentTutorialSequence = TutorialSequence.None;
            InGameDeckEditorPanel.Instance.backButton.SetActive(true);

        }
    }

    /// <summary>
    /// Grids are repositioned before their children are scanned, because edge selection reads each
    /// card's local x.
    /// </summary>
    void UpdateChildColliders()
    {
        deckUIGrid.Reposition();
        SetupUIGridChildren(deckUIGrid.transform);
        collectionUIGrid.Reposition();
        SetupUIGridChildren(collectionUIGrid.transform);
    }

    /// <summary>
    /// Gives edge colliders only to the outermost cards of a row. The leftmost card gets the first
    /// flag, the rightmost the second, and a lone card gets both; every other card has both off. An
    /// empty grid is left unchanged. Example with cards at x 0, -100, 100: the card at 0 starts as
    /// both extremes. At -100 it loses the left role and its colliders are switched off. At 100 the
    /// right role moves on, so -100 ends with (true,false) and 100 with (false,true).
    /// </summary>
    void SetupUIGridChildren(Transform grid)
    {
        Transform leftMostChild = null;
        Transform rightMostChild = null;
        
        if (grid.childCount != 0)
        {
            leftMostChild = grid.GetChild(0);
            rightMostChild = grid.GetChild(0);
        }

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform child = grid.transform.GetChild(i);

            // A card that becomes the new extreme skips the disable step. The card it replaces has
            // its colliders switched off instead.
            if (child.localPosition.x < leftMostChild.localPosition.x)
            {
                CardEdgeColliderControl leftCC = leftMostChild.gameObject.GetComponent<CardEdgeColliderControl>();
                leftCC.SetCollidersActive(false, false);
                leftMostChild = child;
                continue;
            }

            if (child.localPosition.x > rightMostChild.localPosition.x)
            {
                CardEdgeColliderControl rightCC = rightMostChild.gameObject.GetComponent<CardEdgeColliderControl>();
                rightCC.SetCollidersActive(false, false);
                rightMostChild = child;
                continue;
            }

            CardEdgeColliderControl otherCC = child.gameObject.GetComponent<CardEdgeColliderControl>();
            otherCC.SetCollidersActive(false, false);

        }

        if (leftMostChild != null && rightMostChild != null)
        {
            if (leftMostChild == rightMostChild)
            {
                CardEdgeColliderControl cc = leftMostChild.gameObject.GetComponent<CardEdgeColliderControl>();
                cc.SetCollidersActive(true, true);
                return;
            }

            CardEdgeColliderControl leftCC = leftMostChild.gameObject.GetComponent<CardEdgeColliderControl>();
            leftCC.SetCollidersActive(true, false);

            CardEdgeColliderControl rightCC = rightMostChild.gameObject.GetComponent<CardEdgeColliderControl>();
            rightCC.SetCollidersActive(false, true);
        }
    }

    public void ReloadPanel()
    {
        OnCloseClicked();
        Show("Deck Editor", "Main Menu");
    }


    /// <summary>
    /// Plays the close sound, drops all card objects from both rows and returns to the main menu.
    /// </summary>
    void OnCloseClicked()
    {
        SoundManager.GetInstance.PlaySoundFromResources(
        GameConstants.xSoundPath,
        SoundManager.SoundType.GUISounds,
        1.0f,
        1.0f);

        deckAddControl.ClearCards();
        collectionAddControl.ClearCards();

        MainMenuPanel.Instance.Show();
        Hide();
    }

    /// <summary>
    /// Switches to editing the collection, so tapped cards go into the main deck. Back now returns
    /// to the deck view instead of closing the editor.
    /// </summary>
    void SwitchViewCollection()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            TutorialPanel.Instance.CloseMessage();
        }

        targetDeckHasCardLimit = true;

        targetDeckName = GameConstants.MainUserDeckName;
        targetDeckGrid = deckUIGrid;

        viewingDeckName = "PlayerCollection";
        viewingDeckGrid = collectionUIGrid;

        SetDeckVisible(false);

        BackButtonManager.Instance.OnBackButtonPressed(SwitchViewDeck);
    }

    /// <summary>
    /// Returns to the deck view and makes back close the editor again.
    /// </summary>
    void SwitchViewDeck()
    {
        targetDeckHasCardLimit = false;

        targetDeckName = "PlayerCollection";
        targetDeckGrid = collectionUIGrid;

        viewingDeckName = GameConstants.MainUserDeckName;
        viewingDeckGrid = deckUIGrid;

        SetDeckVisible(true);

        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
    }

    /// <summary>
    /// Same state as SwitchViewDeck without touching the back button, for the first setup.
    /// </summary>
    void StartViewDeck()
    {
        targetDeckHasCardLimit = false;

        targetDeckName = "PlayerCollection";
        targetDeckGrid = collectionUIGrid;

        viewingDeckName = GameConstants.MainUserDeckName;
        viewingDeckGrid = deckUIGrid;

        SetDeckVisible(true);
    }

    #endregion
    #region Sorting

    /// <summary>
    /// The label text is the sort state and cycles A-Z, ATTACK, DEFENSE, LEVEL, RARITY, then back
    /// to A-Z. Each press applies the next sort and stores its name. Text outside that cycle sorts
    /// nothing but still updates the display label. The whole toggle is ignored during the main
    /// tutorial.
    /// </summary>
    public void SortDeckToggle()
    {
        if(!TutorialPanel.Instance.IsMainSequence())
        {
            if (sortDeckLabel.text == "A-Z")
            {
                deckAddControl.Sort(CardAddControl.SortType.Atk, false);
                sortDeckLabel.text = "ATTACK";
            }
            else if (sortDeckLabel.text == "ATTACK")
            {
                deckAddControl.Sort(CardAddControl.SortType.Def, false);
                sortDeckLabel.text = "DEFENSE";
            }
            else if (sortDeckLabel.text == "DEFENSE")
            {
                deckAddControl.Sort(CardAddControl.SortType.Level, false);
                sortDeckLabel.text = "LEVEL";
            }
            else if (sortDeckLabel.text == "LEVEL")
            {
                deckAddControl.Sort(CardAddControl.SortType.Rarity, false);
                sortDeckLabel.text = "RARITY";
            }
            else if (sortDeckLabel.text == "RARITY")
            {
                deckAddControl.Sort(CardAddControl.SortType.Alphabetical, true);
                sortDeckLabel.text = "A-Z";
            }

            sortDeckDisplayLabel.text = "SORT " + sortDeckLabel.text;
        } 
    }

    /// <summary>
    /// Collection counterpart of SortDeckToggle with the same five-step cycle, available during the
    /// tutorial too.
    /// </summary>
    public void SortCollectionToggle()
    {
        if(sortCollectionLabel.text == "A-Z")
        {
            collectionAddControl.Sort(CardAddControl.SortType.Atk, false);
            sortCollectionLabel.text = "ATTACK";
        } else if(sortCollectionLabel.text == "ATTACK")
        {
            collectionAddControl.Sort(CardAddControl.SortType.Def, false);
            sortCollectionLabel.text = "DEFENSE";
        } else if (sortCollectionLabel.text == "DEFENSE")
        {
            collectionAddControl.Sort(CardAddControl.SortType.Level, false);
            sortCollectionLabel.text = "LEVEL";
        } else if (sortCollectionLabel.text == "LEVEL")
        {
            collectionAddControl.Sort(CardAddControl.SortType.Rarity, false);
            sortCollectionLabel.text = "RARITY";
        } else if (sortCollectionLabel.text == "RARITY")
        {
            collectionAddControl.Sort(CardAddControl.SortType.Alphabetical, true);
            sortCollectionLabel.text = "A-Z";
        }

        sortCollectionDisplayLabel.text = "SORT " + sortCollectionLabel.text;
    }

    #endregion
    #region DeckAnimations

    /// <summary>
    /// Moves the transform in a straight line over the given seconds. Progress is the elapsed
    /// fraction: with time 1 and 0.25 seconds elapsed, T = 1 - 0.75/1 = 0.25. The final assignment
    /// snaps to the target, since the last frame can end short of it. A time of zero skips the loop
    /// and snaps at once.
    /// </summary>
    private IEnumerator TweenTransformToPos(Transform trans, Vector3 target, float time)
    {
        float tweenStartTime = Time.time;

        Vector3 startPos = trans.position;

        while (tweenStartTime + time > Time.time)
        {
            float T = 1f - ((tweenStartTime + time - Time.time) / time);
            trans.position = Vector3.Lerp(startPos, target, T);
            yield return null;
        }

        trans.position = target;

    }

    #endregion
    #region Optimizer

    /// <summary>
    /// Opens the optimizer panel straight away, without the loading screen.
    /// </summary>
    public void OptimizeDeck()
    {
        DeckOptimizerPanel.Instance.Show("Optimizer", "DeckEditor");
    }

    /// <summary>
    /// Covers the optimizer opening with the loading screen for half a second on each side.
    /// </summary>
    private IEnumerator OpenOptimizer()
    {
        LoadScreenPanel.Instance.Show();
        

        yield return new WaitForSeconds(0.5f);

        DeckOptimizerPanel.Instance.Show("Optimizer", "DeckEditor");


        yield return new WaitForSeconds(0.5f);
        LoadScreenPanel.Instance.Hide();

    }
    #endregion

}
