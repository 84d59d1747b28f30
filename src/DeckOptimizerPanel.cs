/*
 * Builds a suggested main deck from the cards in the main user deck and the player collection,
 * shows it in a card strip, and on confirmation saves it as the main deck with every other pooled
 * card moved to the collection. Show opens the panel behind a loading screen, then SetupPanel runs
 * SetupDeck, which stores GetOptimizedDeck's result in deckCards and works out leftoverCards from
 * the rest of the pool. ApplyNewDeck writes both of those lists, so SetupDeck must run before it.
 * After layout, only the outermost cards in the grid keep active edge colliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckOptimizerPanel : BasePanel
{
	private bool targetDeckHasCardLimit;

	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened panel.
	/// </summary>
	public static DeckOptimizerPanel Instance;

	public Transform deckInViewAnchor;

	public Transform deckHiddenAnchor;

	public Transform deckScreenTweenControl;

	public GameObject deckContainer;

	public CardAddControl deckAddControl;

	public UIGrid deckUIGrid;

	public UIDraggablePanel deckDraggablePanel;

	public UILabel deckCount;

	public float deckTweenTime = 1f;

	private string targetDeckName = "collection";

	private string viewingDeckName = "default";

	private UIGrid targetDeckGrid;

	private UIGrid viewingDeckGrid;

	private bool tweening;

	private bool quickSell;

	private Deck playerDeck;

	private Deck collectionDeck;

	/// <summary>
	/// The suggested deck; SetupDeck fills it and ApplyNewDeck saves it as the main deck.
	/// </summary>
	private List<CardInfo> deckCards;

	/// <summary>
	/// Pooled cards left out of deckCards; ApplyNewDeck saves them as the new collection.
	/// </summary>
	private List<CardInfo> leftoverCards;

	private void Awake()
	{
		Instance = this;
	}

	protected override void OnShow()
	{
	}

	protected override void OnHide()
	{
	}

	public void RefreshValues()
	{
		deckCount.text = "Dust stuff " + InventoryManager.Instance.GetCurrencyCount(CurrencyType.Chips);
	}

	public void SetupPanel()
	{
		targetDeckName = "PlayerCollection";
		viewingDeckName = GameConstants.MainUserDeckName;
		viewingDeckGrid = deckUIGrid;
		SetupDeck(deckAddControl);
		// Places the strip at the in-view anchor immediately, without a tween.
		deckScreenTweenControl.position = deckInViewAnchor.position;
		// Runs after the cards are added so the collider pass sees the final set of children.
		UpdateChildColliders();
	}

	public void Show(string name, string source)
	{
		StartCoroutine(ShowPanel(name, source));
	}

	private IEnumerator ShowPanel(string name, string source)
	{
		// The panel is filled only after 0.5 s under the loading screen, and the screen stays up
		// another 0.5 s after the grid is laid out.
		LoadScreenPanel.Instance.Show();
		yield return new WaitForSeconds(0.5f);
		base.Show(name, source);
		SetupPanel();
		deckUIGrid.Reposition();
		yield return new WaitForSeconds(0.5f);
		LoadScreenPanel.Instance.Hide();
	}

	/// <summary>
	/// The parameter hides the deckContainer field, so cards go to the control passed in. Leftovers
	/// are the pool minus one card per chosen card, matched on id and level rather than by
	/// reference. For example, a pool of A level 1, A level 1 and B level 2 with A level 1 chosen
	/// leaves A level 1 and B level 2.
	/// </summary>
	public void SetupDeck(CardAddControl deckContainer)
	{
		deckCards = new List<CardInfo>();
		leftoverCards = new List<CardInfo>();
		List<CardInfo> optimizedDeck = GetOptimizedDeck();
		foreach (CardInfo item in optimizedDeck)
		{
			deckContainer.AddCard(item, null, false);
		}
		deckCards = optimizedDeck;
		Deck deck = new Deck(GameConstants.MainUserDeckName);
		Deck collection = new Deck("PlayerCollection");
		if (deck != null)
		{
			for (int i = 0; i < deck.cardsInDeck.Count; i++)
			{
				leftoverCards.Add(deck.cardsInDeck[i]);
			}
		}
		if (collection != null)
		{
			for (int j = 0; j < collection.cardsInDeck.Count; j++)
			{
				leftoverCards.Add(collection.cardsInDeck[j]);
			}
		}
		foreach (CardInfo deckCard in deckCards)
		{
			int index = 0;
			bool found = false;
			for (int k = 0; k < leftoverCards.Count; k++)
			{
				if (leftoverCards[k].cardId.Equals(deckCard.cardId) && leftoverCards[k].cardLevel.Equals(deckCard.cardLevel))
				{
					index = k;
					found = true;
					break;
				}
			}
			if (found)
			{
				leftoverCards.Remove(leftoverCards[index]);
			}
		}
		// Positions are updated once, after every card has been added.
		deckContainer.UpdateCardPositions();
	}

	/// <summary>
	/// Each deck is loaded, emptied, refilled by card name, level and valThroughLevel, and saved
	/// before the next LoadDeck call. The panel then closes back to the deck editor.
	/// </summary>
	public void ApplyNewDeck()
	{
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		DeckEditor.EmptyDeck();
		foreach (CardInfo deckCard in deckCards)
		{
			DeckEditor.AddCardToDeck(deckCard.card.name, deckCard.cardLevel, deckCard.valThroughLevel, false);
		}
		DeckEditor.SaveDeckChanges();
		DeckEditor.LoadDeck("PlayerCollection");
		DeckEditor.EmptyDeck();
		foreach (CardInfo leftoverCard in leftoverCards)
		{
			DeckEditor.AddCardToDeck(leftoverCard.card.name, leftoverCard.cardLevel, leftoverCard.valThroughLevel, false);
		}
		DeckEditor.SaveDeckChanges();
		OnCloseClicked();
	}

	/// <summary>
	/// Greedy build. Normal cards go to pieces and FinalForm cards go to finalForms; other types
	/// are dropped. Three bubble sorts order final forms by value, pieces by level and combos by
	/// the value of their final form, all descending. Pairs of pieces for discovered combos are
	/// added first, then up to six final forms, then single pieces as filler.
	/// </summary>
	private List<CardInfo> GetOptimizedDeck()
	{
		List<CardInfo> optimizedDeck = new List<CardInfo>();
		List<CardInfo> pieces = new List<CardInfo>();
		List<CardInfo> finalForms = new List<CardInfo>();
		List<CardCombo> combos = ComboManager.Instance.GetDiscoveredComboList();
		Deck deck = new Deck(GameConstants.MainUserDeckName);
		Deck collection = new Deck("PlayerCollection");
		if (deck != null)
		{
			for (int i = 0; i < deck.cardsInDeck.Count; i++)
			{
				if (deck.cardsInDeck[i].cardType == CardType.Normal)
				{
					pieces.Add(deck.cardsInDeck[i]);
				}
				else if (deck.cardsInDeck[i].cardType == CardType.FinalForm)
				{
					finalForms.Add(deck.cardsInDeck[i]);
				}
			}
		}
		if (collection != null)
		{
			for (int j = 0; j < collection.cardsInDeck.Count; j++)
			{
				if (collection.cardsInDeck[j].cardType == CardType.Normal)
				{
					pieces.Add(collection.cardsInDeck[j]);
				}
				else if (collection.cardsInDeck[j].cardType == CardType.FinalForm)
				{
					finalForms.Add(collection.cardsInDeck[j]);
				}
			}
		}
		for (int k = 1; k < finalForms.Count; k++)
		{
			for (int l = 0; l < finalForms.Count - k; l++)
			{
				if (finalForms[l].getValue() < finalForms[l + 1].getValue())
				{
					CardInfo value = finalForms[l];
					finalForms[l] = finalForms[l + 1];
					finalForms[l + 1] = value;
				}
			}
		}
		for (int m = 1; m < pieces.Count; m++)
		{
			for (int n = 0; n < pieces.Count - m; n++)
			{
				if (pieces[n].cardLevel < pieces[n + 1].cardLevel)
				{
					CardInfo value = pieces[n];
					pieces[n] = pieces[n + 1];
					pieces[n + 1] = value;
				}
			}
		}
		for (int i = 1; i < combos.Count; i++)
		{
			for (int j = 0; j < combos.Count - i; j++)
			{
				if (CardContainer.Instance.GetCard(1, combos[j].cardF).getValue() < CardContainer.Instance.GetCard(1, combos[j + 1].cardF).getValue())
				{
					CardCombo value = combos[j];
					combos[j] = combos[j + 1];
					combos[j + 1] = value;
				}
			}
		}
		// These ids are not updated when pieces are removed, so a later combo can pass the check
		// and still find no card. It is then skipped by the null test.
		List<int> pieceIds = new List<int>();
		foreach (CardInfo item in pieces)
		{
			pieceIds.Add(item.cardId);
		}
		foreach (CardCombo combo in combos)
		{
			CardInfo finalForm = CardContainer.Instance.GetCard(1, combo.cardF);
			CardInfo leftPiece = CardContainer.Instance.GetCard(0, combo.cardL);
			CardInfo rightPiece = CardContainer.Instance.GetCard(0, combo.cardR);
			if (!pieceIds.Contains(leftPiece.cardId) || !pieceIds.Contains(rightPiece.cardId))
			{
				continue;
			}
			CardInfo leftCard = null;
			CardInfo rightCard = null;
			// Pieces are sorted by level, so the first matches are the highest-level copies. The
			// reference check makes a combo whose two halves share an id need two separate
			// entries.
			for (int i = 0; i < pieces.Count; i++)
			{
				if (pieces[i].cardId == leftPiece.cardId && leftCard == null)
				{
					leftCard = pieces[i];
				}
				if (pieces[i].cardId == rightPiece.cardId && rightCard == null && leftCard != pieces[i])
				{
					rightCard = pieces[i];
				}
			}
			// Pairs stop once the deck holds minDeckSize - 1 entries. The check comes before
			// adding two, so a deck at minDeckSize - 2 can still reach minDeckSize.
			if (rightCard == null || leftCard == null || optimizedDeck.Count >= GameConstants.minDeckSize - 1)
			{
				continue;
			}
			int copies = 0;
			for (int i = 0; i < optimizedDeck.Count; i++)
			{
				if (optimizedDeck[i].cardId == leftCard.cardId)
				{
					copies++;
				}
			}
			// Copies are counted by cardId here, but by card name in the final-form and filler
			// passes. Added cards leave pieces so a later combo cannot reuse them.
			if (copies < GameConstants.maxOfSingleCardInDeck)
			{
				optimizedDeck.Add(leftCard);
				pieces.Remove(leftCard);
			}
			copies = 0;
			for (int i = 0; i < optimizedDeck.Count; i++)
			{
				if (optimizedDeck[i].cardId == rightCard.cardId)
				{
					copies++;
				}
			}
			if (copies < GameConstants.maxOfSingleCardInDeck)
			{
				optimizedDeck.Add(rightCard);
				pieces.Remove(rightCard);
			}
		}
		int finalFormsAdded = 0;
		int f = 0;
		// Final forms are tried from highest value down, and at most six are added. One is added
		// only while the deck holds at most maxDeckSize entries.
		while (f < finalForms.Count && finalFormsAdded < 6)
		{
			if (optimizedDeck.Count < GameConstants.maxDeckSize + 1)
			{
				int copies = 0;
				for (int i = 0; i < optimizedDeck.Count; i++)
				{
					if (optimizedDeck[i].card.name == finalForms[f].card.name)
					{
						copies++;
					}
				}
				if (copies < GameConstants.maxOfSingleCardInDeck)
				{
					optimizedDeck.Add(finalForms[f]);
					finalFormsAdded++;
				}
			}
			f++;
		}
		// The filler adds pieces by level while the deck holds at most minDeckSize entries, up to
		// maxOfSingleCardInDeck copies per name.
		for (int p = 0; p < pieces.Count; p++)
		{
			if (optimizedDeck.Count < GameConstants.minDeckSize + 1)
			{
				int copies = 0;
				for (int i = 0; i < optimizedDeck.Count; i++)
				{
					if (optimizedDeck[i].card.name == pieces[p].card.name)
					{
						copies++;
					}
				}
				if (copies < GameConstants.maxOfSingleCardInDeck)
				{
					optimizedDeck.Add(pieces[p]);
				}
			}
		}
		return optimizedDeck;
	}

	public void SelectCard(GameCard card, GameObject cardObj)
	{
	}

	private void UpdateChildColliders()
	{
		deckUIGrid.Reposition();
		SetupUIGridChildren(deckUIGrid.transform);
	}

	/// <summary>
	/// With no children the loop does not run and the null check returns. Every card that stops
	/// being the leftmost or rightmost, and every card in between, has its colliders turned off.
	/// Ties in x fall to the else branch. A lone card gets (true, true); otherwise the leftmost
	/// gets (true, false) and the rightmost gets (false, true).
	/// </summary>
	private void SetupUIGridChildren(Transform grid)
	{
		Transform leftChild = null;
		Transform rightChild = null;
		if (grid.childCount != 0)
		{
			leftChild = grid.GetChild(0);
			rightChild = grid.GetChild(0);
		}
		for (int i = 0; i < grid.childCount; i++)
		{
			Transform child = grid.GetChild(i);
			if (child.localPosition.x < leftChild.localPosition.x)
			{
				CardEdgeColliderControl leftCC = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
				leftCC.SetCollidersActive(false, false);
				leftChild = child;
			}
			else if (child.localPosition.x > rightChild.localPosition.x)
			{
				CardEdgeColliderControl rightCC = rightChild.gameObject.GetComponent<CardEdgeColliderControl>();
				rightCC.SetCollidersActive(false, false);
				rightChild = child;
			}
			else
			{
				CardEdgeColliderControl otherCC = child.gameObject.GetComponent<CardEdgeColliderControl>();
				otherCC.SetCollidersActive(false, false);
			}
		}
		if (leftChild == null || rightChild == null)
		{
			return;
		}
		if (leftChild == rightChild)
		{
			CardEdgeColliderControl cc = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
			cc.SetCollidersActive(true, true);
			return;
		}
		CardEdgeColliderControl leftEdge = leftChild.gameObject.GetComponent<CardEdgeColliderControl>();
		leftEdge.SetCollidersActive(true, false);
		CardEdgeColliderControl rightEdge = rightChild.gameObject.GetComponent<CardEdgeColliderControl>();
		rightEdge.SetCollidersActive(false, true);
	}

	private void OnCloseClicked()
	{
		StartCoroutine(ClosePanel());
	}

	/// <summary>
	/// SetupDeck only adds to the control, so clearing it here stops a later show from stacking new
	/// cards on the old ones. Everything runs behind the loading screen with 0.25 s waits on each
	/// side.
	/// </summary>
	private IEnumerator ClosePanel()
	{
		LoadScreenPanel.Instance.Show();
		yield return new WaitForSeconds(0.25f);
		deckAddControl.ClearCards();
		InGameDeckEditorPanel.Instance.Show("Deck Editor", "Deck Optimizer");
		Hide();
		yield return new WaitForSeconds(0.25f);
		LoadScreenPanel.Instance.Hide();
	}
}
