/*
 * Sets the colour of the SpriteRenderer on the same GameObject.
 */
using UnityEngine;

public class CFlagTeamPainter : MonoBehaviour{

	public void PaintFlag(Color pColor)
	{
		GetComponent<SpriteRenderer>().color = pColor;
	}
}
