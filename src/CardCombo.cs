using System;

//Two combo pieces (card ids of CardType 0) and the final form they make (card id of CardType 1)
[Serializable]
public class CardCombo
{
	public int cardL;
	public int cardR;
	public int cardF;
}
