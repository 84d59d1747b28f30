/// <summary>
/// Card type codes as int constants: ComboPiece 0, Base 1.
/// </summary>
public static class GlobalDefines
{
	public static class CardType
	{
		public const int ComboPiece = 0;
		public const int Base = 1;
	}
}
