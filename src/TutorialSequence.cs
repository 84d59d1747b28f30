/// <summary>
/// Tutorial sequences; None (0) is first, so it is the enum's default value.
/// </summary>
public enum TutorialSequence
{
	None,
	Main,
	Arena,
	Match,
	ChooseAdventure,
	FightStepByStep
}
