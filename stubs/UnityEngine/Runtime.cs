// Stand-in for the Unity engine: Time, Input (set from outside by the start or a test), PlayerPrefs
// (kept in memory, written to a file on Save), Application, Debug, Screen, QualitySettings, Cursor,
// SceneManager and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Here the sum of the frame steps Advance is given, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		/// <summary>
		/// Unsmoothed here; Unity averages recent deltaTime values.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		/// <summary>
		/// Follows time exactly; Unity's fixedTime moves in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static bool inFixedTimeStep { get; internal set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }

		internal static void Advance(float dt, int frame)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * _timeScale;
			time += deltaTime;
			unscaledTime += dt;
			frameCount = frame;
		}

		internal static void ResetTime()
		{
			_timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public static partial class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly List<KeyCode> _pressQueue = new List<KeyCode>();
		static readonly List<KeyCode> _holdQueue = new List<KeyCode>();
		static readonly List<KeyCode> _releaseQueue = new List<KeyCode>();
		static readonly HashSet<KeyCode> _autoRelease = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly Dictionary<string, KeyCode[]> _buttons = new Dictionary<string, KeyCode[]>();
		static string[] _joystickNames = new string[0];

		public static Vector3 mousePosition;
		public static bool anyKey { get { return _held.Count > 0; } }
		public static bool anyKeyDown { get { return _down.Count > 0; } }

		public static bool GetKey(KeyCode k) { return _held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return _down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return _up.Contains(k); }
		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }

		/// <summary>
		/// An unset axis reads 0 here; Unity throws an ArgumentException for an axis the input
		/// manager does not define.
		/// </summary>
		public static float GetAxis(string name) { float v; return _axes.TryGetValue(name, out v) ? v : 0f; }
		/// <summary>
		/// Same value as GetAxis; in Unity GetAxis is smoothed and GetAxisRaw is not.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		/// <summary>A named button reads the keys bound to it (as the input manager's table binds them).</summary>
		public static bool GetButton(string name) { return ButtonKeys(name, _held); }
		public static bool GetButtonDown(string name) { return ButtonKeys(name, _down); }
		public static bool GetButtonUp(string name) { return ButtonKeys(name, _up); }

		static bool ButtonKeys(string name, HashSet<KeyCode> set)
		{
			KeyCode[] keys;
			// An unbound button reads false here; Unity throws an ArgumentException for an
			// undefined button.
			if (!_buttons.TryGetValue(name, out keys)) return false;
			foreach (KeyCode k in keys) if (set.Contains(k)) return true;
			return false;
		}

		public static string[] GetJoystickNames() { return (string[])_joystickNames.Clone(); }

		internal static void Press(KeyCode k) { _pressQueue.Add(k); }
		internal static void Hold(KeyCode k) { _holdQueue.Add(k); }
		internal static void Release(KeyCode k) { _releaseQueue.Add(k); }
		internal static void SetAxis(string name, float v) { _axes[name] = v; }
		internal static void BindButton(string name, params KeyCode[] keys) { _buttons[name] = keys; }
		internal static void SetJoystickNames(string[] names) { _joystickNames = names ?? new string[0]; }

		/// <summary>The last frame's downs and ups end here, so between frames they can still be read.</summary>
		internal static void BeginFrame()
		{
			_down.Clear();
			_up.Clear();
			foreach (KeyCode k in _autoRelease) { _held.Remove(k); _up.Add(k); }
			_autoRelease.Clear();
			foreach (KeyCode k in _releaseQueue) if (_held.Remove(k)) _up.Add(k);
			_releaseQueue.Clear();
			foreach (KeyCode k in _holdQueue) if (_held.Add(k)) _down.Add(k);
			_holdQueue.Clear();
			foreach (KeyCode k in _pressQueue)
			{
				if (_held.Add(k)) _down.Add(k);
				_autoRelease.Add(k);
			}
			_pressQueue.Clear();
		}

		internal static void ResetInput()
		{
			_held.Clear(); _down.Clear(); _up.Clear();
			_pressQueue.Clear(); _holdQueue.Clear(); _releaseQueue.Clear(); _autoRelease.Clear();
			_axes.Clear();
			_buttons.Clear();
			_joystickNames = new string[0];
			mousePosition = Vector3.zero;
		}
	}

	public static partial class Engine
	{
		/// <summary>Presses a key (or a joystick button) for one frame, from the next frame on.</summary>
		public static void Press(KeyCode k) { Input.Press(k); }
		/// <summary>Holds a key down from the next frame until Release.</summary>
		public static void Hold(KeyCode k) { Input.Hold(k); }
		public static void Release(KeyCode k) { Input.Release(k); }
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
		public static void BindButton(string name, params KeyCode[] keys) { Input.BindButton(name, keys); }
		public static void SetJoystickNames(params string[] names) { Input.SetJoystickNames(names); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, JsonElement>();
					if (File.Exists(FilePath))
					{
						try { _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)); }
						catch (JsonException) { }
					}
				}
				return _values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		internal static void ResetMemory() { _values = null; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.persistentDataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Fixed here, whatever the host; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string lastOpenedURL;

		public static void Quit() { Engine.quitRequested = true; }
		/// <summary>
		/// Only records the URL; Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; }
	}

	public static class Debug
	{
		/// <summary>
		/// Writes only when Engine.logToConsole is set; Unity always logs.
		/// </summary>
		public static void Log(object message) { if (Engine.logToConsole) Console.WriteLine(message); }
		public static void LogWarning(object message) { if (Engine.logToConsole) Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed list; Unity lists the modes the monitor supports.
		/// </summary>
		static readonly Resolution[] _resolutions =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};

		// The player keeps the screen mode and size in its prefs between runs, as Unity does.
		const string WIDTH = "Screenmanager Resolution Width", HEIGHT = "Screenmanager Resolution Height", FULL = "Screenmanager Is Fullscreen mode";
		public static int width { get { return PlayerPrefs.GetInt(WIDTH, 1920); } }
		public static int height { get { return PlayerPrefs.GetInt(HEIGHT, 1080); } }
		public static bool fullScreen { get { return PlayerPrefs.GetInt(FULL, 1) == 1; } set { SetResolution(width, height, value); } }
		/// <summary>
		/// Fixed at 96; Unity reports the display's DPI, or 0 when unknown.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static Resolution[] resolutions { get { return (Resolution[])_resolutions.Clone(); } }
		// Windowed, the desktop's (the largest listed), as Unity gives it.
		public static Resolution currentResolution { get { return fullScreen ? new Resolution { width = width, height = height, refreshRate = 60 } : _resolutions[_resolutions.Length - 1]; } }

		public static void SetResolution(int w, int h, bool full)
		{
			PlayerPrefs.SetInt(WIDTH, w);
			PlayerPrefs.SetInt(HEIGHT, h);
			PlayerPrefs.SetInt(FULL, full ? 1 : 0);
			PlayerPrefs.Save();
		}

		internal static void ResetScreen() { }

		static Screen() { ResetScreen(); }
	}

	public static class QualitySettings
	{
		const string LEVEL = "UnityGraphicsQuality";
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return PlayerPrefs.GetInt(LEVEL, 3); }
		public static void SetQualityLevel(int index) { PlayerPrefs.SetInt(LEVEL, Mathf.Clamp(index, 0, names.Length - 1)); PlayerPrefs.Save(); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int _scene;
		internal bool _additive;
		internal bool _unload;
		internal int _requestedFrame;
		internal float _progress;
		internal bool _isDone;

		public bool allowSceneActivation = true;
		public bool isDone { get { return _isDone; } }
		public float progress { get { return _progress; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public int buildIndex { get; internal set; }
		/// <summary>
		/// Built from the build index here; Unity gives the scene asset's name.
		/// </summary>
		public string name { get { return "scene" + buildIndex; } }
		/// <summary>
		/// Always true here; Unity reports whether the scene has finished loading.
		/// </summary>
		public bool isLoaded { get { return true; } }
	}

	/// <summary>Loads go through the engine's builders by build index; they complete on the next frame.</summary>
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(sceneBuildIndex, mode); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			op._scene = sceneBuildIndex;
			op._additive = mode == LoadSceneMode.Additive;
			Engine.RequestLoad(op);
			return op;
		}

		public static bool UnloadScene(int sceneBuildIndex)
		{
			AsyncOperation op = new AsyncOperation();
			op._scene = sceneBuildIndex;
			op._unload = true;
			Engine.RequestLoad(op);
			// Always true here; Unity's UnloadScene returns whether the scene was unloaded.
			return true;
		}

		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }
	}
}
