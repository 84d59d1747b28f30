/*
 * Registers a new user from the given details, using credential headers when supplied, or as an
 * invited user whose headers name the current user. It passes the resulting VSUser and the
 * server-issued password header to the success delegate. No user secret or reauthentication is
 * used, so only the reply's JSON shape and status decide success.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class VSCreateUserService : VSPostService {
	private bool creatingInvitedUser;
	public delegate void CreateUserSuccess(VSUser user, string password);
	public CreateUserSuccess OnCreateUserSuccess = delegate(VSUser user, string password) {};
	
	public delegate void CreateUserFailure(VSError error);
	public CreateUserFailure OnCreateUserFailure = delegate(VSError a) { };
	
	protected override void Configure() {
		this.expectingJSON = true;
	}
	
	public void CreateUser(VSUserDetails details, VSCredentials credentials, bool isInvited = false) {
		Dictionary<string, object> jsonBody = new Dictionary<string, object>();
		details.AddToJSON(jsonBody);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		
		// The credential headers replace the empty dictionary. Without credentials the request
		// carries only the headers added below.
		if (credentials != null) {
			headers = credentials.GetHeaders();
		}
		
		this.creatingInvitedUser = isInvited;
		

		// Requires a logged-in current user. Dictionary.Add throws if the credentials already
		// supplied either key; CreateInvitedUser avoids that by passing null credentials.
		if (isInvited) {
			jsonBody["Invited"] = true;
			headers.Add("X-Referer-Secret", VSUserManager.Instance.CurrentUserSecret);
			headers.Add("X-Referer-UserUuid", VSUserManager.Instance.CurrentUser.Uuid);
		}

		// No secret in create user request
		ExecuteServiceCall("/user", jsonBody, headers);
	}
	
	public void CreateInvitedUser(VSUserDetails details) {
		CreateUser(details, null, true);
	}
	
	protected override void OnData(byte[] data) {
		string jsonData = Encoding.UTF8.GetString(data);
		VSUser user = new VSUser(jsonData);
		
		string password = request.response.GetHeader("X-Password"); // hashed (new users always get passwords from server)
		
		// Invited users, and replies without the header, give the callback null instead of a
		// password.
		if (string.IsNullOrEmpty(password) || creatingInvitedUser) {
			password = null;
		}
		
		OnCreateUserSuccess(user, password);
		
		base.OnData(data);
	}

	protected override void OnFailed(VSError error) {
		OnCreateUserFailure(error);
	}
}
