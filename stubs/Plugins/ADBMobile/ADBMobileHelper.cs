// Stand-in for the game's wrapper of Adobe Mobile analytics: each tracked state goes to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ADBMobileHelper
{
	public static Dictionary<string, object> GetDefaultHashmap()
	{
		return new Dictionary<string, object>();
	}

	public static void TrackState(string state)
	{
		TrackState(state, null);
	}

	public static void TrackState(string state, Dictionary<string, object> data)
	{
		string extra = data == null || data.Count == 0 ? "" : " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}";
		Debug.Log("[ADBMobile] trackState: " + state + extra);
	}
}
