/*
 * Wraps a list of card combos in a serializable class, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserComboList
{
    public List<CardCombo> userCombos = new List<CardCombo>();
}
