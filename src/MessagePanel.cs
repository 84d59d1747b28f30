/*
 * Singleton panel with empty show and hide hooks; Awake only publishes Instance.
 */
using UnityEngine;

public class MessagePanel : BasePanel {

	public static MessagePanel Instance;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	protected override void OnShow()
	{

	}

	protected override void OnHide()
	{
		
	}

}
