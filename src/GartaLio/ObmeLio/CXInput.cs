using UnityEngine;

using XInputDotNetPure;

namespace GartaLio.ObmeLio{
/// <summary>
/// One operation out of three classes mode based API. Call GetXXX functions.
/// </summary>
public class CXInput {
	/// <summary>
	/// XInput supports at most four controllers, indexed 0 to 3 by PlayerIndex.
	/// </summary>
	private const int JOYSTICKS = 4;
	// Vibration flags
	static CInputControl.GamePadVibration[] _vibrations;

	// States
	static GamePadState[] _prevStates;
	static GamePadState[] _states;

	/// <summary>
	/// Must run before Update or any getter, since they index these arrays.
	/// </summary>
	public static void Init() {
		_states = new GamePadState[JOYSTICKS];
		_prevStates = new GamePadState[JOYSTICKS];
		_vibrations = new CInputControl.GamePadVibration[JOYSTICKS];

		for (int i = 0; i < JOYSTICKS; i++) {
			PlayerIndex playerIndex = (PlayerIndex)i;
			
			// Get initial states
			_states[i] = GamePad.GetState(playerIndex);

			// Reset vibration
			CInputControl.GamePadVibration vib = new CInputControl.GamePadVibration();
			// Each motor gets its own CVibration so left and right decay independently.
			vib.left = new CVibration();
			vib.right = new CVibration();
			vib.left.active = false;
			vib.right.active = false;
			_vibrations[i] = vib;
		}
	}

	/// <summary>
	/// Call once per frame; press and release edges compare this frame with the last.
	/// </summary>
	public static void Update() {
		for (int i = 0; i < _states.Length; i++) {
			PlayerIndex playerIndex = (PlayerIndex)i;
			GamePadState prevState = _states[i];

			// Store previous state
			_prevStates[i] = prevState;

			// Update current state
			_states[i] = GamePad.GetState(playerIndex);

			// Do vibration
			CInputControl.GamePadVibration vib = _vibrations[i];
			if (vib.left.active || vib.right.active) {
				DoVibration(vib.left);
				DoVibration(vib.right);
				// Intensities are sent after decay so the motor gets this frame's value; an
				// inactive motor sends zero.
				SetVibration(playerIndex, vib.left.intensity, vib.right.intensity);

				// Unscaled time keeps rumble timing unaffected by pauses or slow motion.
				vib.left.time += Time.unscaledDeltaTime;
				vib.right.time += Time.unscaledDeltaTime;
			}
		}
	}

	/// <summary>
	/// Sets the button state.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aButton">A button.</param>
	/// <param name="aPrevButtonState">A prev button state.</param>
	/// <param name="aCurButtonState">A current button state.</param>
	public static void SetButtonStates(CJoystick.Axis aButton, int aIndex, ref ButtonState aPrevButtonState, ref ButtonState aCurButtonState) {
		// Only the listed buttons are handled; any other value leaves both states as passed in,
		// which callers set to Released, so it never reads as pressed.
		GamePadState prevState = _prevStates[aIndex];
		GamePadState curState = _states[aIndex];

		switch (aButton){
		case CJoystick.Axis.BTN1: // Face 1 A
			aPrevButtonState = prevState.Buttons.A;
			aCurButtonState = curState.Buttons.A;
			break;
		case CJoystick.Axis.BTN2: // Face 2 B
			aPrevButtonState = prevState.Buttons.B;
			aCurButtonState = curState.Buttons.B;			
			break;
		case CJoystick.Axis.BTN3: // Face 3 X
			aPrevButtonState = prevState.Buttons.X;
			aCurButtonState = curState.Buttons.X;			
			break;
		case CJoystick.Axis.BTN4: // Face 4 Y
			aPrevButtonState = prevState.Buttons.Y;
			aCurButtonState = curState.Buttons.Y;			
			break;

		case CJoystick.Axis.L1: // L1
			aPrevButtonState = prevState.Buttons.LeftShoulder;
			aCurButtonState = curState.Buttons.LeftShoulder;
			break;
		case CJoystick.Axis.R1: // R1
			aPrevButtonState = prevState.Buttons.RightShoulder;
			aCurButtonState = curState.Buttons.RightShoulder;			
			break;
		case CJoystick.Axis.L3: // L3
			aPrevButtonState = prevState.Buttons.LeftStick;
			aCurButtonState = curState.Buttons.LeftStick;
			break;
		case CJoystick.Axis.R3: // R3
			aPrevButtonState = prevState.Buttons.RightStick;
			aCurButtonState = curState.Buttons.RightStick;
			break;

		case CJoystick.Axis.START: // Start Button
			aPrevButtonState = prevState.Buttons.Start;
			aCurButtonState = curState.Buttons.Start;			
			break;
		case CJoystick.Axis.SELECT: // Back Button
			aPrevButtonState = prevState.Buttons.Back;
			aCurButtonState = curState.Buttons.Back;	
			break;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is down.
	/// </summary>
	/// <value><c>true</c> if down; otherwise, <c>false</c>.</value>
	public static bool GetButton(int aIndex, CJoystick.Axis aButton) {
		ButtonState prevButtonState = ButtonState.Released;
		ButtonState curButtonState = ButtonState.Released;

		SetButtonStates(aButton, aIndex, ref prevButtonState, ref curButtonState);
		
		// Any press marks this controller as the last one used.
		bool result = curButtonState == ButtonState.Pressed;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is down.
	/// </summary>
	/// <value><c>true</c> if down; otherwise, <c>false</c>.</value>
	public static bool GetButton(PlayerIndex aIndex, CJoystick.Axis aButton) {
		return GetButton((int)aIndex, aButton);
	}

	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is down.
	/// </summary>
	/// <value><c>true</c> if down; otherwise, <c>false</c>.</value>
	public static bool GetButtonDown(int aIndex, CJoystick.Axis aButton) {
		ButtonState prevButtonState = ButtonState.Released;
		ButtonState curButtonState = ButtonState.Released;
		
		SetButtonStates(aButton, aIndex, ref prevButtonState, ref curButtonState);
		
		// True only on the frame the button changes from released to pressed.
		bool result = prevButtonState == ButtonState.Released && curButtonState == ButtonState.Pressed;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is down.
	/// </summary>
	/// <value><c>true</c> if down; otherwise, <c>false</c>.</value>
	public static bool GetButtonDown(PlayerIndex aIndex, CJoystick.Axis aButton) {
		return GetButtonDown((int)aIndex, aButton);
	}

	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is up.
	/// </summary>
	/// <value><c>true</c> if up; otherwise, <c>false</c>.</value>
	public static bool GetButtonUp(int aIndex, CJoystick.Axis aButton) {
		ButtonState prevButtonState = ButtonState.Released;
		ButtonState curButtonState = ButtonState.Released;
		
		SetButtonStates(aButton, aIndex, ref prevButtonState, ref curButtonState);
		
		// True only on the frame the button changes from pressed to released.
		bool result = prevButtonState == ButtonState.Pressed && curButtonState == ButtonState.Released;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Gets a value indicating whether the <see cref="CXInput"/> is up.
	/// </summary>
	/// <value><c>true</c> if up; otherwise, <c>false</c>.</value>
	public static bool GetButtonUp(PlayerIndex aIndex, CJoystick.Axis aButton) {
		return GetButtonUp((int)aIndex, aButton);
	}
	
	/// <summary>
	/// Gets the state axis.
	/// </summary>
	/// <returns>The state axis.</returns>
	/// <param name="aState">A state.</param>
	/// <param name="aAxis">A axis.</param>
	public static float GetStateAxis(GamePadState aState, CJoystick.Axis aAxis) {
		switch (aAxis) {
			case CJoystick.Axis.LH:
				return aState.ThumbSticks.Left.X;
			case CJoystick.Axis.LV:
				return aState.ThumbSticks.Left.Y;
			case CJoystick.Axis.RH:
				return aState.ThumbSticks.Right.X;
			case CJoystick.Axis.RV:
				return aState.ThumbSticks.Right.Y;
			case CJoystick.Axis.L2:
				return aState.Triggers.Left;
			case CJoystick.Axis.R2:
				return aState.Triggers.Right;
			case CJoystick.Axis.DPADH:
				// Opposite directions cancel: right and left together give 0, right alone 1, left
				// alone -1.
				float resultH = 0;
				// Additive result
				if (aState.DPad.Right == ButtonState.Pressed) {
					resultH++;
				}
				if (aState.DPad.Left == ButtonState.Pressed) {
					resultH--;
				}
				return resultH;
			case CJoystick.Axis.DPADV:
				float resultV = 0;
				// Additive result
				if (aState.DPad.Up == ButtonState.Pressed) {
					resultV++;
				}
				if (aState.DPad.Down == ButtonState.Pressed) {
					resultV--;
				}
				return resultV;
		}
		// Axes not listed always read as zero.
		return 0;
	}

	/// <summary>
	/// Gets the axis.
	/// </summary>
	/// <returns>The axis.</returns>
	/// <param name="aAxis">A axis.</param>
	public static float GetAxis(int aIndex, CJoystick.Axis aAxis) {
		// Get the state
		GamePadState state = _states[aIndex];
		float result = GetStateAxis(state, aAxis);
		// Only positive values mark the controller as last used; a stick pushed left or down does
		// not.
		if (result > 0){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Gets the axis.
	/// </summary>
	/// <returns>The axis.</returns>
	/// <param name="aAxis">A axis.</param>
	public static float GetAxis(PlayerIndex aIndex, CJoystick.Axis aAxis) {
		return GetAxis((int)aIndex, aAxis);
	}

	/// <summary>
	/// Simulates implietly a pressed button for the specified trigger.
	/// </summary>
	/// <returns><c>true</c> if this instance get trigger the specified aIndex aTrigger aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aTrigger">A trigger.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetTrigger(int aIndex, CJoystick.Axis aTrigger, float aThreshold = 1) {
		// With the default threshold of 1 the trigger must be fully pressed.
		bool result = GetAxis(aIndex, aTrigger) >= aThreshold;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}

	/// <summary>
	/// Simulates implietly a pressed button for the specified trigger.
	/// </summary>
	/// <returns><c>true</c> if this instance get trigger the specified aIndex aTrigger aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aTrigger">A trigger.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetTrigger(PlayerIndex aIndex, CJoystick.Axis aTrigger, float aThreshold = 1) {
		return GetTrigger((int)aIndex, aTrigger, aThreshold);
	}

	/// <summary>
	/// Simulates implietly a pressed button for the specified trigger.
	/// </summary>
	/// <returns><c>true</c> if this instance get trigger down the specified aIndex aTrigger aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aTrigger">A trigger.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetTriggerDown(int aIndex, CJoystick.Axis aTrigger, float aThreshold = 1) {		
		GamePadState state = _states[aIndex];
		GamePadState prevState = _prevStates[aIndex];
			// True only on the frame the value first reaches the threshold, e.g. 0.4 then 0.9 with
			// threshold 0.8.
			bool result = GetStateAxis(prevState, aTrigger) < aThreshold && GetStateAxis(state, aTrigger) >= aThreshold;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}

		return result;
	}
	
	/// <summary>
	/// Simulates implietly a pressed button for the specified trigger.
	/// </summary>
	/// <returns><c>true</c> if this instance get trigger down the specified aIndex aTrigger aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aTrigger">A trigger.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetTriggerDown(PlayerIndex aIndex, CJoystick.Axis aTrigger, float aThreshold = 1) {
		return GetTriggerDown((int)aIndex, aTrigger, aThreshold);
	}

	/// <summary>
	/// Simulates implietly a pressed button for the specified aAxis.
	/// </summary>
	/// <returns><c>true</c> if this instance get axis positive down the specified aIndex aAxis aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aAxis">A axis.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetAxisPositiveDown(int aIndex, CJoystick.Axis aAxis, float aThreshold = 0) {		
		GamePadState state = _states[aIndex];
		GamePadState prevState = _prevStates[aIndex];
		bool result = GetStateAxis(prevState, aAxis) <= aThreshold && GetStateAxis(state, aAxis) > aThreshold;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Simulates implietly a pressed button for the specified aAxis.
	/// </summary>
	/// <returns><c>true</c> if this instance get axis positive down the specified aPlayerIndex aAxis aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aAxis">A axis.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetAxisPositiveDown(PlayerIndex aIndex, CJoystick.Axis aAxis, float aThreshold = 0) {
		return GetAxisPositiveDown((int)aIndex, aAxis, aThreshold);
	}

	/// <summary>
	/// Simulates implietly a pressed button for the specified aAxis.
	/// </summary>
	/// <returns><c>true</c> if this instance get axis negative down the specified aIndex aAxis aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aAxis">A axis.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetAxisNegativeDown(int aIndex, CJoystick.Axis aAxis, float aThreshold = 0) {		
		GamePadState state = _states[aIndex];
		GamePadState prevState = _prevStates[aIndex];
		// Negating the values lets the same threshold test the negative direction, e.g. -0.6
		// becomes 0.6 and passes a threshold of 0.5.
		bool result = -GetStateAxis(prevState, aAxis) <= aThreshold && -GetStateAxis(state, aAxis) > aThreshold;
		if (result){
			CInputControl.SetLastXInputController(aIndex);
		}
		return result;
	}
	
	/// <summary>
	/// Simulates implietly a pressed button for the specified aAxis.
	/// </summary>
	/// <returns><c>true</c> if this instance get axis negative down the specified aPlayerIndex aAxis aThreshold; otherwise, <c>false</c>.</returns>
	/// <param name="aIndex">A index.</param>
	/// <param name="aAxis">A axis.</param>
	/// <param name="aThreshold">A threshold.</param>
	public static bool GetAxisNegativeDown(PlayerIndex aIndex, CJoystick.Axis aAxis, float aThreshold = 0) {
		return GetAxisNegativeDown((int)aIndex, aAxis, aThreshold);
	}

	/// <summary>
	/// Sets the vibration.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aLeft">A left.</param>
	/// <param name="aRight">A right.</param>
	public static void SetVibration(int aIndex, float aLeft, float aRight) {
		GamePad.SetVibration((PlayerIndex)aIndex, aLeft, aRight);
	}

	/// <summary>
	/// Sets the vibration.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aLeft">A left.</param>
	/// <param name="aRight">A right.</param>
	public static void SetVibration(PlayerIndex aIndex, float aLeft, float aRight) {
		GamePad.SetVibration(aIndex, aLeft, aRight);
	}

	/// <summary>
	/// Intensity stays flat until time reaches delay, then falls by decay per second down to zero,
	/// where the motor stops.
	/// </summary>
	private static void DoVibration(CVibration aData) {
		if (aData.active) {
			if (aData.intensity > 0) {
				if (aData.time >= aData.delay){
					// Never below zero: the value is sent to the motor in this same frame.
					aData.intensity = Mathf.Max(0, aData.intensity - aData.decay * Time.unscaledDeltaTime);
				}
			} else {
				aData.intensity = 0;
				aData.active = false;
			}
		}
	}

	/// <summary>
	/// Vibrates the motor.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aMotor">A motor.</param>
	/// <param name="aIntensity">A intensity.</param>
	/// <param name="aDecay">A decay.</param>
	/// <param name="aDelay">A delay.</param>
	public static void VibrateMotor(int aIndex, int aMotor, float aIntensity, float aDecay, float aDelay) {
		// A weaker request never overrides a stronger running rumble; a stronger one restarts its
		// timing.
		CInputControl.GamePadVibration vib = _vibrations[aIndex];
		// Motor 0 is left and motor 1 is right; other values are ignored.
		if (aMotor == 0) {
			if (vib.left.intensity < aIntensity) {
				vib.left.intensity = aIntensity;
				vib.left.decay = aDecay;
				vib.left.delay = aDelay;
				vib.left.time = 0;
				vib.left.active = true;
			}
		} else if (aMotor == 1) {
			if (vib.right.intensity < aIntensity) {
				vib.right.intensity = aIntensity;
				vib.right.decay = aDecay;
				vib.right.delay = aDelay;
				vib.right.time = 0;
				vib.right.active = true;
			}
		}
	}

	/// <summary>
	/// Vibrates the motor.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aMotor">A motor.</param>
	/// <param name="aIntensity">A intensity.</param>
	/// <param name="aDecay">A decay.</param>
	/// <param name="aDelay">A delay.</param>
	public static void VibrateMotor(PlayerIndex aIndex, int aMotor, float aIntensity, float aDecay, float aDelay) {
		VibrateMotor((int)aIndex, aMotor, aIntensity, aDecay, aDelay);
	}

	/// <summary>
	/// Vibrates the motor.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aMotor">A motor.</param>
	/// <param name="aData">A data.</param>
	public static void VibrateMotor(int aIndex, int aMotor, CVibration aData) {
		VibrateMotor(aIndex, aMotor, aData.intensity, aData.decay, aData.delay);
	}
    
	/// <summary>
	/// Vibrates the motor.
	/// </summary>
	/// <param name="aIndex">A index.</param>
	/// <param name="aMotor">A motor.</param>
	/// <param name="aData">A data.</param>
	public static void VibrateMotor(PlayerIndex aIndex, int aMotor, CVibration aData) {
		VibrateMotor(aIndex, aMotor, aData.intensity, aData.decay, aData.delay);
	}

    /// <summary>
    /// 返回 XInput 控制器状态
    /// </summary>
    /// <returns></returns>
    public static GamePadState[] GetStates()
    {
        // Returns the live array, so changes by the caller affect later reads.
        return _states;
    }
}

}
