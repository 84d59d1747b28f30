/*
 * Runs one modal popup that holds several message layouts as child objects: OK message, yes/no,
 * small text, energy refill, combo reveal, combo purchase, quit and game save. Each Show method
 * fills labels, stores callbacks, shows the panel and activates its layout, and most register a
 * back-button action with BackButtonManager. DoneViewingMessage is the shared close path, and
 * YesToMessage and NoToMessage call it before invoking the stored delegate. While an energy
 * message is open, Update refreshes the refill timers every frame and swaps in a "full" message
 * once energy is full.
 */
using UnityEngine;

public class DialogueDisplayPanel : BasePanel
{
	public delegate void OnNoClickedDel();

	public delegate void OnYesClickedDel();

	public static DialogueDisplayPanel Instance;

	public UILabel msgTitle;

	public UILabel msgBody;

	public UILabel yesNoTitle;

	public UILabel yesNoBody;

	public UILabel smallBody;

	public UILabel energyTitleLabel;

	public UILabel energyRefillTimeLabel;

	public UILabel fullEnergyRefillTimeLabel;

	public UILabel energyCostLabel;

	public UILabel gameSaveTitleLabel;

	public UILabel gameSaveBodyLabel;

	public Transform okMessage;

	public Transform okMessageButton;

	public Transform yesNoMessage;

	public Transform smallMessage;

	public Transform energyMessage;

	public Transform comboRevealMessage;

	public Transform comboCompletePurchaseMessage;

	public Transform quitMessage;

	public Transform gameSaveMessage;

	public bool isUpdating;

	public GameObject energyButton;

	public Transform background;

	public GameObject xButton;

	public GameObject comboResearchXButton;

	public GameObject leftHandObject;

	public GameObject rightHandObject;

	public UISprite energyIcon;

	public CurrencyDisplay currencyCounter;

	public UnlockDropDown unlockDropDown;

	private bool otherDialogFollows;

	/// <summary>
	/// DoneViewingMessage does not clear the delegates, so they persist until a later Show method
	/// replaces them.
	/// </summary>
	private OnYesClickedDel yesClickDelegate;

	private OnNoClickedDel noClickDelegate;

	private bool showingMessage;

	/// <summary>
	/// Gates the per-frame refresh in Update; set by both ShowEnergyMessage overloads and cleared
	/// on hide or when energy is full.
	/// </summary>
	private bool shouldUpdateEnergy;

	/// <summary>
	/// Picks the arena or single-player energy manager in Update, BuyBolts and
	/// EnergyPurchaseConfirmed. OnHide does not reset it, so it keeps the value from the last
	/// energy dialog.
	/// </summary>
	private bool arenaEnergyMessage;

	private bool hasEnergy;

	/// <summary>
	/// Index 0 feeds the next-refill label and index 1 feeds the full-refill label.
	/// </summary>
	private string[] timeStrings = new string[2];

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Null checks let these optional objects stay unassigned in a scene.
	/// </summary>
	protected override void OnHide()
	{
		showingMessage = false;
		shouldUpdateEnergy = false;
		if (energyButton != null)
		{
			energyButton.SetActive(false);
		}
		if (rightHandObject != null)
		{
			rightHandObject.SetActive(false);
		}
		if (leftHandObject != null)
		{
			leftHandObject.SetActive(false);
		}
	}

	/// <summary>
	/// Once energy is full, the dialog is closed and an OK message takes its place, and updates
	/// stop. Otherwise both timer labels are rewritten each frame.
	/// </summary>
	private void Update()
	{
		if (!shouldUpdateEnergy)
		{
			return;
		}
		if (arenaEnergyMessage)
		{
			if (ArenaEnergyManager.Instance.HasFullEnergy())
			{
				DoneViewingMessage();
				Instance.ShowMessage("ENERJUICE FULL!", "YOU USE ENERJUICE TO BATTLE IN THE FUNDERDOME!");
				shouldUpdateEnergy = false;
				return;
			}
			timeStrings = ArenaEnergyManager.Instance.GetTimeMessages();
			energyRefillTimeLabel.text = timeStrings[0].ToUpper();
			fullEnergyRefillTimeLabel.text = timeStrings[1].ToUpper();
		}
		else if (SinglePlayerEnergyManager.Instance.HasFullEnergy())
		{
			DoneViewingMessage();
			Instance.ShowMessage("ENERGY FULL!", "YOU USE ENERGY TO BATTLE. YOU HAVE FULL ENERGY! GO SAVE THE GAY BOTS!");
			shouldUpdateEnergy = false;
		}
		else
		{
			timeStrings = SinglePlayerEnergyManager.Instance.GetTimeMessages();
			energyRefillTimeLabel.text = timeStrings[0].ToUpper();
			fullEnergyRefillTimeLabel.text = timeStrings[1].ToUpper();
		}
	}

	/// <summary>
	/// Close buttons are hidden during the tutorial's main sequence so it cannot be dismissed. The
	/// alert sound plays on every show.
	/// </summary>
	protected override void OnShow()
	{
		showingMessage = true;
		if (TutorialPanel.Instance != null && TutorialPanel.Instance.IsMainSequence())
		{
			xButton.SetActive(false);
			comboResearchXButton.SetActive(false);
		}
		else
		{
			xButton.SetActive(true);
			comboResearchXButton.SetActive(true);
		}
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.alertSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
	}

	/// <summary>
	/// The true flag and SetupTimer(id) set up the purchase variant. Back closes without calling
	/// yesDel.
	/// </summary>
	public void ShowComboCompleteOption(string leftCard, string rightCard, string finalCard, OnYesClickedDel yesDel, int id)
	{
		isUpdating = true;
		ComboRevealDialog dialog = comboCompletePurchaseMessage.GetComponent<ComboRevealDialog>();
		dialog.SetupPanel(leftCard, rightCard, finalCard, true);
		dialog.SetupTimer(id);
		yesClickDelegate = yesDel;
		Show();
		currencyCounter.Show();
		comboCompletePurchaseMessage.gameObject.SetActive(true);
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingMessage);
	}

	/// <summary>
	/// ShowCombo runs only after the layout object is activated.
	/// </summary>
	public void ShowComboReveal(string leftCard, string rightCard, string finalCard)
	{
		isUpdating = true;
		ComboRevealDialog dialog = comboRevealMessage.GetComponent<ComboRevealDialog>();
		dialog.SetupPanel(leftCard, rightCard, finalCard, false);
		Show();
		comboRevealMessage.gameObject.SetActive(true);
		dialog.ShowCombo();
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingMessage);
	}

	public bool IsShowingMessage()
	{
		return showingMessage;
	}

	/// <summary>
	/// Title and body are upper-cased. The energy button is changed only if one is assigned.
	/// </summary>
	public void ShowMessage(string title, string body, bool showEnergyButton = false)
	{
		isUpdating = true;
		msgTitle.text = title.ToUpper();
		msgBody.text = body.ToUpper();
		Show();
		okMessageButton.gameObject.SetActive(true);
		okMessage.gameObject.SetActive(true);
		if (energyButton != null)
		{
			if (showEnergyButton)
			{
				energyButton.SetActive(true);
			}
			else
			{
				energyButton.SetActive(false);
			}
		}
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingMessage);
	}

	public void EnergyClicked()
	{
		DoneViewingMessage();
		LevelSelectPanel.Instance.EnergyClicked();
	}

	/// <summary>
	/// No back-button action is registered and the OK button is hidden, so the caller must close
	/// the dialog itself.
	/// </summary>
	public void ShowMessageNoButton(string title, string body)
	{
		isUpdating = true;
		msgTitle.text = title.ToUpper();
		msgBody.text = body.ToUpper();
		okMessageButton.gameObject.SetActive(false);
		okMessage.gameObject.SetActive(true);
		Show();
	}

	/// <summary>
	/// The yes and no strings are not used. Back is treated as pressing No.
	/// </summary>
	public void ShowYesNo(string title, string body, string yes, string no, OnYesClickedDel yesDelegate, OnNoClickedDel noDelegate = null)
	{
		isUpdating = false;
		otherDialogFollows = false;
		yesClickDelegate = yesDelegate;
		noClickDelegate = noDelegate;
		yesNoTitle.text = title.ToUpper();
		yesNoBody.text = body.ToUpper();
		Show();
		yesNoMessage.gameObject.SetActive(true);
		BackButtonManager.Instance.OnPopupBackButtonPressed(NoToMessage);
	}

	/// <summary>
	/// Hides the dim background, and DoneViewingMessage restores it. No back-button action is
	/// registered.
	/// </summary>
	public void ShowSmallMessage(string body)
	{
		isUpdating = false;
		otherDialogFollows = false;
		background.gameObject.SetActive(false);
		smallBody.text = body.ToUpper();
		Show();
		smallMessage.gameObject.SetActive(true);
	}

	/// <summary>
	/// GetTimeMessages must return at least two strings, because indexes 0 and 1 are read.
	/// MakePixelPerfect resizes the icon to its new sprite.
	/// </summary>
	public void ShowEnergyMessage(bool energyEmpty, bool isArenaEnergy = false)
	{
		shouldUpdateEnergy = true;
		arenaEnergyMessage = isArenaEnergy;
		hasEnergy = !energyEmpty;
		string title = string.Empty;
		string cost = string.Empty;
		string[] times = new string[2];
		if (isArenaEnergy)
		{
			energyIcon.spriteName = "EnerJuice";
			energyIcon.MakePixelPerfect();
			cost = "BUY FULL ENERJUICE (" + ArenaEnergyManager.Instance.GetMaxEnergy() + ") RECHARGE FOR " + GameConstants.arenaEnergyRefillCost + " BOLTS?";
			times = ArenaEnergyManager.Instance.GetTimeMessages();
			title = "YOU HAVE " + ArenaEnergyManager.Instance.GetCurrentEnergy() + " ENERJUICE!";
		}
		else
		{
			energyIcon.spriteName = "Battery";
			energyIcon.MakePixelPerfect();
			cost = "BUY FULL ENERGY (" + SinglePlayerEnergyManager.Instance.GetMaxEnergy() + ") RECHARGE FOR " + GameConstants.energyRefillCost + " BOLTS?";
			times = SinglePlayerEnergyManager.Instance.GetTimeMessages();
			title = "YOU HAVE " + SinglePlayerEnergyManager.Instance.GetCurrentEnergy() + " ENERGY!";
		}
		energyTitleLabel.text = title.ToUpper();
		energyCostLabel.text = cost.ToUpper();
		energyRefillTimeLabel.text = times[0].ToUpper();
		fullEnergyRefillTimeLabel.text = times[1].ToUpper();
		Show();
		currencyCounter.Show();
		energyMessage.gameObject.SetActive(true);
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingMessage);
	}

	/// <summary>
	/// Only the next-refill label is set. The full-refill label keeps its old text until Update
	/// overwrites both.
	/// </summary>
	public void ShowEnergyMessage(string title, string time, string cost, bool isArenaEnergy = false)
	{
		shouldUpdateEnergy = true;
		arenaEnergyMessage = isArenaEnergy;
		energyTitleLabel.text = title.ToUpper();
		energyCostLabel.text = cost.ToUpper();
		energyRefillTimeLabel.text = time.ToUpper();
		Show();
		currencyCounter.Show();
		energyMessage.gameObject.SetActive(true);
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneViewingMessage);
	}

	/// <summary>
	/// The background is hidden only when nothing is showing yet, so an unlock over an open dialog
	/// keeps that dialog's backdrop.
	/// </summary>
	public void ShowUnlock(string opponent)
	{
		isUpdating = false;
		if (!isShowing)
		{
			background.gameObject.SetActive(false);
		}
		Show();
		unlockDropDown.ShowAvatarUnlock(opponent);
	}

	public void ShowGameSaveMessage(string title, string body, OnYesClickedDel yesDelegate, OnNoClickedDel noDelegate)
	{
		isUpdating = false;
		otherDialogFollows = false;
		yesClickDelegate = yesDelegate;
		noClickDelegate = noDelegate;
		gameSaveTitleLabel.text = title.ToUpper();
		gameSaveBodyLabel.text = body.ToUpper();
		Show();
		gameSaveMessage.gameObject.SetActive(true);
	}

	/// <summary>
	/// Pressing back on the quit prompt closes it and makes QuitGame the next back-button action.
	/// </summary>
	private void BackToMain()
	{
		BackButtonManager.Instance.OnPopupBackButtonPressed(MainMenuPanel.Instance.QuitGame);
		DoneViewingMessage();
	}

	public void ShowQuitMessage(OnYesClickedDel yesDelegate)
	{
		yesClickDelegate = yesDelegate;
		Show();
		quitMessage.gameObject.SetActive(true);
		BackButtonManager.Instance.OnPopupBackButtonPressed(BackToMain);
	}

	/// <summary>
	/// In the tutorial's main sequence, closing continues the tutorial by hitting research button 0
	/// and reshowing the tutorial panel.
	/// </summary>
	public void CloseComboReveal()
	{
		DoneViewingMessage();
		if (TutorialPanel.Instance.IsMainSequence())
		{
			ComboResearchPanel.Instance.ResearchButtonHit(0);
			TutorialPanel.Instance.Show();
		}
	}

	/// <summary>
	/// Deactivates all eight layouts, whichever one is open. It also returns the cards held by both
	/// combo dialogs.
	/// </summary>
	public void DoneViewingMessage()
	{
		isUpdating = false;
		okMessage.gameObject.SetActive(false);
		yesNoMessage.gameObject.SetActive(false);
		smallMessage.gameObject.SetActive(false);
		energyMessage.gameObject.SetActive(false);
		comboRevealMessage.gameObject.SetActive(false);
		comboCompletePurchaseMessage.gameObject.SetActive(false);
		quitMessage.gameObject.SetActive(false);
		gameSaveMessage.gameObject.SetActive(false);
		currencyCounter.Hide();
		background.gameObject.SetActive(true);
		comboCompletePurchaseMessage.GetComponent<ComboRevealDialog>().ReturnCards();
		comboRevealMessage.GetComponent<ComboRevealDialog>().ReturnCards();
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.checkSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		Hide();
	}

	/// <summary>
	/// Unlike ShowMessage, these setters do not upper-case the text.
	/// </summary>
	public void UpdateMessage(string body)
	{
		msgBody.text = body;
	}

	public void UpdateTitle(string title)
	{
		msgTitle.text = title;
	}

	/// <summary>
	/// The dialog closes before the callback runs, so the callback can open another dialog without
	/// it being hidden straight away.
	/// </summary>
	public void YesToMessage()
	{
		DoneViewingMessage();
		if (yesClickDelegate != null)
		{
			yesClickDelegate();
		}
	}

	public void NoToMessage()
	{
		DoneViewingMessage();
		if (noClickDelegate != null)
		{
			noClickDelegate();
		}
	}

	/// <summary>
	/// The player needs at least the refill cost in bolts to get the confirmation. Otherwise a "not
	/// enough bolts" message replaces the energy layout.
	/// </summary>
	private void BuyBolts()
	{
		energyMessage.gameObject.SetActive(false);
		if (arenaEnergyMessage)
		{
			if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts) >= GameConstants.arenaEnergyRefillCost)
			{
				ShowYesNo("ENERJUICE REFILL", "ARE YOU SURE YOU WANT TO BUY AN ENERJUICE REFILL FOR " + GameConstants.arenaEnergyRefillCost + " BOLTS?", string.Empty, string.Empty, EnergyPurchaseConfirmed, null);
			}
			else
			{
				ShowMessage("NOT ENOUGH BOLTS", "YOU DO NOT HAVE ENOUGH BOLTS TO BUY AN ENERJUICE REFILL!");
			}
		}
		else if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts) >= GameConstants.energyRefillCost)
		{
			ShowYesNo("ENERGY REFILL", "ARE YOU SURE YOU WANT TO BUY AN ENERGY REFILL FOR " + GameConstants.energyRefillCost + " BOLTS?", string.Empty, string.Empty, EnergyPurchaseConfirmed, null);
		}
		else
		{
			ShowMessage("NOT ENOUGH BOLTS", "YOU DO NOT HAVE ENOUGH BOLTS TO BUY AN ENERGY REFILL!");
		}
	}

	/// <summary>
	/// Reached through YesToMessage after the confirmation closes. arenaEnergyMessage still holds
	/// the choice made in the energy dialog.
	/// </summary>
	private void EnergyPurchaseConfirmed()
	{
		if (arenaEnergyMessage)
		{
			InventoryManager.Instance.SpendCurrency(CurrencyType.Bolts, -GameConstants.arenaEnergyRefillCost);
			Instance.ShowMessage("PURCHASE COMPLETED!", "ENERJUICE REFILL AWARDED!");
			ArenaEnergyManager.Instance.ResetEnergy();
		}
		else
		{
			InventoryManager.Instance.SpendCurrency(CurrencyType.Bolts, -GameConstants.energyRefillCost);
			Instance.ShowMessage("PURCHASE COMPLETED!", "ENERGY REFILL AWARDED!");
			SinglePlayerEnergyManager.Instance.ResetEnergy();
		}
	}

	/// <summary>
	/// Hand heights follow the control only while the panel is not showing. A relative position of
	/// 0 hides both hands, a negative one shows the left hand, and a positive one shows the right.
	/// </summary>
	public void UpdateHand(CardAddControl control, Transform left, Transform right)
	{
		if (!IsShowing())
		{
			leftHandObject.transform.position = new Vector3(leftHandObject.transform.position.x, control.transform.position.y, leftHandObject.transform.position.z);
			rightHandObject.transform.position = new Vector3(rightHandObject.transform.position.x, control.transform.position.y, rightHandObject.transform.position.z);
		}
		int relativeCardPosition = control.GetRelativeCardPosition(left, right, TutorialPanel.Instance.cardToSelect);
		if (relativeCardPosition == 0)
		{
			rightHandObject.SetActive(false);
			leftHandObject.SetActive(false);
		}
		else if (relativeCardPosition < 0)
		{
			rightHandObject.SetActive(false);
			leftHandObject.SetActive(true);
		}
		else
		{
			leftHandObject.SetActive(false);
			rightHandObject.SetActive(true);
		}
	}
}
