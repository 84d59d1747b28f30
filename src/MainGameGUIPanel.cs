/*
 * Manages the in-match HUD: the two player information displays, the menu button and the match
 * background. SetupPlayerDisplays picks a background by match type, fills each display from
 * CurrentGameData and ComboPowerActivationPanel's character textures, and shows the hand panel.
 * Hiding the panel resets both displays.
 */
using UnityEngine;


public class MainGameGUIPanel : BasePanel
{
	public static MainGameGUIPanel Instance;

	public PlayerInformationDisplay userInfoDisplay;
	public PlayerInformationDisplay opponentInfoDisplay;

	public UIButton menuButton;
	public Collider buttonCollider;
	
	public UITexture background;

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{}

	#region Overrides	

	protected override void OnShow()
	{
		SetMenuButton(true);

	}
	
	protected override void OnHide()
	{
		// Reset on hide so the next SetupPlayerDisplays starts from cleared displays.
		userInfoDisplay.ResetValues();
		opponentInfoDisplay.ResetValues(); 
	}

	#endregion

	#region Class Methods

	//for testing
	public void DebugVictory()
	{
		GameController.Instance.AutoWin();
	}

	//for testing
	public void DebugDefeat()
	{
		GameController.Instance.AutoLose();
	}

	public void SetMenuButton(bool active)
	{
		menuButton.isEnabled = active;
	}

	public void SetupPlayerDisplays()
	{
		// Match types other than these three leave the background texture as it was.
		MatchType type = CurrentGameData.Instance.gameData.currentMatchType;
		
		if (type == MatchType.Tutorial)
		{
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/" + GameConstants.tutorialBackgroundTexID);
		}
		else if (type == MatchType.Arena)
		{
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/" + GameConstants.arenaBackgroundTexID);
		}
		else if (type == MatchType.Adventure)
		{
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/" + GameConstants.adventureBackgroundTexID);
		}
		
		
		// Each display gets its player's data plus the matching character texture from
		// ComboPowerActivationPanel.
		userInfoDisplay.SetupDisplay(CurrentGameData.Instance.userData, 
			ComboPowerActivationPanel.Instance.userPowerCharacter.tex);
		opponentInfoDisplay.SetupDisplay(CurrentGameData.Instance.opponentData,
			ComboPowerActivationPanel.Instance.opponentPowerCharacter.tex);
		
		PlayerHandPanel.Instance.Show();
	}

	public void OpenGameMenu()
	{
		MainGameMenuPanel.Instance.Show();
	}
	#endregion
}
