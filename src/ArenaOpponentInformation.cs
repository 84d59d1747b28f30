/*
 * Holds one arena opponent's name, deck, texID, activatorType, discovered combos and rewardAmnt.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaOpponentInformation
{
    public string name;
    public RawDeck deck;
    public string texID;
    public PlayerActivatorType activatorType;
    public List<CardCombo> combosDiscovered;
    public int rewardAmnt;
}
