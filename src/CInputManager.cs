using UnityEngine;

/// <summary>
/// Persistent singleton that owns the joysticks and updates the input once a frame, before the game
/// logic.
/// </summary>
public class CInputManager : MonoBehaviour
{
	private static CInputManager _inst;

	public static CInputManager Inst { get { return _inst; } }

	public bool useXInput { get; set; }

	private void Awake()
	{
		if (_inst != null && _inst != this)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;
		DontDestroyOnLoad(gameObject);
	}

	public void APIUpdate()
	{
	}
}
