/*
 * Scales this object once at start by ScreenSizeController's aspect modifier, multiplying for
 * width-based objects and dividing for height-based ones.
 */
using UnityEngine;

public class SizeBasedOnWidth : MonoBehaviour {

    public bool basedOnHeight = false;

    void Start () {
        // On a 1920x1080 screen the modifier is 1.78/1.33 ≈ 1.33, so a scale of 1 becomes 1.33, or
        // 0.75 when basedOnHeight. z is set to 1.
        float targetRatio = ScreenSizeController.Instance.GetSizeModifier();

        if (basedOnHeight) {
            transform.localScale = new Vector3(transform.localScale.x / targetRatio, transform.localScale.y / targetRatio, 1f);
        } else {
            transform.localScale = new Vector3(transform.localScale.x * targetRatio, transform.localScale.y * targetRatio, 1);
        }
    }

    void Update () {
	
	}
}
