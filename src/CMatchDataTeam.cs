/*
 * Fills one placing row of the results with the portraits of every player whose team reached that
 * placing. Unused portrait slots are hidden, and so is the whole row if nobody placed there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMatchDataTeam : MonoBehaviour
{
	#region Members
	[SerializeField]Image[] _portraits = null;
	[SerializeField] Text _place = null;
	#endregion

	#region Public Methods
	/// <summary>
	/// aPlaces is indexed by team and holds 1-based placings, while aTeams and aPlayers are per
	/// player. For example, with aPlace 0, aPlaces {2,1} and aTeams {0,1,1}, team 1 placed first,
	/// so players 1 and 2 go on this row.
	/// </summary>
	public void SetData(int[] aPlaces, int[] aPlayers, int[] aTeams, int aPlace)
	{
		gameObject.SetActive(true);
		_place.text = (aPlace+1).ToString();
		int portraitIndex = 0;
		for (int i = 0; i < aPlaces.Length; i++)
		{
			if (aPlaces[i] == aPlace + 1)
			{
				for (int j = 0; j < aTeams.Length; j++)
				{
					if (aTeams[j] == i)
					{
						Image portrait = _portraits[portraitIndex];
						portrait.gameObject.SetActive(true);
						portrait.sprite = CGlobalValues.Characters[aPlayers[j]].portrait;
						portraitIndex++;
					}
				}
			}
		}
		for (int i = portraitIndex; i < _portraits.Length; i++)
		{
			_portraits[i].gameObject.SetActive(false);
		}

		if (portraitIndex == 0)
		{
			gameObject.SetActive(false);
		}
	}
	#endregion
}
