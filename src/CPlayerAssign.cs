using UnityEngine;

/// <summary>
/// One player of the match being set up: the device, character, colour, palette and team.
/// Kept by reference, so changes through CGlobalValues.GetPlayer reach the stored set-up.
/// </summary>
[System.Serializable]
public class CPlayerAssign
{
	public CCharacterData character;
	/// <summary>
	/// Index in CInputManager's joysticks; -2 is the keyboard.
	/// </summary>
	public int joystickNum;
	public bool isKeyboard;
	public int team;
	public Color color;
	public CControllerScheme scheme;
	/// <summary>
	/// Below 0 the character keeps its original colours.
	/// </summary>
	public int palette = -1;
}
