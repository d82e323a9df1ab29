/*
 * Static array helpers: a linear membership test, an in-place random shuffle and a grow-only
 * resize. Shuffle draws its keys from one shared System.Random.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
 
public class CListUtils 
{
    private static System.Random _random = new System.Random();

    /// <summary>
    /// Linear scan with the default equality comparer, so null items match null; a null aList
    /// throws.
    /// </summary>
    public static bool Contains<T>(T[] aList, T aItem) 
    {
        for (int i = 0; i < aList.Length; i++)
        {
            if (EqualityComparer<T>.Default.Equals(aList[i], aItem))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gives each item a random key, sorts by key and writes the items back into the same array;
    /// the ref parameter never replaces the array.
    /// </summary>
    public static void Shuffle<T>(ref T[] aList)
    {
        List<KeyValuePair<int, T>> lList = new List<KeyValuePair<int,T>>();
        foreach (T lItem in aList)
        {
            lList.Add(new KeyValuePair<int, T>(_random.Next(), lItem));
        }

        lList.Sort(delegate(KeyValuePair<int, T> x, KeyValuePair<int, T> y)
        {
            return Comparison(x.Key, y.Key);
        });
       
        int lCounter = 0;
        foreach (KeyValuePair<int, T> lPair in lList)
        {
            aList[lCounter] = lPair.Value;
            lCounter++;
        }
    }

    /// <summary>
    /// Returns only the sign of the comparison, so no subtraction that could overflow is needed.
    /// </summary>
    private static int Comparison(int x, int y)
    {
        if (x > y)
        {
            return 1;
        }
        else if (x < y)
        {
            return -1;
        }
        return 0;
    }

    public static void ExpandArray<T>(ref T[] aArray, int aLength)
    {
		ExpandArray(ref aArray, aLength, default(T));
    }
	
	/// <summary>
	/// A null array becomes a new array of aLength filled with aDefault; a shorter one is copied
	/// and padded, so [a,b] grown to 4 gives [a,b,d,d]; an array already at least aLength is left
	/// as it is and never shrinks.
	/// </summary>
	public static void ExpandArray<T>(ref T[] aArray, int aLength, T aDefault)
    {
        if (aArray == null)
        {
            aArray = new T[aLength];

            for (int i = 0; i < aArray.Length; i++)
            {
				aArray[i] = aDefault;
            }
            return;
        }
        if (aArray.Length < aLength)
        {
            // Resize.
            T[] lAux = new T[aLength];
            for (int i = 0; i < lAux.Length; i++)
            {
                if (i < aArray.Length)
                {
                    lAux[i] = aArray[i];
                }
                else
                {
					lAux[i] = aDefault;
                }
            }
            aArray = lAux;
        }
    }
}
