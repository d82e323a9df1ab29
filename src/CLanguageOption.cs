/*
 * Horizontal scroll list of languages: the built-in languages first, then the extra language names
 * supplied by the string tables. An index below LANGUAGES.Length maps to a built-in language. Any
 * higher index resolves to Lang.OTHER, and GetOther gives its name.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLanguageOption : CGUIObject
{
	#region Members
	[SerializeField] GameObject _languagePrefab = null;

	private CHorizontalScrollList _list = null;
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		_list = GetComponentInChildren<CHorizontalScrollList>();

		string[] others = CGameStrings.Inst.GetOtherLanguages();
		// For example, 4 built-in languages and 2 others give 6 items, and index 5 is others[1].
		RectTransform[] items = new RectTransform[CGameStrings.LANGUAGES.Length + others.Length];
		for (int i=0; i<CGameStrings.LANGUAGES.Length; i++)
		{
			Text label = GameObject.Instantiate(_languagePrefab).GetComponent<Text>();
			label.text = CGameStrings.LANG_NAME[CGameStrings.LANGUAGES[i]];
			items[i] = label.GetComponent<RectTransform>();
		}
		for (int i=0; i<others.Length; i++)
		{
			Text label = GameObject.Instantiate(_languagePrefab).GetComponent<Text>();
			// Other-language names are shown in upper case, but GetOther returns them as stored.
			label.text = others[i].ToUpper();
			items[CGameStrings.LANGUAGES.Length + i] = label.GetComponent<RectTransform>();
		}
		
		_list.SetContent(items);
	}
	
	void Update()
	{
		_list.APIUpdate();
	}
	
	public CIntegration.Lang GetLanguage()
	{
		if (_list.value < CGameStrings.LANGUAGES.Length)
		{
			return CGameStrings.LANGUAGES[_list.value];
		}
		else
		{
			return CIntegration.Lang.OTHER;
		}
	}
	
	public string GetOther()
	{
		if (_list.value >= CGameStrings.LANGUAGES.Length)
		{
			return CGameStrings.Inst.GetOtherLanguages()[_list.value - CGameStrings.LANGUAGES.Length];
		}
		else
		{
			return string.Empty;
		}
	}
	
	public void SetValue(CIntegration.Lang aLang)
	{
		// Only built-in languages are matched; for any other value, including OTHER, the list
		// keeps its current index.
		for (int i=0; i<CGameStrings.LANGUAGES.Length; i++)
		{
			if (CGameStrings.LANGUAGES[i] == aLang)
			{
				_list.value = i;
				return;
			}
		}
	}
	#endregion
}
