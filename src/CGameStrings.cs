/*
 * Loads localized string tables from CSV text and serves lookups by key for five tables: general,
 * extra rules, characters, stages and tips. Built-in languages come from Unity Resources under
 * lang/<code>/, while user languages come from folders under the persistent data path's sync/lang
 * directory. Awake registers the single instance, scans user languages, then calls ChangeLanguage,
 * which takes the language from CGameOptions, reloads every table and refreshes each CGameText
 * found in the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GartaLio;
using UnityEngine;

public class CGameStrings : MonoBehaviour
{
	private const string EXTENSION = ".csv";

	private const string IGNORE_CHAR = "!";

	private const string LANG_DIR = "lang/";

	private const string FILE_GENERAL = "general";

	private const string FILE_EXTRA_RULES = "extrarules";

	private const string FILE_CHARACTERS = "characters";

	private const string FILE_STAGES = "stages";

	private const string FILE_TIPS = "tips";

	public static readonly CIntegration.Lang[] LANGUAGES = new CIntegration.Lang[]
	{
		CIntegration.Lang.EN,
		CIntegration.Lang.ES,
		CIntegration.Lang.DE,
		CIntegration.Lang.FR,
		CIntegration.Lang.PT
	};

	/// <summary>
	/// OTHER has no entry here; GetFolder returns the user path before reaching this lookup in that
	/// case.
	/// </summary>
	private readonly Dictionary<CIntegration.Lang, string> LANG_FOLDERS = new Dictionary<CIntegration.Lang, string>
	{
		{
			CIntegration.Lang.EN,
			"en"
		},
		{
			CIntegration.Lang.ES,
			"es"
		},
		{
			CIntegration.Lang.DE,
			"de"
		},
		{
			CIntegration.Lang.FR,
			"fr"
		},
		{
			CIntegration.Lang.PT,
			"pt"
		}
	};

	public static readonly Dictionary<CIntegration.Lang, string> LANG_NAME = new Dictionary<CIntegration.Lang, string>
	{
		{
			CIntegration.Lang.EN,
			"ENGLISH"
		},
		{
			CIntegration.Lang.ES,
			"ESPAÑOL"
		},
		{
			CIntegration.Lang.DE,
			"DEUTSCH"
		},
		{
			CIntegration.Lang.FR,
			"FRANÇAISE"
		},
		{
			CIntegration.Lang.PT,
			"PORTUGUÊS"
		}
	};

	public static CGameStrings Inst
	{
		get;
		private set;
	}

	private Dictionary<string, string> _general;

	private Dictionary<string, string> _extraRules;

	private Dictionary<string, string> _characters;

	private Dictionary<string, string> _stages;

	private Dictionary<string, string> _tips;

	[SerializeField]
	private CIntegration.Lang _language;

	[SerializeField]
	private string _other = string.Empty;

	private string[] _otherLanguages;

	private void Awake()
	{
		// A second instance destroys its whole GameObject and leaves Inst and the loaded tables as
		// they are.
		if (CGameStrings.Inst != null && CGameStrings.Inst != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			CGameStrings.Inst = this;
			// The first load: the user languages on disk, then the saved language's tables.
			this.FindOtherLanguages();
			// ChangeLanguage reads CGameOptions.Inst, so that object must already exist when this
			// Awake runs.
			this.ChangeLanguage();
		}
	}

	public void SetLanguage(CIntegration.Lang aLang, string aOtherLang = "")
	{
		// An unknown user language name falls back to English and leaves _other unchanged; the
		// check reads _otherLanguages, so FindOtherLanguages must have run first.
		if (aLang == CIntegration.Lang.OTHER && !this.HasOtherLang(aOtherLang))
		{
			this._language = CIntegration.Lang.EN;
			return;
		}
		this._language = aLang;
		this._other = aOtherLang;
	}

	private bool HasOtherLang(string aLang)
	{
		for (int i = 0; i < this._otherLanguages.Length; i++)
		{
			if (this._otherLanguages[i] == aLang)
			{
				return true;
			}
		}
		return false;
	}

	private string GetFolder(CIntegration.Lang aLang)
	{
		if (aLang == CIntegration.Lang.OTHER)
		{
			return Application.persistentDataPath + "/sync/lang/" + this._other + "/";
		}
		// The built-in path is relative to a Resources folder and ends with a slash, so LoadLang
		// can append bare table names.
		return "lang/" + this.LANG_FOLDERS[this._language] + "/";
	}

	public void LoadLang()
	{
		string folder = this.GetFolder(this._language);
		this.LoadFile(ref this._general, folder + "general");
		this.LoadFile(ref this._extraRules, folder + "extrarules");
		this.LoadFile(ref this._characters, folder + "characters");
		this.LoadFile(ref this._stages, folder + "stages");
		this.LoadFile(ref this._tips, folder + "tips");
	}

	private void LoadFile(ref Dictionary<string, string> aDict, string aPath)
	{
		string text;
		// User tables are read as files and need the .csv extension, while Resources.Load takes
		// the path without it.
		if (this._language == CIntegration.Lang.OTHER)
		{
			text = CTxtManager.Read(aPath + ".csv");
		}
		else
		{
			text = Resources.Load<TextAsset>(aPath).text;
		}
		aDict = new Dictionary<string, string>();
		// Splits on any line-ending form, so CRLF, LF and CR files parse alike; a blank line
		// yields one field and is skipped below.
		string[] lines = Regex.Split(text, "\\r\\n|\\n\\r|\\n|\\r");
		for (int i = 0; i < lines.Length; i++)
		{
			// Splits only on commas followed by an even number of double quotes, so a line such as
			// key,"Hello, world" gives two fields.
			string[] fields = Regex.Split(lines[i], ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
			if (fields.Length >= 2)
			{
				// Only the first two fields are used, with backslashes dropped from both; a key
				// repeated in one file makes Add throw ArgumentException and stops that table's
				// load.
				aDict.Add(fields[0].TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace("\\", string.Empty), fields[1].TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace("\\", string.Empty));
			}
		}
	}

	public string GetString(Dictionary<string, string> aDict, string aKey)
	{
		// A missing key returns the key itself, so GetGeneral("PLAY") shows PLAY rather than
		// failing.
		if (aDict.ContainsKey(aKey))
		{
			return aDict[aKey];
		}
		return aKey;
	}

	public string GetGeneral(string aKey)
	{
		return this.GetString(this._general, aKey);
	}

	public string GetExtraRules(string aKey)
	{
		return this.GetString(this._extraRules, aKey);
	}

	public string GetCharacters(string aKey)
	{
		return this.GetString(this._characters, aKey);
	}

	public string GetStages(string aKey)
	{
		return this.GetString(this._stages, aKey);
	}

	public string GetTips(string aKey)
	{
		return this.GetString(this._tips, aKey);
	}

	public void ChangeLanguage()
	{
		this.SetLanguage(CGameOptions.Inst.language, CGameOptions.Inst.otherLanguage);
		this.LoadLang();
		// Only active CGameText objects are found, so inactive ones are not refreshed here.
		CGameText[] texts = UnityEngine.Object.FindObjectsOfType<CGameText>();
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].FillText();
		}
	}

	public void FindOtherLanguages()
	{
		string langPath = Application.persistentDataPath + "/sync/lang/";
		if (Directory.Exists(langPath))
		{
			string[] directories = Directory.GetDirectories(langPath);
			List<string> languages = new List<string>();
			string[] tableFiles = new string[]
			{
				"general.csv",
				"characters.csv",
				"extrarules.csv",
				"stages.csv",
				"tips.csv"
			};
			for (int i = 0; i < directories.Length; i++)
			{
				bool complete = true;
				string directory = directories[i];
				// Names keep the folder's own case, as GetFolder builds the path from them, so
				// SetLanguage must be given that form for HasOtherLang to match.
				string folderName = Path.GetFileName(directory);
				// Folders whose names start with ! are skipped, and a folder counts only when all
				// five table files exist.
				if (!folderName.StartsWith("!"))
				{
					for (int j = 0; j < tableFiles.Length; j++)
					{
						if (!File.Exists(directory + "/" + tableFiles[j]))
						{
							complete = false;
						}
					}
					if (complete)
					{
						languages.Add(folderName);
					}
				}
			}
			this._otherLanguages = languages.ToArray();
		}
		else
		{
			// With no sync directory the list is empty, so HasOtherLang is false and OTHER falls
			// back to English.
			this._otherLanguages = new string[0];
		}
	}

	public string[] GetOtherLanguages()
	{
		return this._otherLanguages;
	}

	/// <summary>
	/// Checks only the built-in list, so OTHER returns false even when user languages exist.
	/// </summary>
	public static bool LanguageAvailable(CIntegration.Lang aLang)
	{
		for (int i = 0; i < CGameStrings.LANGUAGES.Length; i++)
		{
			if (CGameStrings.LANGUAGES[i] == aLang)
			{
				return true;
			}
		}
		return false;
	}
}
