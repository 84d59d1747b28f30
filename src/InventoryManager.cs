using UnityEngine;

// The player's balances, one KeychainPrefs int per CurrencyType (so cloud save carries them), and the no-ads flag.
public class InventoryManager : MonoBehaviour
{
	public static InventoryManager Instance;

	// Starting balances, by CurrencyType (Nuts, Bolts, Chips, RealMoney); the tutorial hands out the first chips and bolt.
	private static readonly int[] baseCurrency = new int[] { 100, 0, 0, 0 };

	private void Awake()
	{
		Instance = this;
	}

	public int GetCurrencyCount(CurrencyType type)
	{
		return KeychainPrefs.GetInt(DataKeys.CURRENCY_KEY + type, baseCurrency[(int)type]);
	}

	// Callers pass the change: -cost to spend.
	public void SpendCurrency(CurrencyType type, int amount)
	{
		KeychainPrefs.SetInt(DataKeys.CURRENCY_KEY + type, GetCurrencyCount(type) + amount);
	}

	public void AwardCurrency(CurrencyType type, CurrencyAwardType how, int amount)
	{
		KeychainPrefs.SetInt(DataKeys.CURRENCY_KEY + type, GetCurrencyCount(type) + amount);
	}

	public bool HasNoAds()
	{
		return KeychainPrefs.GetInt(DataKeys.NO_ADS_KEY) == 1;
	}

	public void AwardNoAds()
	{
		KeychainPrefs.SetInt(DataKeys.NO_ADS_KEY, 1);
	}

	public void SetupBaseCurrency()
	{
		for (int i = 0; i < baseCurrency.Length; i++)
		{
			KeychainPrefs.SetInt(DataKeys.CURRENCY_KEY + (CurrencyType)i, baseCurrency[i]);
		}
	}
}
