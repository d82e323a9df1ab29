/*
 * Holds a list of tips, each with text, an optional image and play flags, and draws a random one
 * for versus or arcade play. Each draw starts at a random index and moves forward, wrapping
 * around, until it finds a tip that fits.
 */
using UnityEngine;

public class CTips : ScriptableObject
{
	[System.Serializable]
	public class Tip
	{
		public string text;
		public GameObject image;
		public bool versus;
		public bool arcade;

		public int[] modes;
		public bool allModes = true;
	}

	public Tip[] tips;

	public Tip GetRandomVersus()
	{
		int index = Random.Range(0, tips.Length);
		Tip t = tips[index];
		if (IsVersusTip(t))
		{
			return t;
		}
		else
		{
			for (int a = 0; a < tips.Length; a++)
			{
				// The loop runs tips.Length times and wraps around, so every tip is checked. With
				// 3 tips and a start of 1 it visits 2, 0, 1. If none fits, t ends on the tip first
				// drawn.
				index = index + 1 >= tips.Length ? 0 : index + 1;
				t = tips[index];
				if (IsVersusTip(t))
				{
					return t;
				}
			}
		}
		return t;
	}

	/// <summary>
	/// A tip needs the versus flag. allModes accepts any mode; otherwise CGlobalValues.currentMode
	/// must appear in modes.
	/// </summary>
	bool IsVersusTip(Tip aTip)
	{
		if (aTip.versus)
		{
			if (aTip.allModes)
			{
				return true;
			}	else
			{
				for (int a = 0; a < aTip.modes.Length; a++)
				{
					if (aTip.modes[a] == CGlobalValues.currentMode)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Does the same wrapping search but checks only the arcade flag and ignores modes.
	/// </summary>
	public Tip GetRandomArcade()
	{
		int index = Random.Range(0, tips.Length);
		Tip t = tips[index];
		if (t.arcade)
		{
			return t;
		}
		else
		{
			for (int a = 0; a < tips.Length; a++)
			{
				index = index + 1 >= tips.Length ? 0 : index + 1;
				t = tips[index];
				if (t.arcade)
				{
					return t;
				}
			}
		}
		return t;
	}
}
