/*
 * Scroll list of the screen's supported resolutions, each labeled width x height. The list index
 * is an index into Screen.resolutions.
 */
using UnityEngine;
using UnityEngine.UI;

public class CResolutionOption : CGUIObject 
{
	#region Members
	[SerializeField] GameObject _itemPrefab = null;

	CHorizontalScrollList _list = null;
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
		RectTransform[] items = new RectTransform[Screen.resolutions.Length];
		for (int i=0; i<Screen.resolutions.Length; i++)
		{
			Resolution r = Screen.resolutions[i];
			Text label = GameObject.Instantiate(_itemPrefab).GetComponent<Text>();
			label.text = r.width.ToString() + " x " + r.height.ToString();
			items[i] = label.GetComponent<RectTransform>();
		}
		
		_list.SetContent(items);
	}

	void Update()
	{
		_list.APIUpdate();
	}
	
	public void SetValue(Resolution aResolution)
	{
		// Matches width and height only, so the first entry of that size wins whatever its refresh
		// rate; a size not in the list selects index 0.
		for (int i=0; i<Screen.resolutions.Length; i++)
		{
			Resolution r = Screen.resolutions[i];
			if (r.width == aResolution.width && r.height == aResolution.height)
			{
				_list.value = i;
				return;
			}
		}
		_list.value = 0;
	}
	
	public Resolution GetValue()
	{
		// Returns the full Resolution at the index, including its refresh rate.
		return Screen.resolutions[_list.value];
	}
	#endregion
}
