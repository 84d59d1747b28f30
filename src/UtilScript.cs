/*
 * Two static helpers: the current Unix time in whole seconds, and error logging through Unity.
 */
using System;
using UnityEngine;

public static class UtilScript
{
	//Seconds since 1970-01-01 UTC
	public static long CurrentUnixTime()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
