/*
 * Each method first makes its analytics call, if it has one, then raises its event; the calls from
 * CardDrawn on reach subscribers only. Invoking through ?. does nothing when no one has
 * subscribed, so a panel can report before any listener exists. Subscribers run synchronously
 * inside the call, in the order they subscribed.
 */
using System;
using UnityEngine;

// The panels broadcast what the player did; each call raises the C# event of the same name with On before it,
// for whoever needs it (the battle's listeners subscribe to the game-flow ones). The meta ones also go to
// analytics (ADBMobile screen states, Yerdy feature use).
public class GameEvents : MonoBehaviour
{
	/// <summary>
	/// Set by Awake with no check for an existing one: the latest GameEvents to wake replaces it,
	/// and it is null until one has woken.
	/// </summary>
	public static GameEvents Instance;

	public event Action<string> OnScreenVisited;
	public event Action<PackType> OnCardPackOpened;
	public event Action OnCardSalvaged;
	public event Action OnCardUpgraded;
	/// <summary>
	/// Card names come in (left, right, result) order, as ComboResearchStarted passes them.
	/// </summary>
	public event Action<string, string, string> OnComboResearchStarted;
	public event Action OnComboResearchCompleted;
	public event Action OnCardAddedToDeck;
	public event Action OnCardRemovedFromDeck;
	public event Action OnPlayerTypeChanged;
	public event Action OnPlayerAvatarChanged;
	public event Action<int, bool> OnLogTutorialProgression;
	public event Action<string> OnCardDrawn;
	public event Action OnPlayerRedrawingHand;
	public event Action OnPlayerHandKept;
	public event Action<string, string, string> OnPlayerPlayChosen;
	public event Action OnCardRevealsComplete;
	public event Action OnComboPowersActivated;
	public event Action OnCombatOver;
	public event Action<bool> OnDoneViewingEndGame;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The screen name goes to ADBMobile state tracking unchanged before listeners hear it.
	/// </summary>
	public void ScreenVisited(string screen)
	{
		ADBMobileHelper.TrackState(screen);
		OnScreenVisited?.Invoke(screen);
	}

	public void CardPackOpened(PackType pack)
	{
		// The pack is logged by its enum name, e.g. "CardPackOpened RarePack_4".
		Yerdy.LogFeatureUse("CardPackOpened " + pack);
		OnCardPackOpened?.Invoke(pack);
	}

	public void CardSalvaged()
	{
		Yerdy.LogFeatureUse("CardSalvaged");
		OnCardSalvaged?.Invoke();
	}

	public void CardUpgraded()
	{
		Yerdy.LogFeatureUse("CardUpgraded");
		OnCardUpgraded?.Invoke();
	}

	public void ComboResearchStarted(string leftCard, string rightCard, string resultCard)
	{
		// E.g. cards A, B and C log "ComboResearchStarted A + B = C".
		Yerdy.LogFeatureUse("ComboResearchStarted " + leftCard + " + " + rightCard + " = " + resultCard);
		OnComboResearchStarted?.Invoke(leftCard, rightCard, resultCard);
	}

	public void ComboResearchCompleted()
	{
		Yerdy.LogFeatureUse("ComboResearchCompleted");
		OnComboResearchCompleted?.Invoke();
	}

	public void CardAddedToDeck()
	{
		Yerdy.LogFeatureUse("CardAddedToDeck");
		OnCardAddedToDeck?.Invoke();
	}

	public void CardRemovedFromDeck()
	{
		Yerdy.LogFeatureUse("CardRemovedFromDeck");
		OnCardRemovedFromDeck?.Invoke();
	}

	public void PlayerTypeChanged()
	{
		Yerdy.LogFeatureUse("PlayerTypeChanged");
		OnPlayerTypeChanged?.Invoke();
	}

	public void PlayerAvatarChanged()
	{
		Yerdy.LogFeatureUse("PlayerAvatarChanged");
		OnPlayerAvatarChanged?.Invoke();
	}

	public void LogTutorialProgression(int step, bool isMatchStart)
	{
		// The conditional binds looser than +, so a match start logs "Tutorial Match" and step 3
		// otherwise logs "Tutorial Step 3"; listeners get the step either way.
		ADBMobileHelper.TrackState(isMatchStart ? "Tutorial Match" : "Tutorial Step " + step);
		OnLogTutorialProgression?.Invoke(step, isMatchStart);
	}

	public void CardDrawn(string cardName)
	{
		OnCardDrawn?.Invoke(cardName);
	}

	public void PlayerRedrawingHand()
	{
		OnPlayerRedrawingHand?.Invoke();
	}

	public void PlayerHandKept()
	{
		OnPlayerHandKept?.Invoke();
	}

	public void PlayerPlayChosen(string leftCard, string rightCard, string finalCard)
	{
		OnPlayerPlayChosen?.Invoke(leftCard, rightCard, finalCard);
	}

	public void CardRevealsComplete()
	{
		OnCardRevealsComplete?.Invoke();
	}

	public void ComboPowersActivated()
	{
		OnComboPowersActivated?.Invoke();
	}

	public void CombatOver()
	{
		OnCombatOver?.Invoke();
	}

	public void DoneViewingEndGame(bool fromSmartDefeat)
	{
		OnDoneViewingEndGame?.Invoke(fromSmartDefeat);
	}
}
