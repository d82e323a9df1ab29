/*
 * Titled group of toggles laid out by a grid. GetHeight computes how tall the grid must be for its
 * active children.
 */
using UnityEngine;
using UnityEngine.UI;

public class CToggleCategory : CGUIObject 
{
	#region Members
	[SerializeField] private Text _title = null;
	[SerializeField] private RectTransform _contentPanel = null;
	
	private GridLayoutGroup _grid = null;
	#endregion

	#region Private Methods
	#endregion
	
	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		_grid = _contentPanel.GetComponent<GridLayoutGroup>();
	}

	public Text GetTitle()
	{
		return _title;
	}

	public Transform GetContentPanel()
	{
		return _contentPanel;
	}
	
	public float GetHeight()
	{
		// Inactive children take no grid cell, so only active ones are counted.
		int activeChildCount = 0;
		for (int i=0; i<_contentPanel.childCount; i++)
		{
			if (_contentPanel.GetChild(i).gameObject.activeSelf)
			{
				activeChildCount++;
			}
		}
		// Columns that fit = floor((width − left and right padding + spacing) / (cell width +
		// spacing)). For example, width 300, padding 10 on each side, cell 80 and spacing 10 give
		// 290 / 90, which floors to 3.
		int columns = Mathf.FloorToInt((_contentPanel.sizeDelta.x - _grid.padding.left - _grid.padding.right + _grid.spacing.x) / (_grid.cellSize.x + _grid.spacing.x));
		// Divides by zero if no column fits. No rows take no height and no spacing.
		int rows = Mathf.CeilToInt((float)activeChildCount / (float)columns);
		// For example, 7 active items in 3 columns make 3 rows, so the height is 3 cell heights
		// plus 2 vertical spacings.
		return rows*_grid.cellSize.y + _grid.spacing.y * Mathf.Max(rows-1, 0);
	}
	
	public void SetHeight(float aHeight)
	{

	}
	#endregion
}
