/*
 * Runs the card upgrade screen: it lays out the main deck and the collection as one list of cards
 * and sends a tapped card either to the inspection panel or, in quick sell mode, straight to
 * salvage. It also animates each salvaged card and the chips it earns. ShowPanel covers the
 * rebuild with a load screen while SetupPanel refills the cards from both decks. Deck changes go
 * through DeckEditor: a deck is loaded before each edit and saved afterwards. canSelect lets one
 * card be handled at a time, and displayedChips is what the counter shows while chips are still
 * flying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UpgradePanel : BasePanel
{
    public static UpgradePanel Instance;

    public Transform deckInViewAnchor;
    public Transform deckScreenTweenControl;
    public GameObject deckContainer;
    public CardAddControl deckAddControl;

    public UIGrid deckUIGrid;
    public UIGrid collectionUIGrid;

    public UIDraggablePanel deckDraggablePanel;
    public UIDraggablePanel collectionDraggablePanel;

    public UILabel deckCount;
    private UIGrid targetDeckGrid;
    private UIGrid viewingDeckGrid;

    public float deckTweenTime = 1.0f;
    string targetDeckName = "collection";
    string viewingDeckName = "default";

    const string COLLECTION_DECKNAME = "PlayerCollection";

    private bool tweening = false;

    /// <summary>
    /// When true, SelectCard salvages a card instead of opening it; OnCloseClicked sets it back to
    /// false.
    /// </summary>
    private bool quickSell = false;

    public UILabel toggleLabel;
    public UILabel SortLabel;
    public UILabel SortDisplayLabel;

    public Transform screenLeft;
    public Transform screenRight;

    private Deck playerDeck;
    private Deck collectionDeck;

    public ToggleButton quickSellToggle;
    public GameObject xButton;
    public GameObject quickSellButton;
    public GameObject sortButton;


    //chips
    public GameObject chipParticle;
    public Transform chipDestination;

    private ParticleSystem currentEffect;

    /// <summary>
    /// The chip count shown on deckCount: RefreshValues sets it from the inventory, and the chip
    /// animation raises it step by step, so the label can lag behind the real count.
    /// </summary>
    private int displayedChips = 0;

    public TweenScale throbChipTween;

    /// <summary>
    /// Cleared by SelectCard; set again by DelayReEnableCardSelect, by OnShow, or directly when a
    /// salvage is refused.
    /// </summary>
    private bool canSelect = true;

    void Awake()
    {
        Instance = this; //singleton

    }

    protected override void OnShow()
    {
        canSelect = true;
        GameEvents.Instance.ScreenVisited("Upgrader");
        EnableButtons(true);
        CheckTutorial();
        RefreshValues();
        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
    }

    protected override void OnHide()
    {
    }

    /// <summary>
    /// Does nothing while hidden; each frame it updates card visibility for the area between
    /// screenLeft and screenRight, and in the main tutorial it updates the dialogue hand against
    /// the same bounds.
    /// </summary>
    void Update()
    {
        if (!IsShowing())
        {
            return;
        }
        deckAddControl.UpdateCardVisibility(screenLeft, screenRight);
        if(TutorialPanel.Instance.IsMainSequence()){
            DialogueDisplayPanel.Instance.UpdateHand(deckAddControl, screenLeft, screenRight);
        }

    }

    void CheckTutorial()
    {
        // Runs once, because it needs the editor tutorial key without the upgrade key and then
        // writes the upgrade key; the tutorial jumps to its upgrade step with the panel buttons
        // hidden.
        if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_EDITOR) && !KeychainPrefs.HasKey(DataKeys.TUTORIAL_UPGRADED))
        {
            KeychainPrefs.SetInt(DataKeys.TUTORIAL_UPGRADED, 0);
            TutorialPanel.Instance.JumpToUpgrade();
            EnableButtons(false);

        }
    }

    public void EnableButtons(bool turnOn)
    {
        xButton.SetActive(turnOn);
        sortButton.SetActive(turnOn);
        quickSellButton.SetActive(turnOn);
    }

    public void RefreshValues()
    {
        displayedChips = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips);
        deckCount.text = displayedChips.ToString();
    }

    /// <summary>
    /// Rebuilds the list from both decks, snaps the deck view into place and sets the edge
    /// colliders; SetupDeck leaves the list sorted alphabetically, and that sort is replaced here
    /// so both the order and the label start at DECK.
    /// </summary>
    public void SetupPanel()
    {
        targetDeckName = COLLECTION_DECKNAME;
        targetDeckGrid = collectionUIGrid;
        viewingDeckName = GameConstants.MainUserDeckName;
        viewingDeckGrid = deckUIGrid;

        SetupDeck(deckAddControl);

        deckCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips).ToString();
        deckScreenTweenControl.position = deckInViewAnchor.position;


        UpdateChildColliders();

        deckAddControl.Sort(CardAddControl.SortType.Deck, true);
        SortLabel.text = "DECK";
        SortDisplayLabel.text = "SORT " + SortLabel.text;
        PlayerPrefs.DeleteKey("RAINBOWBOTS_CountOfNewCards");
    }

    public void AddCardForTutorial()
    {
        // Uses the same condition as CheckTutorial; ShowPanel calls this before SetupPanel, so the
        // card is already saved in the collection when SetupDeck reads it, and once
        // TUTORIAL_UPGRADED exists it is not added again.
        if (KeychainPrefs.HasKey(DataKeys.TUTORIAL_SEQUENCE_EDITOR) && (!KeychainPrefs.HasKey(DataKeys.TUTORIAL_UPGRADED)))
        {
            DeckEditor.LoadDeck(COLLECTION_DECKNAME);//loads the collection deck
            DeckEditor.AddCardToDeck("Hipster", 1, 0, false);
            DeckEditor.SaveDeckChanges();//adds the card to the collection
        }
    }

    /// <summary>
    /// Tries several child name patterns in turn and highlights only the first match; if none
    /// matches, nothing happens.
    /// </summary>
    public void HighlightCard(string cardName)
    {
       if (deckAddControl.transform.Find("0 " + COLLECTION_DECKNAME + " " + cardName) != null)
        {
            HighlightController.Instance.HighlightCard(deckAddControl.transform,"0 " + COLLECTION_DECKNAME + " " + cardName);
        }
        else if (deckAddControl.transform.Find("1 " + COLLECTION_DECKNAME + " " + cardName) != null)
        {
            HighlightController.Instance.HighlightCard(deckAddControl.transform, "1 " + COLLECTION_DECKNAME + " " + cardName);
        }
        else if (deckAddControl.transform.Find("0 1 " + COLLECTION_DECKNAME + " " + cardName) != null)
        {
            HighlightController.Instance.HighlightCard(deckAddControl.transform, "0 1 " + COLLECTION_DECKNAME + " " + cardName);
        }
        else if (deckAddControl.transform.Find(COLLECTION_DECKNAME + " " + cardName) != null)
        {
            HighlightController.Instance.HighlightCard(deckAddControl.transform, COLLECTION_DECKNAME + " " + cardName);
        }
        else if (deckAddControl.transform.Find("BaseUserDeck " + cardName) != null)
        {
            HighlightController.Instance.HighlightCard(deckAddControl.transform, "BaseUserDeck " + cardName);
        }
       
    }


    public void Show(string name, string source)
    {
        StartCoroutine(ShowPanel(name, source));
    }

    /// <summary>
    /// Order: load screen on, tutorial card added, cards rebuilt; after 0.5 s the panel is shown
    /// and the deck grid repositioned, and after another 0.5 s the load screen is hidden.
    /// </summary>
    private IEnumerator ShowPanel(string name, string source)
    {
        LoadScreenPanel.Instance.Show();
        AddCardForTutorial();
        SetupPanel();

        yield return new WaitForSeconds(.5f);

        base.Show(name, source);

        deckUIGrid.Reposition();

        yield return new WaitForSeconds(.5f);

        LoadScreenPanel.Instance.Hide();

    }


    //load default (current) deck
    public void SetupDeck(CardAddControl deckContainer)
    {
        // Old cards are cleared first so reopening does not duplicate them; main deck cards are
        // added before collection cards, each with its own deck name.
        deckContainer.ClearCards();

        playerDeck = new Deck(GameConstants.MainUserDeckName);
        collectionDeck = new Deck(COLLECTION_DECKNAME);

        if (playerDeck != null)
        {
            for (int i = 0; i < playerDeck.cardsInDeck.Count; i++)
            {
                deckContainer.AddCard(playerDeck.cardsInDeck[i], GameConstants.MainUserDeckName, false);
            }
        }
        if(collectionDeck != null)
        {
            for(int i = 0; i < collectionDeck.cardsInDeck.Count; i++)
            {
                deckContainer.AddCard(collectionDeck.cardsInDeck[i], COLLECTION_DECKNAME, false);
            }
        }

        deckContainer.UpdateCardPositions();
        deckAddControl.Sort(CardAddControl.SortType.Alphabetical, true);
    }

    /// <summary>
    /// Waits the given time, 0.75 s by default, before SelectCard may act again.
    /// </summary>
    public IEnumerator DelayReEnableCardSelect(float wait = 0.75f)
    {
        yield return new WaitForSeconds(wait);
        canSelect = true;
    }

    public void SelectCard(GameCard card, GameObject cardObj)
    {
        if (!canSelect)
        {
            Debug.LogError(" card select still disabled");
            return;
        }
        // Stays blocked until DoneWithCard or SalvageCard starts DelayReEnableCardSelect; a tap
        // while blocked only logs an error.
        canSelect = false;

        if (quickSell)
        {
            SalvageCard(card, cardObj, card.GetContainingDeck());
        }
        else
        {
            CardEnchantPanel.Instance.InspectCard(card, cardObj, card.GetContainingDeck());
        }
    }

    /// <summary>
    /// Loads each deck in turn and adds up the card's count; DeckEditor is left with the collection
    /// loaded.
    /// </summary>
    public int GetTotalCardQuantity(string cardname)
    {
        int quantity = 0;
        DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
        quantity += DeckEditor.GetCountOfCardInCurrentDeck(cardname);
        DeckEditor.LoadDeck(COLLECTION_DECKNAME);
        quantity += DeckEditor.GetCountOfCardInCurrentDeck(cardname);
        return quantity;
    }

    /// <summary>
    /// Removes the copy at the card's current level and adds one at level + 1, so a level 2 card is
    /// stored as level 3; the deck is saved only after the card object has been set up again.
    /// </summary>
    public void LevelUpCard(GameCard gameCard, string deckName)
    {
        DeckEditor.LoadDeck(deckName);
        DeckEditor.RemoveCardFromDeck(gameCard.cardName, gameCard.level, gameCard.GetCardInfo().valThroughLevel);
        DeckEditor.AddCardToDeck(gameCard.cardName, gameCard.level + 1, gameCard.GetCardInfo().valThroughLevel, false);
        gameCard.SetupCard(gameCard.GetCardInfo());
        gameCard.setContainingDeck(deckName);
        DeckEditor.SaveDeckChanges();
    }

    public bool RemoveCardFromCollection(string name)
    {
        return true;
    }

    public void UpdateCardQuantity(string name, int num)
    {
    }

    public void SalvageCard(GameCard card, GameObject cardObj, string removefromDeckString)
    {
        // Only the main deck has a minimum: if it holds minDeckSize cards or fewer, the sale is
        // refused with a message, and selection is re-enabled at once because no delayed re-enable
        // was started. Collection cards skip this check.
        if (removefromDeckString.Equals(GameConstants.MainUserDeckName))
        {
            //attempting to remove from main user deck
            DeckEditor.LoadDeck(removefromDeckString);
            if(DeckEditor.GetCurrentlyLoadedDeckSize() <= GameConstants.minDeckSize)
            {
                DialogueDisplayPanel.Instance.ShowMessage("DECK SIZE", "YOUR DECK MUST CONTAIN AT LEAST "+GameConstants.minDeckSize+" CARDS.", false);
                canSelect = true;
                return;
            }
            
        }
        StartCoroutine(DelayReEnableCardSelect());
        int value = card.getSellValue();
        // The chip count is read before the award, so the animation counts up from the old total.
        int currentChipCount = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips);

        InventoryManager.Instance.AwardCurrency(CurrencyType.Chips, CurrencyAwardType.Earned, value);
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.salvageSoundPath, SoundManager.SoundType.GUISounds, 1, 1);

        DeckEditor.LoadDeck(removefromDeckString);
        DeckEditor.RemoveCardFromDeck(card.cardName, card.level, card.GetCardInfo().valThroughLevel);
        DeckEditor.SaveDeckChanges();
        DeckEditor.LoadDeck(removefromDeckString);

        // Both run side by side: the chips fly to the counter while the card slides away and is
        // destroyed.
        StartCoroutine(ChipsExplosion(cardObj.transform.position, value, currentChipCount));
        StartCoroutine(TransferDeckParent(card, cardObj.transform));
    }

    /// <summary>
    /// Slides the card 2.15 units down when viewing the main deck, and up otherwise, over 1 s.
    /// Halfway through it is reparented to this panel so the grid Reposition closes the gap. After
    /// a further 0.51 s, just past the end of the slide, the card's first child is destroyed and
    /// the edge colliders are reset.
    /// </summary>
    private IEnumerator TransferDeckParent(GameCard card, Transform target)
    {
        UIDragPanelContents contents = target.gameObject.GetComponent<UIDragPanelContents>();
        UIButtonMessage msg = target.gameObject.GetComponent<UIButtonMessage>();
        CardAddControl addControl = null;
        msg.enabled = false;
        UIDraggablePanel panel = null;
        if (viewingDeckName == COLLECTION_DECKNAME)
        {
            panel = deckDraggablePanel;
        }
        else
        {
            panel = collectionDraggablePanel;
        }
        StartCoroutine(
            TweenTransformToPos(target,
                                viewingDeckName == GameConstants.MainUserDeckName ? target.position - Vector3.up * 2.15f : target.position + Vector3.up * 2.15f,
                                1.0f));
        yield return new WaitForSeconds(0.5f);
        target.parent = this.transform;
        contents.draggablePanel = null;

        viewingDeckGrid.Reposition();

        yield return new WaitForSeconds(0.51f);

        InGameCardContainer.Instance.DestroyCard(target.transform.GetChild(0).gameObject);

        UpdateChildColliders();
    }

    private void UpdateChildColliders()
    {
        deckUIGrid.Reposition();
        SetupUIGridChildren(deckUIGrid.transform);
    }

    /// <summary>
    /// Only the outermost cards keep edge colliders: the loop tracks the leftmost and rightmost
    /// children by local x and turns off colliders on every other card and on any card that loses
    /// its outer spot. The leftmost card then gets its left collider and the rightmost its right; a
    /// single card gets both.
    /// </summary>
    private void SetupUIGridChildren(Transform grid)
    {
        Transform leftest = null;
        Transform rightest = null;

        if (grid.childCount != 0)
        {
            leftest = grid.GetChild(0);
            rightest = grid.GetChild(0);
        }

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform child = grid.transform.GetChild(i);
            if (child.localPosition.x < leftest.localPosition.x)
            {
                CardEdgeColliderControl childTwoColliders = leftest.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(false, false);
                leftest = child;
            }
            else if (child.localPosition.x > rightest.localPosition.x)
            {
                CardEdgeColliderControl childTwoColliders = rightest.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(false, false);
                rightest = child;
            }
            else
            {
                CardEdgeColliderControl childTwoColliders = child.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(false, false);
            }
        }

        if (leftest != null && rightest != null)
        {
            if (leftest == rightest)
            {
                CardEdgeColliderControl childTwoColliders = leftest.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(true, true);
            }
            else
            {
                CardEdgeColliderControl childTwoColliders = leftest.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(true, false);
                childTwoColliders = rightest.gameObject.GetComponent<CardEdgeColliderControl>();
                childTwoColliders.SetCollidersActive(false, true);
            }
        }
    }




    /// <summary>
    /// Quick sell is switched off so reopening does not start in quick sell mode; the cards are
    /// cleared and the garage panel is shown.
    /// </summary>
    public void OnCloseClicked()
    {
        SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1, 1);
        quickSellToggle.Toggle(false);
        quickSell = false;
        deckAddControl.ClearCards();
        GaragePanel.Instance.Show();
        Hide();
    }

    /// <summary>
    /// Uses the label text as its state and cycles A-Z, DECK, ATTACK, DEFENSE, LEVEL, RARITY and
    /// back to A-Z; it does nothing in the main tutorial. Text outside this cycle sorts nothing but
    /// is still copied into the display label.
    /// </summary>
    public void SortToggle()
    {
        if (TutorialPanel.Instance.IsMainSequence())
        {
            return;
        }

        if (SortLabel.text == "A-Z")
        {
            deckAddControl.Sort(CardAddControl.SortType.Deck, true);
            SortLabel.text = "DECK";
            
        }
        else if (SortLabel.text == "DECK")
        {
            deckAddControl.Sort(CardAddControl.SortType.Atk, false);
            SortLabel.text = "ATTACK";
        }
        else if (SortLabel.text == "ATTACK")
        {
            deckAddControl.Sort(CardAddControl.SortType.Def, false);
            SortLabel.text = "DEFENSE";
        }
        else if (SortLabel.text == "DEFENSE")
        {
            deckAddControl.Sort(CardAddControl.SortType.Level, false);
            SortLabel.text = "LEVEL";
        }
        else if (SortLabel.text == "LEVEL")
        {
            deckAddControl.Sort(CardAddControl.SortType.Rarity, false);
            SortLabel.text = "RARITY";
        }
        else if (SortLabel.text == "RARITY")
        {
            deckAddControl.Sort(CardAddControl.SortType.Alphabetical, false);
            SortLabel.text = "A-Z";
        }


        SortDisplayLabel.text = "SORT " + SortLabel.text;

    }

    public void ToggleClicked()
    {
        // The toggle's result sets the mode; turning it on shows a warning, and turning it off
        // shows nothing.
        if(quickSellToggle.Toggle()){
            quickSell = true;
            DialogueDisplayPanel.Instance.ShowMessage("CAREFUL!", "QUICK SELL IS NOW ACTIVE, TOUCHING A CARD IS GOING TO DESTROY IT.", false);

        }
        else{
            quickSell = false;
        }
    }

    /// <summary>
    /// At most 10 chips fly, however many are earned; they burst out in random directions 0.1 s
    /// apart, then each flies to the counter and adds one 0.55 s after it leaves. The rest is added
    /// at the end: for 25 chips that is 10 single steps and then 15 at once, so the label rises by
    /// 25.
    /// </summary>
    IEnumerator ChipsExplosion(Vector3 origin, int chipcount, int startChipInv)
    {
        GameObject[] particle = new GameObject[11];
        int flyingChips = chipcount;

        if (flyingChips > 10)
        {
            flyingChips = 10;

        }
        
        for(int i = 0; i < flyingChips; i++)
        {
            particle[i] = Instantiate(chipParticle, origin - Vector3.forward * 1.5f, Quaternion.identity) as GameObject;
            particle[i].transform.parent = this.transform;
            particle[i].GetComponent<UITexture>().depth = 45;
            Vector3 explPos = particle[i].transform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0);
            StartCoroutine(TweenTransformToPos(particle[i].transform, explPos, 0.3f));
            
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < flyingChips; i++)
        {
            StartCoroutine(TweenTransformToPos(particle[i].transform, chipDestination.transform.position, 0.6f, true));
            StartCoroutine (IncrementAndThrob(startChipInv));
            startChipInv++;
            yield return new WaitForSeconds(Random.Range(0.21f, 0.3f));

        }

        yield return new WaitForSeconds(0.9f);

        // Adds the chips that had no flying particle; this is zero when 10 or fewer were earned.
        displayedChips += chipcount - flyingChips;
        deckCount.text = displayedChips.ToString();
        throbChipTween.transform.localScale = Vector3.one;

        yield break;
    }

    /// <summary>
    /// One step of the counter: waits until the 0.6 s chip flight is nearly over, adds one, then
    /// scales the counter up and back down over 0.15 s.
    /// </summary>
    IEnumerator IncrementAndThrob(int startChipInv)
    {
        yield return new WaitForSeconds(0.55f);

        displayedChips++;
        deckCount.text = displayedChips.ToString();

        throbChipTween.Play(forward: true);

        yield return new WaitForSeconds(0.15f);

        throbChipTween.Play(forward: false);
    }

    /// <summary>
    /// Moves linearly with T = elapsed / time, so for time 0.6 with 0.15 s elapsed T is 0.25; after
    /// the loop the position snaps exactly to target and, if asked, the object is destroyed.
    /// </summary>
    IEnumerator TweenTransformToPos(Transform trans, Vector3 target, float time, bool destroyAfterMove = false)
    {
        float tweenStartTime = Time.time;
        Vector3 startPos = trans.position;

        while (tweenStartTime + time > Time.time)
        {
            float T = 1.0f - (((tweenStartTime + time) - Time.time) / time);
            trans.position = Vector3.Lerp(startPos, target, T);
            yield return null;
        }
        trans.position = target;
        if (destroyAfterMove)
        {
            Destroy(trans.gameObject);
        }
        yield break;
    }
}
