// Stand-in for NGUI 2.x's UIInput: the typed text shown in its label, selection (which opens the device keyboard)
// and submit, which sends functionName with the text to eventReceiver, or to its own object.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int maxChars;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";
	string mDefaultText;
	bool mSelected;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	public bool selected
	{
		get { return mSelected; }
		set { OnSelect(value); }
	}

	// The label shows the text; while it is empty and not selected, the label's first text stands as a hint.
	void UpdateLabel()
	{
		if (label == null) return;
		if (mDefaultText == null) mDefaultText = label.text;
		label.text = (mText.Length == 0 && !mSelected) ? mDefaultText : mText;
	}

	public void OnSelect(bool isSelected)
	{
		mSelected = isSelected;
		UpdateLabel();
	}

	// One keyboard session, as on the device: select, type the text, press Done (submit, then deselect).
	public void Type(string typed)
	{
		OnSelect(true);
		text = typed;
		GameObject go = eventReceiver != null ? eventReceiver : gameObject;
		go.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		OnSelect(false);
	}
}
