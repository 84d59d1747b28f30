/// <summary>
/// Declares no members; its only values are cast integers, default 0.
/// </summary>
public enum FBLoginFailed
{
}
