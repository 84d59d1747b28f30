/// <summary>
/// Four targets, with values 0 to 3 in declared order.
/// </summary>
public enum DefeatTarget
{
	Store,
	Upgrade,
	Research,
	Powers
}
