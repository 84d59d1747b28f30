using System;
using UnityEngine;

/// <summary>
/// The game's side of the VS server: logs in and out through VSUserManager and asks for arena opponents,
/// reporting to the callbacks the screens set. Errors are passed on as (code, message); code 0 is no connection.
/// Lives across scenes, as the services it adds to its object do.
/// </summary>
public class VSManager : MonoBehaviour
{
	public static VSManager Instance;

	// The first path segment of every call to the server.
	public string appName;

	private Action<bool, string, bool> currentUserUpdatedCB = delegate(bool isLoggedIn, string user, bool isRefresh) {};
	private Action<int, string> loginErrorCB = delegate(int code, string msg) {};
	private Action<string> arenaOpponentGetSuccessCB = delegate(string json) {};
	private Action<int, string> arenaOpponentGetFailureCB = delegate(int code, string msg) {};

	private bool wasLoggedIn;

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetCurrentUserUpdatedCB(Action<bool, string, bool> cb)
	{
		currentUserUpdatedCB = cb;
	}

	public void SetLoginErrorCB(Action<int, string> cb)
	{
		loginErrorCB = cb;
	}

	public void SetOnArenaOpponentGetSuccessCB(Action<string> cb)
	{
		arenaOpponentGetSuccessCB = cb;
	}

	public void SetOnArenaOpponentGetFailureCB(Action<int, string> cb)
	{
		arenaOpponentGetFailureCB = cb;
	}

	// Both null: as the guest.
	public void Login(VSUserDetails details, VSCredentials credentials)
	{
		VSUserManager.Instance.Login(details, credentials);
	}

	public void Logout()
	{
		VSUserManager.Instance.Logout();
	}

	public bool GetIsLoggedIn()
	{
		return VSUserManager.Instance.CurrentUser != null;
	}

	// With no user logged in (the login not ended, or failed) the answer is the server's to a call without one: 401.
	public void FindArenaOpponent(VSArenaUserInfo info)
	{
		if (VSUserManager.Instance.CurrentUser == null)
		{
			arenaOpponentGetFailureCB(401, "Not logged in");
			return;
		}
		info.Uuid = VSUserManager.Instance.CurrentUser.Uuid;
		VSArenaService service = gameObject.AddComponent<VSArenaService>();
		service.destroyWhenFinished = true;
		service.OnUpdateUserArenaDataSuccess = delegate(string json)
		{
			arenaOpponentGetSuccessCB(json);
		};
		service.OnUpdateUserArenaDataFailure = delegate(VSError error)
		{
			arenaOpponentGetFailureCB(error.ErrorCode, error.Message);
		};
		service.UpdateArenaData(info);
	}

	// From VSUserManager after every login and logout. A failed login while logged out changes nothing (its
	// error goes to the login error callback), so a screen that logs in again when told "logged out" does not loop.
	public void CurrentUserUpdated(bool loggedIn, VSUser user, bool isRefresh)
	{
		if (loggedIn || wasLoggedIn)
		{
			currentUserUpdatedCB(loggedIn, loggedIn ? user.Uuid : null, isRefresh);
		}
		wasLoggedIn = loggedIn;
	}

	public void LoginFailed(VSError error)
	{
		loginErrorCB(error.ErrorCode, error.Message);
	}
}
