/*
 * In-match pause menu with the game-speed buttons and the quit path. Start and OnShow read the
 * current speed from GameSpeedController and select the matching button. Selecting a speed
 * disables its button, enables the other two and writes the scale back. Super speed is locked
 * below player level 6. Quitting asks for confirmation, except in the tutorial match, then marks
 * the game as quit and shows the end screen.
 */
using UnityEngine;

public class MainGameMenuPanel : BasePanel 
{
	public static MainGameMenuPanel Instance;
	
	public UIButton normalSpeedButton;
	public UIButton fastSpeedButton;
	public UIButton superSpeedButton;

	public GameObject speedLock;

	private void Awake()
	{	
		Instance = this;
	}
	
	private void Start()
	{
		// Exact float comparison against the two constants; any other speed value is treated as
		// super speed.
		if (GameSpeedController.Instance.GetInGameSpeed() == GameConstants.baseSpeedTimeScale)
		{
			SetNormalSpeed();
		}
		else if (GameSpeedController.Instance.GetInGameSpeed() == GameConstants.medSpeedTimeScale)
		{
			SetFastSpeed();
		}
		else
		{
			SetSuperSpeed();
		}
	}

	protected override void OnShow()
	{
		//enable superspeed based on whether has reached within the player
		int level = PlayerLevelManager.Instance.GetCurrentLevel();
		// Shows the lock overlay below level 6. SetSuperSpeed repeats the same check, so the lock
		// still holds if the button is pressed.
		if (level < 6)
		{
			speedLock.SetActive(true);
		}
		else
		{
			speedLock.SetActive(false);
		}

		//update speed bar
		if (GameSpeedController.Instance.GetInGameSpeed() == GameConstants.baseSpeedTimeScale)
		{
			SetNormalSpeed();  
			// The selected button's sprite gets its disabled colour. Toggling its GameObject off
			// and on makes its components run their disable and enable handlers again.
			normalSpeedButton.tweenTarget.GetComponent<UISprite>().color = normalSpeedButton.disabledColor;

			normalSpeedButton.gameObject.SetActive(false);
			normalSpeedButton.gameObject.SetActive(true);
		}
		else if (GameSpeedController.Instance.GetInGameSpeed() == GameConstants.medSpeedTimeScale)
		{
			SetFastSpeed();
			fastSpeedButton.tweenTarget.GetComponent<UISprite>().color = fastSpeedButton.disabledColor;

			fastSpeedButton.gameObject.SetActive(false);
			fastSpeedButton.gameObject.SetActive(true);
		}
		else
		{
			SetSuperSpeed();
			superSpeedButton.tweenTarget.GetComponent<UISprite>().color = superSpeedButton.disabledColor;

			superSpeedButton.gameObject.SetActive(false);
			superSpeedButton.gameObject.SetActive(true);
		}

		// Registers ReturnToGame for the back button while the menu is open, so back just hides
		// the menu.
		BackButtonManager.Instance.OnPopupBackButtonPressed(ReturnToGame);
	}
	protected override void OnHide()
	{}

	private void QuitGame()
	{
		Hide();

		// The tutorial match cannot be quit; a message is shown and nothing else happens.
		if (TutorialPanel.Instance.isTutorialMatch)
		{
			DialogueDisplayPanel.Instance.ShowMessage("QUIT GAME", 
				"YOU CANNOT QUIT THE PRACTICE MATCH!", false);
		}
		else
		{
			DialogueDisplayPanel.Instance.ShowYesNo("QUIT GAME",
				"ARE YOU SURE YOU WANT TO RETIRE FROM THE MATCH?", "Yes", "No",
				Quit, Cancel);
		}
	}
	
	private void Quit()
	{
		// The end type is set before ShowEndGame is called.
		CurrentGameData.Instance.gameData.gameEnd = GameEndType.Quit;
		GameController.Instance.ShowEndGame();
	}

	private void Cancel()
	{}

	private void ReturnToGame()
	{
		Hide();
	}

	private void SetNormalSpeed()
	{
		normalSpeedButton.isEnabled = false;
		fastSpeedButton.isEnabled = true;
		superSpeedButton.isEnabled = true;

		GameSpeedController.Instance.UpdateInGameSpeed(GameConstants.baseSpeedTimeScale,
			true);
	}

	private void SetFastSpeed()
	{
		normalSpeedButton.isEnabled = true;
		fastSpeedButton.isEnabled = false;
		superSpeedButton.isEnabled = true;


		GameSpeedController.Instance.UpdateInGameSpeed(GameConstants.medSpeedTimeScale,
			true);
	}

	/// <summary>
	/// Below level 6 it shows the locked message and returns without touching the buttons or the
	/// speed, so the previous speed stays in effect.
	/// </summary>
	private void SetSuperSpeed()
	{
		int level = PlayerLevelManager.Instance.GetCurrentLevel();
		if (level < 6)
		{
			DialogueDisplayPanel.Instance.ShowMessage("FEATURE LOCKED",
				"YOU MUST REACH LEVEL 6 TO UNLOCK THIS FEATURE", false);
			
			return;
		}

		normalSpeedButton.isEnabled = true;
		fastSpeedButton.isEnabled = true;
		superSpeedButton.isEnabled = false;
		
		GameSpeedController.Instance.UpdateInGameSpeed(GameConstants.superSpeedTimeScale,
			true);

	}
}
