/*
 * Shows one randomly chosen flag per player, tinting its banner with the player's colour and
 * setting its icon to the character portrait.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAsignRandomFlags : MonoBehaviour{
	[SerializeField]
	private GameObject[] _flags;

	[SerializeField]
	private SpriteRenderer[] _icons;

	[SerializeField]
	private SpriteRenderer[] _banners;
	
	/// <summary>
	/// _flags, _banners and _icons are parallel by index; pPlayers must not outnumber _flags, since
	/// the redraw loop only exits on an unused index.
	/// </summary>
	public void SpawnFlags(CPlayer[] pPlayers)
	{
		for (int i = 0; i< _flags.Length; i++)
		{
			_flags[i].SetActive(false);
		}
		
		int randomValue = 0;

		bool loop;
		
		List<int> occupied = new List<int> ();
		
		for(int i = 0; i< pPlayers.Length; i++)
		{
			loop = true;
			// Draws again until the index is not already in occupied, so no two players share a
			// flag.
			while(loop)
			{
				randomValue = Random.Range(0, _flags.Length);
				if(occupied.Count == 0)
				{
					loop = false;
				}
                else
                {
					loop = false;
					for(int j = 0; j< occupied.Count; j++)
					{
						if(randomValue == occupied[j])
						{
							loop = true;
						}
					}
				}
			}
			occupied.Add(randomValue);
			_flags[randomValue].SetActive(true);
			_banners[randomValue].GetComponent<SpriteRenderer>().color = pPlayers[i].GetColor();
			_icons[randomValue].sprite = pPlayers[i].GetCharacter().portrait;
		}
	}

}
