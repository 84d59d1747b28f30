/*
 * Deletes one of a user's games. The reply body is ignored, so the game's Uuid is kept from the
 * call and reported on success. The default success handler tells VSGamesListManager the game is
 * gone by passing null.
 */
using UnityEngine;

public class VSDeleteGameService : VSDeleteService {
	public delegate void DeleteGameSuccess(string uuid);
	public DeleteGameSuccess OnDeleteGameSuccess = delegate(string uuid) { VSGamesListManager.GameChanged(uuid, null);};
	
	
	public delegate void DeleteGameFailure(VSError error);
	public DeleteGameFailure OnDeleteGameFailure = delegate(VSError a) {};

	protected override void Configure() {
        this.addSecret = true;
        this.reauthenticateOnSecretError = true;
    }

	/// <summary>
	/// Set just before the request is sent and read only in OnData.
	/// </summary>
	private string deletedUuid;

	public void DeleteGame(VSUser user, VSGame game) {
		string subpath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/game/" + EscapeURIPathComponent(game.Uuid);
		this.deletedUuid = game.Uuid;
		ExecuteServiceCall(subpath);
	}

	protected override void OnData(byte[] data) {
		OnDeleteGameSuccess(deletedUuid);
	}

	protected override void OnFailed(VSError error) {
		OnDeleteGameFailure(error);
	}
}
