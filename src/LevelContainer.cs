using UnityEngine;

/// <summary>
/// Holds this container's level markers, assigned in the Inspector.
/// </summary>
public class LevelContainer : MonoBehaviour {

    public SingleplayerLevelMarker[] levelMarkers;

}
