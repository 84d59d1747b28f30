/// <summary>
/// Three colours, then Count (3); Main's Random.Range(0, 3) never yields Count.
/// </summary>
public enum PlayerActivatorType
{
	Red,
	Blue,
	Green,
	Count
}
