using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * Information about a user.
 */
public class VSUser {

	private string _Uuid;
	private string _Name;
	private string _UserUniq;
	private string _Email;
	private ulong? _UserId;
	private DateTime _LastLoginAt;
	private DateTime _FirstLoginAt;
	private int _Wins;
	private int _Losses;
	
	/**
	 * Convenient constructor for creating a new user.
	 */
	private VSUser() {}

	/**
	 * Creates a user from a Dictionary which matches a dictionary object
	 * created from a parsed JSON object.
	 */
	public VSUser(Dictionary<string, object> obj)
	{
		// Only keys present are applied. Absent ones keep their defaults.
		ParseDict(obj);
	}

	/**
	 * Creates a user from a JSON string.
	 */
	public VSUser(string json)
	{
		// The JSON must be an object, or the cast or ParseDict throws.
		Dictionary<string, object> obj = (Dictionary<string, object>)VSService.Json.Deserialize(json);
		ParseDict(obj);
	}

	/// <summary>
	/// Creates a *partial* user with a given uuid, name, userUniq, and userId.
	/// Useful for creating an "against user" for games when the only information
	/// provided is the other player's uuid, name, userUniq, and userId.
	/// </summary>
	/// <param name="uuid">Uuid of the user.</param>
	/// <param name="name">Name of the user.</param>
	/// <param name="userUniq">User's user uniqueness key.</param>
	/// <param name="userId">User's user id.</param>
	public static VSUser PartialUser(string uuid, string name, string userUniq, ulong? userId)
	{
		// Email, login times, wins and losses stay at their defaults on a partial user.
		return new VSUser()
		{
			_Uuid = uuid,
			_Name = name,
			_UserUniq = userUniq,
			_UserId = userId
		};
	}

	// Public Accessors.
	public string Uuid { get { return _Uuid; } }
	public string Name { get { return _Name; } }
	public string UserUniq { get { return _UserUniq; } }
	public string Email { get { return _Email; } }
	public ulong? UserId { get { return _UserId; } }
	public DateTime LastLoginAt { get { return _LastLoginAt; } }
	public DateTime FirstLoginAt { get { return _FirstLoginAt; } }
	public int Wins { get { return _Wins; } }
	public int Losses { get { return _Losses; } }

	/// <summary>
	/// String fields use "as string", so a non-string value becomes null. The date fields use
	/// direct casts, which throw on non-strings. Dates that fail to parse keep the previous value.
	/// </summary>
	private void ParseDict(Dictionary<string, object> obj)
	{
		object outObj;
		
		if (obj.TryGetValue("Uuid", out outObj))
		{
			_Uuid = outObj as string;
		}
		
		if (obj.TryGetValue("Name", out outObj))
		{
			_Name = outObj as string;
		}
		
		if (obj.TryGetValue("UserUniq", out outObj))
		{
			_UserUniq = outObj as string;
		}

		if (obj.TryGetValue("Email", out outObj))
		{
			_Email = outObj as string;
		}

		if (obj.TryGetValue("Wins", out outObj))
		{
			// Accepts a number or a numeric string through ToString. A JSON null here throws.
			// Negative or non-integer text is ignored.
			string winsString = outObj.ToString();
			ulong winsValue;
			if (ulong.TryParse(winsString, out winsValue))
			{
				_Wins = (int)winsValue;
			}
		}

		if (obj.TryGetValue("Loses", out outObj))
		{
			string lossesString = outObj.ToString();
			ulong lossesValue;
			if (ulong.TryParse(lossesString, out lossesValue))
			{
				_Losses = (int)lossesValue;
			}
		}
		
		if (obj.TryGetValue("UserId", out outObj))
		{			
			// Text that is not a valid ulong leaves the previous id in place.
			string userIdString = outObj.ToString();
			ulong userIdValue;
			if (ulong.TryParse(userIdString, out userIdValue))
			{
				_UserId = userIdValue;
			}
		}
		
		if (obj.TryGetValue("LastLoginAt", out outObj))
		{
			DateTime dateTime;
			if (System.DateTime.TryParse((string)outObj, out dateTime))
			{
				_LastLoginAt = dateTime;
			}
		}
		
		if (obj.TryGetValue("FirstLoginAt", out outObj))
		{
			DateTime dateTime;
			if (System.DateTime.TryParse((string)outObj, out dateTime))
			{
				_FirstLoginAt = dateTime;
			}
		}
	}

	public override string ToString ()
	{
		// Email, Wins and Losses are not included in this text.
		return string.Format("[VSUser: Uuid={0}, Name={1}, UserUniq={2}, UserId={3}, LastLoginAt={4}, FirstLoginAt={5}]", Uuid, Name, UserUniq, UserId, LastLoginAt, FirstLoginAt);
	}
}
