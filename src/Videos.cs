using UnityEngine;

// Full-screen movies (the intro). The movie files are missing art, so a video logs its name and ends at once.
public class Videos : MonoBehaviour
{
	public static Videos Instance;

	private void Awake()
	{
		Instance = this;
	}

	public void PlayVideo(string name)
	{
		Debug.Log("Videos: \"" + name + "\" is missing art; nothing to play");
	}
}
