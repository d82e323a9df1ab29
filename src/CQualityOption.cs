/*
 * Scroll list of the engine's quality levels, each named through the general string table. The
 * list index equals the quality level, so SetValue and GetValue pass the level straight through.
 */
using UnityEngine;
using UnityEngine.UI;

public class CQualityOption : CGUIObject
{
	#region Members
	[SerializeField] GameObject _itemPrefab = null;
	
	private CHorizontalScrollList _list = null;
	Text[] _names = null;
	#endregion
	
	#region Private Methods
	#endregion
	
	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		_list = GetComponentInChildren<CHorizontalScrollList>();	
	}

	void Start()
	{
		// Built in Start, after Awake has found the list.
		RectTransform[] items = new RectTransform[QualitySettings.names.Length];
		_names = new Text[QualitySettings.names.Length];
		for (int i=0; i<QualitySettings.names.Length; i++)
		{
			Text label = GameObject.Instantiate(_itemPrefab).GetComponent<Text>();
			label.text = CGameStrings.Inst.GetGeneral(QualitySettings.names[i]);
			items[i] = label.GetComponent<RectTransform>();
			_names[i] = label;
		}
		
		_list.SetContent(items);
	}

	public void ResetTexts()
	{
		// Re-localizes the existing labels in place; it needs Start to have filled _names first.
		for (int i=0; i<QualitySettings.names.Length; i++)
		{
			_names[i].text = CGameStrings.Inst.GetGeneral(QualitySettings.names[i]);
		}
	}

	void Update()
	{
		_list.APIUpdate();
	}
	
	public void SetValue(int aQualityLevel)
	{
		_list.value = aQualityLevel;
	}
	
	public int GetValue()
	{
		return _list.value;
	}
	#endregion
}
