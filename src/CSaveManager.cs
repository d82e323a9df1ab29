/*
 * Static wrappers over PlayerPrefs that add booleans and arrays on top of the int, float and
 * string types PlayerPrefs stores.
 */
using UnityEngine;

public class CSaveManager
{
	public static void SetInt(string aName, int aValue)
	{
		PlayerPrefs.SetInt(aName, aValue);
	}

	public static int GetInt(string aName, int aDefaultValue = 0)
	{
		return PlayerPrefs.GetInt(aName, aDefaultValue);
	}

	public static void SetBool(string aName, bool aValue)
	{
		// Booleans are stored as 0 or 1; GetBool reads any nonzero value as true.
		int intValue = 0;
		if(aValue)
		{
			intValue = 1;
		}
		PlayerPrefs.SetInt(aName, intValue);
	}

	public static bool GetBool(string aName, bool aDefaultValue = false)
	{
		int defValue = 0;
		if(aDefaultValue)
		{
			defValue = 1;
		}

		int boolValue = PlayerPrefs.GetInt(aName, defValue);

		return boolValue != 0;
	}

	public static void SetFloat(string aName, float aValue)
	{
		PlayerPrefs.SetFloat(aName, aValue);
	}

	public static float GetFloat(string aName, float aDefaultValue = 0)
	{
		return PlayerPrefs.GetFloat(aName, aDefaultValue);
	}

	public static void SetString(string aName, string aValue)
	{
		PlayerPrefs.SetString(aName, aValue);
	}

	public static string GetString(string aName, string aDefaultValue = "")
	{
		return PlayerPrefs.GetString(aName, aDefaultValue);
	}

	public static void SetIntList(string aName, int[] aList)
	{
		for( int i = 0; i < aList.Length; i++)
		{
			// Elements go under indexed keys plus a length key: SetIntList with name s and {4, 7}
			// writes s_0 = 4, s_1 = 7 and s_length = 2.
			PlayerPrefs.SetInt(aName+"_"+i, aList[i] );
		}
		PlayerPrefs.SetInt(aName+"_length", aList.Length);
	}

	public static int[] GetIntList(string aName, int aDefaultValue = 0)
	{
		// A missing length key gives an empty array, and aDefaultValue fills only elements whose
		// indexed key is missing. Keys past the stored length, left from an older and longer list,
		// are never read.
		int length = PlayerPrefs.GetInt(aName+"_length", 0);
		int[] result = new int[length];
		for (int i = 0; i < length; i ++)
		{
			result[i] = PlayerPrefs.GetInt(aName+"_"+i, aDefaultValue);
		}

		return result;
	}

	public static void SetBoolList(string aName, bool[] aList)
	{
		for( int i = 0; i < aList.Length; i++)
		{
			SetBool(aName+"_"+i, aList[i] );
		}
		PlayerPrefs.SetInt(aName+"_length", aList.Length);
	}

	public static bool[] GetBoolList(string aName, bool aDefaultValue = false)
	{
		int length = PlayerPrefs.GetInt(aName+"_length", 0);
		bool[] result = new bool[length];
		for (int i = 0; i < length; i ++)
		{
			result[i] = GetBool(aName+"_"+i, aDefaultValue);
		}

		return result;
	}

	public static void Save()
	{
		// Writes pending PlayerPrefs changes to storage now rather than waiting for the
		// application to quit.
		PlayerPrefs.Save();
	}

}
