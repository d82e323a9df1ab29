using UnityEngine;

namespace GartaLio.ObmeLio
{
	/// <summary>
	/// A pad read through Unity's joystick buttons and named axes, as its CJoystickMap assigns them.
	/// CXBox360 and CUdpJoystick replace the reads. The axes of the last two frames are kept
	/// (UpdateState, once a frame) for the trigger and axis press edges.
	/// </summary>
	public class CJoystick
	{
		/// <summary>
		/// Values run 0..N-1 without gaps: CJoystickMap indexes its caches by them and the UDP
		/// protocol sends them as button numbers.
		/// </summary>
		public enum Axis
		{
			BTN1, BTN2, BTN3, BTN4,
			L1, R1, L2, R2, L3, R3,
			START, SELECT,
			LH, LV, RH, RV,
			DPADH, DPADV,
			DPAD_UP, DPAD_DOWN, DPAD_LEFT, DPAD_RIGHT
		}

		public const int UNITY_JOYSTICKS = 8;
		public const int UNITY_BUTTONS = 20;
		public const int UNITY_AXES = 28;

		/// <summary>
		/// [Unity joystick][button]: Joystick1Button0 on.
		/// </summary>
		public static readonly KeyCode[][] JOYSTICK_BUTTONS = BuildButtons();

		/// <summary>
		/// [Unity joystick][axis]: the input-manager axis names, "Joy1Axis1" on.
		/// </summary>
		public static readonly string[][] JOYSTICK_AXES = BuildAxes();

		private static readonly Axis[] ALL = CEnumUtils.GetValues<Axis>();

		public string name;

		private int _unityIndex = -1;
		private CJoystickMap _map;
		private float[] _axes = new float[ALL.Length];
		private float[] _prevAxes = new float[ALL.Length];

		private static KeyCode[][] BuildButtons()
		{
			KeyCode[][] table = new KeyCode[UNITY_JOYSTICKS][];
			for (int j = 0; j < table.Length; j++)
			{
				table[j] = new KeyCode[UNITY_BUTTONS];
				for (int b = 0; b < UNITY_BUTTONS; b++)
					table[j][b] = KeyCode.Joystick1Button0 + j * UNITY_BUTTONS + b;
			}
			return table;
		}

		private static string[][] BuildAxes()
		{
			string[][] table = new string[UNITY_JOYSTICKS][];
			for (int j = 0; j < table.Length; j++)
			{
				table[j] = new string[UNITY_AXES];
				for (int a = 0; a < UNITY_AXES; a++)
					table[j][a] = "Joy" + (j + 1) + "Axis" + (a + 1);
			}
			return table;
		}

		/// <summary>
		/// aUnityIndex is the place in Input.GetJoystickNames(), or -1 for a pad Unity does not
		/// list (XInput only, UDP).
		/// </summary>
		public void Setup(string aName, int aUnityIndex, CJoystickMap aMap)
		{
			name = aName;
			_unityIndex = aUnityIndex;
			_map = aMap;
			if (!_map.cached)
				_map.CacheData();
		}

		public int unityIndex { get { return _unityIndex; } }

		public string mapName { get { return _map.mapName; } }

		public CJoystickMap GetMap()
		{
			return _map;
		}

		/// <summary>
		/// Keeps this frame's axis values and last frame's for the edge queries.
		/// </summary>
		public void UpdateState()
		{
			float[] swap = _prevAxes;
			_prevAxes = _axes;
			_axes = swap;
			for (int i = 0; i < ALL.Length; i++)
				_axes[(int)ALL[i]] = GetAxis(ALL[i]);
		}

		/// <summary>
		/// None when the map gives the input no button. A pad Unity does not list reads through its
		/// own subclass; it gets the any-joystick key of that button, so callers still see a button.
		/// </summary>
		public KeyCode GetButtonKey(Axis aButton)
		{
			int button = _map.GetButton(aButton);
			if (button < 0)
				return KeyCode.None;
			if (_unityIndex < 0 || _unityIndex >= JOYSTICK_BUTTONS.Length)
				return KeyCode.JoystickButton0 + button;
			return JOYSTICK_BUTTONS[_unityIndex][button];
		}

		/// <summary>
		/// Exactly string.Empty when the map gives the input no axis. A pad Unity does not list gets
		/// the name of that axis of any joystick ("JoyAxis1" on).
		/// </summary>
		public string GetAxisName(Axis aAxis)
		{
			int axis = _map.GetAxis(aAxis);
			if (axis < 0)
				return string.Empty;
			if (_unityIndex < 0 || _unityIndex >= JOYSTICK_AXES.Length)
				return "JoyAxis" + (axis + 1);
			return JOYSTICK_AXES[_unityIndex][axis];
		}

		public string GetAxisHumanName(Axis aAxis)
		{
			return _map.GetName(aAxis);
		}

		public Sprite GetSprite(Axis aAxis)
		{
			return _map.GetSprite(aAxis);
		}

		public Sprite GetControllerSprite()
		{
			return _map.sprite;
		}

		public Axis[] GetButtonsList()
		{
			return _map.GetButtonList();
		}

		public Axis[] GetAxisList()
		{
			return _map.GetAxisList();
		}

		public virtual bool GetButton(Axis aButton)
		{
			KeyCode key = GetButtonKey(aButton);
			return key != KeyCode.None && Input.GetKey(key);
		}

		public virtual bool GetButtonDown(Axis aButton)
		{
			KeyCode key = GetButtonKey(aButton);
			return key != KeyCode.None && Input.GetKeyDown(key);
		}

		public virtual bool GetButtonUp(Axis aButton)
		{
			KeyCode key = GetButtonKey(aButton);
			return key != KeyCode.None && Input.GetKeyUp(key);
		}

		/// <summary>
		/// The multiplier turns the pad's axis so that right and up read positive.
		/// </summary>
		public virtual float GetAxis(Axis aAxis)
		{
			string axisName = GetAxisName(aAxis);
			if (axisName == string.Empty)
				return 0;
			return Input.GetAxis(axisName) * _map.GetAxisMultiplier(aAxis);
		}

		public virtual bool GetTrigger(Axis aAxis, float aThreshold = 1)
		{
			return GetAxis(aAxis) >= aThreshold;
		}

		/// <summary>
		/// True on the frame the axis first reaches the threshold.
		/// </summary>
		public bool GetTriggerDown(Axis aAxis, float aThreshold = 1)
		{
			return _prevAxes[(int)aAxis] < aThreshold && _axes[(int)aAxis] >= aThreshold;
		}

		/// <summary>
		/// True on the frame the axis passes the threshold.
		/// </summary>
		public bool GetAxisPositiveDown(Axis aAxis, float aThreshold = 0)
		{
			return _prevAxes[(int)aAxis] <= aThreshold && _axes[(int)aAxis] > aThreshold;
		}

		/// <summary>
		/// True on the frame the axis passes minus the threshold.
		/// </summary>
		public bool GetAxisNegativeDown(Axis aAxis, float aThreshold = 0)
		{
			return -_prevAxes[(int)aAxis] <= aThreshold && -_axes[(int)aAxis] > aThreshold;
		}

		/// <summary>
		/// Unity has no rumble for its joysticks: only the XInput pad vibrates.
		/// </summary>
		public virtual void Vibrate(float aValueLeft, float aValueRight)
		{
		}

		public virtual void VibrateMotor(int aMotor, float aIntensity, float aDecay, float aDelay)
		{
		}

		public virtual void VibrateMotor(int aMotor, CVibration aData)
		{
		}
	}
}
