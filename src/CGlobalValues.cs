using UnityEngine;

/// <summary>
/// Game-wide values and the session state shared between scenes.
/// </summary>
public class CGlobalValues : MonoBehaviour
{
	/// <summary>
	/// Set when the game starts with the input argument: the input-config scene replaces the logos.
	/// </summary>
	public static bool loadConfigMode;
}
