/*
 * Fills the profile screen from stored preferences and the level, card, combo and inventory
 * managers each time it is shown, and refreshes the profile header panel at the same time. Awake
 * publishes the shared instance, so it has to run before anything reads Instance. Name edits are
 * checked, trimmed and saved under the same key OnShow reads. Closing plays a sound, hides this
 * panel and shows the main menu, while picking a new avatar hides it in favour of the avatar
 * selection panel.
 */
using UnityEngine;

/*Draws the screen to view and edit your profile.
 */
public class ProfileEditPanel : BasePanel {

	public static ProfileEditPanel Instance;
	
	public UILabel rainbowColor;
	public UILabel combosDiscovered;
	public UILabel cardsDiscovered;
	public UILabel wins, arenaWins, level, exp;
	public UITexture playerTexture;
	public UILabel playerName;
	
	public UILabel bolts;
	public UILabel nuts;
	
	public LevelRewardDisplay levelRewardContainer;
	
	public UISlider levelSlider;
	
	public UISprite[] powerIcon;	
	
	/// <summary>
	/// When set, the next OnShow skips the screen-visit event. OnShow clears it afterwards, so it
	/// only suppresses one visit.
	/// </summary>
	public bool comingFromAvatarSelection;
	private string currentName;
	
	private void Awake () {
		Instance = this;
	}
	
	protected override void OnShow() {
		// Falls back to "FRIEND BOT" when no name has been stored yet.
		currentName = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY,"FRIEND BOT");
		playerName.text = currentName;
		
		level.text = "LEVEL " + PlayerLevelManager.Instance.GetCurrentLevel();
		exp.text = PlayerLevelManager.Instance.GetCurrentXP() + "/" + PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();

		wins.text = KeychainPrefs.GetInt(DataKeys.USER_WINSSINGLEPLAYER_KEY).ToString();
		arenaWins.text = KeychainPrefs.GetInt(DataKeys.USER_WINSARENA_KEY).ToString();	
		
		cardsDiscovered.text = CardContainer.Instance.GetTotalDiscoveredCardsCount() + "/" + CardContainer.Instance.GetTotalCardsCount();
		combosDiscovered.text = ComboManager.Instance.GetTotalDiscoveredComboCount() + "/" + ComboManager.Instance.GetTotalComboCount();

		// The stored avatar id names a texture under Art/Characters, defaulting to HotBot when
		// nothing is stored.
		playerTexture.mainTexture = (Texture2D)Resources.Load("Art/Characters/" + KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot"));

		SetComboPower((PlayerActivatorType) KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY));
		
		//Stats
		levelSlider.sliderValue = (float)PlayerLevelManager.Instance.GetCurrentXP() / (float)PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
		
		nuts.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts).ToString();
		bolts.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts).ToString();
		
		SetupLevelRewardContainer ();
		
		// Keeps the header panel in step with the values just written here.
		ProfileHUDPanel.Instance.SetupProfileHUD();
		
		if(!comingFromAvatarSelection) {
			GameEvents.Instance.ScreenVisited("Profile Editor");
		}
		
		comingFromAvatarSelection = false;
		// Routes the back button to CloseProfile, so it acts like the close action.
		BackButtonManager.Instance.OnBackButtonPressed (CloseProfile);
	}
		
	private void SetupLevelRewardContainer() {
		// Looks up the level-up reward by the player's current level number and hands it to the
		// reward display.
		levelRewardContainer.SetupDisplay(PlayerLevelManager.Instance.GetLevelupRewardData(PlayerLevelManager.Instance.GetCurrentLevel()));

	}

	/// <summary>
	/// Maps the stored power type to an energy sprite on both icons: Red gives magenta, Blue gives
	/// yellow and Green gives cyan. Any other value leaves the icons unchanged. powerIcon needs at
	/// least two entries.
	/// </summary>
	public void SetComboPower (PlayerActivatorType type) {
		if(type == PlayerActivatorType.Red) {
			powerIcon[0].spriteName = "Magenta-Energy-Symbol";
			powerIcon[1].spriteName = "Magenta-Energy-Symbol";
		} else if(type == PlayerActivatorType.Blue) {
			powerIcon[0].spriteName = "Yellow-Energy-Symbol";
			powerIcon[1].spriteName = "Yellow-Energy-Symbol";
		} else if(type == PlayerActivatorType.Green) {
			powerIcon[0].spriteName = "Cyan-Energy-Symbol";
			powerIcon[1].spriteName = "Cyan-Energy-Symbol";
		}
	}
	
	protected override void OnHide() {
		
	}
	
	/// <summary>
	/// Validation runs on the trimmed name. A rejected name puts the stored name back in the label
	/// and plays the reject sound. An accepted one plays the confirm sound and is saved and shown
	/// trimmed, so "  Bob " becomes "Bob".
	/// </summary>
	public void PlayerNameChanged (string name) {

		if(!TutorialPanel.Instance.IsValidName(name.Trim())) {
			playerName.text = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1, 1); 
		} else {
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.checkSoundPath, SoundManager.SoundType.GUISounds, 1, 1);
			KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, name.Trim());
			
			playerName.text = name.Trim();
		}
		
		
	}
	
	private void EditPlayerRainbowColor () {
		ComboPowerSelectionPanel.Instance.Show();
	}
	
	private void EditUserImage() {
		// Hides this panel before avatar selection takes over the screen.
		Hide();
		UserAvatarSelectionPanel.Instance.Show();
	}
	
	private void CloseProfile() {
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1, 1); 
		Hide();
		MainMenuPanel.Instance.Show();	
	}
}
