using UnityEngine;

/// <summary>
/// Keeps this object alive across scene loads, starting from Start rather than Awake.
/// </summary>
public class CDontDestroy : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Applies to the whole GameObject, so every child comes with it.
		DontDestroyOnLoad(gameObject);
	}
}
