/*
 * Fetches the current game's matchmaking users with a GET to "/users/matchmaking" and turns the
 * JSON array in the reply into VSUser objects. Success and failure are reported through two
 * delegate fields, which default to no-ops.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class VSGetMatchmakingUsersService : VSGetService {

	public delegate void GetMatchmakingUsersSuccess(List<VSUser> users);
	public GetMatchmakingUsersSuccess OnGetUsersSuccess = delegate(List<VSUser> users)
	{
		// NOOP delegate default method.
	};

	public delegate void GetMatchmakingUsersFailure(VSError error);
	public GetMatchmakingUsersFailure OnGetUsersFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	override protected void Configure()
	{
		expectingJSON = true;
	}

	/// <summary>
	/// Gets all of the users that are in the current game's Matchmaking pool.
	/// </summary>
	public void GetUsers()
	{
		ExecuteServiceCall("/users/matchmaking");
	}

	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);

		// The reply must be a JSON array; any other top-level value makes this cast or the Count
		// read throw.
		List<object> users = (List<object>)VSService.Json.Deserialize(stringData);
		List<VSUser> returned = new List<VSUser>(users.Count);
		foreach (object returnedObj in users)
		{
			Dictionary<string, object> obj = returnedObj as Dictionary<string, object>;
			// Entries that are not JSON objects are skipped, so the list passed on can be shorter
			// than the array.
			if (obj != null)
			{
				returned.Add(new VSUser(obj));
			}
		}

		OnGetUsersSuccess(returned);
		base.OnData(data);
	}

	override protected void OnFailed(VSError error)
	{
		OnGetUsersFailure(error);
	}
}
