using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * Information about a game between user one and two.
 */
public class VSGame {

	private DateTime _FirstTurnAt;
	private DateTime _LastTurnAt;
	private string _UuidChallenge;
	private string _OtherName;
	private string _OtherUserUniq;
	private ulong? _OtherUserId;
	private string _OtherUuid;
	private string _Status;
	private long _Turn;

	private bool _Notify = false;
	private string _Url;
	private string _ShortData;

	private string _Uuid;
	private string _UuidOne;
	private string _UuidTwo;
	private string _UuidTurn;
	
	public VSGame ChallengeGame = null;
	
	/**
	 * Convenient constructor for create a new game.
	 **/	
	private VSGame() {}
	
	/**
	 * Creates a game from a Dictionary which matches a dictionary object
	 * created from a parsed JSON object.
	 */
	public VSGame(Dictionary<string, object> obj)
	{
		// Only keys present in the dictionary are applied. Absent keys leave the defaults: null
		// strings, zero Turn, false Notify and DateTime.MinValue times.
		ParseDict(obj);
	}

	/**
	 * Creates a game from a JSON string.
	 */
	public VSGame(string json)
	{
		// The JSON must be an object. An array or other value fails the cast, and a null result
		// makes ParseDict throw.
		Dictionary<string, object> obj = (Dictionary<string, object>)VSService.Json.Deserialize(json);
		ParseDict(obj);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="VSGame"/> class.
	///
	/// This is particularly useful if making a variation of the game passed in on
	/// the method call (original); this allows information to be only changed, without
	/// worrying about providing all of the missing game information (since it is already known).
	/// </summary>
	/// <param name="original">Original game detailing the current game state.</param>
	/// <param name="changes">Optional changes to the game from its original state.</param>
	public VSGame(VSGame original, Dictionary<string, object> changes = null)
	{
		// Copies every field, and then any changes overwrite only the keys they contain.
		// ChallengeGame is the same instance as the original's, not a copy.
		_FirstTurnAt = original.FirstTurnAt;
		_LastTurnAt = original.LastTurnAt;
		_UuidChallenge = original.UuidChallenge;
		_OtherName = original.OtherName;
		_OtherUserUniq = original.OtherUserUniq;

		// When the original has no id, _OtherUserId stays null, which matches the original.
		if (original.OtherUserId.HasValue)
		{
			_OtherUserId = original.OtherUserId.Value;
		}

		_OtherUuid = original.OtherUuid;
		_Status = original.Status;
		_Turn = original.Turn;
		_Notify = original.Notify;
		_Url = original.Url;
		_ShortData = original.ShortData;
		_Uuid = original.Uuid;
		_UuidOne = original.UuidOne;
		_UuidTwo = original.UuidTwo;
		_UuidTurn = original.UuidTurn;
		ChallengeGame = original.ChallengeGame;

		// With no changes, the result is a field-for-field copy of the original.
		if (changes != null)
		{
			ParseDict(changes);
		}
	}
	
	// Public Accessors.
	public DateTime FirstTurnAt { get { return _FirstTurnAt; } }
	public DateTime LastTurnAt { get { return _LastTurnAt; } }
	public string UuidChallenge { get { return _UuidChallenge; } }
	public string OtherName { get { return _OtherName; } }
	public string OtherUserUniq { get { return _OtherUserUniq; } }
	public ulong? OtherUserId { get { return _OtherUserId; } }
	public string OtherUuid { get { return _OtherUuid; } }
	public string Status { get { return _Status; } }
	public long Turn { get { return _Turn; } }
	public bool Notify { get { return _Notify; } }
	public string Url { get { return _Url; } }
	public string ShortData { get { return _ShortData; } }

	public string Uuid { get { return _Uuid; } }
	public string UuidOne { get { return _UuidOne; } }
	public string UuidTwo { get { return _UuidTwo; } }
	public string UuidTurn { get { return _UuidTurn; } }

	/// <summary>
	/// Gets the *other user*.
	/// </summary>
	/// <value>The other user.</value>
	public VSUser OtherUser { get { return VSUser.PartialUser(_OtherUuid, _OtherName, _OtherUserUniq, _OtherUserId); } }

	/// <summary>
	/// A present key always overwrites, even with JSON null. For string fields, "as string" turns a
	/// non-string value into null. The date keys and UuidChallenge use direct casts, which throw on
	/// non-string values. A date that fails to parse keeps the previous value.
	/// </summary>
	private void ParseDict(Dictionary<string, object> obj)
	{
		object outObj;
		
		if (obj.TryGetValue("FirstTurnAt", out outObj))
		{
			DateTime dateTime;
			if (System.DateTime.TryParse((string)outObj, out dateTime))
			{
				_FirstTurnAt = dateTime;
			}
		}

		if (obj.TryGetValue("LastTurnAt", out outObj))
		{
			DateTime dateTime;
			if (System.DateTime.TryParse((string)outObj, out dateTime))
			{
				_LastTurnAt = dateTime;
			}
		}
		if (obj.TryGetValue("UuidChallenge", out outObj))
		{
			_UuidChallenge = (string)outObj;
		}
		if (obj.TryGetValue("OtherName", out outObj))
		{
			_OtherName = outObj as string;
		}
		if (obj.TryGetValue("OtherUserUniq", out outObj))
		{
			_OtherUserUniq = outObj as string;
		}
		if (obj.TryGetValue("OtherUserId", out outObj))
		{
			// A JSON null clears the id. Convert.ToUInt64 throws on negative or non-numeric
			// values.
			_OtherUserId = outObj != null ? Convert.ToUInt64(outObj) : (ulong?)null;
		}
		if (obj.TryGetValue("OtherUuid", out outObj))
		{
			_OtherUuid = outObj as string;
		}
		if (obj.TryGetValue("Status", out outObj))
		{
			_Status = outObj as string;
		}
		if (obj.TryGetValue("Turn", out outObj))
		{
			// Convert.ToInt64 gives 0 for a JSON null.
			_Turn = Convert.ToInt64(outObj);
		}
		if (obj.TryGetValue("Notify", out outObj))
		{
			// A non-bool value is ignored, and the previous Notify is kept.
			if (outObj is bool)
			{
				_Notify = (bool)outObj;
			}
		}
		if (obj.TryGetValue("Url", out outObj))
		{
			_Url = outObj as string;
		}
		if (obj.TryGetValue("ShortData", out outObj))
		{
			_ShortData = outObj as string;
		}
		if (obj.TryGetValue("Uuid", out outObj))
		{
			_Uuid = outObj as string;
		}
		if (obj.TryGetValue("UuidOne", out outObj))
		{
			_UuidOne = outObj as string;
		}
		if (obj.TryGetValue("UuidTwo", out outObj))
		{
			_UuidTwo = outObj as string;
		}
		if (obj.TryGetValue("UuidTurn", out outObj))
		{
			_UuidTurn = outObj as string;
		}
	}

}
