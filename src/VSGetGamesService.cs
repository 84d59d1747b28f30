using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

/**
 * Service call to get a list of the games for the current user.
 */
public class VSGetGamesService : VSGetService {

	public delegate void GetGamesSuccess(List<VSGame> games, bool isIncrementalUpdate, DateTime? latestUpdated);
	public GetGamesSuccess OnGetGamesSuccess = delegate(List<VSGame> games, bool incrementalUpdate, DateTime? lastTimePlayedWithGetGamesSince)
	{
		// NOOP delegate default method.
	};

	public delegate void GetGamesFailure(VSError error);
	public GetGamesFailure OnGetGamesFailure = delegate(VSError error)
	{
		// NOOP delegate default method.
	};
	
	/// <summary>
	/// Set by each GetGames call and reported back by OnData. It reflects the most recent call on
	/// this instance.
	/// </summary>
	private bool incrementalUpdate = false;
	
	override protected void Configure()
	{
		addSecret = true;
		reauthenticateOnSecretError = true;
		expectingJSON = true;
	}

	/// <summary>
	/// Gets all of the games for a given user.
	/// If given a games since time within the optional parameter, an incremental update
	/// service call will occur. Otherwise it will be a full get games service call.
	/// </summary>
	/// <param name="user">User.</param>
	/// <param name="gamesSinceTime">Optional time for filtering games to those only more recently updated.</param>
	public void GetGames(VSUser user, DateTime? gamesSinceTime = null)
	{
		incrementalUpdate = (gamesSinceTime != null);

		string dateTimeString = string.Empty;

		if (gamesSinceTime != null)
		{
			// The invariant culture keeps the separators fixed whatever the device locale is. The
			// format always gives six fractional digits.
			dateTimeString = "?DateTime=" + EscapeURIPathComponent(FormatTime((DateTime) gamesSinceTime));
		}

		string user_games = "/user/" + EscapeURIPathComponent(user.Uuid) + "/games" + dateTimeString;
		ExecuteServiceCall(user_games);
	}

	private string FormatTime(DateTime dateTime)
	{
		return dateTime.ToString("yyyy-MM-ddTHH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture);
	}
	
	override protected void OnData(byte[] data)
	{
		string stringData = System.Text.Encoding.UTF8.GetString(data);

		// The response must be a JSON array. Entries that are not objects are skipped.
		List<object> games = (List<object>)VSService.Json.Deserialize(stringData);
		List<VSGame> returned = new List<VSGame>(games.Count);
		foreach (object returnedObj in games)
		{
			Dictionary<string, object> obj = returnedObj as Dictionary<string, object>;
			if (obj != null)
			{
				returned.Add(new VSGame(obj));
			}
		}

		// Links challenges within this batch only. When a game's UuidChallenge matches another
		// returned game's Uuid, that game gets it as ChallengeGame. If several games point to the
		// same target, the last one wins.
		for (int i = 0; i < returned.Count; i++)
		{
			VSGame game = returned[i];
			if (string.IsNullOrEmpty(game.UuidChallenge))
			{
				continue;
			}

			VSGame matchingGame = returned.Find(delegate(VSGame obj)
			{
				return obj.Uuid == game.UuidChallenge;
			});

			if (matchingGame == null)
			{
				continue;
			}

			matchingGame.ChallengeGame = game;
		}

		// The newest LastTurnAt in the batch, or null when the batch is empty. A game with no
		// LastTurnAt counts as DateTime.MinValue.
		DateTime? lastTimePlayedWithGetGamesSince = null;
		foreach (VSGame gameObj in returned)
		{
			if (lastTimePlayedWithGetGamesSince == null)
			{
				lastTimePlayedWithGetGamesSince = gameObj.LastTurnAt;
			}
			else if (System.DateTime.Compare((DateTime) lastTimePlayedWithGetGamesSince, gameObj.LastTurnAt) < 0)
			{
				lastTimePlayedWithGetGamesSince = gameObj.LastTurnAt;
			}
		}
		
		// The callback runs before the base handling of the data.
		OnGetGamesSuccess(returned, incrementalUpdate, lastTimePlayedWithGetGamesSince);
		base.OnData(data);
	}
	
	override protected void OnFailed(VSError error)
	{
		OnGetGamesFailure(error);
	}
}
