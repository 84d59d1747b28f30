using UnityEngine;
using System.Collections.Generic;

/**
 * This is a service call for user verification purposes.
 * Provides a user object describing the authenticed user
 **/
public class VSUpdateUserService : VSPutService {

	public delegate void UpdateUserSuccess(VSUser user, string secret);
	public UpdateUserSuccess OnUpdateUserSuccess = delegate(VSUser user, string secret)
	{
		// NOOP delegate default method.
	};
	
	public delegate void UpdateUserFailure(VSError error);
	public UpdateUserFailure OnUpdateUserFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};
	
	override protected void Configure()
	{
		addSecret = false;
		reauthenticateOnSecretError = false;
		expectingJSON = true;
	}

	/// <summary>
	/// Write-only switch for addSecret. Each entry point sets it before its request, so one
	/// instance can log in and update in turn.
	/// </summary>
	private bool UsingSecret
	{
		set
		{
			addSecret = value;
		}
	}

	/// <summary>
	/// Logins a user.
	/// Should be called each time the user starts the game.
	/// </summary>
	/// <param name="uuid">Uuid of the user, or null.</param>
	/// <param name="details">The user's details.</param>
	/// <param name="tokenOrNull">The User's push token.</param>
	/// <param name="credentials">The user's credentials.</param>
	/// <param name="rating">The user's rating.</param>
	public void LoginUser(string uuid, VSUserDetails details, string tokenOrNull, VSCredentials credentials, float? rating)
	{
		// Login runs without the secret, and the credentials' headers are sent instead. Configure
		// also turns off re-authentication.
		UsingSecret = false;
		Dictionary<string, object> jsonDict = new Dictionary<string, object>();
		
		// The push token goes under a platform-specific key. On other platforms the token is not
		// sent.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (tokenOrNull != null)
			{
				jsonDict["APNToken"] = tokenOrNull;
			}
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			if (tokenOrNull != null)
			{
				jsonDict["GCMToken"] = tokenOrNull;
			}
		}
		
		if (rating.HasValue)
		{
			jsonDict["Rating"] = rating.Value;
		}

		string queryString = null;
		if (details != null)
		{
			// UserId takes precedence over UserUniq when both are set.
			if (details.UserId != null)
			{
				queryString = "UserId=" + EscapeURIPathComponent(((ulong) details.UserId).ToString());
			}
			else if (details.UserUniq != null)
			{
				queryString = "UserUniq=" + EscapeURIPathComponent(details.UserUniq);
			}
		}
		
		Dictionary<string, string> headers = (credentials != null) ? credentials.GetHeaders() : null;
		string subpath = "/user";
		// A uuid wins over the query string. With neither, the PUT goes to plain /user.
		if (uuid != null)
		{
			subpath = "/user/" + EscapeURIPathComponent(uuid);
		}
		else if (queryString != null)
		{
			subpath = "/user?" + queryString;
		}
		
		ExecuteServiceCall(subpath, jsonDict, headers);
	}
	
	public void UpdateUser(string uuid, VSUserDetails details)
	{
		UsingSecret = true;
		Dictionary<string, object> jsonDict = new Dictionary<string, object>();
		// details must not be null here. Only its non-null fields are sent.
		details.AddToJSON(jsonDict);

		string subpath = "/user/" + EscapeURIPathComponent(uuid);
		ExecuteServiceCall(subpath, jsonDict);
	}

	override protected void OnData(byte[] data)
	{
		string stringUserData = System.Text.Encoding.UTF8.GetString(data);
		
		VSUser user = new VSUser(stringUserData);
		// An empty or missing secret header is passed on as null.
		string secret = request.response.GetHeader("X-Secret");
		if (string.IsNullOrEmpty(secret))
		{
			secret = null;
		}
		OnUpdateUserSuccess(user, secret);
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnUpdateUserFailure(error);
	}
}
