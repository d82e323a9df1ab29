/*
 * One piece of a hill that, while active, flags grounded players on contact and unflags players
 * who leave. CHill reads and clears these flags each physics step.
 */
using UnityEngine;

public class CHillPart : MonoBehaviour
{
	public bool active;

	public bool[] players { get; private set; }

	void Awake()
	{
		active = false;
	}

	void Start()
	{
		players = new bool[CGlobalValues.MaxPlayers];
	}
	
	void APIOnCollisionEnter2D(CCollision2D aCol)
	{
		if (active)
		{
			var player = aCol.gameObject.GetComponent <CPlayer>();
			if (player != null && player.IsGrounded())
			{
				// Player numbers start at 1, so player 1 uses slot 0.
				players[player.GetNumber() - 1] = true;
			}
		}
	}
	
	void APIOnCollisionExit2D(CCollision2D aCol)
	{
		if (active)
		{
			var player = aCol.gameObject.GetComponent <CPlayer>();
			if(player != null)
			{
				players[player.GetNumber() - 1] = false;
				Debug.Log("Exit");
			}
		}
	}
	
	public void Clear()
	{
		for (int p = 0; p < players.Length; p++)
		{
			players[p] = false;
		}
	}
}
