/*
 * Sends a player's arena entry to the server as a JSON body through the inherited
 * ExecuteServiceCall. It then passes the raw JSON reply text to a success delegate, or the VSError
 * to a failure delegate. VSArenaUserInfo carries the values, and some go out under other key
 * names: Version as DeckVersion, userPower as Strength.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class VSArenaUserInfo {
	public string Uuid = string.Empty;
	public int Version;
	public int Rank;
	public string Data = string.Empty;
	public string Name = string.Empty;
	public int userPower;
	public int completed;
	
	public VSArenaUserInfo() {
	}
}

public class VSArenaService : VSPostService {
	public delegate void UpdateUserArenaDataSuccess(string jsonData);
	public UpdateUserArenaDataSuccess OnUpdateUserArenaDataSuccess = delegate(string jsonData) {};

	public delegate void UpdateUserArenaDataFailure(VSError error);
	public UpdateUserArenaDataFailure OnUpdateUserArenaDataFailure = delegate(VSError e) {};
	
	public VSArenaService() {
	}
	
    protected override void Configure() {
        this.addSecret = false;
        this.reauthenticateOnSecretError = false;
        this.expectingJSON = true;
    }
	
	/// <summary>
	/// Setter only. Configure starts with the secret off, but every UpdateArenaData call turns it
	/// on and nothing turns it off again. Because reauthentication stays disabled, a 401 or 403
	/// goes straight to the failure delegate.
	/// </summary>
	bool UsingSecret {
		set {
			this.addSecret = value;
		}
	}
	
	public void UpdateArenaData(VSArenaUserInfo info) {
		UsingSecret = true;
		
		Dictionary<string, object> jsonBody = new Dictionary<string, object>();
		jsonBody.Add("Data", info.Data);
		jsonBody.Add("Name", info.Name);
		jsonBody.Add("DeckVersion", info.Version);
		jsonBody.Add("Rank", info.Rank);
		jsonBody.Add("Strength", info.userPower);
		jsonBody.Add("Completed", info.completed);
		
		// The Uuid is escaped so it fits in one path segment of the user-scoped URL.
		string subpath = "/user/" + EscapeURIPathComponent(info.Uuid) + "/arena";
		ExecuteServiceCall(subpath, jsonBody, null);
	}

	protected override void OnData(byte[] data) {
		string jsonData = Encoding.UTF8.GetString(data);
		OnUpdateUserArenaDataSuccess(jsonData);	
		
		base.OnData(data);
	}

	protected override void OnFailed(VSError error) {
		OnUpdateUserArenaDataFailure(error);	
	}
}
