/*
 * Panel with no behaviour of its own beyond publishing itself through Instance.
 */
using UnityEngine;

public class WaitingPanel : BasePanel
{
	public static WaitingPanel Instance;
	
	private void Awake()
	{
		Instance = this;
	}

	void Start () {
	
	}
	
	protected override void OnShow()
	{	
	}
	
	protected override void OnHide()
	{
	}
}
