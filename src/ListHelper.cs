using System;
using System.Collections;
using System.Collections.Generic;

/***************************/

// EXAMPLE USE: arrayname.Shuffle();

/***************************/
[Serializable]
public static class ListHelper
{
    //One generator for every shuffle: generators made in quick succession can share a time seed
    static Random rng = new Random();

    public static void Shuffle<T>(this IList<T> list)
    {
        //Freeze the order for players with certian cards during the tutorial match
        if(TutorialPanel.Instance.IsMatchSequence())
        {
            return;
        }

        // Fisher–Yates in place; lists of 0 or 1 items are left unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // k ranges over 0 to n inclusive, so an item may stay where it is; this keeps every
            // order equally likely.
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    
}
