using System;
using System.IO;
using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// The start: registers the scene builders, builds the boot scene and runs frames of 1/60 s. Each line
/// on standard input is one instruction: a KeyCode name presses that key for one frame, "wait N" runs
/// N frames, "screen" prints the texts on screen, "hold KEY" / "release KEY" hold a key down until
/// released, "axis NAME VALUE" sets an input axis, "pads NAME,..." plugs joysticks of those names in,
/// "scene N" loads the scene of build index N, "click CAPTION" clicks an OnGUI button, "rumble"
/// prints the XInput pads' motors; the end of the input quits.
/// </summary>
public static class Program
{
	/// <summary>
	/// An XBox pad shows both in Unity's joystick list and in XInput: the buttons typed for that pad
	/// (A, B, X, Y, the shoulders, Back and Start are its buttons 0 to 7) and its left stick reach its
	/// XInput state too, as the pad's driver hands them on.
	/// </summary>
	static void FeedXInput()
	{
		string[] names = Input.GetJoystickNames();
		int pad = 0;
		for (int i = 0; i < names.Length && pad < 4; i++)
		{
			if (names[i].IndexOf("xbox", StringComparison.OrdinalIgnoreCase) < 0)
				continue;
			ButtonState[] buttons = new ButtonState[8];
			for (int b = 0; b < buttons.Length; b++)
				buttons[b] = Input.GetKey((KeyCode)((int)KeyCode.Joystick1Button0 + GartaLio.ObmeLio.CJoystick.UNITY_BUTTONS * i + b)) ? ButtonState.Pressed : ButtonState.Released;
			GamePadState state = new GamePadState { IsConnected = true };
			state.Buttons = new GamePadButtons { A = buttons[0], B = buttons[1], X = buttons[2], Y = buttons[3],
				LeftShoulder = buttons[4], RightShoulder = buttons[5], Back = buttons[6], Start = buttons[7] };
			state.ThumbSticks.Left.X = Input.GetAxis("Joy" + (i + 1) + "Axis1");
			state.ThumbSticks.Left.Y = -Input.GetAxis("Joy" + (i + 1) + "Axis2");
			GamePad.SetState((PlayerIndex)pad++, state);
		}
		for (; pad < 4; pad++)
			GamePad.SetState((PlayerIndex)pad, new GamePadState());
	}

	public static int Main(string[] aArgs)
	{
		Engine.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arena-game");
		// Unity seeds its random numbers anew each run; a fixed seed plays the same typed lines the same
		// way each time (the camera's shakes move the borders a fighter or enemy dies at).
		UnityEngine.Random.InitState(0);
		Scenes.RegisterAll();
		Engine.LoadSceneNow(Scenes.BOOT);
		int lastScene = -1;
		Action step = () =>
		{
			FeedXInput();
			Engine.Step();
			if (Engine.activeScene != lastScene)
			{
				lastScene = Engine.activeScene;
				Console.WriteLine("scene " + lastScene);
			}
		};
		step();

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				continue;

			KeyCode key;
			if (parts[0] == "wait")
			{
				int frames = parts.Length > 1 ? int.Parse(parts[1]) : 1;
				for (int i = 0; i < frames && !Engine.quitRequested; i++)
					step();
			}
			else if ((parts[0] == "hold" || parts[0] == "release") && parts.Length > 1 && Enum.TryParse(parts[1], true, out key))
			{
				// A key held from the next frame on, until released (walking, holding to scroll).
				if (parts[0] == "hold")
					Engine.Hold(key);
				else
					Engine.Release(key);
			}
			else if (parts[0] == "axis" && parts.Length > 2)
			{
				Engine.SetAxis(parts[1], float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (parts[0] == "pads")
			{
				// Names of the plugged joysticks, comma-separated ("pads USB Gamepad"): Unity lists them so.
				Engine.SetJoystickNames(line.Trim().Substring(4).Trim().Split(','));
			}
			else if (parts[0] == "scene" && parts.Length > 1)
			{
				// Opens the scene of that build index (the demo menu 11, statistics 12), as a load does.
				UnityEngine.SceneManagement.SceneManager.LoadScene(int.Parse(parts[1]));
				step();
			}
			else if (parts[0] == "click" && parts.Length > 1)
			{
				// Clicks the OnGUI button with that caption (the input tool's buttons).
				Engine.ClickGUI(line.Trim().Substring(5).Trim());
				step();
			}
			else if (parts[0] == "rumble")
			{
				for (int i = 0; i < 4; i++)
				{
					if (GamePad.GetState((PlayerIndex)i).IsConnected)
					{
						float[] motors = GamePad.GetVibration((PlayerIndex)i);
						Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "rumble {0}: {1:0.00} {2:0.00}", i + 1, motors[0], motors[1]));
					}
				}
			}
			else if (parts[0] == "screen")
			{
				foreach (string text in Engine.ScreenTexts())
					Console.WriteLine("| " + text);
			}
			else if (Enum.TryParse(parts[0], true, out key))
			{
				Engine.Press(key);
				step();
			}
			else
			{
				Console.Error.WriteLine("unknown instruction: " + line);
			}
		}
		if (Engine.quitRequested)
			Console.WriteLine("quit");
		return 0;
	}
}
