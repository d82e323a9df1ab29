// Stand-in for the XInputDotNetPure plug-in (XInput gamepads): pad states are set from outside (the start
// or a test); no pad is connected until one is set. The last vibration sent to each pad is kept.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }

	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons
	{
		public ButtonState A, B, X, Y, Start, Back, Guide, LeftShoulder, RightShoulder, LeftStick, RightStick;
	}

	public struct GamePadDPad
	{
		public ButtonState Up, Down, Left, Right;
	}

	public struct GamePadThumbSticks
	{
		public struct StickValue
		{
			public float X, Y;
		}

		public StickValue Left, Right;
	}

	public struct GamePadTriggers
	{
		public float Left, Right;
	}

	public struct GamePadState
	{
		public bool IsConnected;
		public GamePadButtons Buttons;
		public GamePadDPad DPad;
		public GamePadThumbSticks ThumbSticks;
		public GamePadTriggers Triggers;
	}

	public static class GamePad
	{
		static readonly GamePadState[] _states = new GamePadState[4];
		static readonly float[,] _vibrations = new float[4, 2];

		public static GamePadState GetState(PlayerIndex aIndex) { return _states[(int)aIndex]; }

		public static void SetVibration(PlayerIndex aIndex, float aLeft, float aRight)
		{
			_vibrations[(int)aIndex, 0] = aLeft;
			_vibrations[(int)aIndex, 1] = aRight;
		}

		/// <summary>Sets what the pad reports from now on (the start or a test).</summary>
		public static void SetState(PlayerIndex aIndex, GamePadState aState) { _states[(int)aIndex] = aState; }

		/// <summary>The motor values last sent to the pad: [0] left, [1] right.</summary>
		public static float[] GetVibration(PlayerIndex aIndex) { return new[] { _vibrations[(int)aIndex, 0], _vibrations[(int)aIndex, 1] }; }

		/// <summary>Disconnects every pad and stops every motor.</summary>
		public static void Reset()
		{
			System.Array.Clear(_states, 0, _states.Length);
			System.Array.Clear(_vibrations, 0, _vibrations.Length);
		}
	}
}
