/*
 * Shows the last match's results. Each row is given the stored places, players and teams plus its
 * own index, which it treats as a placing.
 */
using UnityEngine;

public class CLastMatchData : CGUIObject 
{
	#region Members
	[SerializeField] CMatchDataTeam[] _data = null;
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods
	public void SetData()
	{
		Show();
		// Row i shows placing i+1; a row with no one at that placing hides itself.
		for (int i = 0; i < _data.Length; i++)
		{
			_data[i].SetData(CMatchDataCollection.Inst.lastPlaces, CMatchDataCollection.Inst.lastPlayers, CMatchDataCollection.Inst.lastTeams, i);
		}
	}
	#endregion
}
