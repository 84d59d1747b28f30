/*
 * Switches between paired on and off sprites, keeping one active; the parameterless Toggle flips
 * based on the on sprite's state and returns the new state.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
	
	[SerializeField]
	public UISprite onSprite;
	[SerializeField]
	public UISprite offSprite;
	
	public bool Toggle()
	{
		if (onSprite.gameObject.activeSelf)
		{
			onSprite.gameObject.SetActive(false);
			offSprite.gameObject.SetActive(true);
			return false;
		}
		onSprite.gameObject.SetActive(true);
		offSprite.gameObject.SetActive(false);
		return true;
	}

	public void Toggle(bool turnOn)
	{
		onSprite.gameObject.SetActive(turnOn);
		offSprite.gameObject.SetActive(!turnOn);
	}
	
}
