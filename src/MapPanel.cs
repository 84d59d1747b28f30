/*
 * Runs the single-player world map panel. Each time it is shown, it sets every world marker to
 * open, beaten or locked from saved star counts, and hooks the back button. Picking a world saves
 * it as the current world and hands over to the level select panel. Going back fades out for half
 * a second before returning to the main menu.
 */
using UnityEngine;
using System.Collections;

public class MapPanel : BasePanel {
	public static MapPanel Instance;
	public SingleplayerWorldMarker[] worlds;
	
	protected override void OnShow() {
		CheckUnlockedWorlds();
		
		BackButtonManager.Instance.OnBackButtonPressed(BackHit);
	}
	
	protected override void OnHide() {
	
	}
	
	void Awake() {
		// Instance is set in Awake, so it is only valid once this panel object has been loaded.
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	
	/// <summary>
	/// A world's progress is the saved star count stored under its "2" level key. World 0 is never
	/// locked. Any later world is open when the previous world has stars and this one has none,
	/// beaten when both have stars, and locked in every other case, including when it has stars but
	/// the previous one does not.
	/// </summary>
	public void CheckUnlockedWorlds() {
		for(int i = 0; i < GameConstants.numberOfSinglePlayerWorlds; i++) {
			int starAmnt = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + i + DataKeys.LEVELINFIX + "2", 0);
			if(i == 0) {
				if(starAmnt > 0) {
					worlds[i].Beaten();
				}
				else {
					worlds[i].Open();
				}
			}
			else {
				int prevWorldStarAmnt = KeychainPrefs.GetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + (i - 1) + DataKeys.LEVELINFIX + "2", 0);
				
				if((prevWorldStarAmnt > 0) && (starAmnt == 0)) {
					worlds[i].Open();
				}
				else if((prevWorldStarAmnt > 0) && (starAmnt > 0)) {
					worlds[i].Beaten();
				}
				else {
					worlds[i].Locked();
				}
			}
		}
	}
	
	public void BackHit() {
		StartCoroutine(DelayBackHit());
	}
	
	public IEnumerator DelayBackHit() {
		FadePanel.Instance.FastFade();
		// The fade plays for 0.5 s before the map is hidden and the main menu is shown.
		yield return new WaitForSeconds(0.5f);
		Hide();
		MainMenuPanel.Instance.Show();
	}
	
	public void WorldButtonHit(int world) {
		KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, world);
		MapPanel.Instance.Hide();
		this.Hide();
		
		//Here, we have hit the world that we are trying to look at
		LevelSelectPanel.Instance.SetInspectedWorld(world);
		// The level select panel is given the world before it is shown, so it opens on that world.
		LevelSelectPanel.Instance.Show();
	}
	
	public void ShowLockedExplanation(int world) {
	
		// world must be at least 1, because the message also names the previous world.
		string myRegion = worlds[world].worldName;
		string prevRegion = worlds[world-1].worldName;
		DialogueDisplayPanel.Instance.ShowMessage("DISTRICT UNAVAILABLE", "FREE ALL GAY BOTS AT " + prevRegion + " TO UNLOCK " + myRegion + "!", false);
	}
	
	void ShowComingSoonExplanation() {
		DialogueDisplayPanel.Instance.ShowMessage("COMING SOON!", "STAY TUNED FOR FUTURE TRANSMISSIONS!", false);
	}
	
    public void DebugUnlockWorlds()
    {
        for(int i = 0; i < GameConstants.numberOfSinglePlayerWorlds; i++)
        {
            // Saving one star for every world makes CheckUnlockedWorlds report each world as
            // beaten the next time the map is shown.
            KeychainPrefs.SetInt(DataKeys.SINGLEPLAYER_STARS_APPEND_WORLD + i + DataKeys.LEVELINFIX + "2", 1);
        }
    }
}
