/*
 * Fills in a player's picture and name and toggles a loss marker. SetupDisplay always clears the
 * marker, so SetDefeated must come after it.
 */
using UnityEngine;

public class EndGamePlayerDisplay : MonoBehaviour
{
	public UITexture texture;
	public UILabel name;
	public GameObject lossMark;
	
	public void SetupDisplay(string username, Texture2D userTex)
	{
		lossMark.SetActive(false);
		texture.mainTexture = userTex;
		name.text = username;
	}
	
	public void SetDefeated(bool defeated)
	{
		lossMark.SetActive(defeated);
	}
}
