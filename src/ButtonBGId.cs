/// <summary>
/// Declares no members, so only cast integers, such as default 0, exist.
/// </summary>
public enum ButtonBGId
{
}
