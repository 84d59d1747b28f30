using UnityEngine;
using System.Collections.Generic;

public class VSUpdateGameService : VSPutService {

	public delegate void UpdateGameSuccess(VSGame game);
	/// <summary>
	/// The default callback records the returned game in VSGamesListManager, so a replacement
	/// delegate loses that.
	/// </summary>
	public UpdateGameSuccess OnUpdateGameSuccess = delegate(VSGame game)
	{
		VSGamesListManager.GameChanged(game.Uuid, game);
	};
	
	public delegate void UpdateGameFailure(VSError error);
	public UpdateGameFailure OnUpdateGameFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	override protected void Configure()
	{
		addSecret = true;
		reauthenticateOnSecretError = true;
		expectingJSON = true;
	}
	
	/// <summary>
	/// This updates a game.
	///	
	/// With gameData being passed in you should check for whosTurn on the return and disable input for local player until 
	/// the other player has taken their turn.  Local player basically only takes turns locally.  
	///	
	/// You can call /api/user/<uuid>/game/<uuid> with a get to see if it is your turn.  If the VSGame Passed back in has TurnUUID
	/// equal to your UUID then it is your turn and not the opponents.
	///	
	/// The service update will return immediately while VS updates in the background.  It will retry once if there is a password failure.
	/// </summary>
	/// <param name="user">The player who's VS account to send this data.</param>
	/// <param name="game">The game to update.</param>
	/// <param name="gameData">The new game data.</param>
	/// <param name="newStatus">The new status of the game.</param>
	/// <param name="newShortData">The new short version of data describing game state.</param>
	public void UpdateGame(VSUser user, VSGame game, byte[] gameData, string newStatus = null, string newShortData = null)
	{
		Dictionary<string, object> jsonDict = new Dictionary<string, object>();
		
		// The game bytes are packed into a string by VSUtil.PackData. The logged size is the
		// packed length, not the raw byte count.
		string userData = VSUtil.PackData(gameData);
		jsonDict["Data"] = userData;
		Debug.Log ( "Game Data size: " + userData.Length );
		
		// A null status or short data leaves that key out of the request body.
		if (newStatus != null)
		{
			jsonDict["Status"] = newStatus;
		}

		if (newShortData != null)
		{
			jsonDict["ShortData"] = newShortData;
		}
		
		// The game is addressed under the user who sends the update.
		string subpath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/game/" + EscapeURIPathComponent(game.Uuid);
		ExecuteServiceCall(subpath, jsonDict);
	}
	
	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);
		
		// The response must be the full game as a JSON object.
		VSGame game = new VSGame(stringData);
		OnUpdateGameSuccess(game);
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnUpdateGameFailure(error);
	}
}
