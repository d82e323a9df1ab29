using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: registers the scene builders, builds the boot scene and runs frames of 1/60 s. Each line
/// on standard input is one instruction: a KeyCode name presses that key for one frame, "wait N" runs
/// N frames, "screen" prints the texts on screen, "hold KEY" / "release KEY" hold a key down until
/// released, "axis NAME VALUE" sets an input axis, "pads NAME,..." plugs joysticks of those names in,
/// "scene N" loads the scene of build index N, "click CAPTION" clicks an OnGUI button; the end of the
/// input quits.
/// </summary>
public static class Program
{
	public static int Main(string[] aArgs)
	{
		Engine.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arena-game");
		Scenes.RegisterAll();
		Engine.LoadSceneNow(Scenes.BOOT);
		int lastScene = -1;
		Action step = () =>
		{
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
