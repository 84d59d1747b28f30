using UnityEngine;

// Full-screen movies (the intro): NAME.mp4 in StreamingAssets, on a black background, cancelled by a touch.
public class Videos : MonoBehaviour
{
	public static Videos Instance;

	private void Awake()
	{
		Instance = this;
	}

	public void PlayVideo(string name)
	{
		Handheld.PlayFullScreenMovie(name + ".mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
	}
}
