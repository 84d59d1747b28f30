/*
 * Runs the world map screen. OnShow brings up the profile HUD, re-enables the energy tween, undoes
 * any leftover zoom and registers the back handler, while Update refreshes the energy count each
 * frame while the panel is showing. Tapping the planet either offers the practice match, if the
 * tutorial match is unfinished, or zooms in. The zoom locks input for one second and then switches
 * to the map panel. LevelButtonHit stores the chosen world and hands over to the level select
 * panel.
 */
using UnityEngine;
using System.Collections;


public class WorldSelectPanel : BasePanel
{
	public static WorldSelectPanel Instance;
	public SingleplayerWorldMarker[] worldMarkers;
	
	public GameObject[] locks;
	
	public GameObject playButton;
	
	public Material[] planetMaterials;
	
	public Transform[] scaledObjects;
	
	public Transform planetObject;
	public Transform planetObjectUpPos;
	public Transform planetObjectDownPos;
	public ParticleSystem planetNoise;
	public Transform cloudObject;
	
	public Transform energyButton;
	public Transform energyButtonDownPos;
	public Transform energyButtonUpPos;
	
	public TweenScale startButtonTweenScale;
	public TweenScale planetTweenScale;
	public TweenPosition planetTweenPosition;
	public UILabel energyLabel;
	public TweenPosition energyTween;
	
	/// <summary>
	/// True during the one second after a zoom starts. Further zoom taps are ignored while it is
	/// set.
	/// </summary>
	private bool controlLock;
	private bool playButtonOff;
	/// <summary>
	/// Set by ZoomInToPlanet and cleared by ResetZoom. OnShow checks it to undo a zoom left over
	/// from the last visit.
	/// </summary>
	private bool isZoomed = false;
	
	private void Awake()
	{
		Instance = this;
	}
	
	protected override void OnShow()
	{	
		ProfileHUDPanel.Instance.Show();
		
		// Re-enabled on every show, because ShowEnergyExplanation turns the tween off.
		energyTween.enabled = true;
		
		if (IsZoomed()) {
			ResetZoom();
			MainMenuPanel.Instance.ResetZoom();
		}
		
		BackButtonManager.Instance.OnBackButtonPressed(BackHit);
	}

	protected override void OnHide()
	{
		ProfileHUDPanel.Instance.Hide();
	}
	
	public void Update() {
		if (energyLabel != null&&isShowing == true) {
			energyLabel.text = SinglePlayerEnergyManager.Instance.GetCurrentEnergy() + "";
		}
	}
	
	// UI BUTTON COMMANDS
	
	private void ShowEnergyExplanation() {
		LevelSelectPanel.Instance.ShowEnergyExplanation();
		energyTween.enabled = false;
	}
	
	private void ShowComingSoonExplanation() {
		DialogueDisplayPanel.Instance.ShowMessage("COMING SOON!","STAY TUNED FOR FUTURE TRANSMISSIONS!", false);
	}
	
	private void ZoomInToPlanet() {
		// The practice prompt appears while the stored tutorial flag is 0 and the tutorial is not
		// being ignored. On that path the control lock is neither checked nor set.
		if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_MATCH_FINISHED) == 0 && !TutorialPanel.Instance.ignoreTutorial) {
			DialogueDisplayPanel.Instance.ShowYesNo("PRACTICE MATCH", 
				"ARE YOU READY TO CHALLENGE COOLBOT TO A PRACTICE MATCH?", 
				string.Empty, string.Empty, 
				StartPracticeMatch, null);
		} else {
			if (controlLock) {
				return;
			}
			StartCoroutine(LockControls());
			
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.shipOpenSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
			MainMenuPanel.Instance.TweenDashboard(true);
			// Tweens played forward zoom in. ResetZoom plays the same tweens in reverse.
			planetTweenPosition.Play(true);
			planetTweenScale.Play(true);
			startButtonTweenScale.Play(true);
			FadePanel.Instance.RegularFade();
			isZoomed = true;
		}
	}
	
	private void StartPracticeMatch() {
		TutorialPanel.Instance.PracticeMatch();
	}
	
	
	/// <summary>
	/// Flips the flag on each call, but only acts when it becomes true. Odd-numbered calls hide the
	/// button, and even-numbered calls leave it as it is.
	/// </summary>
	private void TurnOffPlayButton() {
		playButtonOff = !playButtonOff;
		if (playButtonOff) {
			playButton.SetActive(false);
		}
	}
	
	public void ResetZoom() {
		planetTweenPosition.Play(false);
		planetTweenScale.Play(false);
		playButton.SetActive(true);
		// The start button's reverse tween is delayed 0.5 seconds, after the planet tweens have
		// started.
		StartCoroutine(DelayButtonTween());
		isZoomed = false;
	}
	
	public void ZoomOutFromPlanet() {
	}
	
	private IEnumerator DelayButtonTween() {
		yield return new WaitForSeconds(0.5f);
		startButtonTweenScale.Play(false);
	}
	
	// auto lock control
	private IEnumerator LockControls() {
		controlLock = true;
		yield return new WaitForSeconds(1f);
		controlLock = false;
		MapPanel.Instance.Show();
		MainMenuPanel.Instance.Hide();
	}
	
	public bool IsZoomed() {
		return isZoomed;
	}
	
	private void BackHit() {
		ZoomOutFromPlanet();
	}
	
	private void LevelButtonHit(int world) {
		
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.alienSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		// The world index is saved to the keychain before the level select panel is told which
		// world to inspect.
		KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, world);
		
		MainMenuPanel.Instance.Hide();
		
		// Closes the tutorial message only when the tutorial is at its choose-adventure step.
		if (TutorialPanel.Instance.currentTutorialSequence == TutorialSequence.ChooseAdventure) {
			TutorialPanel.Instance.CloseMessage();
		}
		
		Hide();
		LevelSelectPanel.Instance.SetInspectedWorld(world);
		LevelSelectPanel.Instance.Show();
	}
}
