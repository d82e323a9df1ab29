using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CFading : MonoBehaviour
{
	[SerializeField]
	private GameObject _transitionObj;
	[SerializeField]
	private float _fadeSpeed = 0.8f;
	[SerializeField]
	private Color _color = Color.black;
	private Texture2D _fadeOutTexture;
	private int _drawDepth = -1000;
	private float _alpha = 1;
	private int _fadeDir = -1;
	private bool _state = false;
	private Action _callback;
	private CSceneTransitions.AsyncLoadFunction _asyncTransitionFunction;
	private int _scene;
	private bool _loadScene = false;

	void Awake()
	{
		// A 1x1 texture of _color is stretched over the whole screen by DrawTexture. The pixel is
		// written only here, so later changes to _color have no effect.
		_fadeOutTexture = new Texture2D(1, 1);
		_fadeOutTexture.SetPixel(0, 0, _color);
		_fadeOutTexture.wrapMode = TextureWrapMode.Repeat;
		_fadeOutTexture.Apply();
	}

	void SetState(bool aState)
	{
		_state = aState;
	}

	void OnGUI()
	{
		// OnGUI runs for several events a frame; only the repaint advances and draws the fade.
		if(_state && Event.current.type == EventType.Repaint)
		{
			// Uses unscaled time, so the fade keeps running while timeScale is 0. At the default
			// speed of 0.8, fading from 0 to 1 takes 1/0.8 = 1.25 seconds.
			_alpha += _fadeDir * _fadeSpeed * Time.unscaledDeltaTime;
			_alpha = Mathf.Clamp01(_alpha);
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, _alpha);
			GUI.depth = _drawDepth;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeOutTexture);

			// Clamp01 pins alpha to exactly 1 or 0, so these equality tests are reached.
			if(_alpha == 1)
			{
				if(_transitionObj != null)
				{
					_transitionObj.SetActive(!_transitionObj.activeSelf);
				}
				if(_callback != null)
				{
					_callback();
					_callback = null;
				}
				if(_loadScene)
				{
					_asyncTransitionFunction(_scene);
					_loadScene = false;
				}
				// Once the screen is fully covered, the direction reverses so the overlay fades
				// back out.
				_fadeDir = -1;
			}
			else if(_alpha == 0)
			{
				// At zero the overlay stops drawing until the next BeginFade.
				SetState(false);
			}
		}
	}

	// Start fading
	public float BeginFade(Action aCallback = null)
	{
		_callback = aCallback;
		_alpha= 0;
		_fadeDir = 1;
		SetState(true);
		// Callers can derive the fade duration from the returned speed.
		return _fadeSpeed;
	}

	public void LoadScene(int aScene, CSceneTransitions.AsyncLoadFunction aFunction, Action aCallback = null)
	{
		// Clears the UI selection before the scene swap.
		EventSystem.current.SetSelectedGameObject(null);
		_scene = aScene;
		_asyncTransitionFunction = aFunction;
		_loadScene = true;
		BeginFade(aCallback);
	}

	public void SetActive(bool aActive)
	{
		_transitionObj.SetActive(aActive);
		if(!aActive)
		{
			SetState(false);
		}
	}

	public bool IsActive()
	{
		return _transitionObj.activeSelf;
	}
}
