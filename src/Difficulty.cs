/// <summary>
/// Only one member, Easy, so each named value is 0.
/// </summary>
public enum Difficulty
{
	Easy
}
