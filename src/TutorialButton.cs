/*
 * Remembers a button's original parent and local position, so a tutorial can move the button and
 * later put it back when the tutorial message closes.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour 
{
	public int tutorialButtonID = 0;
	public Transform buttonTransform;
	public Transform parentTransform;
	public Transform arrowPosition;
	
	
	public Vector3 home;
	public Vector3 homeSize;
	
	
	
	public void ReturnButton ()
	{
		buttonTransform.parent = parentTransform;
		buttonTransform.localPosition = home;
		
		// Unsubscribes itself, so one close event restores the button only once.
		TutorialPanel.Instance.MessageClosed -= ReturnButton;
	}
	
	
	
	public void SetButton ( GameObject buttonObj )
	{
		parentTransform = buttonObj.transform.parent;
		buttonTransform = buttonObj.transform;
		
		home = buttonObj.transform.localPosition;
	}
	
	
	/// <summary>
	/// Re-records only the position and keeps the transforms already assigned.
	/// </summary>
	public void SetButton ()
	{
		home = buttonTransform.localPosition;
	}
	

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
