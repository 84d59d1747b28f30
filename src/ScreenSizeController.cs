using UnityEngine;

/// <summary>
/// Controls anything that should hold its size when 
/// the screen resolution changes.
/// </summary>
public class ScreenSizeController : MonoBehaviour {

    public static ScreenSizeController Instance;

    private float currentWidth;
    private float currentHeight;
    private float ratio;
    private float currentRatio;
    private float targetRatio;

    private float baseWidth = 1024f;
    private float baseHeight = 768f;

    /// <summary>
    /// Measured once in Awake, so later resolution changes are not picked up.
    /// </summary>
    void Awake() {
        Instance = this;

        currentWidth = Screen.width;
        currentHeight = Screen.height;

        ratio = baseWidth / baseHeight;

        currentRatio = currentWidth / currentHeight;

        // 1920×1080 gives 1.778 / 1.333 = 1.333, and a 4:3 screen gives 1.
        targetRatio = currentRatio / ratio;
    }

	// Use this for initialization
	void Start () {

    }

	// Update is called once per frame
	void Update () {
	
	}

    public float GetSizeModifier() {
        return targetRatio;
    }
}
