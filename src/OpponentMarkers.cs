using UnityEngine;

/// <summary>
/// Holds opponent sprite transforms assigned in the Inspector; it has no logic of its own.
/// </summary>
public class OpponentMarkers : MonoBehaviour {
    public Transform[] opponentSprites;
}
