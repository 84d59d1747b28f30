// Stand-in for NGUI 2.x buttons: UIButton (its isEnabled gates clicks, its colour follows the state) and
// UIButtonMessage (on OnClick it sends functionName to target, or to its own object).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	GameObject mTarget;
	bool mEnabled = true;
	bool mHasDefault;
	Color mDefault;

	public Color disabledColor = Color.grey;

	// Empty in NGUI means the button's own object.
	public GameObject tweenTarget
	{
		get { return mTarget != null ? mTarget : gameObject; }
		set { mTarget = value; }
	}

	// NGUI turns the collider off, so a disabled button gets no click; here UIButtonMessage asks IsClickable.
	public bool isEnabled
	{
		get { return mEnabled; }
		set { mEnabled = value; UpdateColor(); }
	}

	void OnEnable() { UpdateColor(); }

	void UpdateColor()
	{
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w == null) return;
		if (!mHasDefault) { mDefault = w.color; mHasDefault = true; }
		w.color = mEnabled ? mDefault : disabledColor;
	}

	// False when the object's UIButton is switched off (its collider, in NGUI).
	public static bool IsClickable(GameObject go)
	{
		UIButton b = go.GetComponent<UIButton>();
		return b == null || b.isEnabled;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick && UIButton.IsClickable(gameObject)) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
