/*
 * Lets the player pick an avatar from a row of buttons. Unlock state comes from a keychain string
 * with one character per button, where '1' unlocks that button. The chosen avatar is stored as the
 * name of the selected texture. OnShow reads or defaults that state and runs SetupPanel, which
 * unlocks buttons and marks the equipped one. AvatarButtonHit saves a new choice and re-marks the
 * buttons. On close, a change since the panel opened is reported before returning to the profile
 * editor, except during the tutorial's main sequence.
 */
using UnityEngine;
using System;

public class UserAvatarSelectionPanel : BasePanel
{
	public static UserAvatarSelectionPanel Instance;
	public UITexture selectedAvatarTex;
	public Texture2D[] selectableTextures;
	public AvatarButtonControl[] buttonControls;
	
	/// <summary>
	/// The avatar id stored when the panel opened, compared on close to decide whether a change
	/// event fires.
	/// </summary>
	private string previousAvatar;
	/// <summary>
	/// One character per button, indexed like buttonControls and selectableTextures.
	/// </summary>
	private string unlockedAvatars;
	
	private void Awake()
	{
		Instance = this;
	}

	protected override void OnShow()
	{	
		// When no avatar has been saved yet, the default unlock string is used without being read,
		// and ResetPlayerAvatar runs before the normal setup.
		if (KeychainPrefs.HasKey(DataKeys.USER_AVATARID_KEY)) {
			previousAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
			
			// check the keychains
			unlockedAvatars = KeychainPrefs.GetString(DataKeys.AVATARS_UNLOCKED_KEY, GameConstants.defaultAvatarsUnlockedString);
			Debug.Log(unlockedAvatars);
			
			SetupPanel();
		} else {
			previousAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
			unlockedAvatars = GameConstants.defaultAvatarsUnlockedString;
			
			ResetPlayerAvatar();
			
			SetupPanel();
		}
		
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.checkSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		
		// During the tutorial's main sequence, no back button handler is registered here.
		if (!TutorialPanel.Instance.IsMainSequence()) {
			BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		}
	}

	protected override void OnHide()
	{
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
	}
	
	/// <summary>
	/// For index i, Substring(i).StartsWith("1") tests only character i. Buttons are only ever
	/// unlocked here, never relocked. A button counts as equipped when its texture name contains
	/// the saved avatar id. Toggling its object off and on makes Unity run its disable and enable
	/// callbacks again.
	/// </summary>
	private void SetupPanel() {
		for (int i = 0; i < buttonControls.Length; i++) {
			if (i < unlockedAvatars.Length) {
				string remainingFlags = unlockedAvatars.Substring(i);
				if (remainingFlags.StartsWith("1")) {
					buttonControls[i].locked = false;
					buttonControls[i].lockedLayer.gameObject.SetActive(false);
					buttonControls[i].avatarUITex.color = Color.white;
				}
				
				buttonControls[i].SetAvatar(i, selectableTextures[i]);
				
				string currentAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
				if (buttonControls[i].GetComponent<UIButton>()) {
					if (selectableTextures[i].name.Contains(currentAvatar)) {
						selectedAvatarTex.mainTexture = selectableTextures[i];
						buttonControls[i].GetComponent<UIButton>().isEnabled = true;
						buttonControls[i].gameObject.SetActive(false);
						buttonControls[i].gameObject.SetActive(true);
						buttonControls[i].equipBanner.SetActive(true);
					} else {
						buttonControls[i].GetComponent<UIButton>().isEnabled = true;
						buttonControls[i].equipBanner.SetActive(false);
					}
				}
			} else {
				// empty buttons
				unlockedAvatars = unlockedAvatars + "0";
				buttonControls[i].SetAvatar(i, selectableTextures[i]);
				
				string currentAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
				
				if (buttonControls[i].GetComponent<UIButton>()) {
					if (selectableTextures[i].name.Contains(currentAvatar)) {
						selectedAvatarTex.mainTexture = selectableTextures[i];
						buttonControls[i].GetComponent<UIButton>().isEnabled = true;
						buttonControls[i].gameObject.SetActive(false);
						buttonControls[i].gameObject.SetActive(true);
						buttonControls[i].equipBanner.SetActive(true);
					} else {
						buttonControls[i].GetComponent<UIButton>().isEnabled = true;
						buttonControls[i].equipBanner.SetActive(false);
					}
				}
				
				KeychainPrefs.SetString(DataKeys.AVATARS_UNLOCKED_KEY, unlockedAvatars);
			}
		}
	}
	
	/// <summary>
	/// The saved id is the texture's full name, so on later reads the Contains test matches this
	/// button. The equip sound plays once per matching button.
	/// </summary>
	private void AvatarButtonHit(int btn) {
		KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, selectableTextures[btn].name);
		
		for (int i = 0; i < buttonControls.Length; i++) {
			string currentAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
			if (buttonControls[i].GetComponent<UIButton>()) {
				if (selectableTextures[i].name.Contains(currentAvatar)) {
					selectedAvatarTex.mainTexture = selectableTextures[i];
					buttonControls[i].GetComponent<UIButton>().isEnabled = true;
					buttonControls[i].gameObject.SetActive(false);
					buttonControls[i].gameObject.SetActive(true);
					buttonControls[i].equipBanner.SetActive(true);
					SoundManager.GetInstance.PlaySoundFromResources(GameConstants.transformSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
				} else {
					buttonControls[i].GetComponent<UIButton>().isEnabled = true;
					buttonControls[i].equipBanner.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Assigns the textures to buttons up to the shorter of the two arrays. The selected preview
	/// ends on texture 0, because the final line overrides the assignments made in the loop.
	/// </summary>
	private void ResetPlayerAvatar() {
		
		for (int i = 0; i < buttonControls.Length; i++) {
			if (i < selectableTextures.Length) {
				buttonControls[i].SetAvatar(i, selectableTextures[i]);
				if (buttonControls[i].GetComponent<UIButton>()) {
					selectedAvatarTex.mainTexture = selectableTextures[i];
					buttonControls[i].GetComponent<UIButton>().isEnabled = true;
					buttonControls[i].gameObject.SetActive(false);
					buttonControls[i].gameObject.SetActive(true);
				}
			}
		}
		
		selectedAvatarTex.mainTexture = selectableTextures[0];
	}
	
	private void OnCloseClicked() {
		string currentAvatar = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot");
		// In the tutorial's main sequence, the panel returns to the main menu and advances the
		// tutorial instead of the profile editor. No change event is raised on that path.
		if (TutorialPanel.Instance.IsMainSequence()) {
			Hide();
			MainMenuPanel.Instance.Show();
			TutorialPanel.Instance.MainSequence();
		} else {
			if (previousAvatar != currentAvatar) {
				GameEvents.Instance.PlayerAvatarChanged();
			}
			
			// Set before Show so that ProfileEditPanel can tell it was reopened from this panel.
			ProfileEditPanel.Instance.comingFromAvatarSelection = true;
			Hide();
			ProfileEditPanel.Instance.Show();
		}
	}
}
