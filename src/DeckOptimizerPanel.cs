using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckOptimizerPanel : BasePanel
{
	private bool targetDeckHasCardLimit;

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

	private List<CardInfo> deckCards;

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
		deckScreenTweenControl.position = deckInViewAnchor.position;
		UpdateChildColliders();
	}

	public void Show(string name, string source)
	{
		StartCoroutine(ShowPanel(name, source));
	}

	private IEnumerator ShowPanel(string name, string source)
	{
		LoadScreenPanel.Instance.Show();
		yield return new WaitForSeconds(0.5f);
		base.Show(name, source);
		SetupPanel();
		deckUIGrid.Reposition();
		yield return new WaitForSeconds(0.5f);
		LoadScreenPanel.Instance.Hide();
	}

	public void SetupDeck(CardAddControl deckContainer)
	{
		deckCards = new List<CardInfo>();
		leftoverCards = new List<CardInfo>();
		List<CardInfo> list = new List<CardInfo>();
		list = GetOptimizedDeck();
		foreach (CardInfo item in list)
		{
			deckContainer.AddCard(item, null, false);
		}
		deckCards = list;
		Deck deck = new Deck(GameConstants.MainUserDeckName);
		Deck deck2 = new Deck("PlayerCollection");
		if (deck != null)
		{
			for (int i = 0; i < deck.cardsInDeck.Count; i++)
			{
				leftoverCards.Add(deck.cardsInDeck[i]);
			}
		}
		if (deck2 != null)
		{
			for (int j = 0; j < deck2.cardsInDeck.Count; j++)
			{
				leftoverCards.Add(deck2.cardsInDeck[j]);
			}
		}
		foreach (CardInfo deckCard in deckCards)
		{
			int index = 0;
			bool flag = false;
			for (int k = 0; k < leftoverCards.Count; k++)
			{
				if (leftoverCards[k].cardId.Equals(deckCard.cardId) && leftoverCards[k].cardLevel.Equals(deckCard.cardLevel))
				{
					index = k;
					flag = true;
					break;
				}
			}
			if (flag)
			{
				leftoverCards.Remove(leftoverCards[index]);
			}
		}
		deckContainer.UpdateCardPositions();
	}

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

	private List<CardInfo> GetOptimizedDeck()
	{
		List<CardInfo> list = new List<CardInfo>();
		List<CardInfo> list2 = new List<CardInfo>();
		List<CardInfo> list3 = new List<CardInfo>();
		List<CardCombo> list4 = new List<CardCombo>();
		list4 = ComboManager.Instance.GetDiscoveredComboList();
		Deck deck = new Deck(GameConstants.MainUserDeckName);
		Deck deck2 = new Deck("PlayerCollection");
		if (deck != null)
		{
			for (int i = 0; i < deck.cardsInDeck.Count; i++)
			{
				if (deck.cardsInDeck[i].cardType == CardType.Normal)
				{
					list2.Add(deck.cardsInDeck[i]);
				}
				else if (deck.cardsInDeck[i].cardType == CardType.FinalForm)
				{
					list3.Add(deck.cardsInDeck[i]);
				}
			}
		}
		if (deck2 != null)
		{
			for (int j = 0; j < deck2.cardsInDeck.Count; j++)
			{
				if (deck2.cardsInDeck[j].cardType == CardType.Normal)
				{
					list2.Add(deck2.cardsInDeck[j]);
				}
				else if (deck2.cardsInDeck[j].cardType == CardType.FinalForm)
				{
					list3.Add(deck2.cardsInDeck[j]);
				}
			}
		}
		for (int k = 1; k < list3.Count; k++)
		{
			for (int l = 0; l < list3.Count - k; l++)
			{
				if (list3[l].getValue() < list3[l + 1].getValue())
				{
					CardInfo value = list3[l];
					list3[l] = list3[l + 1];
					list3[l + 1] = value;
				}
			}
		}
		for (int m = 1; m < list2.Count; m++)
		{
			for (int n = 0; n < list2.Count - m; n++)
			{
				if (list2[n].cardLevel < list2[n + 1].cardLevel)
				{
					CardInfo value2 = list2[n];
					list2[n] = list2[n + 1];
					list2[n + 1] = value2;
				}
			}
		}
		for (int num = 1; num < list4.Count; num++)
		{
			for (int num2 = 0; num2 < list4.Count - num; num2++)
			{
				if (CardContainer.Instance.GetCard(1, list4[num2].cardF).getValue() < CardContainer.Instance.GetCard(1, list4[num2 + 1].cardF).getValue())
				{
					CardCombo value3 = list4[num2];
					list4[num2] = list4[num2 + 1];
					list4[num2 + 1] = value3;
				}
			}
		}
		List<int> list5 = new List<int>();
		foreach (CardInfo item in list2)
		{
			list5.Add(item.cardId);
		}
		foreach (CardCombo item2 in list4)
		{
			CardInfo card = CardContainer.Instance.GetCard(1, item2.cardF);
			CardInfo card2 = CardContainer.Instance.GetCard(0, item2.cardL);
			CardInfo card3 = CardContainer.Instance.GetCard(0, item2.cardR);
			if (!list5.Contains(card2.cardId) || !list5.Contains(card3.cardId))
			{
				continue;
			}
			CardInfo cardInfo = null;
			CardInfo cardInfo2 = null;
			for (int num3 = 0; num3 < list2.Count; num3++)
			{
				if (list2[num3].cardId == card2.cardId && cardInfo == null)
				{
					cardInfo = list2[num3];
				}
				if (list2[num3].cardId == card3.cardId && cardInfo2 == null && cardInfo != list2[num3])
				{
					cardInfo2 = list2[num3];
				}
			}
			if (!(cardInfo2 != null) || !(cardInfo != null) || list.Count >= GameConstants.minDeckSize - 1)
			{
				continue;
			}
			int num4 = 0;
			for (int num5 = 0; num5 < list.Count; num5++)
			{
				if (list[num5].cardId == cardInfo.cardId)
				{
					num4++;
				}
			}
			if (num4 < 3)
			{
				list.Add(cardInfo);
				list2.Remove(cardInfo);
			}
			num4 = 0;
			for (int num6 = 0; num6 < list.Count; num6++)
			{
				if (list[num6].cardId == cardInfo2.cardId)
				{
					num4++;
				}
			}
			if (num4 < 3)
			{
				list.Add(cardInfo2);
				list2.Remove(cardInfo2);
			}
		}
		int num7 = 0;
		int num8 = 0;
		while (num8 < list3.Count && num7 < 6)
		{
			if (list.Count < GameConstants.maxDeckSize + 1)
			{
				int num9 = 0;
				for (int num10 = 0; num10 < list.Count; num10++)
				{
					if (list[num10].card.name == list3[num8].card.name)
					{
						num9++;
					}
				}
				if (num9 < 3)
				{
					list.Add(list3[num8]);
					num7++;
				}
			}
			num8++;
		}
		for (int num11 = 0; num11 < list2.Count; num11++)
		{
			if (list.Count < GameConstants.minDeckSize + 1)
			{
				int num12 = 0;
				for (int num13 = 0; num13 < list.Count; num13++)
				{
					if (list[num13].card.name == list2[num11].card.name)
					{
						num12++;
					}
				}
				if (num12 < 3)
				{
					list.Add(list2[num11]);
				}
			}
		}
		return list;
	}

	public void SelectCard(GameCard card, GameObject cardObj)
	{
	}

	private void UpdateChildColliders()
	{
		deckUIGrid.Reposition();
		SetupUIGridChildren(deckUIGrid.transform);
	}

	private void SetupUIGridChildren(Transform grid)
	{
		Transform transform = null;
		Transform transform2 = null;
		if (grid.childCount != 0)
		{
			transform = grid.GetChild(0);
			transform2 = grid.GetChild(0);
		}
		for (int i = 0; i < grid.childCount; i++)
		{
			Transform child = grid.GetChild(i);
			if (child.localPosition.x < transform.localPosition.x)
			{
				CardEdgeColliderControl component = transform.gameObject.GetComponent<CardEdgeColliderControl>();
				component.SetCollidersActive(false, false);
				transform = child;
			}
			else if (child.localPosition.x > transform2.localPosition.x)
			{
				CardEdgeColliderControl component2 = transform2.gameObject.GetComponent<CardEdgeColliderControl>();
				component2.SetCollidersActive(false, false);
				transform2 = child;
			}
			else
			{
				CardEdgeColliderControl component3 = child.gameObject.GetComponent<CardEdgeColliderControl>();
				component3.SetCollidersActive(false, false);
			}
		}
		if (!(transform != null) || !(transform2 != null))
		{
			return;
		}
		if (transform == transform2)
		{
			CardEdgeColliderControl component4 = transform.gameObject.GetComponent<CardEdgeColliderControl>();
			component4.SetCollidersActive(true, true);
			return;
		}
		CardEdgeColliderControl component5 = transform.gameObject.GetComponent<CardEdgeColliderControl>();
		component5.SetCollidersActive(true, false);
		CardEdgeColliderControl component6 = transform2.gameObject.GetComponent<CardEdgeColliderControl>();
		component6.SetCollidersActive(false, true);
	}

	private void OnCloseClicked()
	{
		StartCoroutine(ClosePanel());
	}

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
