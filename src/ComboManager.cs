using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combo table and the player's research.
/// The table (StreamingAssets/Combos.json) gives, for two combo pieces (card ids, in either order, the same card
/// twice allowed), the final form they make (cardF, a final form's card id).
/// The player's combos (file UserCombos of persistentDataPath): a pair tried in research is kept with cardF -1
/// (researching; a pair that makes no combo stays so), a known combo with its final form's id. Known is also
/// researching.
/// Lives across scenes: the cloud restore of the splash screen writes to it.
/// </summary>
public class ComboManager : MonoBehaviour
{
	public static ComboManager Instance;

	private List<CardCombo> combos;
	private UserComboList userComboList;

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		combos = StorageConstants.DeserializeObjectFromStore<List<CardCombo>>(Application.streamingAssetsPath + "/Combos.json");
		userComboList = StorageConstants.DeserializeObjectFromPersistentStore<UserComboList>(UserCombosPath());
		if (userComboList == null)
		{
			userComboList = new UserComboList();
		}
	}

	string UserCombosPath()
	{
		return Application.persistentDataPath + "/UserCombos";
	}

	static CardCombo Find(List<CardCombo> list, int idA, int idB)
	{
		return list.Find(c => (c.cardL == idA && c.cardR == idB) || (c.cardL == idB && c.cardR == idA));
	}

	//The id of a combo piece, -1 for a final form or an unknown name
	static int PieceId(string cardName)
	{
		CardInfo card = CardContainer.Instance.GetCard(cardName);
		return card != null && card.cardType == CardType.Normal ? card.cardId : -1;
	}

	public bool ComboExists(int idA, int idB)
	{
		return Find(combos, idA, idB) != null;
	}

	public bool ComboExists(string cardA, string cardB)
	{
		return ComboExists(PieceId(cardA), PieceId(cardB));
	}

	public bool ComboKnown(int idA, int idB)
	{
		CardCombo combo = Find(userComboList.userCombos, idA, idB);
		return combo != null && combo.cardF >= 0;
	}

	public bool ComboKnown(string cardA, string cardB)
	{
		return ComboKnown(PieceId(cardA), PieceId(cardB));
	}

	public bool ComboResearching(string cardA, string cardB)
	{
		return Find(userComboList.userCombos, PieceId(cardA), PieceId(cardB)) != null;
	}

	public void SetComboResearching(int idA, int idB)
	{
		if (Find(userComboList.userCombos, idA, idB) == null)
		{
			CardCombo combo = new CardCombo();
			combo.cardL = idA;
			combo.cardR = idB;
			combo.cardF = -1;
			userComboList.userCombos.Add(combo);
			SaveUserComboList();
		}
	}

	public void SetComboResearching(string cardA, string cardB)
	{
		SetComboResearching(PieceId(cardA), PieceId(cardB));
	}

	public void SetComboKnown(int idA, int idB)
	{
		SetComboResearching(idA, idB);
		Find(userComboList.userCombos, idA, idB).cardF = Find(combos, idA, idB).cardF;
		SaveUserComboList();
	}

	public void SetComboKnown(string cardA, string cardB)
	{
		SetComboKnown(PieceId(cardA), PieceId(cardB));
	}

	public void SetComboUnknown(int idA, int idB)
	{
		userComboList.userCombos.Remove(Find(userComboList.userCombos, idA, idB));
		SaveUserComboList();
	}

	//The final form two pieces make, null if they make none
	public CardInfo GetComboResult(string left, string right)
	{
		CardCombo combo = Find(combos, PieceId(left), PieceId(right));
		return combo != null ? CardContainer.Instance.GetCard((int)CardType.FinalForm, combo.cardF) : null;
	}

	//The player's known combos
	public List<CardCombo> GetDiscoveredComboList()
	{
		return userComboList.userCombos.FindAll(c => c.cardF >= 0);
	}

	//The deck's cards at their levels, plus the final form of every known combo whose two pieces are in the deck
	public float GetUserDeckPower(RawDeck deck)
	{
		float power = 0f;
		List<int> pieces = new List<int>();
		foreach (RawDeckCard deckCard in deck.cardsInDeck)
		{
			CardInfo card = CardContainer.Instance.GetCard(deckCard.cardName);
			if (card != null)
			{
				card.cardLevel = deckCard.level;
				power += card.getValue();
				if (card.cardType == CardType.Normal)
				{
					pieces.Add(card.cardId);
				}
			}
		}
		foreach (CardCombo combo in GetDiscoveredComboList())
		{
			List<int> others = new List<int>(pieces);
			if (others.Remove(combo.cardL) && others.Contains(combo.cardR))
			{
				power += CardContainer.Instance.GetCard((int)CardType.FinalForm, combo.cardF).getValue();
			}
		}
		return power;
	}

	public int GetTotalDiscoveredComboCount()
	{
		return GetDiscoveredComboList().Count;
	}

	public int GetTotalComboCount()
	{
		return combos.Count;
	}

	public UserComboList SaveableCombosList
	{
		get { return userComboList; }
	}

	//Cloud restore
	public void OverwriteCombosList(UserComboList list)
	{
		userComboList = list;
		SaveUserComboList();
	}

	public void SaveUserComboList()
	{
		StorageConstants.SerializeAndStoreObject(userComboList, UserCombosPath());
	}
}
