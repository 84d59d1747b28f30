/// <summary>
/// Three kinds of currency award, numbered 0 to 2 in declared order.
/// </summary>
public enum CurrencyAwardType
{
	Earned,
	Purchased,
	Free
}
