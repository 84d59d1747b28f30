/*
 * Runs the pre-match versus screen. When shown, it starts PreGameSequence, which sets the
 * background and title for the current match type and fills the user and opponent displays from
 * CurrentGameData. It reveals the two players 0.3 seconds apart and holds the screen for 2
 * seconds. It then hides itself and tells GameController to start the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VSScreenPanel : BasePanel
{
	public static VSScreenPanel Instance;
	public PreGamePlayerDisplay userDisplay;
	public PreGamePlayerDisplay opponentDisplay;
	public UITexture background;
	public UILabel matchTypeLabel;
	public Transform titleFrame;
	
	private void Awake()
	{
		Instance = this;
	}

	void Start () {
	
	}
	
	protected override void OnShow()
	{	
		StartCoroutine(PreGameSequence());
		// Null is passed as the back button handler while this screen is up.
		BackButtonManager.Instance.OnBackButtonPressed(null);
		
	}
	
	protected override void OnHide()
	{
		
	}

	
	
	/// <summary>
	/// Music is stopped before the versus sound plays. Match types other than Tutorial, Adventure
	/// and Arena leave the background and label unchanged.
	/// </summary>
	public void SetupVSScreen() {
		// setup the MatchType midground
		MatchType matchType = CurrentGameData.Instance.gameData.currentMatchType;
		
		// sfx
		SoundManager.GetInstance.StopMusic();
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.vsScreenSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		
		if (matchType == MatchType.Tutorial) {
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/"+GameConstants.tutorialBackgroundTexID);
			matchTypeLabel.text = "PRACTICE BATTLE";
		} else if (matchType == MatchType.Adventure) {
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/"+GameConstants.adventureBackgroundTexID);
			matchTypeLabel.text = LevelSelectPanel.Instance.GetCurrentWorldName();
		} else if (matchType == MatchType.Arena) {
			background.mainTexture = (Texture2D)Resources.Load("Backgrounds/"+GameConstants.arenaBackgroundTexID);
			matchTypeLabel.text = "FUNDERDOME";
		}
		
		// The frame width grows with the label's character count. "PRACTICE BATTLE" has 15
		// characters, which gives an x scale of 750, while y and z are kept.
		int textLength = matchTypeLabel.text.Length;
		titleFrame.localScale = new Vector3(textLength * 50, titleFrame.localScale.y, titleFrame.localScale.z);
	}
	
	public void SetupPlayer(PlayerData player) {
		// Portraits load from Art/Characters/ plus the player's texture id, the same folder
		// UnlockDropDown uses for its head textures.
		userDisplay.SetupDisplay(player.playerName, (Texture2D)Resources.Load("Art/Characters/"+player.userTexId), player.activatorType);
	}
	
	public void SetupOpponent(PlayerData player) {
		opponentDisplay.SetupDisplay(player.playerName, (Texture2D)Resources.Load("Art/Characters/"+player.userTexId), player.activatorType);
	}
	
	// pre-game sequence
	public IEnumerator PreGameSequence() {
		// initialize display
		SetupVSScreen();
		SetupPlayer(CurrentGameData.Instance.userData);
		SetupOpponent(CurrentGameData.Instance.opponentData);
		// Waits one frame after setup before the players are revealed.
		yield return new WaitForEndOfFrame();
		
		userDisplay.ShowPlayer();
		yield return new WaitForSeconds(0.3f);
		opponentDisplay.ShowPlayer();
		
		//display for 2 seconds
		yield return new WaitForSeconds(2f);
		// Hidden before StartGame is called, roughly 2.3 seconds after the sequence begins.
		Hide();
		GameController.Instance.StartGame();
	}
	
}
