/*
 * Shows a rotating tip after a defeat and points the Yes button at the matching panel.
 * SetDefeatMessage hides every tip object, advances a counter saved in KeychainPrefs, fills the
 * label through SetDefeatScreen and replaces the OnYes handler. YesClicked and NoClicked invoke
 * whichever handlers are set. Every Yes destination closes the end-game panel through its
 * smart-defeat path, while No closes it normally.
 */
using UnityEngine;

public class SmartDefeatScreen : MonoBehaviour 
{
	public UILabel messageLabel;
	
	public GameObject storeMessage;
	public GameObject upgradeMessage;
	public GameObject researchMessage;
	public GameObject powersMessage;

	
	public delegate void SmartDefeatCallbacks();
	
	SmartDefeatCallbacks OnYes;
	SmartDefeatCallbacks OnNo;
	
	void Start ()
	{
		// Added once here and never reset, unlike OnYes, so No ends the end-game view whatever tip
		// is shown.
		OnNo += new SmartDefeatCallbacks( DoneViewingEndGame );
	}
	
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	
	
	/// <summary>
	/// Only switches the chosen tip on; it relies on SetDefeatMessage having switched all four off
	/// first.
	/// </summary>
	void SetDefeatScreen( string message, DefeatTarget target )
	{
		messageLabel.text = message;

		if( target == DefeatTarget.Store )
		{
			storeMessage.SetActive(true);
		}
		else if( target == DefeatTarget.Upgrade )
		{
			upgradeMessage.SetActive(true);
		}
		else if (target == DefeatTarget.Research)
		{
			researchMessage.SetActive(true);
		}
		else if (target == DefeatTarget.Powers)
		{
			powersMessage.SetActive(true);
		}

	}
	
	
	public void YesClicked()
	{
		if( OnYes != null )
		{
			OnYes();	
		}
	}
	
	public void NoClicked()
	{
		if( OnNo != null )
		{
			OnNo();
		}
	}
	
	
	
	public void SetDefeatMessage()
	{
		storeMessage.SetActive(false);
		upgradeMessage.SetActive(false);
		researchMessage.SetActive(false);
		powersMessage.SetActive(false);
		
		int messageCounter = KeychainPrefs.GetInt( DataKeys.PREVIOUS_SMART_MESSAGE, 0 );
		
		
		// Cycles through 0 to 3: a stored 3 becomes 0, which is the store tip.
		messageCounter = (messageCounter+1) % 4;
		
		
		KeychainPrefs.SetInt( DataKeys.PREVIOUS_SMART_MESSAGE, messageCounter );
		
		
		// Players below level 4 skip the upgrade tip. The skip is not saved, so a stored 1 shows
		// research here.
		if( messageCounter == 1 && PlayerLevelManager.Instance.GetCurrentLevel() < 4 )
		{
			messageCounter = (messageCounter+1) % 4;
		}
		
		

		// Clears the previous tip's handler so Yes opens only the current destination.
		OnYes = null;
		
		
		if( messageCounter == 0 )
		{
			SetDefeatScreen( "VISIT THE STORE TO GET NEW CARD PACKS!", DefeatTarget.Store );
			OnYes += new SmartDefeatCallbacks( GoToStore );
		}
		else if( messageCounter == 1 )
		{
			SetDefeatScreen( "UPGRADE CARDS IN THE WORKSHOP!", DefeatTarget.Upgrade );
			OnYes += new SmartDefeatCallbacks( GoToUpgrade );
		}
		else if( messageCounter == 2 )
		{
			// if all is researching, move on to next kind of message
			bool noAvailableJobs = KeychainPrefs.HasKey( "RAINBOWBOTS_Research_EndTime_Slot_0" ) && KeychainPrefs.HasKey( "RAINBOWBOTS_Research_EndTime_Slot_1" ) && KeychainPrefs.HasKey( "RAINBOWBOTS_Research_EndTime_Slot_2" );
			
			if( noAvailableJobs )
			{
				Debug.Log( "Research all full, grab next message" );
				// The saved counter is now 2, so this recursive call advances it to 3 and shows
				// the powers tip.
				SetDefeatMessage();
			}
			else 
			{
				SetDefeatScreen( "RESEARCH NEW COMBOS IN THE WORKSHOP!", DefeatTarget.Research );
				OnYes += new SmartDefeatCallbacks( GoToResearch );
			}
		}
		else if (messageCounter == 3)
		{
			SetDefeatScreen( "TRY CHANGING POWERS FROM YOUR PROFILE!", DefeatTarget.Powers );
			OnYes += new SmartDefeatCallbacks( GoToProfile );
		}

	}
	
	
	void DoneViewingEndGame()
	{
		EndGamePanel.Instance.DoneViewingEndGame();
	}
	
	void GoToStore()
	{
		EndGamePanel.Instance.DoneViewingEndGameFromSmartDefeat();
		StorePanel.Instance.Show();
	}
	
	void GoToUpgrade()
	{
		EndGamePanel.Instance.DoneViewingEndGameFromSmartDefeat();
		UpgradePanel.Instance.Show( "Upgrade", "SmartDefeat" );
	}
	
	void GoToResearch()
	{
		EndGamePanel.Instance.DoneViewingEndGameFromSmartDefeat();
		ComboResearchPanel.Instance.Show();
	}

	void GoToProfile()
	{
		EndGamePanel.Instance.DoneViewingEndGameFromSmartDefeat();
		ProfileEditPanel.Instance.Show();
	}
}
