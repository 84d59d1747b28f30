using UnityEngine;

// Adventure energy: one unit per GameConstants.energyRefillRate; the maximum starts at energyStartingValue, grows
// with level rewards and is kept in DataKeys.MAXENERGY_KEY (LevelSelectPanel reads it there).
public class SinglePlayerEnergyManager : EnergyManager
{
	public static SinglePlayerEnergyManager Instance;

	private void Awake()
	{
		Instance = this;
		energyKey = DataKeys.ENERGY_KEY;
		fillTimeKey = DataKeys.ENERGY_FILLTIME_KEY;
		refillRate = GameConstants.energyRefillRate;
		if (!KeychainPrefs.HasKey(DataKeys.MAXENERGY_KEY))
		{
			KeychainPrefs.SetInt(DataKeys.MAXENERGY_KEY, GameConstants.energyStartingValue);
		}
	}

	public override int MaxEnergy
	{
		get { return KeychainPrefs.GetInt(DataKeys.MAXENERGY_KEY, GameConstants.energyStartingValue); }
	}
}
