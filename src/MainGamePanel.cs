/*
 * Brings up the in-match UI: shows the HUD panel and sets up its player displays, then shows the
 * hand panel and resets the hand.
 */
using UnityEngine;

public class MainGamePanel : BasePanel 
{
	public static MainGamePanel Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{}

	protected override void OnShow()
	{}

	protected override void OnHide()
	{}

	public void SetupMainGameUI()
	{
		MainGameGUIPanel.Instance.Show();
		MainGameGUIPanel.Instance.SetupPlayerDisplays();
		PlayerHandPanel.Instance.Show();
		PlayerHandPanel.Instance.ResetHand();
	}
}
