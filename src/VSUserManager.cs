using UnityEngine;

/// <summary>
/// Holds the user logged in to the VS server and its session secret. Logs in with the given details and
/// credentials, or as the guest whose uuid and hashed password are kept in KeychainPrefs (a new guest user is
/// created on the server when none is kept). Every login and logout ends by raising OnCurrentUserUpdated and
/// telling VSManager. Lives across scenes, as the services it adds to its object do.
/// </summary>
public class VSUserManager : MonoBehaviour
{
	private const string GUEST_UUID_KEY = "VSService_Guest_UUID";
	private const string GUEST_PASSWORD_KEY = "VSService_Guest_HashedPassword";

	public static VSUserManager Instance;

	public delegate void CurrentUserUpdated(bool loggedIn, VSUser user, bool isRefresh);
	public static CurrentUserUpdated OnCurrentUserUpdated = delegate(bool loggedIn, VSUser user, bool isRefresh) {};

	private VSUserDetails loginDetails;
	private VSCredentials loginCredentials;

	public VSUser CurrentUser { get; private set; }

	public string CurrentUserSecret { get; private set; }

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

	// Credentials null: the guest.
	public void Login(VSUserDetails details, VSCredentials credentials)
	{
		loginDetails = details;
		loginCredentials = credentials;
		DoCachedLogin(false);
	}

	public void DoCachedLogin(bool isRefresh)
	{
		if (loginCredentials != null)
		{
			LoginUser(null, loginDetails, loginCredentials, isRefresh);
		}
		else if (KeychainPrefs.HasKey(GUEST_UUID_KEY) && KeychainPrefs.HasKey(GUEST_PASSWORD_KEY))
		{
			LoginUser(KeychainPrefs.GetString(GUEST_UUID_KEY), null, new VSPasswordCredentials(KeychainPrefs.GetString(GUEST_PASSWORD_KEY)), isRefresh);
		}
		else
		{
			VSCreateUserService service = gameObject.AddComponent<VSCreateUserService>();
			service.destroyWhenFinished = true;
			service.OnCreateUserSuccess = delegate(VSUser user, string password)
			{
				KeychainPrefs.SetString(GUEST_UUID_KEY, user.Uuid);
				KeychainPrefs.SetString(GUEST_PASSWORD_KEY, password);
				KeychainPrefs.Save();
				LoginUser(user.Uuid, null, new VSPasswordCredentials(password), isRefresh);
			};
			service.OnCreateUserFailure = delegate(VSError error)
			{
				LoginFailed(error, isRefresh);
			};
			service.CreateUser(new VSUserDetails(), null);
		}
	}

	public void Logout()
	{
		SetUser(null, null, false);
	}

	private void LoginUser(string uuid, VSUserDetails details, VSCredentials credentials, bool isRefresh)
	{
		VSUpdateUserService service = gameObject.AddComponent<VSUpdateUserService>();
		service.destroyWhenFinished = true;
		service.OnUpdateUserSuccess = delegate(VSUser user, string secret)
		{
			SetUser(user, secret, isRefresh);
		};
		service.OnUpdateUserFailure = delegate(VSError error)
		{
			LoginFailed(error, isRefresh);
		};
		service.LoginUser(uuid, details, null, credentials, null);
	}

	private void LoginFailed(VSError error, bool isRefresh)
	{
		VSManager.Instance.LoginFailed(error);
		SetUser(null, null, isRefresh);
	}

	private void SetUser(VSUser user, string secret, bool isRefresh)
	{
		CurrentUser = user;
		CurrentUserSecret = secret;
		OnCurrentUserUpdated(user != null, user, isRefresh);
		VSManager.Instance.CurrentUserUpdated(user != null, user, isRefresh);
	}
}
