/// <summary>
/// Nuts and Bolts are the counts CurrencyDisplay reads from InventoryManager.
/// </summary>
public enum CurrencyType
{
	Nuts,
	Bolts,
	Chips,
	RealMoney
}
