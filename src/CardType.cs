/// <summary>
/// Normal (0) is a combo piece, FinalForm (1) a final form; Mech equals Normal.
/// </summary>
public enum CardType
{
	Normal,
	FinalForm,
	Mech = Normal
}
