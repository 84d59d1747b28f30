// Stand-in for NGUI 2.x's UISlider: sliderValue kept in 0..1, the foreground scaled along x to show it.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;

	float mValue = 1f;
	bool mHasSize;
	Vector3 mSize;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp(value, 0f, 1f);
			if (foreground == null) return;
			if (!mHasSize) { mSize = foreground.localScale; mHasSize = true; }
			foreground.localScale = new Vector3(mSize.x * mValue, mSize.y, mSize.z);
		}
	}
}
