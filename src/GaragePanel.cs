/*
 * Workshop hub panel that routes to research or upgrades and back to the main menu. On each show
 * it recomputes from the player's level whether upgrades are unlocked, toggling the lock and
 * upgrade icons, and binds the back button to BackHit.
 */
using UnityEngine;

public class GaragePanel : BasePanel 
{
	public static GaragePanel Instance;

	public ResearchBadge badge;
	public GameObject upgradeIcon;
	public GameObject lockIcon;
	/// <summary>
	/// Recomputed by CheckUpgradeUnlock on every show, so a value set elsewhere lasts only until
	/// then.
	/// </summary>
	public bool upgradeUnlocked = false;

	private void Awake()
	{
		Instance = this;
	}

	protected override void OnShow()
	{
		CheckUpgradeUnlock();
		badge.CheckForVisibility();
		
		BackButtonManager.Instance.OnBackButtonPressed(BackHit);
	}
	
	protected override void OnHide()
	{
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	public void ShowResearch()
	{
		// Closes the tutorial message first while the main tutorial sequence is running.
		if ( TutorialPanel.Instance.IsMainSequence() == true)
		{
			TutorialPanel.Instance.CloseMessage();
		}

		Hide();
		ComboResearchPanel.Instance.Show("Research", "Workshop");
	}

	public void ShowUpgrade()
	{
		// While locked, a dialogue explains the requirement and this panel stays open.
		if (upgradeUnlocked ==  false)
		{
			DialogueDisplayPanel.Instance.ShowMessage("UPGRADES LOCKED", "UNLOCK UPGRADES AT LEVEL 3!", false);
		}
		else
		{
			Hide();
			UpgradePanel.Instance.Show("Upgrade", "Workshop");
		}
	}

	public void BackHit()
	{
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
		
		Hide();
		MainMenuPanel.Instance.Show();
	}

	private void CheckUpgradeUnlock()
	{
		int level = PlayerLevelManager.Instance.GetCurrentLevel();
		
		// If upgradeUnlockLevel were 3, level 2 would show the lock and levels 3 and up the
		// upgrade icon.
		if (level < GameConstants.upgradeUnlockLevel)
		{
			lockIcon.SetActive(true);
			upgradeIcon.SetActive(false);
			upgradeUnlocked = false;
		}
		else
		{
			lockIcon.SetActive(false);
			upgradeIcon.SetActive(true);
			upgradeUnlocked = true;
		}	
	}
}
