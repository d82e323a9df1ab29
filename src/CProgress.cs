/// <summary>
/// The player's progress: unlocked items and the arcade stages, time trials and challenges cleared.
/// Every change is saved at once.
/// </summary>
[System.Serializable]
public class CProgress
{
	/// <summary>
	/// The extra goal of an arcade stage.
	/// </summary>
	public enum Challenge
	{
		DAMAGE,
		NO_DEATHS,
	}

	static readonly string FILENAME = System.IO.Path.Combine(CGameConstants.PROGRESS_DIR, CGameConstants.PROGRESS_SAVE);

	static CProgress _inst = null;
	/// <summary>
	/// Unlocks for this run only (the cheat code); never saved.
	/// </summary>
	static bool[] _tempUnlocked = new bool[0];

	/// <summary>
	/// Indexed like the unlockables list.
	/// </summary>
	public bool[] unlocked = new bool[0];
	public bool arcadeCleared;
	/// <summary>
	/// The arcade stages below this index are cleared; the stage at it is the next one open.
	/// </summary>
	public int clearedArcadeStages;
	/// <summary>
	/// Per arcade stage.
	/// </summary>
	public bool[] clearedTimeTrials = new bool[0];
	public bool[] clearedChallenges = new bool[0];

	public static CProgress Inst
	{
		get
		{
			if (_inst == null)
				Load();
			return _inst;
		}
	}

	/// <summary>
	/// The saved progress, or none; the unlocks get one entry per unlockable (the unlock checks
	/// read only that many) and the arcade lists one per arcade stage.
	/// </summary>
	public static void Load()
	{
		CProgress lLoaded = null;
		CSaveLoad.Load(ref lLoaded, FILENAME);
		_inst = lLoaded ?? new CProgress();
		if (_inst.unlocked.Length < CGlobalValues.Unlockables.unlockables.Length)
			System.Array.Resize(ref _inst.unlocked, CGlobalValues.Unlockables.unlockables.Length);
		int lStages = CGlobalValues.ArcadeStagesOrder.Length;
		if (_inst.clearedTimeTrials.Length < lStages)
			System.Array.Resize(ref _inst.clearedTimeTrials, lStages);
		if (_inst.clearedChallenges.Length < lStages)
			System.Array.Resize(ref _inst.clearedChallenges, lStages);
	}

	public static void Save()
	{
		CSaveLoad.Save(Inst, FILENAME);
	}

	/// <summary>
	/// Forgets all progress (not this run's temporary unlocks) and saves the empty state.
	/// </summary>
	public static void Erase()
	{
		CSaveLoad.Save(new CProgress(), FILENAME);
		Load();
	}

	public bool IsUnlocked(int aId)
	{
		return Get(unlocked, aId) || Get(_tempUnlocked, aId);
	}

	public void UnlockItem(int aId)
	{
		Set(ref unlocked, aId);
		Save();
	}

	public void TempUnlock(int[] aIds)
	{
		foreach (int lId in aIds)
			Set(ref _tempUnlocked, lId);
	}

	/// <summary>
	/// Opens the stage after aLevel; clearing the last one clears the arcade.
	/// </summary>
	public void PassedArcade(int aLevel)
	{
		if (aLevel + 1 > clearedArcadeStages)
		{
			clearedArcadeStages = aLevel + 1;
			CGlobalValues.unlockLastStage = true;
		}
		if (clearedArcadeStages >= CGlobalValues.ArcadeStagesOrder.Length)
		{
			arcadeCleared = true;
			CAchievements.Inst.UnlockAchievement((int)CGameConstants.Achievement.ARCADE);
		}
		Save();
	}

	/// <summary>
	/// Whether aTime beat the stage's time limit; a beaten limit stays cleared.
	/// </summary>
	public bool ClearedTimeTrial(int aLevel, float aTime)
	{
		if (aTime > CGlobalValues.ArcadeTimeLimits[aLevel])
			return false;

		clearedTimeTrials[aLevel] = true;
		Save();
		return true;
	}

	public void ClearedChallenge(int aLevel, bool aCleared)
	{
		if (!aCleared)
			return;

		clearedChallenges[aLevel] = true;
		Save();
	}

	public bool ClearedAllArcadeTime()
	{
		return All(clearedTimeTrials);
	}

	public bool ClearedAllArcadeChallenge()
	{
		return All(clearedChallenges);
	}

	static bool All(bool[] aList)
	{
		foreach (bool lCleared in aList)
		{
			if (!lCleared)
				return false;
		}
		return aList.Length > 0;
	}

	static bool Get(bool[] aList, int aIndex)
	{
		return aIndex >= 0 && aIndex < aList.Length && aList[aIndex];
	}

	static void Set(ref bool[] aList, int aIndex)
	{
		if (aIndex >= aList.Length)
			System.Array.Resize(ref aList, aIndex + 1);
		aList[aIndex] = true;
	}
}
