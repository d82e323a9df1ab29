/*
 * Runs the title screen as a state machine driven once per frame by APIUpdate. After an initial
 * wait, PRE_SPLASH moves to SPLASH, which plays the title intro and waits for any key or listed
 * joystick button. TRANSITION then slides the title from its splash position to its menu position
 * and enters MENU. Pressing back in MENU slides the title back to SPLASH. SetState resets the
 * timers and toggles the menu objects for each state. While in SPLASH, a typed key sequence
 * unlocks temporary content.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class CMainMenu : CMenu {

	enum State { PRE_SPLASH, SPLASH, TRANSITION, TRANSITION_BACK, MENU }

	#region SERIALIZED
	[SerializeField]
	private RectTransform _splashTitle, _menuTitle;
	[SerializeField]
	private GameObject _pressStartButton;
	[SerializeField]
	private float _pressStartDelay = 2;

	[SerializeField]
	private GameObject _menu;

	[SerializeField]
	private float _transitionTime = 0.5f;
	[SerializeField]
	private float _initialWait = 2;

	[SerializeField]
	private Animator _characterAnimator;
	#endregion

	#region OTHER
	private State _state;
	/// <summary>
	/// Seconds spent in the current state and in the current SPLASH wait. SetState zeroes both, and
	/// they advance in real (unscaled) time.
	/// </summary>
	private float _stateTime, _pressStartTime;
	private Vector2 _titleSplashPos, _titleMenuPos;
	private Animator _splashAnimator;
	/// <summary>
	/// Hashed once so the intro can be replayed by id in SetState.
	/// </summary>
	private readonly int ANIM_INTRO = Animator.StringToHash("intro");
	#endregion

	#region SPLASH
	[SerializeField]
	private GartaLio.ObmeLio.CJoystick.Axis[] _possibleButtons = new GartaLio.ObmeLio.CJoystick.Axis[] { GartaLio.ObmeLio.CJoystick.Axis.BTN1, GartaLio.ObmeLio.CJoystick.Axis.START };

	[SerializeField]
	[ReadOnly]
	private int _codeCursorPos;
	[SerializeField]
	private KeyCode[] _tempUnlockCode = new KeyCode[] { KeyCode.K, KeyCode.O, KeyCode.N, KeyCode.A, KeyCode.M, KeyCode.I, KeyCode.C, KeyCode.O, KeyCode.D, KeyCode.E };
	[SerializeField]
	private AudioClip _fxCheat;
	#endregion

	#region SPLASH FX
	private CAudioSource _fxSplashTemp;
	[SerializeField]
	private AudioClip _fxSplash;
	[SerializeField]
	private GameObject _splashMenu;
	[SerializeField]
	private CScreenContent _screenContent;
	#endregion

	#region Events
	public override void Awake() {
		base.Awake();
		// The menu title object is used only to record the target position. The splash title is
		// the one that actually moves between the two positions.
		_titleMenuPos = _menuTitle.anchoredPosition;
		_titleSplashPos = _splashTitle.anchoredPosition;
		_splashAnimator = _splashTitle.GetComponent<Animator>();
		_splashTitle.gameObject.SetActive(false);
	}

	public override void Show() {
		gameObject.SetActive(true);
		if (_state == State.MENU) SelectDefault();
		if (_characterAnimator != null) {
			CCharacterData characterData = CGlobalValues.Characters[CGlobalValues.CharactersOrder[Random.Range(0, CGlobalValues.CharactersOrder.Length)]];
			_characterAnimator.runtimeAnimatorController = null;
			_characterAnimator.runtimeAnimatorController = characterData.controllerUI;
			_characterAnimator.GetComponentInChildren<CReskinWithReference>().SetSpriteSheet(characterData.outline);
		}
		// The first Show in a session goes through the splash. Every later Show, after the global
		// flag is set, opens the menu directly.
		if (CGlobalValues.GameStarted) {
			SetState(State.MENU);
		} else {
			SetState(State.PRE_SPLASH);
			CGlobalValues.GameStarted = true;
		}
		_screenContent.Show();
	}

	/// <summary>
	/// Every transition zeroes the timers and hides the "press start" prompt before the
	/// state-specific setup.
	/// </summary>
	private void SetState(State aState) {
		_state = aState;
		_stateTime = 0f;
		_pressStartTime = 0;
		_pressStartButton.SetActive(false);
		switch (_state) {
			case State.PRE_SPLASH:
				_menu.SetActive(false);
				_splashMenu.SetActive(true);
				SelectNothing();
				break;
			case State.SPLASH:
				_splashTitle.anchoredPosition = _titleSplashPos;
				_splashTitle.gameObject.SetActive(true);
				_splashTitle.gameObject.SetActive(true);
				// Restarts the intro animation from its beginning on layer 0.
				_splashAnimator.Play(ANIM_INTRO, 0, 0);
				break;
			case State.TRANSITION_BACK:
				SelectNothing();
				_menu.SetActive(false);
				_splashMenu.SetActive(true);
				break;
			case State.MENU:
				StopFX(ref _fxSplashTemp);
				_splashTitle.anchoredPosition = _titleMenuPos;
				_splashTitle.gameObject.SetActive(true);
				_menu.SetActive(true);
				_splashMenu.SetActive(false);
				SelectDefault();
				_pressStartButton.SetActive(false);
				break;
		}
	}

	public override void APIUpdate() {
		switch (_state) {
			case State.PRE_SPLASH:
				// The early returns after SetState skip base.APIUpdate and the timer increment, so
				// the new state starts counting from zero on its next frame.
				if (_stateTime >= _initialWait) {
					SetState(State.SPLASH);
					return;
				}
				break;
			case State.SPLASH:
				if (_codeCursorPos < _tempUnlockCode.Length && Input.anyKeyDown) {
					// A correct key advances the cursor and returns, so it does not also trigger
					// the transition.
					if (Input.GetKeyDown(_tempUnlockCode[_codeCursorPos])) {
						_codeCursorPos++;
						if (_codeCursorPos >= _tempUnlockCode.Length) {
							CAudioManager.Inst.PlayFX(_fxCheat);
							CProgress.Inst.TempUnlock(CGlobalValues.Unlockables.tempUnlockables);
						}
						return;
					} else {
						// A wrong key resets the cursor, and then falls through to the anyKeyDown
						// check below, which starts the transition.
						_codeCursorPos = 0;
					}
				}
				for (int i = 0; i < _possibleButtons.Length; i++) {
					// A non-negative result is treated as a press of that button.
					if (GartaLio.ObmeLio.CInputControl.GetJoystickDown(_possibleButtons[i]) >= 0) {
						SetState(State.TRANSITION);
						return;
					}
				}
				if (Input.anyKeyDown) {
					SetState(State.TRANSITION);
					return;
				}
				// The prompt appears only after the player has idled for _pressStartDelay seconds
				// in SPLASH.
				if (_pressStartTime > _pressStartDelay) {
					_pressStartButton.SetActive(true);
				}
				_pressStartTime += CTimeKeeper.RealDeltaTime;
				break;
			case State.TRANSITION:
				if (_stateTime < _transitionTime) {
					// The lerp factor is elapsed over total time. For example, 0.25 s into a 0.5 s
					// transition places the title halfway between the two positions.
					_splashTitle.anchoredPosition = CMath.Vector2Lerp(_titleSplashPos, _titleMenuPos, _stateTime / _transitionTime);
				} else {
					SetState(State.MENU);
					return;
				}
				break;
			case State.TRANSITION_BACK:
				if (_stateTime < _transitionTime) {
					// Same slide as TRANSITION, in reverse, ending back in SPLASH.
					_splashTitle.anchoredPosition = CMath.Vector2Lerp(_titleMenuPos, _titleSplashPos, _stateTime / _transitionTime);
				} else {
					SetState(State.SPLASH);
					return;
				}
				break;
			case State.MENU:
				if (CMainUiManager.Inst.BackPressed()) {
					SetState(State.TRANSITION_BACK);
					return;
				}
				break;
		}
		base.APIUpdate();
		_stateTime += CTimeKeeper.RealDeltaTime;
	}
	#endregion

	#region FX
	/// <summary>
	/// Stops the source and clears the caller's field through ref, so the same source is not
	/// stopped twice.
	/// </summary>
	private void StopFX(ref CAudioSource aSource) {
		if (aSource != null) {
			aSource.Stop();
			aSource = null;
		}
	}
	#endregion

}
