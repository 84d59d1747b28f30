using System.Collections.Generic;

/**
 * This is a service call for starting games and matchmaking.
 **/
public class VSMatchmakingService : VSPostService {

	/// <summary>
	/// Called on success of matchmaking.
	/// </summary>
	public delegate void MatchmakingSuccess(VSGame game, bool hasOpponent);
	/// <summary>
	/// The default callback records the game in VSGamesListManager. A replacement delegate drops
	/// that unless it does the same.
	/// </summary>
	public MatchmakingSuccess OnMatchmakingSuccess = delegate(VSGame game, bool hasOpponent)
	{
		VSGamesListManager.GameChanged(game.Uuid, game);
	};

	public delegate void MatchmakingFailure(VSError error);
	public MatchmakingFailure OnMatchmakingFailure = delegate(VSError error)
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
	/// Starts matchmaking for a new game
	/// </summary>
	/// <param name="playerOne">The current player</param>
	public void StartMatchmaking(VSUser playerOne)
	{
		Dictionary<string, object> jsonDict = new Dictionary<string, object>();
		// Data is always sent, so the body is never empty.
		jsonDict["Data"] = string.Empty; // Provided just to ensure that an empty Game json block is sent in the Service Call to Matchmake.

		string matchmakeSubpath = "/user/" + EscapeURIPathComponent(playerOne.Uuid) + "/game";
		ExecuteServiceCall(matchmakeSubpath, jsonDict);
	}

	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);
		VSGame game = new VSGame(stringData);
		// hasOpponent is true exactly when the returned Turn is 0. A response without Turn also
		// parses as 0.
		OnMatchmakingSuccess(game, game.Turn == 0);
		base.OnData(data);
	}

	override protected void OnFailed(VSError error)
	{
		OnMatchmakingFailure(error);
	}
}
