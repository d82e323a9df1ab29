/*
 * Holds the saved achievement list as a lazily loaded singleton and reconciles it with the
 * platform's achievement state. The Inst getter calls Load on first use. Load reads the file
 * through CSaveLoad, falls back to the CAchievements catalog, pads a list saved before the catalog
 * grew, and asks CIntegration for the platform list. Loaded stays false until that reply is merged
 * and the result saved.
 */
using UnityEngine;

[System.Serializable]
public class CPlatformData
{
    const string FILENAME = "platform_data";
    static CPlatformData _inst;

    public CAchievement[] achievements;

    public CPlatformData()
    {
        achievements = new CAchievement[CAchievements.Inst.GetAchievementsLength()];
        for (int i = 0; i < achievements.Length; i++)
        {
            achievements[i] = CAchievements.Inst.GetAchievementData(i);
        }
    }

    public static CPlatformData Inst
    {
        get { if (_inst == null) Load(); return _inst; }
    }

    public bool Loaded { get; private set; }

    public static void Load()
    {
        CSaveLoad.Load(ref _inst, FILENAME);

        // Assigning _inst before the Inst-based helpers run keeps the Inst getter from calling
        // Load again.
        if (_inst == null)
            _inst = new CPlatformData();

        _inst.Loaded = false;

        CorrectAchievements();
        SynchronizeAchievements();
    }

    public static void Save()
    {
        CSaveLoad.Save(_inst, FILENAME);
    }

    public static void CorrectAchievements()
    {
        // The list only grows: saved entries keep their state and new slots come from the catalog,
        // so 3 saved with 5 in the catalog copies 0 to 2 and fills 3 and 4.
        if (Inst.achievements.Length < CAchievements.Inst.GetAchievementsLength())
        {
            CAchievement[] list = new CAchievement[CAchievements.Inst.GetAchievementsLength()];

            for (int i = 0; i < Inst.achievements.Length; i++)
                list[i] = Inst.achievements[i];

            for (int i = Inst.achievements.Length; i < list.Length; i++)
                list[i] = CAchievements.Inst.GetAchievementData(i);

            Inst.achievements = list;
        }
    }

    public static CAchievement GetAchievement(int aIndex)
    {
        // Out-of-range indexes give null rather than throwing.
        if (aIndex >= 0 && aIndex < Inst.achievements.Length) return Inst.achievements[aIndex];
        return null;
    }

    public static void UnlockAchievement(int aIndex)
    {
        if (aIndex >= 0 && aIndex < Inst.achievements.Length)
        {
            Inst.achievements[aIndex].unlocked = true;
        }
    }

    public static void SynchronizeAchievements()
    {
        CIntegration.GetAllAchievements(OnGetAchievementsCallback);
    }

    public static void OnGetAchievementsCallback(CAchievement[] aAchievements)
    {
        for (int i = 0; i < aAchievements.Length; i++)
        {
            CAchievement platformAchievement = aAchievements[i];

            CAchievement localAchievement = null;

            // The local state read here is CAchievements.Inst's entry for the same idSteam, and
            // platform entries without a match are skipped.
            localAchievement = CAchievements.Inst.GetAchievementBySteamID(platformAchievement.idSteam);

            if (localAchievement != null)
            {
                // Unlocks flow both ways: a local unlock is pushed to the platform and a platform
                // unlock is copied locally, so neither side is relocked here.
                if (!platformAchievement.unlocked && localAchievement.unlocked) CIntegration.UnlockAchievement(localAchievement, null);
                else if (platformAchievement.unlocked && !localAchievement.unlocked) localAchievement.unlocked = true;
            }
        }

        Inst.Loaded = true;
        Save();
    }

    /// <summary>
    /// Each slot the given list covers takes its entry, and the unlocked flag stored for that slot
    /// is written onto the passed object; slots past the list's end stay as saved.
    /// </summary>
    public static void SyncAchievementList(CAchievement[] aAchievementList)
    {
        if (Inst.achievements.Length < aAchievementList.Length)
            System.Array.Resize(ref Inst.achievements, aAchievementList.Length);

        for (int i = 0; i < aAchievementList.Length; i++)
        {
            CAchievement current = Inst.achievements[i];
            // A slot with no saved entry, such as one added by the resize, counts as locked.
            bool unlocked = false;

            if (current != null) unlocked = current.unlocked;

            Inst.achievements[i] = aAchievementList[i];
            Inst.achievements[i].unlocked = unlocked;
        }

        Save();
    }
}
