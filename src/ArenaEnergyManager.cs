using UnityEngine;

// Arena energy ("EnerJuice"): GameConstants.arenaMaxEnergy units, one back per arenaEnergyRefillRate.
public class ArenaEnergyManager : EnergyManager
{
	public static ArenaEnergyManager Instance;

	private void Awake()
	{
		Instance = this;
		energyKey = DataKeys.ARENA_ENERGY_KEY;
		fillTimeKey = DataKeys.ARENA_ENERGY_FILLTIME_KEY;
		refillRate = GameConstants.arenaEnergyRefillRate;
	}

	public override int MaxEnergy
	{
		get { return GameConstants.arenaMaxEnergy; }
	}
}
