// Stand-in for NGUI 2.x's tweens: UITweener (factor 0..1 over duration seconds of game time, styles Once, Loop and
// PingPong, Play(forward), Reset, the project's own ResetAsForward; switching it off stops it; a Once tween that
// reaches either end sends callWhenFinished to eventReceiver, as a scene may set) and the kinds src uses:
// TweenPosition, TweenScale, TweenColor, TweenAlpha, TweenTransform.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor;
	float mDir = 1f;
	float mLast = -1f;

	void OnEnable() { mLast = -1f; }

	void Start() { Update(); }

	void Update()
	{
		float now = Time.time;
		float delta = mLast < 0f ? 0f : now - mLast;
		mLast = now;
		mFactor += duration > 0f ? mDir * delta / duration : mDir;
		if (style == Style.Loop && (mFactor > 1f || mFactor < 0f))
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mFactor = Mathf.Clamp(mFactor, 0f, 1f);
			mDir = -mDir;
		}
		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp(mFactor, 0f, 1f);
			OnUpdate(mFactor, true);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			OnUpdate(mFactor, false);
		}
	}

	// Runs from the current factor towards to (forward) or from.
	public void Play(bool forward)
	{
		mDir = forward ? 1f : -1f;
		enabled = true;
		mLast = -1f;
		Update();
	}

	// Back to the start of the current direction, sampled at once.
	public void Reset()
	{
		mLast = -1f;
		mFactor = mDir < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	// The project's addition: rewind to from, facing forward.
	public void ResetAsForward()
	{
		mDir = 1f;
		Reset();
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f, bool isFinished)
	{
		UIWidget w = GetComponentInChildren<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f, bool isFinished)
	{
		UIWidget w = GetComponentInChildren<UIWidget>();
		if (w != null) w.alpha = Mathf.Lerp(from, to, f);
	}
}

// Moves the object between two other transforms (from null: from where the object stood when it first moved).
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mHasStart;
	Vector3 mStartPos;
	Vector3 mStartScale;
	Quaternion mStartRot;

	protected override void OnUpdate(float f, bool isFinished)
	{
		if (to == null) return;
		if (!mHasStart)
		{
			mStartPos = transform.position; mStartScale = transform.localScale; mStartRot = transform.rotation;
			mHasStart = true;
		}
		transform.position = Vector3.Lerp(from != null ? from.position : mStartPos, to.position, f);
		transform.localScale = Vector3.Lerp(from != null ? from.localScale : mStartScale, to.localScale, f);
		transform.rotation = Quaternion.Lerp(from != null ? from.rotation : mStartRot, to.rotation, f);
	}
}
