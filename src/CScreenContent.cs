/*
 * Shows the last-match results if any versus or arcade match has been recorded, and an empty-state
 * object otherwise.
 */
using UnityEngine;

public class CScreenContent : MonoBehaviour 
{
	#region Members
	[SerializeField]GameObject _empty = null;
	[SerializeField] CLastMatchData _lastMatch = null;
	#endregion
	
	#region Public Methods
	public void Show()
	{
		if (CMatchDataCollection.GetTotalMatches() > 0 || CMatchDataCollection.Inst.arcadeMatches > 0)
		{
			_empty.gameObject.SetActive(false);
			_lastMatch.SetData();
		}
		else
		{
			_lastMatch.Hide();
			_empty.gameObject.SetActive(true);
		}
	}
	#endregion
}
