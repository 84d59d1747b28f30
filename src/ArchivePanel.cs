/*
 * Drives the card archive screen, which lists every card in the game and shows the undiscovered
 * ones as hidden. Show starts a coroutine that covers the screen with the loading panel, shows the
 * panel, then fills the deck grid through SetupPanel and SetupDeck before uncovering the screen.
 * After filling, only the leftmost and rightmost cards in the grid keep their outer edge colliders
 * active. Selecting a card opens the enchant inspector for discovered cards and a message
 * otherwise. The sort button steps the list through a fixed cycle of sort orders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArchivePanel : BasePanel
{
	/// <summary>
	/// Set in both Awake and OnShow, so other panels reach the most recently shown archive through
	/// it.
	/// </summary>
	public static ArchivePanel Instance;
	public Transform deckInViewAnchor;
	public Transform deckHiddenAnchor;
	public Transform deckScreenTweenControl;
	
	public GameObject deckContainer;
	
	public CardAddControl deckAddControl;
	public CardAddControl collectionAddControl;
	public UIGrid deckUIGrid;
	public UIGrid collectionUIGrid;
	public UIDraggablePanel deckDraggablePanel;
	public UIDraggablePanel collectionDraggablePanel;
	
	public UILabel deckCount;
	private bool targetDeckHasCardLimit;
	
	private UIGrid targetDeckGrid;
	private UIGrid viewingDeckGrid;
	
	/// <summary>
	/// Deck names assigned to targetDeckName and viewingDeckName when the panel is set up.
	/// </summary>
	private const string COLLECTION_DECKNAME = "PlayerCollection";
	private const string MAIN_USER_DECKNAME = "BaseUserDeck";
	
	private string targetDeckName = "collection";
	private string viewingDeckName = "default";
	private bool tweening;
	public UILabel SortDisplayLabel;
	public UILabel SortLabel;
	
	private Deck playerDeck;
	private Deck collectionDeck;
	
	public float deckTweenTime = 1f;
	
	public Transform screenLeft;
	public Transform screenRight;
	
	public Transform targetTrans;
	
	private void Awake()
	{
		Instance = this;
	}
	
	protected override void OnShow()
	{
		Instance = this;
		
		GameEvents.Instance.ScreenVisited("Archive");
		
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
	}

	protected override void OnHide()
	{
	}
	
	public void RefreshValues() {
	}
	
	/// <summary>
	/// Sets the collection grid as the target and the user deck grid as the viewed deck, then fills
	/// deckAddControl. Snaps the deck screen to its in-view anchor and refreshes the edge
	/// colliders.
	/// </summary>
	public void SetupPanel()
	{
		targetDeckName = COLLECTION_DECKNAME;
		targetDeckGrid = collectionUIGrid;
		
		viewingDeckName = MAIN_USER_DECKNAME;
		viewingDeckGrid = deckUIGrid;
		
		SetupDeck(deckAddControl);
		
		deckScreenTweenControl.position = deckInViewAnchor.position;
		
		// Must run after SetupDeck, because the collider pass reads the positions of the grid
		// children that SetupDeck just created.
		UpdateChildColliders();
		
	}
	
	private void Update() {
		// Runs every frame, so card visibility follows scrolling between the screenLeft and
		// screenRight bounds.
		deckAddControl.UpdateCardVisibility(screenLeft, screenRight);
		if (targetTrans != null) {
			Debug.LogError (deckAddControl.IsVisible(targetTrans, screenLeft, screenRight));
		}
	}
	
	public void Show(string name, string source) {
		StartCoroutine(ShowPanel(name, source));
	}
	
	/// <summary>
	/// The loading panel covers about 1.1 seconds in total. It waits 0.1s, then shows and fills the
	/// panel. It waits 0.5s before repositioning the grid, and another 0.5s before the cover is
	/// hidden.
	/// </summary>
	private IEnumerator ShowPanel(string name, string source) {
		LoadScreenPanel.Instance.Show();
		
		yield return new WaitForSeconds(0.1f);
		base.Show(name, source);
		SetupPanel();
		
		yield return new WaitForSeconds(0.5f);
		deckUIGrid.Reposition();
		
		yield return new WaitForSeconds(0.5f);
		
		LoadScreenPanel.Instance.Hide();
	}
	
	/// <summary>
	/// The parameter shadows the deckContainer field, so the cards go into whichever CardAddControl
	/// is passed in. Discovered cards are added face up and the others as hidden entries, in the
	/// order GetAllCards returns. Positions are laid out once, after all cards are added.
	/// </summary>
	public void SetupDeck(CardAddControl deckContainer) {
		deckContainer.ClearCards();
		
		CardInfo[] deck = CardContainer.Instance.GetAllCards();
		
		for (int i = 0; i < deck.Length; i++)
		{
			if (CardContainer.Instance.isDiscovered(deck[i].card.name)) {
				deckContainer.AddCard(deck[i], null, false);
			} else {
				deckContainer.AddHiddenCard(deck[i], null);
			}
		}
		
		deckContainer.UpdateCardPositions();
	}
	
	public void SelectCard(GameCard card, GameObject cardObj) {
		if (CardContainer.Instance.isDiscovered(card.cardName)) {
			CardEnchantPanel.Instance.InspectArchiveCard(card, cardObj);
		} else {
			DialogueDisplayPanel.Instance.ShowMessage("UNKNOWN CARD", "YOU HAVE NOT DISCOVERED THIS CARD YET.", false);
		}
	}
	
	public bool RemoveCardFromCollection(string name) {
		return true;
	}
	
	/// <summary>
	/// Reposition runs first so that the local x positions the collider pass compares are the
	/// grid's laid-out ones.
	/// </summary>
	private void UpdateChildColliders() {
		deckUIGrid.Reposition();
		SetupUIGridChildren(deckUIGrid.transform);
	}
	
	/// <summary>
	/// Finds the children with the smallest and largest local x. Every other child, and every child
	/// displaced as an extreme, has both colliders turned off. Example with x = 0, -100, 100: child
	/// 0 starts as both extremes and is switched off in the else branch. Child 1 becomes the left
	/// extreme and child 2 the right. The final block then turns child 1's left collider and child
	/// 2's right collider back on.
	/// </summary>
	private void SetupUIGridChildren(Transform grid) {
		Transform leftChild = null;
		Transform rightChild = null;
		// With no children the loop does not run, both stay null, and the final block is skipped.
		if (grid.childCount != 0) {
			leftChild = grid.GetChild(0);
			rightChild = grid.GetChild(0);
		}
		for (int i = 0; i < grid.transform.childCount; i++) {
			Transform child = grid.transform.GetChild(i);
			if (child.localPosition.x < leftChild.localPosition.x) {
				CardEdgeColliderControl leftCC = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
				leftCC.SetCollidersActive(false, false);
				leftChild = child;
			} else if (child.localPosition.x > rightChild.localPosition.x) {
				CardEdgeColliderControl rightCC = rightChild.gameObject.GetComponent<CardEdgeColliderControl>();
				rightCC.SetCollidersActive(false, false);
				rightChild = child;
			}  else {
				CardEdgeColliderControl otherCC = child.gameObject.GetComponent<CardEdgeColliderControl>();
				otherCC.SetCollidersActive(false, false);
			}
		}
		
		if (leftChild != null && rightChild != null) {
			// A single child is both extremes, so it gets both edge colliders.
			if (leftChild == rightChild) {
				CardEdgeColliderControl cc = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
				cc.SetCollidersActive(true, true);
			} else {
				CardEdgeColliderControl leftCC = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
				leftCC.SetCollidersActive(true, false);
				
				CardEdgeColliderControl rightCC = rightChild.gameObject.GetComponent<CardEdgeColliderControl>();
				rightCC.SetCollidersActive(false, true);
			}
		}
	}
	
	/// <summary>
	/// The cards are cleared before returning to the main menu, so the next Show rebuilds the list
	/// from scratch.
	/// </summary>
	private void OnCloseClicked() {
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		deckAddControl.ClearCards();
		
		MainMenuPanel.Instance.Show();
		Hide();
	}
	
	// pressed the SORT button
	public void SortToggle()
	{
		// The cycle is A-Z, DECK, ATTACK, DEFENSE, LEVEL, RARITY, then back to A-Z. The current
		// label names the order in effect, and each press applies the next one. Only the DECK step
		// passes true to Sort. If the label holds any other text, nothing is sorted and the label
		// stays as it is.
		if(SortLabel.text == "A-Z")
		{
			deckAddControl.Sort(CardAddControl.SortType.Deck, true);
			SortLabel.text = "DECK";
		}
		else if(SortLabel.text == "DECK")
		{
			deckAddControl.Sort(CardAddControl.SortType.Atk, false);
			SortLabel.text = "ATTACK";
		}
		else if(SortLabel.text == "ATTACK")
		{
			deckAddControl.Sort(CardAddControl.SortType.Def, false);
			SortLabel.text = "DEFENSE";
		}
		else if(SortLabel.text == "DEFENSE")
		{
			deckAddControl.Sort(CardAddControl.SortType.Level, false);
			SortLabel.text = "LEVEL";
		}
		else if(SortLabel.text == "LEVEL")
		{
			deckAddControl.Sort(CardAddControl.SortType.Rarity, false);
			SortLabel.text = "RARITY";
		}
		else if(SortLabel.text == "RARITY")
		{
			deckAddControl.Sort(CardAddControl.SortType.Alphabetical, false);
			SortLabel.text = "A-Z";
		}
		
		// Runs on every press, including when no branch matched.
		SortDisplayLabel.text = "SORT " + SortLabel.text;
	}
	
	private IEnumerator TweenTransformToPos(Transform trans, Vector3 target, float time) {
		float t = Time.time;
		Vector3 start = trans.position;
 
     	while (t + time > Time.time)
     	{

			float T = 1f - (t + time - Time.time) / time;

         	trans.position = Vector3.Lerp(start, target, T);
         
         	yield return null;
     	}
 
     	trans.position = target;
	}

}
