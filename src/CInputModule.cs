/*
 * Drives Unity UI navigation from the keyboard, gamepads and mouse, as an event-system input
 * module that is the only active instance. Each Process call first acts on the current Selectable:
 * directions move the selection, change a slider or edit an input field, and the accept input
 * clicks or toggles. It then lets the mouse take over selection once it moves, and resyncs with
 * whatever the event system now has selected. Per-direction hold and repeat timers, shared by
 * DirectionPressed, ResetHold and Hold, turn held inputs into repeats that speed up over time.
 * SetSingleController limits input to one joystick index or the keyboard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLio;
using GartaLio.ObmeLio;

public class CInputModule : BaseInputModule {

	public const string MAIN_CANVAS_TAG = "MainCanvas";
	/// <summary>
	/// Pointer id used for the mouse entry in _pointerData.
	/// </summary>
	public const int MOUSE_ID = -1;
	/// <summary>
	/// Controller id meaning the keyboard, both in single-controller mode and as the value of
	/// currentController.
	/// </summary>
	public const int KEYBOARD_ID = -2;

	[Header ("Mouse")]
	[SerializeField]
	private bool _mouseSupport = true;
	[SerializeField]
	private bool _hideCursor = true;
	[SerializeField]
	private float _mouseSensitivity = 0.1f;

	[Header ("Joystick")]
	[SerializeField]
	private float _axisThreshold = 0.5f;

	[Header ("General")]
	[SerializeField]
	private float _minInterval = 0.1f;
	[SerializeField]
	private float _minHoldTime = 0.01f;
	[SerializeField]
	private float _repeatSpeed = 1;
	[SerializeField]
	private float _sliderStep = 0.1f;
	[SerializeField]
	public KeyCode[] keyUp = new KeyCode[] { KeyCode.UpArrow, KeyCode.W};
	[SerializeField]
	public KeyCode[] keyLeft = new KeyCode[] { KeyCode.LeftArrow, KeyCode.A};
	[SerializeField]
	public KeyCode[] keyDown = new KeyCode[] { KeyCode.DownArrow, KeyCode.S};
	[SerializeField]
	public KeyCode[] keyRight = new KeyCode[] { KeyCode.RightArrow, KeyCode.D};
	[SerializeField]
	public CJoystick.Axis[] buttonUp = new CJoystick.Axis[] { CJoystick.Axis.DPAD_UP};
	[SerializeField]
	public CJoystick.Axis[] buttonDown = new CJoystick.Axis[] { CJoystick.Axis.DPAD_DOWN};
	[SerializeField]
	public CJoystick.Axis[] buttonLeft = new CJoystick.Axis[] { CJoystick.Axis.DPAD_LEFT};
	[SerializeField]
	public CJoystick.Axis[] buttonRight = new CJoystick.Axis[] { CJoystick.Axis.DPAD_RIGHT};
	[SerializeField]
	public CJoystick.Axis[] axisVertical = new CJoystick.Axis[] { CJoystick.Axis.LV, CJoystick.Axis.DPADV };
	[SerializeField]
	public CJoystick.Axis[] axisHorizontal = new CJoystick.Axis[] { CJoystick.Axis.LH, CJoystick.Axis.DPADH };
	[SerializeField]
	public CJoystick.Axis[] acceptButton = new CJoystick.Axis[1];
	[SerializeField]
	public KeyCode[] acceptKey = new KeyCode[] { KeyCode.Return };
	[SerializeField]
	private AudioClip _selectSound;
	[SerializeField]
	private AudioClip _actionSound;
	[SerializeField]
	private AudioClip _actionDisabledSound;
	[SerializeField]
	private GameObject _cursorPrefab;

	/// <summary>
	/// Pointer data reused across frames, keyed by pointer id; only MOUSE_ID is ever added here.
	/// </summary>
	protected Dictionary<int, PointerEventData> _pointerData = new Dictionary<int, PointerEventData>();

	private Selectable _current;
	private CCursorSelect _cursor;
	private bool _usingCursor;
	/// <summary>
	/// Seconds since the last accepted fresh press of each direction; every direction grows each
	/// Process call and is zeroed by ResetHold.
	/// </summary>
	private Dictionary<CMath.Dir, float> _holdTime;
	/// <summary>
	/// Seconds since the last repeat fired for each direction while it is held; read and advanced
	/// by Hold.
	/// </summary>
	private Dictionary<CMath.Dir, float> _repeatTime;
	private Canvas _canvas;
	/// <summary>
	/// Scratch bindings set by DirectionPressed for the direction it is checking, together with
	/// _buttons and _keys.
	/// </summary>
	private CJoystick.Axis[] _axis;
	private CJoystick.Axis[] _buttons;
	private KeyCode[] _keys;
	private Vector2 _lastMousePos;
	private bool _mouseActive;
	protected Camera _camera;
	private float _actionTime;
	private CMath.Dir[] _dirList;
	/// <summary>
	/// One-shot flag consumed by the next Select that has a current Selectable, which then moves
	/// the cursor without its transition.
	/// </summary>
	private bool _dontUseTransitionNext;
	private bool _singleController;
	private int _controller;

	private delegate bool CompareValues(float aVal1, float aVal2);

	public Canvas canvas {
		// Returns the cached canvas while it is active, otherwise the first active root canvas
		// found in the scene, caching it; null when none is active.
		get {
			if (_canvas != null && _canvas.gameObject.activeInHierarchy) {
				return _canvas;
			}
			foreach(Canvas tCanvas in FindObjectsOfType<Canvas>()) {
				if (tCanvas.isRootCanvas && tCanvas.gameObject.activeInHierarchy) {
					_canvas = tCanvas;
					return _canvas;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Set by DirectionPressed to the joystick index or KEYBOARD_ID that made the last fresh press,
	/// and by SetSingleController.
	/// </summary>
	public static int currentController {
		get;
		private set;
	}

	public float axisThreshold {
		get {
			return _axisThreshold;
		}
	}

	private static CInputModule _inst;
	public static CInputModule Inst {
		get {
			return _inst;
		}
	}

	protected override void Awake() {
		GameObject tCanvas = GameObject.FindGameObjectWithTag (MAIN_CANVAS_TAG);
		if (tCanvas != null) {
			_canvas = tCanvas.GetComponent<Canvas> ();
		}
		// When another instance is already active this object destroys itself before becoming
		// _inst, so the first active module wins.
		if(_inst != null && _inst != this && _inst.gameObject.activeInHierarchy) {
			Destroy(gameObject);
			return;
		}
		_inst = this;
		base.Awake();

		if (_cursorPrefab != null) {
			_cursor = Instantiate (_cursorPrefab).GetComponent<CCursorSelect>();
			_cursor.transform.SetParent (transform);
			_usingCursor = true;
		} else {
			_usingCursor = false;
		}

		_holdTime = new Dictionary<CMath.Dir, float>();
		_repeatTime = new Dictionary<CMath.Dir, float>();
		// Every direction is seeded with zero so the dictionary indexers in Process, ResetHold and
		// Hold never miss a key.
		foreach (CMath.Dir tDir in CEnumUtils.GetValues<CMath.Dir> ()) {
			_holdTime [tDir] = 0.0f;
			_repeatTime [tDir] = 0.0f;
		}
		_camera = Camera.main;
		_dirList = CEnumUtils.GetValues<CMath.Dir> ();
	}

	protected override void Start() {
		base.Start ();
		if (eventSystem.firstSelectedGameObject != null) {
			_current = eventSystem.firstSelectedGameObject.GetComponent<Selectable>();
		}
		Select ();
		_lastMousePos = Input.mousePosition;
	}

	public override void Process() {
		if (_current != null) {
			HandleDirection ();
			// Accept only counts once more than _minHoldTime has passed since the last accept, so
			// one press cannot fire twice in quick succession.
			if (_actionTime > _minHoldTime && AcceptPressed ()) {
				_actionTime = 0;
				if (_current.IsInteractable ()) {
					if (_current is Button) {
						Button tButton = _current as Button;
						if (tButton.transition == Selectable.Transition.Animation) {
							tButton.animator.SetTrigger (tButton.animationTriggers.pressedTrigger);
						}
						tButton.onClick.Invoke ();
					}
					// Not an else: a Selectable that is both a Button and a Toggle would get both
					// actions.
					if (_current is Toggle) {
						Toggle tToggle = _current as Toggle;
						// Setting isOn invokes the value changed event.
						tToggle.isOn = !tToggle.isOn;
					}
					if(_actionSound != null) {
						CAudioManager.Inst.PlayFX(_actionSound);
					}
				} else {
					if(_actionDisabledSound != null) {
						CAudioManager.Inst.PlayFX(_actionDisabledSound);	
					}
				}
			}
			if (_usingCursor) {
				_cursor.APIUpdate ();
			}
			// Unscaled time keeps menus working while the game's time scale is zero.
			_actionTime += Time.unscaledDeltaTime;
		}

		if (_mouseSupport) {
			Vector2 tMousePos = Input.mousePosition;
			if (!_mouseActive) {
				Vector2 tDiff = tMousePos - _lastMousePos;
				// Squared lengths avoid a square root; with sensitivity 0.1 the mouse must move
				// more than 0.1 pixels in one frame.
				if (tDiff.sqrMagnitude > _mouseSensitivity * _mouseSensitivity) {
					SetMouseActive(true);
				}
			} else {
				List<RaycastResult> tList = RaycastMouse();
				Selectable tSelected = null;
				int tSortOrder = -99999;
				// tSelected ends up as the Selectable of the last hit that raised the highest
				// sorting order seen; hits that raise the order without a Selectable still raise
				// it, keeping a lower hit's Selectable.
				for(int i=0; i<tList.Count; i++) {
					RaycastResult tResult = tList[i];
					if(tResult.sortingOrder > tSortOrder) {
						tSortOrder = tResult.sortingOrder;
						Selectable tSelectable = tResult.gameObject.GetComponent<Selectable>();
						if(tSelectable != null) {
							tSelected = tSelectable;
						}
					}
				}
				if(tSelected != null) {
					tSelected.Select();
				}
			}
			_lastMousePos = Input.mousePosition;
		}

		// Picks up selection changes made elsewhere, such as by mouse hover or other code, and
		// re-runs Select so the cursor and sound follow.
		if (DifferentSelected ()) {
			if (eventSystem.currentSelectedGameObject != null) {
				_current = eventSystem.currentSelectedGameObject.GetComponent<Selectable> ();
			} else {
				_current = null;
			}
			Select ();
		}

		for (int i = 0; i < _dirList.Length; i++) {
			_holdTime[_dirList[i]] += Time.unscaledDeltaTime;
		}
	}

	private void SetMouseActive(bool aActive) {
		_mouseActive = aActive;
		// Activating always shows the system cursor; deactivating hides it only when _hideCursor
		// is set.
		if (_hideCursor || aActive) {
			Cursor.visible = aActive;
		}
	}

	public List<RaycastResult> RaycastMouse() {
		PointerEventData tPointerData = null;
		if (!_pointerData.TryGetValue (MOUSE_ID, out tPointerData)) {
			tPointerData = new PointerEventData (eventSystem) {
				pointerId = MOUSE_ID,
			};
			_pointerData.Add(MOUSE_ID, tPointerData);
		}
		tPointerData.position = Input.mousePosition;

		// Results go into the base class's shared cache list, so the returned list is overwritten
		// by the next raycast.
		eventSystem.RaycastAll(tPointerData, m_RaycastResultCache);
		return m_RaycastResultCache;
	}

	private bool AcceptPressed() {
		// In single-controller mode only that controller's buttons, or only the accept keys for
		// KEYBOARD_ID, are checked; otherwise any joystick or any accept key counts.
		if (_singleController) {
			if (_controller != KEYBOARD_ID) {
				for(int i=0; i<acceptButton.Length; i++) {
					if(CInputControl.GetButtonDown(_controller, acceptButton[i])) {
						return true;
					}
				}
			} else {
				for(int i=0; i<acceptKey.Length; i++) {
					if(Input.GetKeyDown(acceptKey[i])) {
						return true;
					}
				}
			}
		} else {
			for(int i=0; i<acceptButton.Length; i++) {
				// A result of zero or more is taken as the index of the joystick that pressed the
				// button.
				if(CInputControl.GetJoystickDown(acceptButton[i]) >= 0) {
					return true;
				}
			}
			for(int i=0; i<acceptKey.Length; i++) {
				if(Input.GetKeyDown(acceptKey[i])) {
					return true;
				}
			}
		}
		return false;
	}

	private void HandleDirection() {
		// Horizontal and vertical are tested separately, so one frame can move once on each axis;
		// Right wins over Left and Up over Down.
		bool tDirectionPressed = false;
		if (_current is CSelectableObject) {
			CSelectableObject tObject = _current as CSelectableObject;
			// The object's event always fires, but navigation only happens when that side is not
			// locked.
			if (DirectionPressed(CMath.Dir.RIGHT)) {
				tDirectionPressed = true;
				tObject.OnRightEvent();
				if(!tObject.LockedRight()) {
					MoveRight();
				}
			} else if (DirectionPressed(CMath.Dir.LEFT)) {
				tDirectionPressed = true;
				tObject.OnLeftEvent();
				if(!tObject.LockedLeft()) {
					MoveLeft();
				}
			}
			if (DirectionPressed(CMath.Dir.UP)) {
				tDirectionPressed = true;
				tObject.OnUpEvent();
				if(!tObject.LockedUp()) {
					MoveUp();
				}
			} else if (DirectionPressed(CMath.Dir.DOWN)) {
				tDirectionPressed = true;
				tObject.OnDownEvent();
				if(!tObject.LockedDown()) {
					MoveDown();
				}
			}
		} else if (_current is Slider) {
			Slider tSlider = _current as Slider;
			if (DirectionPressed(CMath.Dir.RIGHT)) {
				tDirectionPressed = true;
				// Along the slider's own axis a press changes the value by _sliderStep; for
				// example Right on a LeftToRight slider at 0.5 gives 0.6 with the default step.
				// Across its axis the press navigates instead.
				if(tSlider.direction == Slider.Direction.LeftToRight) {
					tSlider.normalizedValue += _sliderStep;
				} else if(tSlider.direction == Slider.Direction.RightToLeft) {
					tSlider.normalizedValue -= _sliderStep;
				} else {
					MoveRight();
				}
			} else if (DirectionPressed(CMath.Dir.LEFT)) {
				tDirectionPressed = true;
				if(tSlider.direction == Slider.Direction.LeftToRight) {
					tSlider.normalizedValue -= _sliderStep;
				} else if(tSlider.direction == Slider.Direction.RightToLeft) {
					tSlider.normalizedValue += _sliderStep;
				} else {
					MoveLeft();
				}
			}
			if (DirectionPressed(CMath.Dir.UP)) {
				tDirectionPressed = true;
				if(tSlider.direction == Slider.Direction.BottomToTop) {
					tSlider.normalizedValue += _sliderStep;
				} else if(tSlider.direction == Slider.Direction.TopToBottom) {
					tSlider.normalizedValue -= _sliderStep;
				} else {
					MoveUp();
				}
			} else if (DirectionPressed(CMath.Dir.DOWN)) {
				tDirectionPressed = true;
				if(tSlider.direction == Slider.Direction.BottomToTop) {
					tSlider.normalizedValue -= _sliderStep;
				} else if(tSlider.direction == Slider.Direction.TopToBottom) {
					tSlider.normalizedValue += _sliderStep;
				} else {
					MoveDown();
				}
			}
		} else if (_current is InputField) {
			InputField tInput = _current as InputField;
			// A non-interactable field navigates like any other Selectable; an interactable one
			// receives synthetic arrow key events and cannot be left with directions.
			if(!tInput.IsInteractable()) {
				if (DirectionPressed(CMath.Dir.RIGHT)) {
					tDirectionPressed = true;
					MoveRight();
				} else if (DirectionPressed(CMath.Dir.LEFT)) {
					tDirectionPressed = true;
					MoveLeft();
				}
				if (DirectionPressed(CMath.Dir.UP)) {
					tDirectionPressed = true;
					MoveUp();
				} else if (DirectionPressed(CMath.Dir.DOWN)) {
					tDirectionPressed = true;
					MoveDown();
				}
			} else {
				if (DirectionPressed(CMath.Dir.RIGHT)) {
					tDirectionPressed = true;
					tInput.ProcessEvent(Event.KeyboardEvent("RightArrow"));
				} else if (DirectionPressed(CMath.Dir.LEFT)) {
					tDirectionPressed = true;
					tInput.ProcessEvent(Event.KeyboardEvent("LeftArrow"));
				}
				if (DirectionPressed(CMath.Dir.UP)) {
					tDirectionPressed = true;
					tInput.ProcessEvent(Event.KeyboardEvent("UpArrow"));
				} else if (DirectionPressed(CMath.Dir.DOWN)) {
					tDirectionPressed = true;
					tInput.ProcessEvent(Event.KeyboardEvent("DownArrow"));
				}
			}
		} else {
			if (DirectionPressed(CMath.Dir.RIGHT)) {
				tDirectionPressed = true;
				MoveRight();
			} else if (DirectionPressed(CMath.Dir.LEFT)) {
				tDirectionPressed = true;
				MoveLeft();
			}
			if (DirectionPressed(CMath.Dir.UP)) {
				tDirectionPressed = true;
				MoveUp();
			} else if (DirectionPressed(CMath.Dir.DOWN)) {
				tDirectionPressed = true;
				MoveDown();
			}
		}

		// Any directional input hands control back from the mouse, which then needs to move again
		// before it picks targets.
		if (tDirectionPressed) {
			SetMouseActive(false);
		}
	}

	private bool DifferentSelected() {
		if (_current != null) {
			// With a current Selectable, any other selection in the event system counts as
			// different.
			return eventSystem.currentSelectedGameObject != _current.gameObject;
		}
		// With no current Selectable but a visible cursor, returning true makes Process call
		// Select, which hides the cursor.
		if (_usingCursor && _cursor.gameObject.activeSelf) {
			return true;
		}
		return eventSystem.currentSelectedGameObject != null;
	}

	/// <summary>
	/// A fresh press is accepted only when more than _minHoldTime has passed since the last one; it
	/// also restarts the repeat timing.
	/// </summary>
	private bool ResetHold(CMath.Dir aDir) {
		if(_holdTime[aDir] > _minHoldTime) {
			_holdTime[aDir] = 0.0f;
			_repeatTime[aDir] = 0.0f;
			return true;
		}
		return false;
	}

	private bool Hold(CMath.Dir aDir) {
		bool tResult = false;
		// Repeat interval shrinks as the hold grows: with _repeatSpeed 1, a hold time of 2 gives
		// 0.5 s and 20 gives 0.05 s, clamped up to _minInterval of 0.1 s. A hold time of zero
		// gives an infinite interval, so no repeat fires.
		float tCurrent = 1.0f / (_holdTime [aDir] * _repeatSpeed);

		if (tCurrent < _minInterval) {
			tCurrent = _minInterval;
		}

		// The timer is advanced after the check, so the first repeat can fire no sooner than one
		// frame after a reset.
		if (_repeatTime [aDir] >= tCurrent) {
			_repeatTime[aDir] = 0;
			tResult = true;
		}
		_repeatTime [aDir] += Time.unscaledDeltaTime;
		return tResult;
	}

	private bool CheckGreater(float aVal1, float aVal2) {
		return aVal1 > aVal2;
	}
	
	private bool CheckLower(float aVal1, float aVal2) {
		// Tests the negative side: with threshold 0.5 an axis value of -0.7 passes because -0.7 <
		// -0.5.
		return aVal1 < -aVal2;
	}

	/// <summary>
	/// Returns true on a fresh press that ResetHold accepts, or while any bound input is held and
	/// Hold says a repeat is due.
	/// </summary>
	public bool DirectionPressed(CMath.Dir aDir) {
		CInputControl.AxisQuery tQuery = CInputControl.GetAxisPositiveDown;
		CompareValues tCompare = CheckGreater;

		if (aDir == CMath.Dir.UP) {
			tQuery = CInputControl.GetAxisPositiveDown;
			tCompare = CheckGreater;
			_axis = axisVertical;
			_keys = keyUp;
			_buttons = buttonUp;
		} else if (aDir == CMath.Dir.DOWN) {
			tQuery = CInputControl.GetAxisNegativeDown;
			tCompare = CheckLower;
			_axis = axisVertical;
			_keys = keyDown;
			_buttons = buttonDown;
		} else if (aDir == CMath.Dir.RIGHT) {
			tQuery = CInputControl.GetAxisPositiveDown;
			tCompare = CheckGreater;
			_axis = axisHorizontal;
			_keys = keyRight;
			_buttons = buttonRight;
		} else if (aDir == CMath.Dir.LEFT) {
			tQuery = CInputControl.GetAxisNegativeDown;
			tCompare = CheckLower;
			_axis = axisHorizontal;
			_keys = keyLeft;
			_buttons = buttonLeft;
		}

		bool tHold = false;
		if(_singleController) {
			// KEYBOARD_ID stands for the keyboard when input is restricted to one controller;
			// gamepad axes and buttons are then ignored.
			if (_controller == KEYBOARD_ID) {
				//Controller is using keyboard
				for(int i=0; i<_keys.Length; i++) {
					// ResetHold is only evaluated when the key went down this frame, thanks to the
					// short-circuit, so holds alone never reset the timers.
					if(Input.GetKeyDown(_keys[i]) && ResetHold(aDir)) {
						return true;
					}
					if(Input.GetKey(_keys[i])) {
						tHold = true;
					}
				}
			} else {
				//Regular controller
				for(int i=0; i<_axis.Length; i++) {
					// tQuery reports a threshold crossing this frame on the positive or negative
					// side chosen above; tCompare then checks whether the axis is still past the
					// threshold for hold detection.
					if(tQuery(_controller, _axis[i], _axisThreshold) && ResetHold(aDir)) {
						return true;
					}
					if(tCompare(CInputControl.GetAxis(_controller, _axis[i]), _axisThreshold)) {
						tHold = true;
					}
				}
				for(int i=0; i<_buttons.Length; i++) {
					if(CInputControl.GetButtonDown(_controller, _buttons[i]) && ResetHold(aDir)) {
						return true;
					}
					if(CInputControl.GetButton(_controller, _buttons[i])) {
						tHold = true;
					}
				}
			}
		} else {
			// Without a single controller every joystick index is polled, then the keyboard, and
			// the first fresh press decides currentController.
			for (int j = 0; j < CInputManager.joysticks.Length; j++) {
				for(int i=0; i<_axis.Length; i++) {
					if(tQuery(j, _axis[i], _axisThreshold) && ResetHold(aDir)) {
						currentController = j;
						return true;
					}
					if(tCompare(CInputControl.GetAxis(j, _axis[i]), _axisThreshold)) {
						tHold = true;
					}
				}
				for(int i=0; i<_buttons.Length; i++) {
					if(CInputControl.GetButtonDown(j, _buttons[i]) && ResetHold(aDir)) {
						currentController = j;
						return true;
					}
					if(CInputControl.GetButton(j, _buttons[i])) {
						tHold = true;
					}
				}
			}
			for(int i=0; i<_keys.Length; i++) {
				if(Input.GetKeyDown(_keys[i]) && ResetHold(aDir)) {
					// Keyboard input is reported as KEYBOARD_ID so SetSingleController can
					// later restrict to it.
					currentController = KEYBOARD_ID;
					return true;
				}
				if(Input.GetKey(_keys[i])) {
					tHold = true;
				}
			}
		}
		if (tHold) {
			if(Hold(aDir)) {
				return true;
			}
		}
		return false;
	}

	private void MoveRight() {
		// Explicit navigation uses the configured neighbour; Horizontal and Automatic modes search
		// spatially; any other mode leaves the selection unchanged.
		if (_current.navigation.mode == Navigation.Mode.Explicit) {
			if (_current.navigation.selectOnRight != null) {
				_current = _current.navigation.selectOnRight;
				Select();
			}
		} else if (_current.navigation.mode == Navigation.Mode.Horizontal || _current.navigation.mode == Navigation.Mode.Automatic) {
			Selectable tNext = _current.FindSelectableOnRight();
			if (tNext != null) {
				_current = tNext;
				Select();
			}
		}
	}

	private void MoveLeft() {
		if (_current.navigation.mode == Navigation.Mode.Explicit) {
			if (_current.navigation.selectOnLeft != null) {
				_current = _current.navigation.selectOnLeft;
				Select();
			}
		} else if (_current.navigation.mode == Navigation.Mode.Horizontal || _current.navigation.mode == Navigation.Mode.Automatic) {
			Selectable tNext = _current.FindSelectableOnLeft();
			if (tNext != null) {
				_current = tNext;
				Select();
			}
		}
	}

	/// <summary>
	/// Same rules as MoveRight but for the vertical direction, where Vertical and Automatic modes
	/// search spatially.
	/// </summary>
	private void MoveUp() {
		if (_current.navigation.mode == Navigation.Mode.Explicit) {
			if (_current.navigation.selectOnUp != null) {
				_current = _current.navigation.selectOnUp;
				Select();
			}
		} else if (_current.navigation.mode == Navigation.Mode.Vertical || _current.navigation.mode == Navigation.Mode.Automatic) {
			Selectable tNext = _current.FindSelectableOnUp();
			if (tNext != null) {
				_current = tNext;
				Select();
			}
		}
	}

	private void MoveDown() {
		if (_current.navigation.mode == Navigation.Mode.Explicit) {
			if (_current.navigation.selectOnDown != null) {
				_current = _current.navigation.selectOnDown;
				Select();
			}
		} else if (_current.navigation.mode == Navigation.Mode.Vertical || _current.navigation.mode == Navigation.Mode.Automatic) {
			Selectable tNext = _current.FindSelectableOnDown();
			if (tNext != null) {
				_current = tNext;
				Select();
			}
		}
	}

	/// <summary>
	/// Selects _current in the event system, shows and moves the cursor to it, and plays the select
	/// sound; with no current Selectable it only hides the cursor.
	/// </summary>
	private void Select() {
		if (_current != null) {
			_current.Select();
			if (_usingCursor) {
				if(!_cursor.IsVisible()) {
					_cursor.Show();
				}
				if(_dontUseTransitionNext) {
					_cursor.Select(_current.GetComponent<RectTransform>(), false);
					_dontUseTransitionNext = false;
				} else {
					_cursor.Select(_current.GetComponent<RectTransform>());
				}
			}
			if(_selectSound != null) {
				CAudioManager.Inst.PlayFX(_selectSound);
			}
		} else if(_usingCursor) {
			_cursor.Hide();
		}
	}

	private void OnGUI() {
		// While an input field is current and no arrow key is held, key-down GUI events are passed
		// to the field; arrow presses reach it through HandleDirection's synthetic events instead.
		if (_current is UnityEngine.UI.InputField && !Input.GetKey (KeyCode.DownArrow) && !Input.GetKey (KeyCode.UpArrow) && !Input.GetKey (KeyCode.LeftArrow) && !Input.GetKey (KeyCode.RightArrow)) {
			if (Input.anyKeyDown) {
				UnityEngine.UI.InputField tFieldButton = _current as UnityEngine.UI.InputField;
				tFieldButton.ProcessEvent (Event.current);
			}
		}
	}

	public static void SetCursorParent(Transform aParent) {
		// These static helpers read _inst, so they need a module that has already run Awake.
		if (_inst._cursor != null) {
			_inst._cursor.SetParent (aParent);
		}
	}

	public static CCursorSelect GetCursor() {
		return _inst._cursor;
	}

	public void SetCanvasCamera(Camera aCamera) {
		_camera = aCamera;
		if (_cursor != null) {
			_cursor.SetCamera (aCamera);
		}
	}

	public void SetSounds(AudioClip aSelect, AudioClip aAction, AudioClip aDisabled) {
		_selectSound = aSelect;
		_actionSound = aAction;
		_actionDisabledSound = aDisabled;
	}

	public void DontUseTransitionNextTime() {
		_dontUseTransitionNext = true;
	}

	/// <summary>
	/// Restricts directions and accept to one joystick index, or to the keyboard when given
	/// KEYBOARD_ID, until UnsetSingleController.
	/// </summary>
	public void SetSingleController(int aController) {
		_singleController = true;
		_controller = aController;
		currentController = aController;
	}

	public void UnsetSingleController() {
		_singleController = false;
	}
}
