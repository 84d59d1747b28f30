using System.Collections.Generic;

/**
 * This is a service call for notifying the other player of the game
 **/
public class VSNotifyGameService : VSPostService {

	public delegate void NotifyGameSuccess(VSGame game);
	public NotifyGameSuccess OnNotifyGameSuccess = delegate(VSGame game)
	{
		// The default callback records the game in VSGamesListManager, so replacing it skips that
		// update.
		VSGamesListManager.GameChanged(game.Uuid, game);
	};

	public delegate void NotifyGameFailure(VSError error);
	public NotifyGameFailure OnNotifyGameFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};

	/// <summary>
	/// The game passed to NotifyGame. OnData builds its result from this, not from the response
	/// body.
	/// </summary>
	private VSGame notifyingGame = null;

	override protected void Configure()
	{
		addSecret = true;
		// expectingJSON is not set, because the response body is never parsed.
		reauthenticateOnSecretError = true;
	}

	/// <summary>
	/// Notifies the other user in the game of a change in the game.
	/// </summary>
	/// <param name="currentUser">Current user.</param>
	/// <param name="game">The game details.</param>
	public void NotifyGame(VSUser currentUser, VSGame game)
	{
		string subpath = "/user/" + EscapeURIPathComponent(currentUser.Uuid) + "/game/" + EscapeURIPathComponent(game.Uuid) + "/notify";
		notifyingGame = game;
		ExecuteServiceCall(subpath, null);
	}

	override protected void OnData(byte[] data)
	{
		Dictionary<string, object> changedGameInfo = new Dictionary<string, object>();
		// Notify is the only field changed. Everything else comes from the game given to
		// NotifyGame.
		changedGameInfo["Notify"] = false;

		VSGame game = new VSGame(notifyingGame, changedGameInfo);
		OnNotifyGameSuccess(game);
		base.OnData(data);
	}

	override protected void OnFailed(VSError error)
	{
		OnNotifyGameFailure(error);
	}
}
