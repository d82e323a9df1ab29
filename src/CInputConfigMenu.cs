using System.Collections.Generic;
using UnityEngine;

using GartaLio;
using GartaLio.ObmeLio;

/// <summary>
/// Configuration screen of the input tool: choose one of Unity's joysticks, give each input of the
/// game a button or an axis of it by pressing that button or pushing that axis, then save the map as
/// JSON (with the joystick's name as its tag, so the input manager uses it for that pad) or load the
/// saved one back.
/// </summary>
public class CInputConfigMenu : MonoBehaviour
{
	private const float LINE_HEIGHT = 20f;
	/// <summary>
	/// How far an axis must be pushed to be taken.
	/// </summary>
	private const float AXIS_THRESHOLD = 0.5f;

	[SerializeField] private int _joystickNum;

	// Other testers
	CInputTester _inputTester;
	CRawInputTester _rawInputTester;

	// The map being edited, a copy of the chosen joystick's
	CJoystickMap _map;
	CJoystick _mapJoystick;
	// The input waiting for a press, or -1
	int _waiting = -1;
	string _status = string.Empty;

	void Awake()
	{
		_inputTester = GetComponent<CInputTester>();
		_rawInputTester = GetComponent<CRawInputTester>();
	}

	void Update()
	{
		CJoystick joystick = CInputManager.Inst.GetJoystick(_joystickNum);
		if (_waiting < 0 || joystick == null || joystick != _mapJoystick || joystick.unityIndex < 0)
		{
			return;
		}

		int unity = joystick.unityIndex;
		CJoystick.Axis input = (CJoystick.Axis)_waiting;
		for (int i = 0; i < CJoystick.UNITY_BUTTONS; i++)
		{
			if (Input.GetKeyDown(CJoystick.JOYSTICK_BUTTONS[unity][i]))
			{
				Assign(input, i, -1, 1);
				return;
			}
		}
		for (int i = 0; i < CJoystick.UNITY_AXES; i++)
		{
			float value = Input.GetAxis(CJoystick.JOYSTICK_AXES[unity][i]);
			if (Mathf.Abs(value) >= AXIS_THRESHOLD)
			{
				// The side pushed reads positive from now on.
				Assign(input, -1, i, Mathf.Sign(value));
				return;
			}
		}
	}

	/// <summary>
	/// An input is either a button or an axis: the other assignment is dropped.
	/// </summary>
	void Assign(CJoystick.Axis aInput, int aButton, int aAxis, float aMultiplier)
	{
		_map.buttonList = Replace(_map.buttonList, aInput, aButton);
		_map.axisList = Replace(_map.axisList, aInput, aAxis);

		List<CJoystickMap.AxisMultiplier> multipliers = new List<CJoystickMap.AxisMultiplier>(_map.axisMultiplierList ?? new CJoystickMap.AxisMultiplier[0]);
		multipliers.RemoveAll(m => m.axis == aInput);
		if (aAxis >= 0 && aMultiplier != 1)
		{
			multipliers.Add(new CJoystickMap.AxisMultiplier { axis = aInput, multiplier = aMultiplier });
		}
		_map.axisMultiplierList = multipliers.ToArray();

		_map.SetChanged();
		_map.CacheData();
		_waiting = -1;
		_status = aInput + (aButton >= 0 ? " is button " + aButton : " is axis " + aAxis);
	}

	static CJoystickMap.AxisAssign[] Replace(CJoystickMap.AxisAssign[] aList, CJoystick.Axis aInput, int aValue)
	{
		List<CJoystickMap.AxisAssign> list = new List<CJoystickMap.AxisAssign>(aList ?? new CJoystickMap.AxisAssign[0]);
		list.RemoveAll(a => a.axis == aInput);
		if (aValue >= 0)
		{
			list.Add(new CJoystickMap.AxisAssign { axis = aInput, button = aValue });
		}
		return list.ToArray();
	}

	/// <summary>
	/// Starts editing a copy of the joystick's map, named after the joystick.
	/// </summary>
	void Edit(CJoystick aJoystick)
	{
		CJoystickMap source = aJoystick.GetMap();
		_map = ScriptableObject.CreateInstance<CJoystickMap>();
		_map.mapName = aJoystick.name;
		_map.buttonList = Copy(source.buttonList);
		_map.axisList = Copy(source.axisList);
		_map.axisMultiplierList = source.axisMultiplierList != null ? (CJoystickMap.AxisMultiplier[])source.axisMultiplierList.Clone() : null;
		_map.namesList = source.namesList;
		_map.spritesList = source.spritesList;
		_map.sprite = source.sprite;
		_map.CacheData();
		_mapJoystick = aJoystick;
		_waiting = -1;
	}

	static CJoystickMap.AxisAssign[] Copy(CJoystickMap.AxisAssign[] aList)
	{
		if (aList == null)
		{
			return null;
		}
		CJoystickMap.AxisAssign[] copy = new CJoystickMap.AxisAssign[aList.Length];
		for (int i = 0; i < aList.Length; i++)
		{
			copy[i] = new CJoystickMap.AxisAssign { axis = aList[i].axis, button = aList[i].button };
		}
		return copy;
	}

	void OnGUI()
	{
		Rect rect = new Rect(30, 5, 120, LINE_HEIGHT);

		if (_inputTester != null && GUI.Button(rect, "ObmeLio"))
		{
			_inputTester.enabled = true;
			enabled = false;
		}
		rect.x += rect.width + 5;
		if (_rawInputTester != null && GUI.Button(rect, "Unity Input"))
		{
			_rawInputTester.enabled = true;
			enabled = false;
		}

		// Only Unity's joysticks take a map: XInput pads and phones have a fixed layout.
		rect.x = 30;
		rect.y += LINE_HEIGHT + 5;
		CJoystick[] joysticks = CInputManager.joysticks;
		for (int i = 0; joysticks != null && i < joysticks.Length; i++)
		{
			if (joysticks[i] != null && joysticks[i].unityIndex >= 0 && GUI.Button(rect, "Pad " + (i + 1)))
			{
				_joystickNum = i;
			}
			rect.x += rect.width + 5;
		}

		rect.x = 30;
		rect.y += LINE_HEIGHT + 5;
		CJoystick joystick = CInputManager.Inst.GetJoystick(_joystickNum);
		if (joystick == null || joystick.unityIndex < 0)
		{
			GUI.Label(rect, "No joystick to configure");
			return;
		}
		if (joystick != _mapJoystick)
		{
			Edit(joystick);
		}

		string path = CInputManager.GetUserMapPath(_map.mapName);
		GUI.Label(new Rect(rect.x, rect.y, 400, LINE_HEIGHT), (_joystickNum + 1) + ": " + joystick.name);
		rect.y += LINE_HEIGHT;
		if (GUI.Button(rect, "Save"))
		{
			_map.SaveAsJSON(path, new string[] { joystick.name });
			_status = "Saved " + path;
			CInputManager.Inst.CheckJoysticks();
		}
		rect.x += rect.width + 5;
		if (GUI.Button(rect, "Load"))
		{
			// LoadJSON leaves the map as it was when there is no saved map.
			_status = (_map.LoadJSON(path) != null ? "Loaded " : "Nothing saved at ") + path;
		}
		rect.x = 30;
		rect.y += LINE_HEIGHT;

		if (_waiting >= 0)
		{
			GUI.Label(new Rect(rect.x, rect.y, 600, LINE_HEIGHT), "Press a button or push an axis (right or up) for " + (CJoystick.Axis)_waiting);
		}
		else if (_status != string.Empty)
		{
			GUI.Label(new Rect(rect.x, rect.y, 600, LINE_HEIGHT), _status);
		}
		rect.y += LINE_HEIGHT;

		CJoystick.Axis[] inputs = CEnumUtils.GetValues<CJoystick.Axis>();
		for (int i = 0; i < inputs.Length; i++)
		{
			CJoystick.Axis input = inputs[i];
			int button = _map.GetButton(input);
			int axis = _map.GetAxis(input);
			string value = button >= 0 ? "button " + button : axis >= 0 ? "axis " + axis + " x" + _map.GetAxisMultiplier(input) : "-";
			GUI.Label(new Rect(rect.x, rect.y, 250, LINE_HEIGHT), _map.GetName(input) + ": " + value);
			if (GUI.Button(new Rect(rect.x + 260, rect.y, 120, LINE_HEIGHT), "Set " + input))
			{
				_waiting = (int)input;
			}
			rect.y += LINE_HEIGHT;
		}
	}
}
