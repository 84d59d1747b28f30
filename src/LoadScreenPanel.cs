/*
 * Registers itself as the static Instance in Awake; showing and hiding add nothing else.
 */
using UnityEngine;

public class LoadScreenPanel : BasePanel
{
	public static LoadScreenPanel Instance;

	void Awake()
	{
		Instance = this;
	}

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
