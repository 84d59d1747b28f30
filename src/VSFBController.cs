/*
 * Lazily created singleton that records whether a friends-list update succeeded and relays the
 * outcome to static delegates other code can attach to. Each delegate starts as an empty anonymous
 * method, so raising it with no subscribers does nothing instead of throwing.
 */
using UnityEngine;

public class VSFBController
{
	// singleton
	static VSFBController s_Instance = null;
	
	private string storedAccessToken;
	private bool hasFriends;
	private bool initialized;

	public delegate void OnFriendsListUpdatedDelegate();
	public static OnFriendsListUpdatedDelegate FriendsListUpdatedExternal = delegate() { };
	
	public delegate void OnFriendsListUpdateFailureDelegate();
	public static OnFriendsListUpdateFailureDelegate FriendsListUpdateFailureExternal = delegate() { };
	
	public delegate void OnFBLoginFailureDelegate(FBLoginFailed code, string msg);
	public static OnFBLoginFailureDelegate FBLoginFailureExternal = delegate(FBLoginFailed a, string b) { };
	
	private VSFBController() {
		
	}
	
	/// <summary>
	/// Creates the instance on first access and returns that same one afterwards. The private
	/// constructor leaves this as the only way to obtain it.
	/// </summary>
	public static VSFBController Instance {
		get {
			// if it's the first call, we create the instance.
			if(s_Instance == null) {
				s_Instance = new VSFBController();
			}
			
			// we return the instance
			return s_Instance;
		}
	}
	
	public bool IsInitialized {
		get {
			return initialized;
		}
	}
	
	public void OnFriendsListsUpdated() {
		hasFriends = true;
		FriendsListUpdatedExternal ();
	}

	public void OnFriendsListUpdatedFailure() {
		hasFriends = false;
		FriendsListUpdateFailureExternal ();
	}
}
