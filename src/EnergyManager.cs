using System;
using System.Globalization;
using UnityEngine;

// Energy that comes back one unit per refillRate seconds, counted from the last fill time; the count and that
// time live in KeychainPrefs, so the refill goes on while the game is closed. The clock is FetchTime's.
// SinglePlayerEnergyManager and ArenaEnergyManager set the keys and rate.
public abstract class EnergyManager : MonoBehaviour
{
	protected string energyKey;
	protected string fillTimeKey;
	protected float refillRate;

	public abstract int MaxEnergy { get; }

	public float CurrentEnergy
	{
		get
		{
			Refill();
			return KeychainPrefs.GetInt(energyKey, MaxEnergy);
		}
	}

	public int GetCurrentEnergy()
	{
		return (int)CurrentEnergy;
	}

	public int GetMaxEnergy()
	{
		return MaxEnergy;
	}

	public bool HasFullEnergy()
	{
		return GetCurrentEnergy() >= MaxEnergy;
	}

	public void ConsumeEnergy(float amount)
	{
		KeychainPrefs.SetInt(energyKey, GetCurrentEnergy() - (int)amount);
	}

	public void ResetEnergy()
	{
		KeychainPrefs.SetInt(energyKey, MaxEnergy);
	}

	public void SetLastFillTimeToNow()
	{
		SetLastFillTime(FetchTime.GetInstance().GetNtpTime());
	}

	// Seconds until the energy is full again.
	public float SecondsToFill()
	{
		int missing = MaxEnergy - GetCurrentEnergy();
		return missing <= 0 ? 0f : missing * refillRate - SecondsSinceLastFill();
	}

	public int MinutesToFill()
	{
		return Mathf.CeilToInt(SecondsToFill() / 60f);
	}

	// [0] the time to the next unit, [1] the time to full energy.
	public string[] GetTimeMessages()
	{
		if (HasFullEnergy())
		{
			return new string[] { "FULL", "FULL" };
		}
		return new string[] { "NEXT IN " + Format(refillRate - SecondsSinceLastFill()), "FULL IN " + Format(SecondsToFill()) };
	}

	public string GetShortTimeUntilNextEnergyRecharge()
	{
		return HasFullEnergy() ? "FULL" : Format(refillRate - SecondsSinceLastFill());
	}

	private void Refill()
	{
		int energy = KeychainPrefs.GetInt(energyKey, MaxEnergy);
		int units = (int)(SecondsSinceLastFill() / refillRate);
		if (energy < MaxEnergy && units > 0)
		{
			KeychainPrefs.SetInt(energyKey, Math.Min(MaxEnergy, energy + units));
			SetLastFillTime(LastFillTime().AddSeconds(units * refillRate));
		}
	}

	private DateTime LastFillTime()
	{
		DateTime time;
		return DateTime.TryParse(KeychainPrefs.GetString(fillTimeKey), null, DateTimeStyles.RoundtripKind, out time) ? time : DateTime.MinValue;
	}

	private void SetLastFillTime(DateTime time)
	{
		KeychainPrefs.SetString(fillTimeKey, time.ToString("o"));
	}

	private float SecondsSinceLastFill()
	{
		return (float)(FetchTime.GetInstance().GetNtpTime() - LastFillTime()).TotalSeconds;
	}

	private static string Format(float seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(Mathf.Ceil(seconds));
		return (int)time.TotalMinutes + ":" + time.Seconds.ToString("00");
	}
}
