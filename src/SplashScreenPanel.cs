/*
 * Registers itself as the shared instance on Awake. Showing or hiding it does nothing extra.
 */
using UnityEngine;

/*
 * The splash screen panel.
 */
public class SplashScreenPanel : BasePanel {
	
	public static SplashScreenPanel Instance;
	
	private void Awake () {
		Instance = this;
	}

	private void Start () {

	}
	
	protected override void OnShow () {
		
	}
	
	protected override void OnHide () {
		
	}
}
