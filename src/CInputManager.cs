using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GartaLio.ObmeLio;
using UDPController;
using XInputDotNetPure;

/// <summary>
/// Persistent singleton that owns the joysticks and updates the input once a frame, before the game
/// logic.
/// </summary>
public class CInputManager : MonoBehaviour
{
	/// <summary>
	/// Folder under the data path with the maps saved by the input tool.
	/// </summary>
	public const string USER_MAPS_DIR = "joysticks";

	private const int XINPUT_PADS = 4;

	[SerializeField]
	private string _xboxMapPath = "JoystickMaps/XBox360";
	[SerializeField]
	private string _genericMapPath = "JoystickMaps/Generic";
	[SerializeField]
	private string _udpMapPath = "JoystickMaps/UDP";
	/// <summary>
	/// A Unity joystick whose name holds this is an Xbox pad, read through XInput when it is on.
	/// </summary>
	[SerializeField]
	private string _xboxTag = "xbox";

	private static CInputManager _inst;

	public static CInputManager Inst { get { return _inst; } }

	/// <summary>
	/// XInput pads, then Unity's joysticks in its order (null where Unity keeps an empty name), then
	/// one per connected phone.
	/// </summary>
	public static CJoystick[] joysticks;

	private int[] _xboxNums = new int[0];
	private CJoystickMap _xboxMap;
	private CJoystickMap _genericMap;
	private CJoystickMap _udpMap;

	// What the joysticks were built from, to notice a change.
	private bool _checkedXInput;
	private string _checkedSources;

	public bool useXInput
	{
		get { return CInputControl.useXInput; }
		set { CInputControl.useXInput = value; }
	}

	private void Awake()
	{
		if (_inst != null && _inst != this)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;
		DontDestroyOnLoad(gameObject);

		CXInput.Init();
		_xboxMap = Resources.Load<CJoystickMap>(_xboxMapPath);
		_genericMap = Resources.Load<CJoystickMap>(_genericMapPath);
		_udpMap = Resources.Load<CJoystickMap>(_udpMapPath);
		CheckJoysticks();
	}

	public void APIUpdate()
	{
		if (_checkedXInput != CInputControl.useXInput || _checkedSources != Sources())
		{
			CheckJoysticks();
		}

		CXInput.Update();
		if (CReceiver.Inst != null)
		{
			CReceiver.Inst.ApiUpdate();
		}

		for (int i = 0; i < joysticks.Length; i++)
		{
			if (joysticks[i] != null)
			{
				joysticks[i].UpdateState();
			}
		}
	}

	/// <summary>
	/// Rebuilds the joysticks from the pads connected now.
	/// </summary>
	public void CheckJoysticks()
	{
		_checkedXInput = CInputControl.useXInput;
		_checkedSources = Sources();

		List<CJoystick> list = new List<CJoystick>();
		List<int> xboxNums = new List<int>();

		if (_checkedXInput)
		{
			for (int i = 0; i < XINPUT_PADS; i++)
			{
				if (GamePad.GetState((PlayerIndex)i).IsConnected)
				{
					CXBox360 pad = new CXBox360();
					pad.SetPlayerIndex(i);
					pad.Setup("XInput " + (i + 1), -1, _xboxMap);
					list.Add(pad);
					xboxNums.Add(i);
				}
			}
		}

		string[] names = Input.GetJoystickNames();
		CJoystickMap[] userMaps = null;
		List<string[]> userTags = new List<string[]>();
		for (int i = 0; i < names.Length; i++)
		{
			CJoystick joystick = null;
			if (!string.IsNullOrEmpty(names[i]))
			{
				if (_checkedXInput && IsXBox(names[i]))
				{
					continue;
				}
				if (userMaps == null)
				{
					userMaps = LoadUserMaps(userTags);
				}
				joystick = new CJoystick();
				joystick.Setup(names[i], i, FindMap(names[i], userMaps, userTags));
			}
			list.Add(joystick);
			xboxNums.Add(-1);
		}

		if (CReceiver.Inst != null)
		{
			System.Net.IPEndPoint[] phones = CReceiver.Inst.GetConnectedControllers();
			for (int i = 0; i < phones.Length; i++)
			{
				if (phones[i] != null)
				{
					CUdpJoystick phone = new CUdpJoystick();
					phone.SetController(i);
					phone.Setup("Phone " + (i + 1), -1, _udpMap);
					list.Add(phone);
					xboxNums.Add(-1);
				}
			}
		}

		joysticks = list.ToArray();
		_xboxNums = xboxNums.ToArray();
	}

	/// <summary>
	/// Null when there is no pad at that number (the keyboard, -2, has none).
	/// </summary>
	public CJoystick GetJoystick(int aJoystick)
	{
		if (joysticks == null || aJoystick < 0 || aJoystick >= joysticks.Length)
		{
			return null;
		}
		return joysticks[aJoystick];
	}

	/// <summary>
	/// The XInput player index (0-3) of that joystick, or -1 when it is not an XInput pad.
	/// </summary>
	public int GetXBoxNum(int aJoystick)
	{
		return (aJoystick >= 0 && aJoystick < _xboxNums.Length) ? _xboxNums[aJoystick] : -1;
	}

	/// <summary>
	/// The joystick number of an XInput player index, or -1.
	/// </summary>
	public int GetXInputJoystick(int aXBoxNum)
	{
		return System.Array.IndexOf(_xboxNums, aXBoxNum);
	}

	public static string GetUserMapPath(string aMapName)
	{
		foreach (char c in Path.GetInvalidFileNameChars())
		{
			aMapName = aMapName.Replace(c, '_');
		}
		return Path.Combine(Application.persistentDataPath, USER_MAPS_DIR, aMapName + ".json");
	}

	private bool IsXBox(string aName)
	{
		return aName.ToLowerInvariant().Contains(_xboxTag);
	}

	/// <summary>
	/// Connected XInput pads, Unity's joystick names and connected phones, as one text.
	/// </summary>
	private static string Sources()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < XINPUT_PADS; i++)
		{
			sb.Append(GamePad.GetState((PlayerIndex)i).IsConnected ? '1' : '0');
		}
		sb.Append('|').Append(string.Join("|", Input.GetJoystickNames())).Append('|');
		if (CReceiver.Inst != null)
		{
			foreach (System.Net.IPEndPoint phone in CReceiver.Inst.GetConnectedControllers())
			{
				sb.Append(phone != null ? '1' : '0');
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// The maps saved by the input tool, each with the joystick-name parts it is for.
	/// </summary>
	private static CJoystickMap[] LoadUserMaps(List<string[]> aTags)
	{
		List<CJoystickMap> maps = new List<CJoystickMap>();
		string dir = Path.Combine(Application.persistentDataPath, USER_MAPS_DIR);
		if (Directory.Exists(dir))
		{
			foreach (string file in Directory.GetFiles(dir, "*.json"))
			{
				CJoystickMap map = ScriptableObject.CreateInstance<CJoystickMap>();
				SimpleJSON.JSONNode node = map.LoadJSON(file);
				if (node == null || !map.cached)
				{
					continue;
				}
				SimpleJSON.JSONArray tagArray = node[CJoystickMap.TAG_LIST].AsArray;
				string[] tags = new string[tagArray.Count];
				for (int i = 0; i < tags.Length; i++)
				{
					tags[i] = tagArray[i];
				}
				maps.Add(map);
				aTags.Add(tags);
			}
		}
		return maps.ToArray();
	}

	private CJoystickMap FindMap(string aName, CJoystickMap[] aUserMaps, List<string[]> aTags)
	{
		string name = aName.ToLowerInvariant();
		for (int i = 0; i < aUserMaps.Length; i++)
		{
			foreach (string tag in aTags[i])
			{
				if (!string.IsNullOrEmpty(tag) && name.Contains(tag.ToLowerInvariant()))
				{
					return aUserMaps[i];
				}
			}
		}
		return IsXBox(aName) ? _xboxMap : _genericMap;
	}
}
