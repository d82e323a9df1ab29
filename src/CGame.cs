/*
 * Persistent game singleton that loads saved options and applies them to audio, input and screen.
 * It drives each frame in a fixed order: input, then game logic, then the current scene. A scene
 * registers itself through SetScene, which also initializes it. The class also handles a
 * key-combination fullscreen toggle, optional periodic forced garbage collection, and static
 * coroutine helpers for delayed callbacks.
 */
using UnityEngine;
using System.Collections;

public class CGame : MonoBehaviour
{
	[SerializeField]
	private bool		_enableQuickFullscreen = true;
	[SerializeField]
	private KeyCode[]	_fullScreenShortcut = new KeyCode[]{KeyCode.LeftAlt, KeyCode.F};
	[SerializeField]
	private bool		_forceGarbageCollector;
	[SerializeField]
	private float		_garbageCollectorFrequency = 0.01f;
	[SerializeField]
	private string		_quitURL = "http://www.elvelio.com";
	
	private float			_timeSinceLastGC;
	private bool			_fullScreenShortcutPressed;
	
	private static CGame	_inst;
	private CScene			_currentScene;

	public static CGame	Inst { get{return _inst;}}

	protected virtual void Awake()
	{
		if (_inst != null && _inst != this)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;

		DontDestroyOnLoad(gameObject);

		// Options load in Awake so Start, which runs after Awake, can apply them to the other
		// managers.
		CSaveLoad.LoadOptions();
	}

	protected virtual void Start()
	{
		CAudioManager.Inst.SetMasterVolume(CSaveLoad.options.masterVolume);
		CAudioManager.Inst.SetMusicVolume(CSaveLoad.options.musicVolume);
		CAudioManager.Inst.SetFxVolume(CSaveLoad.options.fxVolume);

		CInputManager.Inst.useXInput = CSaveLoad.options.activateXInput;

		//IF CURRENT RESOLUTION ISN'T IN RANGE, SET TO DEFAULT
		bool curInRange = false;
		for(int i = 0; i < Screen.resolutions.Length; i++)
		{
			Resolution curRes = Screen.resolutions[i];
			if(Screen.currentResolution.width == curRes.width)
			{
				if(Screen.currentResolution.height == curRes.height)
				{
					curInRange = true;
					break;
				}
			}
		}
		// Falls back to the first entry of Screen.resolutions and keeps the current fullscreen
		// mode.
		if(!curInRange)
		{
			Resolution curRes = Screen.resolutions[0];
			Screen.SetResolution(curRes.width, curRes.height, Screen.fullScreen);
		}
	}

	/// <summary>
	/// A scene must be set through SetScene before the first frame, because the scene update runs
	/// every frame.
	/// </summary>
	private void Update()
	{
		//INPUT UPDATE
		CInputManager.Inst.APIUpdate();

		//EXECUTE GAME LOGIC
		APIUpdate();

		//EXECUTE SCENE LOGIC
		_currentScene.APIUpdate();
	}

	public virtual void APIUpdate()
	{
		//IF QUICK FULLSCREEN IS ENABLED
		if(!_fullScreenShortcutPressed && _enableQuickFullscreen)
		{
			// The toggle fires once per press; the latch stays set until the combination is
			// released.
			if(FullScreenShortcutPressed())
			{
				SetFullScreen(!Screen.fullScreen);
				_fullScreenShortcutPressed = true;
			}
		}
		else if(!FullScreenShortcutPressed())
		{
			_fullScreenShortcutPressed = false;
		}

		//GARBAGE COLLECTION BEHAVIOUR IF ACTIVATED
		if(_forceGarbageCollector)
		{
			// With the 0.01 s default and frames longer than that, collection happens every second
			// frame, because the timer only grows in frames without a collect.
			if (_timeSinceLastGC >= _garbageCollectorFrequency)
			{
				System.GC.Collect();
				_timeSinceLastGC = 0;
			}
			else
			{
				_timeSinceLastGC += Time.unscaledDeltaTime;
			}
		}
	}

	public bool FullScreenShortcutPressed()
	{
		// All keys must be held at once; an empty array counts as pressed.
		bool pressed = true;
		for (int i = 0; i < _fullScreenShortcut.Length; i++)
		{
			if (!Input.GetKey(_fullScreenShortcut[i]))
			{
				pressed = false;
			}
			else
			{
				Debug.Log("Pressed: " +_fullScreenShortcut[i]);
			}
		}

		return pressed;
	}

	public static void SetFullScreen(bool aFullScreen)
	{
		Screen.fullScreen = aFullScreen;
	}

	public void SetScene(CScene aScene)
	{
		_currentScene = aScene;
		_currentScene.APIInit();
	}

	/// <summary>
	/// Run through StartCoroutine; WaitForSeconds counts scaled time.
	/// </summary>
	public static IEnumerator ExecuteAfterTime(float aTime, System.Action aCallback)
	{
		yield return new WaitForSeconds(aTime);
		aCallback();
	}

	public static IEnumerator ExecuteAfterTime<T>(float aTime, System.Action<T> aCallback, T aValue)
	{
		yield return new WaitForSeconds(aTime);
		aCallback(aValue);
	}

	public static IEnumerator ExecuteNextFrame(System.Action aCallback)
	{
		yield return null;
		aCallback();
	}

	public static void Quit()
	{
		Application.Quit();
	}

	public string GetQuitURL()
	{
		return _quitURL;
	}
}
