/*
 * Fills the compact profile header from the same stored name, avatar id, power type and level data
 * that the profile screen uses. SetupProfileHUD does all of the work. It runs on every show and is
 * also called directly by the profile edit panel to refresh the header after that panel loads.
 */
using UnityEngine;

/*Draws the profile summary header: name, level, experience, avatar and combo power.
 */
public class ProfileHUDPanel : BasePanel {

	public static ProfileHUDPanel Instance;
	
	
	public UILabel playerName;
	public UILabel playerLevel;
	public UILabel playerExp;
	public UITexture playerAvatar;
	public UISprite playerPower;
	
	public UISlider levelSlider;
	
	private void Awake () {
		Instance = this;
	}
	
	protected override void OnShow() {
		SetupProfileHUD ();
	}
		
	protected override void OnHide() {
		
	}
	
	private void Start() {
		
	}
	
	public void SetupProfileHUD() {
		playerName.text = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY,"FRIEND BOT");
		playerLevel.text = "LEVEL " + PlayerLevelManager.Instance.GetCurrentLevel();
		playerExp.text = PlayerLevelManager.Instance.GetCurrentXP() + "/" + PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
		
		// Loads the head-only art: the avatar id plus "_head" under Art/Characters, with HotBot as
		// the default id.
		playerAvatar.mainTexture = (Texture2D)Resources.Load("Art/Characters/" + KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot") + "_head");

		SetComboPower((PlayerActivatorType) KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY));
		
		//Stats
		levelSlider.sliderValue = (float)PlayerLevelManager.Instance.GetCurrentXP() / (float)PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
		
			
	}
	
	/// <summary>
	/// Uses the same colour mapping as the profile screen, applied to a single sprite. Unknown
	/// types leave the sprite unchanged.
	/// </summary>
	public void SetComboPower (PlayerActivatorType type) {
		if(type == PlayerActivatorType.Red) {
			playerPower.spriteName = "Magenta-Energy-Symbol";
		} else if(type == PlayerActivatorType.Blue) {
			playerPower.spriteName = "Yellow-Energy-Symbol";
		} else if(type == PlayerActivatorType.Green) {
			playerPower.spriteName = "Cyan-Energy-Symbol";
		}
	}
	
}
