/*
 * Gives a free camera mode, switched by a key, that moves the main camera while keys are held and
 * can hide or show the game canvas's parent object. Each frame Update first looks up the camera
 * again if needed, then applies movement and the canvas key only while the mode is on, and finally
 * checks the toggle key. Turning the mode off puts the camera back at the position recorded in
 * Start and reactivates the canvas parent.
 */
using UnityEngine;

public class CCinematicMode : MonoBehaviour
{
	[SerializeField]
	KeyCode[] _zoomIn = new KeyCode[] { KeyCode.KeypadPlus };
	[SerializeField]
	KeyCode[] _zoomOut = new KeyCode[] { KeyCode.KeypadMinus };
	[SerializeField]
	float _moveSpeed;
	[SerializeField]
	KeyCode[] _moveLeft;
	[SerializeField]
	KeyCode[] _moveRight;
	[SerializeField]
	KeyCode[] _moveUp;
	[SerializeField]
	KeyCode[] _moveDown;

	[SerializeField]
	KeyCode _deactivateCanvasKey = KeyCode.F5;
	[SerializeField]
	KeyCode _activateKey = KeyCode.F6;

	Transform _camTransform;

	bool _on = false;
	/// <summary>
	/// Recorded once in Start; if the camera is looked up again later, the newer camera is moved to
	/// this position when the mode ends.
	/// </summary>
	Vector3 _initPos;

	void Start()
	{
		_camTransform = Camera.main.transform;
		_on = false;
		_initPos = _camTransform.position;
	}

	void Update()
	{
		// Looks up the camera again when the cached transform is destroyed or inactive; if
		// Camera.main is null the old reference is kept.
		if (_camTransform == null || (_camTransform != null && !_camTransform.gameObject.activeInHierarchy))
		{
			if (Camera.main != null)
			{
				_camTransform = Camera.main.transform;
			}
		}
		
		if (_on)
		{
			if (_camTransform != null)
			{
				// Each axis is -_moveSpeed, 0 or +_moveSpeed; with speed 5 and right and up held
				// this is (5, 5, 0). Translate works in the camera's local space by default, so
				// zoom moves along its view direction. Unscaled delta time keeps it moving when
				// Time.timeScale is zero.
				Vector3 movement = Vector3.right * HorizontalMovement() + Vector3.up * VerticalMovement() + Vector3.forward * Zoom();
				_camTransform.Translate(movement * Time.unscaledDeltaTime);
			}

			if (Input.GetKeyDown(_deactivateCanvasKey))
			{
				// FindObjectsOfTypeAll also returns inactive objects, so the canvas is still found
				// after its parent was hidden; only the first match is toggled.
				Object[] canvases = Resources.FindObjectsOfTypeAll(typeof(CGameCanvas));
				if (canvases.Length > 0)
				{
					GameObject go = (canvases[0] as CGameCanvas).transform.parent.gameObject;
					go.SetActive(!go.activeSelf);
				}
			}
		}
		if (Input.GetKeyDown(_activateKey))
		{
			_on = !_on;
			if (!_on)
			{
				if (_camTransform != null)
				{
					_camTransform.position = _initPos;
				}

				Object[] canvases = Resources.FindObjectsOfTypeAll(typeof(CGameCanvas));
				if (canvases.Length > 0)
				{
					GameObject go = (canvases[0] as CGameCanvas).transform.parent.gameObject;
					go.SetActive(true);
				}
			}
		}
	}

	float Zoom()
	{
		return GetMovement(_zoomOut, _zoomIn);
	}

	float HorizontalMovement()
	{
		return GetMovement(_moveLeft, _moveRight);
	}

	float VerticalMovement()
	{
		return GetMovement(_moveDown, _moveUp);
	}

	/// <summary>
	/// If keys for both directions are held they cancel out to zero.
	/// </summary>
	float GetMovement(KeyCode[] aNegative, KeyCode[] aPositive)
	{
		float movement = 0;
		if (KeyPressed(aNegative))
		{
			movement--;
		}
		if (KeyPressed(aPositive))
		{
			movement++;
		}
		return movement * _moveSpeed;
	}

	/// <summary>
	/// True if any key in the array is held; an empty array counts as not pressed.
	/// </summary>
	bool KeyPressed(KeyCode[] aKeys)
	{
		for (int i = 0; i < aKeys.Length; i++)
		{
			if (Input.GetKey(aKeys[i]))
			{
				return true;
			}
		}
		return false;
	}
}
