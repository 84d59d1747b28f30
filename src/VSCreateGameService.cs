/*
 * Creates a game between two users. It sends packed game data, how to identify the opponent, and
 * optionally the challenged game and a short data string, under the first player's path. It sends
 * the secret and logs in again once on 401 or 403. It then builds a VSGame from the JSON reply and
 * passes it to the success delegate.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class VSCreateGameService : VSPostService {
	public delegate void CreateGameSuccess(VSGame game);
	public delegate void CreateGameFailure(VSError error);
	/// <summary>
	/// By default, the new game is reported to VSGamesListManager. Assigning another delegate
	/// replaces that report rather than adding to it.
	/// </summary>
	public CreateGameSuccess OnCreateGameSuccess = delegate(VSGame game) { VSGamesListManager.GameChanged(game.Uuid, game);};

	public CreateGameFailure OnCreateGameFailure = delegate(VSError a) {};
	
    protected override void Configure() {
        this.addSecret = true;
        this.reauthenticateOnSecretError = true;
        this.expectingJSON = true;
    }

	public void CreateGame(
		VSUser playerOne,
		VSUser playerTwo,
		VSGame challengeGame,
		byte[] gameData,
		string shortData = null)
	{
		Dictionary<string, object> jsonBody = new Dictionary<string, object>();
		
		// Only the first non-null identifier is sent, checked in this order. If all three are
		// null, the body names no opponent.
		if (playerTwo.Uuid != null) {
			jsonBody["Uuid"] = playerTwo.Uuid;
		} else if (playerTwo.UserId != null) {
			jsonBody["UserId"] = playerTwo.UserId.Value;
		} else if (playerTwo.UserUniq != null) {
			jsonBody["UserUniq"] = playerTwo.UserUniq;
		}
		
		// GZip-compressed and then Base64-encoded by VSUtil.PackData, so the logged size is the
		// length of that text, not of the raw bytes.
		string packData = VSUtil.PackData(gameData);

		jsonBody["Data"] = packData;
		Debug.Log("Game data size: " + packData.Length);
		
		if (challengeGame != null) {
			jsonBody["UuidChallenge"] = challengeGame.Uuid;
		}
		
		if (shortData != null) {
			jsonBody["ShortData"] = shortData;
		}
		
		string subpath = "/user/" + EscapeURIPathComponent(playerOne.Uuid) + "/game";
		ExecuteServiceCall(subpath, jsonBody, null);
	}

	protected override void OnData(byte[] data) {
		string jsonData = Encoding.UTF8.GetString(data);
		VSGame game = new VSGame(jsonData);
		OnCreateGameSuccess(game);
		
		base.OnData(data);
	}

	protected override void OnFailed(VSError error) {
		OnCreateGameFailure(error);
	}
}
