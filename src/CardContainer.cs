using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The card database and the cards the player has discovered.
/// The cards are read from StreamingAssets/Cards.json: combo pieces first, then final forms; a card's id is its
/// place among the cards of its type. Art comes from Resources: Art/Cards/NAME, the RoboPhobe form of a final form
/// from Art/Cards/RoboPhobes/NAME. The discovered cards are kept in the file DiscoveredCards of persistentDataPath.
/// Lives across scenes: the cloud restore of the splash screen writes to it.
/// </summary>
public class CardContainer : MonoBehaviour
{
	public static CardContainer Instance;

	private List<CardInfo> cards = new List<CardInfo>();
	private DiscoveredCards discoveredCards;

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		int[] nextId = new int[2];
		foreach (CardData data in StorageConstants.DeserializeObjectFromStore<List<CardData>>(Application.streamingAssetsPath + "/Cards.json"))
		{
			CardInfo info = new CardInfo();
			info.card = data;
			info.cardType = data.cardType;
			info.cardId = nextId[(int)data.cardType]++;
			info.cardTex = Resources.Load("Art/Cards/" + data.name) as Texture2D;
			cards.Add(info);
		}

		discoveredCards = StorageConstants.DeserializeObjectFromPersistentStore<DiscoveredCards>(DiscoveredPath());
		if (discoveredCards == null)
		{
			discoveredCards = new DiscoveredCards();
		}
	}

	string DiscoveredPath()
	{
		return Application.persistentDataPath + "/DiscoveredCards";
	}

	//A copy of the template at the base level, so callers may change it
	CardInfo Copy(CardInfo template)
	{
		CardInfo copy = new CardInfo();
		copy.card = template.card.Copy();
		copy.cardId = template.cardId;
		copy.cardType = template.cardType;
		copy.cardTex = template.cardTex;
		return copy;
	}

	//A copy of the card, null if there is no card of that name
	public CardInfo GetCard(string cardName)
	{
		CardInfo found = cards.Find(c => c.card.name == cardName);
		return found != null ? Copy(found) : null;
	}

	//cardType 0 = combo piece, 1 = final form
	public CardInfo GetCard(int cardType, int cardId)
	{
		CardInfo found = cards.Find(c => (int)c.cardType == cardType && c.cardId == cardId);
		return found != null ? Copy(found) : null;
	}

	//Every card: combo pieces by id, then final forms by id
	public CardInfo[] GetAllCards()
	{
		return cards.ConvertAll(Copy).ToArray();
	}

	//The RoboPhobe form of a final form
	public Texture2D GetAlternateTexture(int cardId)
	{
		CardInfo found = cards.Find(c => c.cardType == CardType.FinalForm && c.cardId == cardId);
		return found != null ? Resources.Load("Art/Cards/RoboPhobes/" + found.card.name) as Texture2D : null;
	}

	public void CardDiscovered(string cardName, bool discovered)
	{
		bool was;
		if (discoveredCards.discovered.TryGetValue(cardName, out was) && was == discovered)
		{
			return;
		}
		discoveredCards.discovered[cardName] = discovered;
		Save();
	}

	public bool isDiscovered(string cardName)
	{
		bool discovered;
		return discoveredCards.discovered.TryGetValue(cardName, out discovered) && discovered;
	}

	public int GetTotalDiscoveredCardsCount()
	{
		return cards.FindAll(c => isDiscovered(c.card.name)).Count;
	}

	public int GetTotalCardsCount()
	{
		return cards.Count;
	}

	//Only the cards of that shipped deck are discovered (a starter deck given by the tutorial)
	public void ResetDiscoveredCardsDict(string deckName)
	{
		RawDeck deck = StorageConstants.DeserializeObjectFromStore<RawDeck>(Application.streamingAssetsPath + StorageConstants.relativePathDecks + deckName);
		discoveredCards = new DiscoveredCards();
		foreach (RawDeckCard card in deck.cardsInDeck)
		{
			discoveredCards.discovered[card.cardName] = true;
		}
		Save();
	}

	public DiscoveredCards SaveableDiscoveredDictionary
	{
		get { return discoveredCards; }
	}

	//Cloud restore
	public void OverwriteDiscoveredDictionary(DiscoveredCards discovered)
	{
		discoveredCards = discovered;
		Save();
	}

	void Save()
	{
		StorageConstants.SerializeAndStoreObject(discoveredCards, DiscoveredPath());
	}
}
