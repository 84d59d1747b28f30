/*
 * Plays a drop-down banner announcing a newly unlocked avatar. ShowAvatarUnlock stops any banner
 * still running, fills the title, name and head texture, and restarts the DisplayUnlock coroutine.
 * That coroutine moves the banner through four anchor positions and then hides it.
 */
using UnityEngine;
using System.Collections;

public class UnlockDropDown : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel unlockLabel;
	public UITexture unlockTexture;
	public Transform unlockObject;
	public Transform startPos;
	public Transform midStartPos;
	public Transform midEndPos;
	public Transform endPos;
	
	/// <summary>
	/// The fast duration is used for the entry and exit moves, and the slow one for the drift while
	/// the banner is readable.
	/// </summary>
	private float fastSpeedDuration = 0.8f;
	private float slowSpeedDuration = 2f;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
	
	}
	
	public void ShowAvatarUnlock(string opponent) {
		// The coroutine is stopped and started by its string name. Unity can only stop a coroutine
		// by name if it was also started by name, so the two calls must stay paired.
		StopCoroutine("DisplayUnlock");
		SetupAvatarUnlock(opponent);
		StartCoroutine("DisplayUnlock");
	}
	
	public void SetupAvatarUnlock(string opponent) {
		titleLabel.text = "NEW AVATAR UNLOCKED!";
		unlockLabel.text = opponent.ToUpper();
		// Loads the texture from Resources at Art/Characters/<opponent>_head, using the name as
		// given, before it is upper-cased for the label.
		unlockTexture.mainTexture = (Texture2D)Resources.Load("Art/Characters/"+opponent+"_head");
	}
	
	/// <summary>
	/// Each wait equals the duration passed to the tween before it. The total is 0.8 + 2 + 0.8 =
	/// 3.6 seconds before the banner is hidden again.
	/// </summary>
	private IEnumerator DisplayUnlock() {
		unlockObject.gameObject.SetActive(true);
		unlockObject.position = startPos.position;
		TweenController.Instance.TweenTransToPos(unlockObject, midStartPos.position, fastSpeedDuration);
		yield return new WaitForSeconds(fastSpeedDuration);
		TweenController.Instance.TweenTransToPos(unlockObject, midEndPos.position, slowSpeedDuration);
		yield return new WaitForSeconds(slowSpeedDuration);
		TweenController.Instance.TweenTransToPos(unlockObject, endPos.position, fastSpeedDuration);
		yield return new WaitForSeconds(fastSpeedDuration);
		unlockObject.gameObject.SetActive(false);
	}
}
