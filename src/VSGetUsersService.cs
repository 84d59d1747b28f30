using System;
using System.Collections.Generic;

/**
 * Service call to retrieve list of users.
 **/
public class VSGetUsersService : VSGetService {

	public delegate void GetUsersSuccess(List<VSUser> users);
	public GetUsersSuccess OnGetUsersSuccess = delegate(List<VSUser> users)
	{
		// NOOP delegate default method.
	};

	public delegate void GetUsersFailure(VSError error);
	public GetUsersFailure OnGetUsersFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	override protected void Configure()
	{
		expectingJSON = true;
	}
	
	/// <summary>
	/// Gets all of the users for the current game.
	/// </summary>
	public void GetUsers()
	{
		ExecuteServiceCall("/users");
	}
	
	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);

		// The response must be a JSON array. Entries that are not objects are skipped.
		List<object> users = (List<object>)VSService.Json.Deserialize(stringData);
		List<VSUser> returned = new List<VSUser>(users.Count);
		foreach (object returnedObj in users)
		{
			Dictionary<string, object> obj = returnedObj as Dictionary<string, object>;
			if (obj != null)
			{
				returned.Add(new VSUser(obj));
			}
		}

		// The callback runs before the base handling of the data.
		OnGetUsersSuccess(returned);
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnGetUsersFailure(error);
	}
}
