using System.Collections.Generic;

/**
 * This is a service call for user verification purposes.
 * Provides a user object describing the authenticed user
 **/
public class VSGetUserService : VSGetService {

	/// <summary>
	/// All three lookups issue a GET. The uuid form uses /user/{uuid}, and the others use /user
	/// with one query parameter.
	/// </summary>
	public delegate void GetUserSuccess(VSUser user);
	public GetUserSuccess OnGetUserSuccess = delegate(VSUser user)
	{
		// NOOP delegate default method.
	};

	public delegate void GetUserFailure(VSError error);
	public GetUserFailure OnGetUserFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	override protected void Configure()
	{
		expectingJSON = true;
	}

	/// <summary>
	/// Gets the details of a user by uuid.
	/// </summary>
	/// <param name="uuid">Uuid of the user.</param>
	public void GetUserByUuid(string uuid)
	{
		// The uuid is escaped because it becomes a path segment.
		ExecuteServiceCall("/user/" + EscapeURIPathComponent(uuid));
	}

	/// <summary>
	/// Gets the details of a user by a user uniq.
	/// </summary>
	/// <param name="userUniq">User uniq.</param>
	public void GetUserByUserUniq(string userUniq)
	{
		Dictionary<string, string> queryStringParams = new Dictionary<string, string>();
		queryStringParams["UserUniq"] = userUniq;
		ExecuteServiceCall("/user", queryStringParams);
	}

	/// <summary>
	/// Gets the details of a user by a user Id.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	public void GetUserByUserId(ulong userId)
	{
		Dictionary<string, string> queryStringParams = new Dictionary<string, string>();
		// The id is sent as its decimal string.
		queryStringParams["UserId"] = userId.ToString();
		ExecuteServiceCall("/user", queryStringParams);
	}

	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);
		
		// The response must be a single JSON user object, not a list.
		VSUser user = new VSUser(stringData);
		OnGetUserSuccess(user);
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnGetUserFailure(error);
	}
}
