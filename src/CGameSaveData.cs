/// <summary>
/// The extra rules last used in each game mode and the rule sets saved in slots.
/// </summary>
[System.Serializable]
public class CGameSaveData
{
	static CGameSaveData _inst = null;

	/// <summary>
	/// Indexed by game mode; null where a mode has none saved.
	/// </summary>
	public CExtraRules[] modeRules = new CExtraRules[0];
	/// <summary>
	/// Indexed by slot; null where a slot is empty.
	/// </summary>
	public CExtraRules[] ruleSets = new CExtraRules[0];

	public static CGameSaveData Inst
	{
		get
		{
			if (_inst == null)
				Load();
			return _inst;
		}
	}

	public static void Load()
	{
		CGameSaveData lLoaded = null;
		CSaveLoad.Load(ref lLoaded, CGameConstants.GAME_DATA_SAVE);
		_inst = lLoaded ?? new CGameSaveData();
	}

	public static void Save()
	{
		CSaveLoad.Save(Inst, CGameConstants.GAME_DATA_SAVE);
	}

	/// <summary>
	/// Forgets every saved rule and saves the empty state.
	/// </summary>
	public static void Erase()
	{
		_inst = new CGameSaveData();
		Save();
	}

	/// <summary>
	/// Never null: a mode with no saved rules gets all rules off.
	/// </summary>
	public CExtraRules GetRules(int aMode)
	{
		CExtraRules lRules = Get(modeRules, aMode);
		return lRules ?? new CExtraRules();
	}

	public void SetRules(int aMode, CExtraRules aRules)
	{
		modeRules = Set(modeRules, aMode, aRules);
	}

	/// <summary>
	/// The set saved in that slot, or null.
	/// </summary>
	public CExtraRules GetExtraRuleSet(int aSlot)
	{
		return Get(ruleSets, aSlot);
	}

	/// <summary>
	/// Keeps a copy, so later changes to aRules leave the slot as saved.
	/// </summary>
	public void SetExtraRuleSet(CExtraRules aRules, int aSlot)
	{
		ruleSets = Set(ruleSets, aSlot, aRules.Copy());
	}

	static CExtraRules Get(CExtraRules[] aList, int aIndex)
	{
		return aIndex >= 0 && aIndex < aList.Length ? aList[aIndex] : null;
	}

	/// <summary>
	/// The list, grown to hold aIndex, with aRules there.
	/// </summary>
	static CExtraRules[] Set(CExtraRules[] aList, int aIndex, CExtraRules aRules)
	{
		if (aIndex >= aList.Length)
			System.Array.Resize(ref aList, aIndex + 1);
		aList[aIndex] = aRules;
		return aList;
	}
}
