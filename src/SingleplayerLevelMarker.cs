/*
 * Describes one single-player level: per-difficulty opponent settings editable in the Inspector,
 * energy costs, and a switch between locked and unlocked visuals.
 */
using UnityEngine;

/// <summary>
/// Serializable so arrays of it appear in the Inspector. Unset fields start at 30 health, 20 coins
/// and 10 experience.
/// </summary>
[System.Serializable]
public class OpponentDifficultyLevel {
    public string opponentDeck;
    public int startingHealth = 30;
    public int coinReward = 20;
    public int expReward = 10;
}

public class SingleplayerLevelMarker : MonoBehaviour {
    public OpponentDifficultyLevel[] difficultyLevels;
    public string opponentName = string.Empty;

    public int startingEnergyCost = 1;
    public int energyCostPerDifficultyLevel = 1;

    public GameObject lockedObj;
    public GameObject unlockedObj;

    public void SetLocked() {
        unlockedObj.SetActive(false);
        lockedObj.SetActive(true);
    }

    /// <summary>
    /// Beaten levels and the next level show the same unlocked visual.
    /// </summary>
    public void SetBeaten() {
        unlockedObj.SetActive(true);
        lockedObj.SetActive(false);
    }

    public void SetNext() {
        unlockedObj.SetActive(true);
        lockedObj.SetActive(false);
    }
}
