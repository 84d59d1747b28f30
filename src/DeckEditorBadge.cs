/*
 * Shows the badge only when DeckEditor reports new cards, and writes that count into its label.
 */
using UnityEngine;

public class DeckEditorBadge : MonoBehaviour
{
	public UILabel label;	
	
	public void CheckForVisibility()
	{
		if(IsVisible())
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public bool IsVisible()
	{
		int newCardCount = DeckEditor.GetCountOfNewCards();
		if(newCardCount > 0)
		{
			// Two-digit counts get a smaller label scale: 12 uses 40, while 7 uses 50.
			if(newCardCount > 9)
			{
				label.transform.localScale = new Vector3(40,40,1.0f);
			}
			else
			{
				label.transform.localScale = new Vector3(50,50,1.0f);
			}
			
			label.text = newCardCount.ToString();
			return true;
		}
		return false;
	}
	
}
