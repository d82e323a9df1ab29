/*
 * Static shortcuts over Unity's legacy Input Manager. They read the Horizontal and Vertical axes
 * and the Fire1 to Fire3 and Pause buttons, which must exist in the project's input settings.
 */
using UnityEngine;

public class CInput
{
	public static float Horizontal()
	{
		return Input.GetAxis("Horizontal");
	}

	public static bool	LeftPressed()
	{
		// Direction checks use only the sign, so any nonzero axis value counts.
		return Horizontal() < 0;
	}

	public static bool RightPressed()
	{
		return Horizontal () > 0;
	}

	public static float Vertical()
	{
		return Input.GetAxis("Vertical");
	}

	public static bool DownPressed()
	{
		return Vertical() < 0;
	}

	public static bool UpPressed()
	{
		return Vertical () > 0;
	}

	public static bool AxisMoved()
	{
		// True when either axis is nonzero.
		return Horizontal() != 0 || Vertical() != 0;
	}

	/// <summary>
	/// Down methods are true only on the frame the button goes down; Pressed methods stay true
	/// while it is held.
	/// </summary>
	public static bool Fire1Down()
	{
		return Input.GetButtonDown("Fire1");
	}

	public static bool Fire2Down()
	{
		return Input.GetButtonDown("Fire2");
	}

	public static bool Fire3Down()
	{
		return Input.GetButtonDown("Fire3");
	}

	public static bool Fire1Pressed()
	{
		return Input.GetButton("Fire1");
	}

	public static bool Fire2Pressed()
	{
		return Input.GetButton("Fire2");
	}

	public static bool Fire3Pressed()
	{
		return Input.GetButton("Fire3");
	}

	public static bool StartDown()
	{
		return Input.GetButtonDown("Pause");
	}
}
