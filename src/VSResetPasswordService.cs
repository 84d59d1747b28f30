/**
 * This service call for sending out a temporary password to a user's inbox.
 *
 * Either userUinq or userId needs to be filled in.
 **/
public class VSResetPasswordService : VSPostService {

	/// <summary>
	/// Configure is not overridden here, so the base defaults for secret and JSON apply.
	/// </summary>
	public delegate void ResetPasswordSuccess();
	public ResetPasswordSuccess OnResetPasswordSuccess = delegate()
	{
		// NOOP delegate default method.
	};

	public delegate void ResetPasswordFailure(VSError error);
	public ResetPasswordFailure OnResetPasswordFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	/// <summary>
	/// Resets the password of a user.
	/// Which a temporary password is sent to the user's email.
	/// </summary>
	/// <param name="userUniq">User uniq.</param>
	public void ResetPassword(string userUniq)
	{
		ResetPassword("UserUniq", userUniq);
	}
	
	/// <summary>
	/// Resets the password of a user.
	/// Which a temporary password is sent to the user's email.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	public void ResetPassword(ulong userId)
	{
		ResetPassword("UserId", userId.ToString());
	}
	
	/// <summary>
	/// Both overloads POST /password?Key=value with no body. Only the value is escaped.
	/// </summary>
	private void ResetPassword(string queryStringKey, string queryStringValue)
	{
		string subpath = "/password?" + queryStringKey + "=" + EscapeURIPathComponent(queryStringValue);
		ExecuteServiceCall(subpath, null);
	}
	
	override protected void OnData(byte[] data)
	{
		// The response body is not read. Any successful reply counts as success.
		OnResetPasswordSuccess();
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnResetPasswordFailure(error);
	}
}
