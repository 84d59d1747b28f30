using UnityEngine;

// The match speed the player picked (MainGameMenuPanel). Time.timeScale takes it only while a match is on
// screen (MainGameGUIPanel showing), so menus keep normal speed, and goes back to 1 when the match ends.
public class GameSpeedController : MonoBehaviour
{
	public static GameSpeedController Instance;

	private float inGameSpeed = GameConstants.baseSpeedTimeScale;
	private bool inMatch;

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (InMatch() != inMatch)
		{
			inMatch = !inMatch;
			Time.timeScale = inMatch ? inGameSpeed : GameConstants.baseSpeedTimeScale;
		}
	}

	public float GetInGameSpeed()
	{
		return inGameSpeed;
	}

	// The flag (always true in the callers) changes nothing.
	public void UpdateInGameSpeed(float speed, bool flag)
	{
		inGameSpeed = speed;
		if (InMatch())
		{
			Time.timeScale = speed;
		}
	}

	private bool InMatch()
	{
		return MainGameGUIPanel.Instance != null && MainGameGUIPanel.Instance.IsShowing();
	}
}
