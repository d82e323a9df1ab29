/// <summary>
/// The display, language and colour options, saved apart from the sound options (COptions).
/// </summary>
[System.Serializable]
public class CGameOptions
{
	/// <summary>
	/// One colour per player slot.
	/// </summary>
	const int PLAYER_SLOTS = 4;

	static CGameOptions _inst = null;

	/// <summary>
	/// 1 is the normal shake, 0 turns it off.
	/// </summary>
	public float screenShakeIntensity;
	public bool chromaticAberration;
	public CIntegration.Lang language;
	/// <summary>
	/// The folder name of a user language, used when language is OTHER.
	/// </summary>
	public string otherLanguage;
	/// <summary>
	/// Per player slot, an index into the optional colours; no two slots share one.
	/// </summary>
	public int[] colors;

	public CGameOptions()
	{
		SetDefaults();
	}

	public static CGameOptions Inst
	{
		get
		{
			if (_inst == null)
				Load();
			return _inst;
		}
	}

	/// <summary>
	/// The saved options, or the defaults when none were saved.
	/// </summary>
	public static void Load()
	{
		CGameOptions lLoaded = null;
		CSaveLoad.Load(ref lLoaded, CGameConstants.GAME_OPTIONS_SAVE);
		_inst = lLoaded ?? new CGameOptions();
	}

	public static void Save()
	{
		CSaveLoad.Save(Inst, CGameConstants.GAME_OPTIONS_SAVE);
	}

	/// <summary>
	/// The language defaults to the platform's, or English when it has none.
	/// </summary>
	public void SetDefaults()
	{
		screenShakeIntensity = 1;
		chromaticAberration = true;
		language = CIntegration.GetLanguage();
		if (language == CIntegration.Lang.NONE)
			language = CIntegration.DEFAULT_LANG;
		otherLanguage = "";
		colors = new int[PLAYER_SLOTS];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = i;
	}
}
