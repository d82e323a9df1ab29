namespace GartaLio.ObmeLio
{
	/// <summary>
	/// The game's queries by joystick number: the place in CInputManager.joysticks. -2 is the
	/// keyboard and -1 nobody; a number without a pad reads as idle.
	/// </summary>
	public static class CInputControl
	{
		/// <summary>
		/// The two motors of an XInput pad.
		/// </summary>
		public class GamePadVibration
		{
			public CVibration left;
			public CVibration right;
		}

		public delegate bool AxisQuery(int aJoystick, CJoystick.Axis aAxis, float aThreshold);

		/// <summary>
		/// Xbox pads are read through XInput (CXBox360) rather than as Unity joysticks.
		/// </summary>
		public static bool useXInput = true;

		/// <summary>
		/// The joystick number of the pad used last; -1 until one is used.
		/// </summary>
		public static int lastController { get; private set; } = -1;

		private static CJoystick Get(int aJoystick)
		{
			return CInputManager.Inst != null ? CInputManager.Inst.GetJoystick(aJoystick) : null;
		}

		private static bool Used(int aJoystick, bool aResult)
		{
			if (aResult)
				lastController = aJoystick;
			return aResult;
		}

		/// <summary>
		/// Takes the XInput player index (0-3) and finds the joystick number of that pad.
		/// </summary>
		public static void SetLastXInputController(int aXInputIndex)
		{
			if (CInputManager.Inst == null)
				return;
			int joystick = CInputManager.Inst.GetXInputJoystick(aXInputIndex);
			if (joystick >= 0)
				lastController = joystick;
		}

		public static bool GetButton(int aJoystick, CJoystick.Axis aButton)
		{
			CJoystick joystick = Get(aJoystick);
			return joystick != null && Used(aJoystick, joystick.GetButton(aButton));
		}

		public static bool GetButtonDown(int aJoystick, CJoystick.Axis aButton)
		{
			CJoystick joystick = Get(aJoystick);
			return joystick != null && Used(aJoystick, joystick.GetButtonDown(aButton));
		}

		public static float GetAxis(int aJoystick, CJoystick.Axis aAxis)
		{
			CJoystick joystick = Get(aJoystick);
			return joystick != null ? joystick.GetAxis(aAxis) : 0;
		}

		public static bool GetAxisPositiveDown(int aJoystick, CJoystick.Axis aAxis, float aThreshold = 0)
		{
			CJoystick joystick = Get(aJoystick);
			return joystick != null && Used(aJoystick, joystick.GetAxisPositiveDown(aAxis, aThreshold));
		}

		public static bool GetAxisNegativeDown(int aJoystick, CJoystick.Axis aAxis, float aThreshold = 0)
		{
			CJoystick joystick = Get(aJoystick);
			return joystick != null && Used(aJoystick, joystick.GetAxisNegativeDown(aAxis, aThreshold));
		}

		/// <summary>
		/// The first joystick that pressed the button this frame, or -1.
		/// </summary>
		public static int GetJoystickDown(CJoystick.Axis aButton)
		{
			CJoystick[] joysticks = CInputManager.joysticks;
			for (int i = 0; joysticks != null && i < joysticks.Length; i++)
			{
				if (GetButtonDown(i, aButton))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The first joystick holding the button, or -1.
		/// </summary>
		public static int GetJoystickPressed(CJoystick.Axis aButton)
		{
			CJoystick[] joysticks = CInputManager.joysticks;
			for (int i = 0; joysticks != null && i < joysticks.Length; i++)
			{
				if (GetButton(i, aButton))
					return i;
			}
			return -1;
		}

		public static void Vibrate(int aJoystick, float aLeft, float aRight)
		{
			CJoystick joystick = Get(aJoystick);
			if (joystick != null)
				joystick.Vibrate(aLeft, aRight);
		}

		/// <summary>
		/// Motor 0 is the left one, 1 the right one.
		/// </summary>
		public static void VibrateMotor(int aJoystick, int aMotor, float aIntensity, float aDecay, float aDelay)
		{
			CJoystick joystick = Get(aJoystick);
			if (joystick != null)
				joystick.VibrateMotor(aMotor, aIntensity, aDecay, aDelay);
		}

		public static void VibrateMotor(int aJoystick, int aMotor, CVibration aData)
		{
			CJoystick joystick = Get(aJoystick);
			if (joystick != null)
				joystick.VibrateMotor(aMotor, aData);
		}
	}
}
