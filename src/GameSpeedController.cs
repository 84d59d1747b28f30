using UnityEngine;

// The match speed the player picked (MainGameMenuPanel). Time.timeScale takes it only while a match is on screen
// (MainGameGUIPanel showing), so menus keep normal speed; GameController applies it when a match starts and
// puts 1 back when it ends.
public class GameSpeedController : MonoBehaviour
{
	public static GameSpeedController Instance;

	private float inGameSpeed = GameConstants.baseSpeedTimeScale;

	private void Awake()
	{
		Instance = this;
	}

	public float GetInGameSpeed()
	{
		return inGameSpeed;
	}

	// The flag (always true in the callers) changes nothing.
	public void UpdateInGameSpeed(float speed, bool flag)
	{
		inGameSpeed = speed;
		if (MainGameGUIPanel.Instance != null && MainGameGUIPanel.Instance.IsShowing())
		{
			Time.timeScale = speed;
		}
	}
}
