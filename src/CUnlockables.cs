/*
 * A table of unlockable items, each with a type and an unlock condition. The item's position in
 * unlockables is the index CProgress uses to store whether it is unlocked. CacheData builds a list
 * of palette entries for each character and one list of character entries, each mapped back to
 * those positions. The Palette and Character paths of IsUnlocked and UnlockItem read only these
 * caches, so the caches must be filled first. GetNewUnlockedItems reports locked items whose
 * condition is now met, while GetRandomUnlock unlocks items with the Random condition directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUnlockables : ScriptableObject
{
	/// <summary>
	/// The values are powers of two, but the code below compares them with ==, so each item is
	/// matched against one value.
	/// </summary>
	[System.Flags]
	public enum Type
	{
		Palette = 1,
		Character = 1 << 1,
		Empty = 1 << 2
	}
	[System.Flags]
	public enum Condition
	{
		ClearArcade = 1,
		PlayTimeSeconds = 1 << 1,
		Random = 1 << 2,
		MatchesPlayed = 1 << 3,
		ClearArcadeTime = 1 << 4,
		ClearArcadeChallenge = 1 << 5,
		ModeMatches = 1 << 6
	}

	[System.Serializable]
	public class Item
	{
		public Type type;
		public int index;
		public int character;
		public Condition condition;
		public int value;
		public int value2;
	}

	[System.Serializable]
	public class CachedItems
	{
		public Item[] items;
		public int[] indices;
	}

	public Item[] unlockables = new Item[0];
	public CachedItems[] palettes;
	public CachedItems characters;
	/// <summary>
	/// Positions in unlockables; AllFirstUnlocked is true only when every one is unlocked, and true
	/// for an empty array.
	/// </summary>
	public int[] unlockFirst;

	public int[] tempUnlockables;

	/// <summary>
	/// Random and any value not listed here return false, so GetNewUnlockedItems never reports
	/// them. For ModeMatches, value is the mode passed to GetMatches and value2 is the count
	/// needed; value 2 and value2 10 means at least 10 matches in mode 2.
	/// </summary>
	bool ConditionMet(Item aItem)
	{
		if (aItem.condition == Condition.ClearArcade)
		{
			return CProgress.Inst.arcadeCleared;
		}
		else if (aItem.condition == Condition.PlayTimeSeconds)
		{
			return CMatchDataCollection.Inst.playTime >= aItem.value;
		}
		else if (aItem.condition == Condition.MatchesPlayed)
		{
			return CMatchDataCollection.Inst.numberOfMatches >= aItem.value;
		}
		else if (aItem.condition == Condition.ClearArcadeTime)
		{
			return CProgress.Inst.ClearedAllArcadeTime();
		}
		else if (aItem.condition == Condition.ClearArcadeChallenge)
		{
			return CProgress.Inst.ClearedAllArcadeChallenge();
		}
		else if (aItem.condition == Condition.ModeMatches)
		{
			return CMatchDataCollection.GetMatches(aItem.value) >= aItem.value2;
		}
		return false;
	}

	/// <summary>
	/// An item with no entry is treated as unlocked. For palettes this includes a character index
	/// outside the cache.
	/// </summary>
	public bool IsUnlocked(Type aType, int aIndex, int aChar = 0)
	{		
		if (aType == Type.Palette)
		{
			int i = GetPalette(aChar, aIndex);
			if (i >= 0)
			{
				return CProgress.Inst.IsUnlocked(i);
			}
			else
			{
				return true;
			}
		}
		else if (aType == Type.Character)
		{
			for (int a = 0; a < characters.items.Length; a++)
			{
				Item item = characters.items[a];
				if (item.index == aIndex)
				{
					return CProgress.Inst.IsUnlocked(characters.indices[a]);
				}
			}
			return true;
		}
		else
		{
			for (int a = 0; a < unlockables.Length; a++)
			{
				Item item = unlockables[a];
				if (item.type == aType && item.index == aIndex)
				{
					if (item.type != Type.Palette || aChar == item.character)
					{
						return CProgress.Inst.IsUnlocked(a);
					}
				}
			}
			return true;
		}
	}
	
	public bool IsUnlocked(int aInd)
	{
		return CProgress.Inst.IsUnlocked(aInd);
	}

	/// <summary>
	/// The Character path does not stop after a match, so every cached entry with that index is
	/// unlocked. Other types stop at the first match. A palette with no cached entry does nothing.
	/// </summary>
	public void UnlockItem(Type aType, int aIndex, int aChar = 0)
	{
		if (aType == Type.Palette)
		{
			int i = GetPalette(aChar, aIndex);
			if (i >= 0)
			{
				CProgress.Inst.UnlockItem(i);
			}
		}
		else if (aType == Type.Character)
		{
			for (int a = 0; a < characters.items.Length; a++)
			{
				Item item = characters.items[a];
				if (item.index == aIndex)
				{
					CProgress.Inst.UnlockItem(characters.indices[a]);
				}
			}
		}
		else
		{
			for (int a = 0; a < unlockables.Length; a++)
			{
				Item item = unlockables[a];
				if (item.type == aType && item.index == aIndex)
				{
					CProgress.Inst.UnlockItem(a);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the item's position in unlockables, or -1 when the character or palette index has no
	/// cached entry.
	/// </summary>
	int GetPalette(int aChar, int aIndex)
	{
		if (aChar >= 0 && aChar < palettes.Length)
		{
			CachedItems ci = palettes[aChar];
			for (int i = 0; i < ci.items.Length; i++)
			{
				if (ci.items[i].index == aIndex)
				{
					return ci.indices[i];
				}
			}
		}
		return -1;
	}

	public Item GetRandomUnlock()
	{
		// Starts at a random position and walks forward, wrapping around, through every item. It
		// unlocks and returns the first locked item with the Random condition. It returns null if
		// there is no such item, including when the list is empty.
		int index = Random.Range(0, unlockables.Length);
		for (int i = 0; i < unlockables.Length; i++)
		{
			Item item = unlockables[index];
			if (item.condition == Condition.Random && !IsUnlocked(index))
			{
				CProgress.Inst.UnlockItem(index);
				return item;
			}
			index = index + 1 >= unlockables.Length ? 0 : index + 1;
		}
		return null;
	}

	public void CacheData()
	{
		// palettes gets one slot per character. Palette items whose character is outside that
		// range are left out of every cache.
		if (CGlobalValues.Inst != null)
		{
			palettes = new CachedItems[CGlobalValues.Characters.Length];
			characters = new CachedItems();

			List<Item> charItems = new List<Item>();
			List<int> charIndices = new List<int>();
			List<Item>[] paletteItems = new List<Item>[palettes.Length];
			List<int>[] paletteIndices = new List<int>[palettes.Length];
			for (int i = 0; i < palettes.Length; i++)
			{
				palettes[i] = new CachedItems();
				paletteItems[i] = new List<Item>();
				paletteIndices[i] = new List<int>();
			}
			for (int i = 0; i < unlockables.Length; i++)
			{
				Item item = unlockables[i];
				if (item.type == Type.Palette)
				{
					if (item.character >= 0 && item.character < palettes.Length)
					{
						paletteItems[item.character].Add(item);
						paletteIndices[item.character].Add(i);
					}
				}
				else if (item.type == Type.Character)
				{
					charItems.Add(item);
					charIndices.Add(i);
				}
			}
			for (int i = 0; i < paletteItems.Length; i++)
			{
				palettes[i].items = paletteItems[i].ToArray();
				palettes[i].indices = paletteIndices[i].ToArray();
			}
			characters.items = charItems.ToArray();
			characters.indices = charIndices.ToArray();
		}
		else
		{
			Debug.LogWarning("Couldn't perform cache because there is no CGlobalValues in the scene");
		}
	}

	public bool AllFirstUnlocked()
	{
		for (int i = 0; i < unlockFirst.Length; i++)
		{
			if (!IsUnlocked(unlockFirst[i]))
			{
				return false;
			}
		}
		return true;
	}

	public List<int> GetNewUnlockedItems()
	{
		List<int> items = new List<int>();
		// Checks only positions that exist in both arrays, so a progress array of a different
		// length cannot cause an out-of-range access.
		int iMax = Mathf.Min(CProgress.Inst.unlocked.Length, unlockables.Length);
		for (int i = 0; i < iMax; i++)
		{
			if (!CProgress.Inst.unlocked[i] && ConditionMet(unlockables[i]))
			{
				items.Add(i);
			}
		}
		return items;
	}
}
