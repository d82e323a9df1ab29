/// <summary>
/// Lifetime statistics and the last match's standings. The game counts events as they happen and
/// saves at the end of a match; the feats counted here unlock their achievements.
/// </summary>
[System.Serializable]
public class CMatchDataCollection
{
	static CMatchDataCollection _inst = null;

	/// <summary>
	/// Every match played, arcade ones included.
	/// </summary>
	public int numberOfMatches;
	/// <summary>
	/// Versus matches per game mode.
	/// </summary>
	public int[] modeMatches = new int[0];
	public int arcadeMatches;
	/// <summary>
	/// Seconds of play in matches.
	/// </summary>
	public float playTime;
	/// <summary>
	/// Matches won per character, indexed like the character list.
	/// </summary>
	public int[] charWins = new int[0];

	public int totalKills;
	public int totalSuicides;
	public int totalFalls;
	public int totalJumps;
	public int totalShots;
	public int totalHits;
	public int totalBounces;
	public int totalBrokenGlass;

	/// <summary>
	/// The current or last match, indexed by player number - 1.
	/// </summary>
	public int[] matchKills = new int[0];
	public int[] matchFalls = new int[0];
	public int[] matchSuicides = new int[0];

	/// <summary>
	/// The last match: the place of each team (1 is first), each player's character and team.
	/// </summary>
	public int[] lastPlaces = new int[0];
	public int[] lastPlayers = new int[0];
	public int[] lastTeams = new int[0];

	public static CMatchDataCollection Inst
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
		CMatchDataCollection lLoaded = null;
		CSaveLoad.Load(ref lLoaded, CGameConstants.MATCH_DATA_SAVE);
		_inst = lLoaded ?? new CMatchDataCollection();
	}

	public static void Save()
	{
		CSaveLoad.Save(Inst, CGameConstants.MATCH_DATA_SAVE);
	}

	public static void Erase()
	{
		_inst = new CMatchDataCollection();
		Save();
	}

	/// <summary>
	/// Versus matches played in that mode.
	/// </summary>
	public static int GetMatches(int aMode)
	{
		return aMode >= 0 && aMode < Inst.modeMatches.Length ? Inst.modeMatches[aMode] : 0;
	}

	/// <summary>
	/// Versus matches played in all modes.
	/// </summary>
	public static int GetTotalMatches()
	{
		int lTotal = 0;
		foreach (int lMatches in Inst.modeMatches)
			lTotal += lMatches;
		return lTotal;
	}

	#region Match

	/// <summary>
	/// Clears the per-match counts for a match of aPlayers players.
	/// </summary>
	public static void StartMatch(int aPlayers)
	{
		Inst.matchKills = new int[aPlayers];
		Inst.matchFalls = new int[aPlayers];
		Inst.matchSuicides = new int[aPlayers];
	}

	public static void RegisterKill(int aPlayer)
	{
		Inst.matchKills[aPlayer]++;
		Inst.totalKills++;
	}

	/// <summary>
	/// An enemy knocked out in arcade counts as a kill of the player who last hit it.
	/// </summary>
	public static void RegisterEnemyKill(CPlayer aPlayer)
	{
		RegisterKill(aPlayer.GetNumber() - 1);
	}

	public static void RegisterFall(int aPlayer)
	{
		Inst.matchFalls[aPlayer]++;
		Inst.totalFalls++;
	}

	public static void RegisterSuicide(int aPlayer)
	{
		Inst.matchSuicides[aPlayer]++;
		Inst.totalSuicides++;
	}

	/// <summary>
	/// Counts a finished match (in its mode, or as arcade) and its time, keeps its standings as the
	/// last match, and gives a win to the character of every player whose team placed first.
	/// </summary>
	public static void RegisterMatch(int aMode, bool aArcade, float aTime, int[] aPlaces, int[] aPlayers, int[] aTeams)
	{
		CMatchDataCollection lData = Inst;
		lData.numberOfMatches++;
		if (aArcade)
			lData.arcadeMatches++;
		else
			Add(ref lData.modeMatches, aMode);

		lData.lastPlaces = (int[])aPlaces.Clone();
		lData.lastPlayers = (int[])aPlayers.Clone();
		lData.lastTeams = (int[])aTeams.Clone();
		for (int i = 0; i < aPlayers.Length; i++)
		{
			if (aPlaces[aTeams[i]] == 1)
				Add(ref lData.charWins, aPlayers[i]);
		}

		lData.playTime += aTime;
		if (lData.playTime >= CGameConstants.RUMPUS_PLAY_TIME)
			CAchievements.Inst.UnlockAchievement((int)CGameConstants.Achievement.RUMPUS);
	}

	#endregion Match

	#region Feats

	public static void RegisterJump()
	{
		Inst.totalJumps++;
	}

	public static void RegisterShoot()
	{
		Inst.totalShots++;
	}

	public static void RegisterHit()
	{
		Inst.totalHits++;
	}

	/// <summary>
	/// An item sent back by a shield.
	/// </summary>
	public static void RegisterBounce()
	{
		if (++Inst.totalBounces >= CGameConstants.UNTOUCHABLE_BOUNCE_AMOUNT)
			CAchievements.Inst.UnlockAchievement((int)CGameConstants.Achievement.UNTOUCHABLE);
	}

	public static void RegisterBrokenGlass()
	{
		if (++Inst.totalBrokenGlass >= CGameConstants.BAD_LUCK_GLASS_AMOUNT)
			CAchievements.Inst.UnlockAchievement((int)CGameConstants.Achievement.BAD_LUCK);
	}

	#endregion Feats

	/// <summary>
	/// Adds one at aIndex, growing the list to hold it.
	/// </summary>
	static void Add(ref int[] aList, int aIndex)
	{
		if (aIndex >= aList.Length)
			System.Array.Resize(ref aList, aIndex + 1);
		aList[aIndex]++;
	}
}
