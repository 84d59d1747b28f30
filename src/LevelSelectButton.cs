/*
 * Forwards a level or world button press to a target object. The message sent depends on whether
 * the button's unlocked visual is active.
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour {
	public GameObject target;
	public int level;
	
	public GameObject unlockedObj;
	public GameObject lockedObj;
	
	private void SelectLevel() {
		if(target != null) {
			SendTargetMessage();
		}
	}
	
	/// <summary>
	/// The level and world entry points behave the same way. Both do nothing if no target is set.
	/// </summary>
	public void PressedLevelButton() {
		if(target != null) {
			SendTargetMessage();
		}
	}
	public void PressedWorldButton() {
		if(target != null) {
			SendTargetMessageLocked();
		}
	}
	
	private void SendTargetMessage() {
	
		// The lock state is read from the unlocked object's activeInHierarchy, so that object must
		// be assigned. DontRequireReceiver avoids an error when the target has no handler with
		// that name.
		if(unlockedObj.activeInHierarchy) {
			target.SendMessage("LevelButtonHit", level, SendMessageOptions.DontRequireReceiver);
		}
		else {
			target.SendMessage("ShowLockedExplanation", level, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void SendTargetMessageLocked() {
		if(unlockedObj.activeInHierarchy) {
			target.SendMessage("LevelButtonHit", level, SendMessageOptions.DontRequireReceiver);
		}
		else {
			target.SendMessage("ShowLockedExplanation", level, SendMessageOptions.DontRequireReceiver);
		}
	}
}
