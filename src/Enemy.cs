/*
 * Serializable enemy record whose constructor sets scalar defaults, while SetBaseValues separately
 * fills the four stat arrays, which stay null until it is called.
 */
using System;
using UnityEngine;

[Serializable]
public class Enemy
{
	
	public bool isUnfold;
	public String name;
	public String texID;
	
	//combat
	public Difficulty difficulty;
	public int startingEnergy;
	public int energyCostPerDiff;
	public int[] deckIdx;
	public int[] health;
	public int[] coins;
	public int[] exp;
	
	public Enemy()
	{
		isUnfold = false;
		name = String.Empty;
		texID = String.Empty;
		difficulty = Difficulty.Easy;
		startingEnergy = 1;
		energyCostPerDiff = 1;
	}
	
	/// <summary>
	/// Each array gets three entries (indices 0 to 2), and each index gets the same base value,
	/// e.g. health 30 at every index.
	/// </summary>
	public void SetBaseValues()
	{
		deckIdx = new int[3];
		health = new int[3];
		coins = new int[3];
		exp = new int[3];
		for (int i = 0; i < 3; i++)
		{
			deckIdx[i] = 3;
			health[i] = 30;
			coins[i] = 20;
			exp[i] = 10;
		}
	}
	
}
