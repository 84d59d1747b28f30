using System;
using System.Threading;
using UnityEngine;

// The game's clock: network (NTP) time when FetchTimeThread got it, else the system clock, read at start and
// carried on by Time.realtimeSinceStartup (GetNtpTime is asked every frame). The fetch runs on its own thread,
// so a slow or failed one never holds up a frame.
public class FetchTime : MonoBehaviour
{
	// The time server: the one named by RAINBOWBOTS_NTP_HOST (one on this machine), else the public pool.
	private static string NtpServer => Environment.GetEnvironmentVariable("RAINBOWBOTS_NTP_HOST") ?? "pool.ntp.org";

	private static FetchTime instance;

	private DateTime startTime;
	private float startMoment;
	private TimeSpan ntpOffset;
	private volatile bool ntpAvailable;

	public static FetchTime GetInstance()
	{
		if (instance == null)
		{
			new GameObject("FetchTime").AddComponent<FetchTime>();
		}
		return instance;
	}

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		startTime = DateTime.Now;
		startMoment = Time.realtimeSinceStartup;
		new Thread(Fetch) { IsBackground = true }.Start();
	}

	private void Fetch()
	{
		FetchTimeThread fetch = new FetchTimeThread(NtpServer);
		try
		{
			fetch.Run();
		}
		catch (Exception e)
		{
			Debug.Log("FetchTime: no network time (" + e.Message + ")");
		}
		DateTime? result = fetch.result;
		if (result.HasValue && result.Value != DateTime.MinValue)
		{
			ntpOffset = result.Value - DateTime.Now;
			ntpAvailable = true;
		}
	}

	public bool NtpAvailable()
	{
		return ntpAvailable;
	}

	public DateTime GetNtpTime()
	{
		return startTime + (ntpAvailable ? ntpOffset : TimeSpan.Zero) + TimeSpan.FromSeconds(Time.realtimeSinceStartup - startMoment);
	}
}
