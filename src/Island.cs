/*
 * Serializable island record; SetBaseValues fills selectedEnemyIdx with 0, 1 and 2, and the array
 * stays null until it runs.
 */
using System;
using UnityEngine;

[Serializable]
public class Island
{
	
	public bool isUnfold;
	public String name;
	public String texID;
	public int[] selectedEnemyIdx;
	
	public Island()
	{
		isUnfold = false;
		name = String.Empty;
		texID = String.Empty;
	}
	
	public void SetBaseValues()
	{
		selectedEnemyIdx = new int[3];
		for (int i = 0; i < 3; i++)
		{
			selectedEnemyIdx[i] = i;
		}
	}
	
}
