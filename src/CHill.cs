/*
 * King-of-the-hill area that activates its child parts only in that match mode. Each physics step
 * it merges their per-player flags into one array, then clears the parts.
 */
using UnityEngine;

public class CHill : MonoBehaviour
{
	public bool[] GetPlayers()
	{
		return _players;
	}
	
	CHillPart[] _colliders;
	bool _active;
	bool[] _players;

	void Start ()
	{
		_active = false;
		if (CGameManager.Inst.GetSpecial() == MatchData.Special.KingOfTheHill)
		{
			_colliders = GetComponentsInChildren <CHillPart>();
			for (int c = 0; c < _colliders.Length; c++)
			{
				_colliders[c].active = true;
			}
			_active = true;

			_players = new bool[CGlobalValues.MaxPlayers];
		}
	}
	
	void FixedUpdate ()
	{
		if (_active)
		{
			// Clear
			for (int p = 0; p < _players.Length; p++)
			{
				_players[p] = false;
			}

			// Count
			for (int c = 0; c < _colliders.Length; c++)
			{
				var col = _colliders[c];
				for (int p = 0; p < col.players.Length; p++)
				{
					if (col.players[p])
					{
						// A player is marked if any part flagged them since the last step.
						_players[p] = true;
					}
				}
				col.Clear();
			}
		}
	}
}
