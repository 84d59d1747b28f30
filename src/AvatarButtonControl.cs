/*
 * Runs an avatar picker button: it stores its slot index and texture, and on a press it either
 * explains why the avatar is locked or passes the index on to a target object.
 */
using UnityEngine;

public class AvatarButtonControl : MonoBehaviour {
	public int buttonID;
	public UITexture avatarUITex;

	public GameObject hitTarget;
	public UISprite lockedLayer;
	public GameObject equipBanner;

	public bool locked = true;


	public void SetAvatar(int btnId, Texture2D avatar) {
		buttonID = btnId;
		avatarUITex.mainTexture = avatar;
	}

	public void AvatarButtonHit() {
		if(locked) {
			// The unlock hint names the texture at this button's index in the selection panel's
			// texture list, so buttonID must be a valid index into that list.
			DialogueDisplayPanel.Instance.ShowMessage("AVATAR LOCKED!", "COMPLETE ALL 6 STARS FROM " + UserAvatarSelectionPanel.Instance.selectableTextures[buttonID].name.ToUpper() + " TO UNLOCK!", false);
		}
		else {
			// SendMessage calls every method named AvatarButtonHit on hitTarget's components,
			// passing the slot index.
			hitTarget.SendMessage("AvatarButtonHit", buttonID);
		}
	}
}
