/*
 * Shows one player before a match: SetupDisplay fills the portrait, upper-cased name and power
 * icon and resets the slide tween, then ShowPlayer plays it.
 */
using System;
using UnityEngine;

public class PreGamePlayerDisplay : MonoBehaviour
{
	
	[SerializeField]
	public UITexture texture;
	[SerializeField]
	public UILabel name;
	[SerializeField]
	public UISprite powerIcon;
	[SerializeField]
	public TweenPosition tweenPos;
	
	public PreGamePlayerDisplay()
	{
	}
	
	public void SetupDisplay(String username, Texture2D userTex, PlayerActivatorType type)
	{
		texture.mainTexture = userTex;
		name.text = username.ToUpper();
		// The activator type's integer value indexes comboSpriteNames, so the array needs an entry
		// for every type.
		powerIcon.spriteName = GameConstants.comboSpriteNames[(int)type];
		tweenPos.Reset();
	}
	
	public void ShowPlayer()
	{
		tweenPos.Play(true);
	}
	
}
