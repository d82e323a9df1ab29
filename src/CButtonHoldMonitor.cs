/*
 * Turns a press of any configured key or joystick button into a hold-to-confirm action. The input
 * must be freshly pressed, kept down through a short delay, then kept down for the press time
 * before onButtonPressed fires. The owner calls APIUpdate each frame. APIUpdate drives a
 * three-state machine whose timer SetState resets on every change. ButtonDown checks for the press
 * edge and ButtonPressed checks that the input is held, both over the same lists. An optional
 * slider shows hold progress, and an optional object is shown while the hold counts.
 */
using GartaLio.ObmeLio;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CButtonHoldMonitor : MonoBehaviour
{
	/// <summary>
	/// RELEASED waits for a new press. DELAY needs the input to stay down for _delay seconds
	/// without showing progress. PRESSED fills the slider until _pressTime.
	/// </summary>
	private enum State
	{
		RELEASED,
		DELAY,
		PRESSED
	}

	[SerializeField]
	private CJoystick.Axis[] _button;

	[SerializeField]
	private KeyCode[] _key;

	[SerializeField]
	private GameObject _visualButton;

	[SerializeField]
	private Slider _slider;

	[SerializeField]
	private float _pressTime = 1f;

	[SerializeField]
	private float _delay = 0.3f;

	private CButtonHoldMonitor.State _state;

	private float _stateTime;

	private int[] _joysticks;

	public Action onButtonPressed;

	/// <summary>
	/// Elapsed time of the current state over _pressTime, not clamped. For example, 0.5 s into
	/// PRESSED with a press time of 1 gives 0.5; during DELAY it reads the delay timer instead.
	/// </summary>
	public float normalizedTime
	{
		get
		{
			return this._stateTime / this._pressTime;
		}
	}

	/// <summary>
	/// True only during the single APIUpdate call in which the hold completes, since every call
	/// clears it first.
	/// </summary>
	public bool isDown
	{
		get;
		private set;
	}

	private void Start()
	{
		if (this._slider != null)
		{
			this._slider.value = 0f;
			this._slider.maxValue = 1f;
		}
		if (this._visualButton != null)
		{
			this._visualButton.SetActive(false);
		}
	}

	private void SetState(CButtonHoldMonitor.State aState)
	{
		this._state = aState;
		this._stateTime = 0f;
		if (this._state == CButtonHoldMonitor.State.PRESSED)
		{
			if (this._visualButton != null)
			{
				this._visualButton.SetActive(true);
			}
		}
		else if (this._state == CButtonHoldMonitor.State.RELEASED)
		{
			if (this._slider != null)
			{
				this._slider.value = 0f;
			}
			if (this._visualButton != null)
			{
				this._visualButton.SetActive(false);
			}
		}
	}

	public void APIUpdate()
	{
		this.isDown = false;
		if (this._state == CButtonHoldMonitor.State.PRESSED)
		{
			if (!this.ButtonPressed())
			{
				this.SetState(CButtonHoldMonitor.State.RELEASED);
				return;
			}
			// With the defaults, a press at t=0 leaves DELAY once 0.3 s have passed, and PRESSED
			// completes after another 1 s of holding. Letting go at any point returns to RELEASED.
			if (this._stateTime >= this._pressTime)
			{
				if (this._slider != null)
				{
					this._slider.value = 1f;
				}
				this.isDown = true;
				if (this.onButtonPressed != null)
				{
					this.onButtonPressed();
				}
				// RELEASED reacts only to a press edge, so after firing the input must be let go
				// and pressed again before another hold starts.
				this.SetState(CButtonHoldMonitor.State.RELEASED);
				return;
			}
			if (this._slider != null)
			{
				this._slider.value = this._stateTime / this._pressTime;
			}
		}
		else if (this._state == CButtonHoldMonitor.State.DELAY)
		{
			if (!this.ButtonPressed())
			{
				this.SetState(CButtonHoldMonitor.State.RELEASED);
				return;
			}
			if (this._stateTime >= this._delay)
			{
				this.SetState(CButtonHoldMonitor.State.PRESSED);
				return;
			}
		}
		else if (this._state == CButtonHoldMonitor.State.RELEASED && this.ButtonDown())
		{
			this.SetState(CButtonHoldMonitor.State.DELAY);
			return;
		}
		// Only reached when no state changed this call, so the frame that enters a state counts
		// from zero.
		this._stateTime += CTimeKeeper.RealDeltaTime;
	}

	private bool ButtonDown()
	{
		// With a joystick list, each id is either the keyboard id, which checks the keys, or a
		// joystick id, which checks the buttons on that joystick only. Without a list, a
		// non-negative result from CInputControl for any button counts, and so does any key.
		if (this._joysticks != null && this._joysticks.Length > 0)
		{
			for (int i = 0; i < this._joysticks.Length; i++)
			{
				int joystick = this._joysticks[i];
				if (joystick == CInputModule.KEYBOARD_ID)
				{
					for (int j = 0; j < this._key.Length; j++)
					{
						if (Input.GetKeyDown(this._key[j]))
						{
							return true;
						}
					}
				}
				else
				{
					for (int k = 0; k < this._button.Length; k++)
					{
						if (CInputControl.GetButtonDown(joystick, this._button[k]))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			for (int l = 0; l < this._button.Length; l++)
			{
				if (CInputControl.GetJoystickDown(this._button[l]) >= 0)
				{
					return true;
				}
			}
			for (int m = 0; m < this._key.Length; m++)
			{
				if (Input.GetKeyDown(this._key[m]))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Follows the same selection rules as ButtonDown but tests that the input is held rather than
	/// just pressed.
	/// </summary>
	private bool ButtonPressed()
	{
		if (this._joysticks != null && this._joysticks.Length > 0)
		{
			for (int i = 0; i < this._joysticks.Length; i++)
			{
				int joystick = this._joysticks[i];
				if (joystick == CInputModule.KEYBOARD_ID)
				{
					for (int j = 0; j < this._key.Length; j++)
					{
						if (Input.GetKey(this._key[j]))
						{
							return true;
						}
					}
				}
				else
				{
					for (int k = 0; k < this._button.Length; k++)
					{
						if (CInputControl.GetButton(joystick, this._button[k]))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			for (int l = 0; l < this._button.Length; l++)
			{
				if (CInputControl.GetJoystickPressed(this._button[l]) >= 0)
				{
					return true;
				}
			}
			for (int m = 0; m < this._key.Length; m++)
			{
				if (Input.GetKey(this._key[m]))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Both arrays are iterated without null checks, so pass an empty array rather than null to
	/// leave out one kind of input.
	/// </summary>
	public void SetButton(CJoystick.Axis[] aButton, KeyCode[] aKey)
	{
		this._button = aButton;
		this._key = aKey;
	}

	public void SetJoysticks(int[] aJoysticks)
	{
		this._joysticks = aJoysticks;
	}

	public void SetTime(float aPressTime, float aDelay)
	{
		this._pressTime = aPressTime;
		this._delay = aDelay;
	}
}
