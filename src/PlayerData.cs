/*
 * Plain per-player match state. In the combined int declaration only baseHP gets a value,
 * GameConstants.baseUserHPVal (30), so the others start at 0.
 */
using UnityEngine;

public class PlayerData
{
	public string playerName = "PLAYER",
		deckName = "BaseDeck",
		userTexId = "BaseTestImage";

	public Deck deck;
	public RawDeck deckData;
	public Texture2D userImage;
	public int currentHP, currentComboPoints, baseComboPoints, currentShield, baseHP = GameConstants.baseUserHPVal;
	public PlayerActivatorType activatorType = PlayerActivatorType.Green;
	public CardInfo userLeftCombo, userRightCombo, userFinalCombo;
	public string victoryMessage;
}
