using UnityEngine;

/// <summary>
/// The game's achievements: the list asset, the unlocks saved in CPlatformData, and their sending to
/// the platform. Achievements are named by their index in the list, which follows
/// CGameConstants.Achievement.
/// </summary>
public class CAchievements : MonoBehaviour
{
	#region Indices

	public static class Achievement
	{
		/// <summary>Taunting as the last one standing in a full match.</summary>
		public const int Provocateur = (int)CGameConstants.Achievement.SHOW_OFF;
		/// <summary>Pressing a button that does nothing.</summary>
		public const int That_key = (int)CGameConstants.Achievement.NO_MANUAL;
	}

	public static class Achievements
	{
		/// <summary>A hit with an item that went through a wall.</summary>
		public const int TRICKY_TRICKY = (int)CGameConstants.Achievement.PEEK_A_BOO;
		/// <summary>A hit with an item that was bounced back.</summary>
		public const int PASS = (int)CGameConstants.Achievement.PING_PONG;
		/// <summary>An item bounced back five times.</summary>
		public const int LOST_BALL = (int)CGameConstants.Achievement.BANANA;
	}

	#endregion Indices

	/// <summary>
	/// The list asset under Resources, for an instance added without one (CIntegration adds it in code).
	/// </summary>
	const string LIST_RESOURCE = "achievements";

	static CAchievements _inst = null;

	[SerializeField] CAchievementList _list = null;

	/// <summary>
	/// Found in the scene, or made on first use: CPlatformData's constructor needs it.
	/// </summary>
	public static CAchievements Inst
	{
		get
		{
			if (_inst == null)
				_inst = FindObjectOfType<CAchievements>();
			if (_inst == null)
				_inst = new GameObject("Achievements").AddComponent<CAchievements>();
			return _inst;
		}
	}

	CAchievement[] List
	{
		get
		{
			if (_list == null)
				_list = Resources.Load<CAchievementList>(LIST_RESOURCE);
			return _list.achievements;
		}
	}

	void Awake()
	{
		if (_inst == null)
			_inst = this;
	}

	void OnDestroy()
	{
		if (_inst == this)
			_inst = null;
	}

	public int GetAchievementsLength()
	{
		return List.Length;
	}

	/// <summary>
	/// A copy of the list's entry, so the asset is never changed.
	/// </summary>
	public CAchievement GetAchievementData(int aIndex)
	{
		CAchievement lData = new CAchievement();
		lData.CopyFrom(List[aIndex]);
		return lData;
	}

	/// <summary>
	/// The saved entry (CPlatformData) with that platform id, or null.
	/// </summary>
	public CAchievement GetAchievementBySteamID(string aIdSteam)
	{
		foreach (CAchievement lSaved in CPlatformData.Inst.achievements)
		{
			if (lSaved != null && lSaved.idSteam == aIdSteam)
				return lSaved;
		}
		return null;
	}

	/// <summary>
	/// Saves the unlock and sends it to the platform. An unknown index or one already unlocked is
	/// ignored.
	/// </summary>
	public void UnlockAchievement(int aIndex, System.Action<bool> aCallback = null)
	{
		CAchievement lSaved = CPlatformData.GetAchievement(aIndex);
		if (lSaved == null || lSaved.unlocked)
			return;

		CPlatformData.UnlockAchievement(aIndex);
		CPlatformData.Save();
		CIntegration.UnlockAchievement(lSaved, aCallback);
	}
}
