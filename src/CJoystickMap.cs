/*
 * Holds one controller layout as inspector-editable lists that pair each CJoystick.Axis with a
 * button number, an axis number, a multiplier, a display name or a sprite. CacheData turns those
 * lists into lookup arrays indexed by the enum's integer value, and every Get method and PrintMap
 * reads those arrays, so CacheData must run first. LoadJSON replaces the lists from a file and
 * then calls CacheData itself. SetChanged only lowers the cached flag and does not rebuild
 * anything. SaveAsJSON writes the button, axis, multiplier and name lists, plus an optional tag
 * list, in the layout LoadJSON reads back.
 */
using UnityEngine;
using SimpleJSON;
using GartaLio;
using GartaLio.ObmeLio;
using System.Collections.Generic;

public class CJoystickMap : ScriptableObject {

	#region TYPE_DEFINITION

	/// <summary>
	/// Used by both buttonList and axisList; in axisList the button field holds the axis number,
	/// which SaveAsJSON and LoadJSON store under the axis key.
	/// </summary>
	[System.Serializable]
	public class AxisAssign {
		public CJoystick.Axis axis;
		public int button;
	}

	[System.Serializable]
	public class AxisMultiplier {
		public CJoystick.Axis axis;
		public float multiplier;
	}

	[System.Serializable]
	public class AxisName {
		public CJoystick.Axis axis;
		public string name;
	}

	//icons
	[System.Serializable]
	public class AxisSprite {
		public CJoystick.Axis axis;
		public Sprite sprite;
	}

	#endregion

	public string mapName;

	public bool cached{get{return _cached;}}

	/// <summary>
	/// True once CacheData has filled every array; SetChanged makes it false again but leaves the
	/// arrays as they were.
	/// </summary>
	private bool _cached = false;
	private int[] _buttonsMap;
	private int[] _axesMap;
	private float[] _axesMultipliers;
	private string[] _names;
	private Sprite[] _axisSprites;

	/// <summary>
	/// Keys whose button (or axis) number is zero or more, in enum order; both are built by
	/// CacheData.
	/// </summary>
	private CJoystick.Axis[] _buttonList;
	private CJoystick.Axis[] _axisList;

	#region XML_TAGS
	
	private const string NAME         = "name";
	public const string TAG_LIST      = "tag_list";
	private const string BUTTONS      = "buttons";
	private const string AXES         = "axes";
	private const string AXIS_MULTIPLIERS = "axis_multipliers";
	private const string NAMES        = "names";

	private const string INPUT        = "input";
	private const string BUTTON       = "button";
	private const string AXIS         = "axis";
	private const string MULTIPLIER   = "multiplier";

	#endregion

	#region INSPECTOR_DATA

	//axis
	public AxisAssign[] buttonList; //fill it with the [Button & pressed] information in the array
	public AxisAssign[] axisList;
	public AxisMultiplier[] axisMultiplierList;
	public AxisName[] namesList;
	public AxisSprite[] spritesList;

	//default icon
	public Sprite sprite;

	#endregion

	public void CacheData(){
		// Each array is sized to the number of Axis values and indexed by (int)key, so this relies
		// on the enum values running from 0 to Length-1 without gaps.
		CJoystick.Axis[] values = CEnumUtils.GetValues<CJoystick.Axis>();
		_buttonsMap = new int[values.Length];
		_axesMap = new int[values.Length];
		_axesMultipliers = new float[values.Length];
		_names = new string[values.Length];
		_axisSprites = new Sprite[values.Length];

		List<CJoystick.Axis> buttons = new List<CJoystick.Axis>();
		List<CJoystick.Axis> axis = new List<CJoystick.Axis>();

		for(int i=0;i<values.Length;i++){
			CJoystick.Axis key = values[i];
			int index = (int)key;
			// A key missing from buttonList gets -1, which also keeps it out of _buttonList; for
			// example, with only {A, 3} listed, _buttonsMap[(int)A] is 3 and every other entry is
			// -1. A value of 0 counts as assigned.
			int buttonValue = GetValue(buttonList, key);
			_buttonsMap[index] = buttonValue;
			int axisValue = GetValue(axisList, key);
			_axesMap[index] = axisValue;
			_axesMultipliers[index] = GetValue(axisMultiplierList, key);
			_names[index] = GetValue(namesList,key);
			_axisSprites[index] = GetValue(spritesList, key);

			if(buttonValue>=0) buttons.Add(key);
			if(axisValue>=0) axis.Add(key);
		}

		_buttonList = buttons.ToArray();
		_axisList = axis.ToArray();
		// Set last, so cached turns true only after every array is filled.
		_cached = true;
	}

	/// <summary>
	/// The first entry matching aKey wins, so later duplicates are ignored; a null list or no match
	/// gives -1, meaning unassigned.
	/// </summary>
	public static int GetValue(AxisAssign[] aList, CJoystick.Axis aKey){
		if(aList != null){
			for(int i=0; i<aList.Length; i++){
				AxisAssign assign = aList[i];
				if(assign.axis == aKey)
					return assign.button;
			}
		}
		return -1;
	}

	/// <summary>
	/// Defaults to 1, the neutral factor, when the list is null or lacks aKey.
	/// </summary>
	public static float GetValue(AxisMultiplier[] aList, CJoystick.Axis aKey){
		if(aList != null){
			for(int i=0; i<aList.Length; i++){
				AxisMultiplier assign = aList[i];
				if(assign.axis == aKey)
					return assign.multiplier;
			}
		}
		return 1f;
	}
	/// <summary>
	/// Falls back to the enum member's own ToString() text when no name is listed.
	/// </summary>
	public static string GetValue(AxisName[] aList, CJoystick.Axis aKey){
		if(aList != null){
			for(int i=0; i<aList.Length; i++){
				AxisName assign = aList[i];
				if(assign.axis == aKey)
					return assign.name;
			}
		}
		return aKey.ToString();
	}

	public static Sprite GetValue(AxisSprite[] aList, CJoystick.Axis aKey){
		if(aList != null){
			for(int i=0; i<aList.Length; i++){
				AxisSprite assign = aList[i];
				if(assign.axis == aKey)
					return assign.sprite;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the cached array itself, which is null before CacheData runs.
	/// </summary>
	public CJoystick.Axis[] GetAxisList () {
		return _axisList;
	}

	public CJoystick.Axis[] GetButtonList () {
		return _buttonList;
	}

	/// <summary>
	/// Throws if CacheData has not run, since the array is still null; an unassigned key gives -1.
	/// </summary>
	public int GetButton(CJoystick.Axis aButton){return _buttonsMap[(int)aButton];}

	public int GetAxis(CJoystick.Axis aAxis){return _axesMap[(int)aAxis];}

	public float GetAxisMultiplier(CJoystick.Axis aAxis){return _axesMultipliers[(int)aAxis];}

	public string GetName(CJoystick.Axis aAxis){return _names[(int)aAxis];}

	public Sprite GetSprite(CJoystick.Axis aAxis){return _axisSprites[(int)aAxis];}

	public void PrintMap(){
		Debug.Log(mapName);
		Debug.Log("    Axes:");
		// Casts each array index back to Axis, so it logs one line per enum value, with unassigned
		// ones showing -1.
		for(int i = 0; i < _axesMap.Length; i++){
			Debug.Log("    " + ((CJoystick.Axis)i) + ": " + _axesMap[i]);
		}
		Debug.Log("    Buttons:");
		for(int i = 0; i < _buttonsMap.Length; i++){
			Debug.Log("    " + ((CJoystick.Axis)i) + ": " + _buttonsMap[i]);
		}
	}
	
	/// <summary>
	/// Does not rebuild; lookups keep returning the old arrays until CacheData is called again.
	/// </summary>
	public void SetChanged () { // comand to executate if any button or axis has changed
		_cached = false;
	}

	public void SaveAsJSON(string aPath, string[] aNames = null){
		// Every section key is written even when its list is empty, so a saved file always carries
		// all five arrays.
		JSONNode node = JSON.Parse("{}");
		node[NAME] = mapName;
		node[TAG_LIST] = new JSONArray();
		
		node[BUTTONS] = new JSONArray();
		node[AXES] = new JSONArray();
		node[AXIS_MULTIPLIERS] = new JSONArray();
		node[NAMES] = new JSONArray();

		//TAG_LIST
		if(aNames != null && aNames.Length > 0){
			JSONNode list = node[TAG_LIST];
			for(int i = 0; i < aNames.Length; ++i)
				list[i] = aNames[i];
		}

		//BUTTONS
		if(buttonList != null && buttonList.Length > 0){
			JSONNode list = node[BUTTONS];
			for(int i = 0; i < buttonList.Length; ++i){
				AxisAssign assign = buttonList[i];
				// Axes are stored by enum member name, and LoadJSON parses them back by name.
				list[i][INPUT]  = assign.axis.ToString();
				list[i][BUTTON].AsInt = assign.button;
			}
		}
		//AXIS
		if(axisList != null && axisList.Length > 0){
			JSONNode list = node[AXES];
			for(int i = 0; i < axisList.Length; ++i){
				AxisAssign assign = axisList[i];
				list[i][INPUT] = assign.axis.ToString();
				list[i][AXIS].AsInt = assign.button;
			}
		}
		//Multipliers
		if(axisMultiplierList != null && axisMultiplierList.Length > 0){
			JSONNode list = node[AXIS_MULTIPLIERS];
			for(int i = 0; i < axisMultiplierList.Length; ++i){
				AxisMultiplier multiplier = axisMultiplierList[i];
				list[i][INPUT]         = multiplier.axis.ToString();
				list[i][MULTIPLIER].AsFloat = multiplier.multiplier;
			}
		}

		//NAMES
		if(namesList != null && namesList.Length > 0){
			JSONNode list = node[NAMES];
			for(int i = 0; i < namesList.Length; ++i){
				AxisName name = namesList[i];
				list[i][INPUT] = name.axis.ToString();
				list[i][NAME] = name.name;
			}
		}

		CTxtManager.Write(aPath, CPrettyJSON.FormatJson(node.ToString()));
	}

	public JSONNode LoadJSON(string aPath){
		// A null node skips all parsing and is returned as it is.
		JSONNode node = CJSonReader.Load(aPath);

		if(node != null){
			string name              = node[NAME];
			JSONArray buttonArray    = node[BUTTONS].AsArray;
			JSONArray axisArray      = node[AXES].AsArray;
			JSONArray multiplierArray = node[AXIS_MULTIPLIERS].AsArray;
			JSONArray nameArray      = node[NAMES].AsArray;

			//buttons
			List<AxisAssign> buttonList = new List<AxisAssign>();
			for(int i = 0; i < buttonArray.Count; i++){
				AxisAssign assign = new AxisAssign();
				JSONNode entry    = buttonArray[i];
				// Entries whose input string is not an Axis member name are dropped; the number is
				// read only for entries that parse.
				if(CEnumUtils.TryParse(entry[INPUT], out assign.axis)){
					assign.button = entry[BUTTON].AsInt;
					buttonList.Add(assign);
				}
			}
			
			//axis
			List<AxisAssign> axisList = new List<AxisAssign>();
			for(int i = 0; i < axisArray.Count; i++){
				AxisAssign assign = new AxisAssign();
				JSONNode entry    = axisArray[i];
				
				if(CEnumUtils.TryParse(entry[INPUT], out assign.axis)){
					assign.button = entry[AXIS].AsInt;
					axisList.Add(assign);
				}
			}

			//axis multipliers
			List<AxisMultiplier> multiplierList = new List<AxisMultiplier>();
			for(int i = 0; i < multiplierArray.Count; i++){
				AxisMultiplier assign = new AxisMultiplier();
				JSONNode entry    = multiplierArray[i];
				
				if(CEnumUtils.TryParse(entry[INPUT], out assign.axis)){
					assign.multiplier = entry[MULTIPLIER].AsFloat;
					multiplierList.Add(assign);
				}
			}

			//axis names
			List<AxisName> namesList = new List<AxisName>();
			for(int i = 0; i < nameArray.Count; i++){
				AxisName assign = new AxisName();
				JSONNode entry    = nameArray[i];
				
				if(CEnumUtils.TryParse(entry[INPUT], out assign.axis)){
					assign.name = entry[NAME];
					namesList.Add(assign);
				}
			}

			// Nothing on the object changes unless the file has a name; a file without one still
			// reaches the caller but leaves the old lists and cache in place.
			if(name != null){
				mapName       = name;
				this.axisList = axisList.ToArray();
				this.buttonList = buttonList.ToArray();
				this.axisMultiplierList = multiplierList.ToArray();
				this.namesList = namesList.ToArray();
				CacheData();
			}
		}

		// Returning the node leaves sections not handled here, such as the tag list, readable by
		// the caller.
		return node;
	}

}
