/*
 * Lets the player pick the red, blue or green combo power, stores the choice in KeychainPrefs and
 * passes it to the profile panels. When shown, the button of the saved type is disabled. During
 * the main tutorial all buttons stay enabled and the close button is hidden until a choice is
 * made, which also stores a starter deck and moves the tutorial on.
 */
using UnityEngine;

public class ComboPowerSelectionPanel : BasePanel
{
	public static ComboPowerSelectionPanel Instance;

	public UIButton redBtn;

	public UIButton blueBtn;

	public UIButton greenBtn;

	public GameObject xButton;

	private void Awake()
	{
		Instance = this;
	}

	protected override void OnShow()
	{
		// Without a saved type, or during the main tutorial, every button is enabled; otherwise
		// the saved type's button is disabled.
		if (!KeychainPrefs.HasKey(DataKeys.USER_POWERTYPE_KEY) || TutorialPanel.Instance.IsMainSequence())
		{
			ResetButtonState();
		}
		else
		{
			PlayerActivatorType userActivatorType = (PlayerActivatorType)KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY);
			UpdateCurrentButtonState(userActivatorType);
		}
		if (TutorialPanel.Instance.IsMainSequence())
		{
			xButton.SetActive(false);
			ResetButtonState();
		}
		else
		{
			xButton.SetActive(true);
			BackButtonManager.Instance.OnPopupBackButtonPressed(ClosePowerSelection);
		}
	}

	protected override void OnHide()
	{
	}

	/// <summary>
	/// Disables the chosen button and enables the other two. Turning the GameObject off and on
	/// makes Unity run its disable and enable handlers again. Any other enum value leaves
	/// starterDeck empty.
	/// </summary>
	private void UpdateCurrentButtonState(PlayerActivatorType userActivatorType)
	{
		string starterDeck = string.Empty;
		switch (userActivatorType)
		{
		case PlayerActivatorType.Red:
			starterDeck = "Starter_Damage";
			redBtn.isEnabled = false;
			redBtn.gameObject.SetActive(false);
			redBtn.gameObject.SetActive(true);
			blueBtn.isEnabled = true;
			greenBtn.isEnabled = true;
			break;
		case PlayerActivatorType.Blue:
			starterDeck = "Starter_Healing";
			redBtn.isEnabled = true;
			blueBtn.isEnabled = false;
			blueBtn.gameObject.SetActive(false);
			blueBtn.gameObject.SetActive(true);
			greenBtn.isEnabled = true;
			break;
		case PlayerActivatorType.Green:
			starterDeck = "Starter_Boost";
			redBtn.isEnabled = true;
			blueBtn.isEnabled = true;
			greenBtn.isEnabled = false;
			greenBtn.gameObject.SetActive(false);
			greenBtn.gameObject.SetActive(true);
			break;
		}
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.checkSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		// In the main tutorial the chosen type and its starter deck name are stored before the
		// tutorial moves on.
		if (TutorialPanel.Instance.IsMainSequence())
		{
			Debug.LogError("Starter deck set to " + starterDeck + " with index " + (int)userActivatorType);
			KeychainPrefs.SetInt(DataKeys.TUTORIAL_TYPE_CHOSEN_KEY, (int)userActivatorType);
			KeychainPrefs.SetString(DataKeys.TUTORIAL_DECK_CHOSEN_KEY, starterDeck);
			TutorialPanel.Instance.MainSequence();
		}
	}

	public void ResetButtonState()
	{
		redBtn.isEnabled = true;
		blueBtn.isEnabled = true;
		greenBtn.isEnabled = true;
		greenBtn.gameObject.SetActive(false);
		greenBtn.gameObject.SetActive(true);
		blueBtn.gameObject.SetActive(false);
		blueBtn.gameObject.SetActive(true);
		redBtn.gameObject.SetActive(false);
		redBtn.gameObject.SetActive(true);
	}

	public void RedBtnHit()
	{
		PowerSelectionBtnHit(PlayerActivatorType.Red);
	}

	public void BlueBtnHit()
	{
		PowerSelectionBtnHit(PlayerActivatorType.Blue);
	}

	public void GreenBtnHit()
	{
		PowerSelectionBtnHit(PlayerActivatorType.Green);
	}

	/// <summary>
	/// The type is saved first, so the tutorial step inside UpdateCurrentButtonState and the later
	/// listeners see the new value.
	/// </summary>
	public void PowerSelectionBtnHit(PlayerActivatorType btnType)
	{
		KeychainPrefs.SetInt(DataKeys.USER_POWERTYPE_KEY, (int)btnType);
		UpdateCurrentButtonState(btnType);
		GameEvents.Instance.PlayerTypeChanged();
		ProfileEditPanel.Instance.SetComboPower(btnType);
		ProfileHUDPanel.Instance.SetComboPower(btnType);
		Hide();
	}

	private void ClosePowerSelection()
	{
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		Hide();
	}
}
