/*
 * Draws a per-frame diagnostic screen for one joystick from CInputManager. It shows held mapped
 * buttons in green, mapped axis values, and, for every CJoystick.Axis value, whether the
 * joystick's map treats it as an axis or binds a key to it. A top row holds a controller popup,
 * buttons that hand the screen to a sibling CInputConfigMenu or CRawInputTester, and an XInput
 * toggle. Awake caches those siblings; a missing one just hides its button.
 */
using UnityEngine;

using GartaLio;
using GartaLio.ObmeLio;

public class CInputTester : MonoBehaviour {
	#region Internal Variables

	/// <summary>
	/// Rough pixel width per character for sizing top-row buttons, e.g. "Configuration" is 13
	/// letters times 15, giving 195 px.
	/// </summary>
	[SerializeField] private int _letterSize = 15;
	[SerializeField] private int _spacing = 5;

	// Scroll vectors
	Vector2 _scrollPos1 = Vector2.zero;
	Vector2 _scrollPos2 = Vector2.zero;
	#endregion

	// Parameters
	#region InspectorVars
	[SerializeField] private int _joystickNum;
	[SerializeField] private GUISkin _skin;
	[SerializeField] private int _lineHeight;
	#endregion

	// Other testers
	CRawInputTester _rawInputTester;
	CInputConfigMenu _configMenu;

	// Controller selection
	bool _joySelState;

	void Awake() {
		_rawInputTester = GetComponent<CRawInputTester>();
		_configMenu = GetComponent<CInputConfigMenu>();
	}

	void OnGUI() {
		if (_skin != null) {
			GUI.skin = _skin;
		}

		// Setup content boxes
		Rect rectHeader = new Rect(30, 5, Screen.width, _lineHeight);
		// The selector row takes the header's first line, so the header moves down one line before
		// anything is drawn under it.
		Rect selector = new Rect(rectHeader.x + 5, rectHeader.y, 20, _lineHeight);
		rectHeader.y += rectHeader.height;
		// Remembers the first row below the selector so the third column can restart at that
		// height.
		float lineY = rectHeader.y;

		// Get current controller
		CJoystick joystick = CInputManager.Inst.GetJoystick(_joystickNum);
		if (joystick != null){
			// Show current joystick
			GUI.Label(rectHeader, (_joystickNum + 1) + ": " + joystick.name + ": " + joystick.mapName);
			rectHeader.y += _lineHeight;

			// Setup content
			rectHeader.width = 450;
			CJoystick.Axis[] buttonsList = joystick.GetButtonsList();
			CJoystick.Axis[] axisList = joystick.GetAxisList();
			rectHeader.height = Screen.height - rectHeader.y;

			// Display controller states
			_scrollPos1 = GUI.BeginScrollView(rectHeader, _scrollPos1, new Rect(0, 0, rectHeader.width - 25, Mathf.Max(buttonsList.Length, axisList.Length) * _lineHeight));
			// Inside a scroll view, positions are relative to its content rect, so drawing
			// restarts at the origin.
			rectHeader.x = 0;
			rectHeader.y = 0;

			// Show buttons
			for (int i = 0; i < buttonsList.Length; i++){
				CJoystick.Axis axis = buttonsList[i];
				GUIContent msg = new GUIContent();
				msg.text = string.Empty;

				bool down = joystick.GetButton(axis);
				// Button is down
				if (down) {
					msg.text += "<color=#00ff00ff>";
				}
				msg.text += joystick.GetAxisHumanName(axis);
				if (down) {
					msg.text += "</color>";
				}

				Sprite sprite = joystick.GetSprite(axis);
				if (sprite != null) {
					msg.image = sprite.texture;
				}
				GUI.Label(rectHeader, msg);

				rectHeader.y += _lineHeight;
			}

			// Show axis
			rectHeader.y = 0;
			// Axes share the same scroll view as the buttons, placed in a second column 250 px to
			// the right.
			rectHeader.x = 250;
			for (int i = 0; i < axisList.Length; i++){
				// The step comes before drawing, so the first axis sits one line lower than the
				// first button.
				rectHeader.y += _lineHeight;
				CJoystick.Axis axis = axisList[i];
				GUI.Label(rectHeader, joystick.GetAxisHumanName(axis) + ": " + joystick.GetAxis(axis).ToString());

			}
			GUI.EndScrollView();

			// Show buttons as axis
			CJoystick.Axis[] axisValues = CEnumUtils.GetValues<CJoystick.Axis>();
			rectHeader.y = lineY;
			rectHeader.x = 510;
			rectHeader.width = 300;
			GUI.Label(rectHeader, "NAME: IS AXIS - IS BUTTON");
			rectHeader.y += _lineHeight;
			// This column covers every Axis enum value, not just the joystick's lists, so its
			// content height is the enum count times the line height.
			_scrollPos2 = GUI.BeginScrollView(rectHeader, _scrollPos2, new Rect(0, 0, rectHeader.width - 25, _lineHeight * axisValues.Length));
			rectHeader.x = 0;
			rectHeader.y = 0;
			rectHeader.height = _lineHeight;
			for (int i = 0; i < axisValues.Length; i++){
				CJoystick.Axis axis = axisValues[i];
				// "Is axis" means the map returns a positive value for it; "is button" means a key
				// code other than None is bound.
				bool axisValue = joystick.GetMap().GetAxis(axis) > 0;
				bool buttonValue = (joystick.GetButtonKey(axis) != KeyCode.None);
				GUI.Label(rectHeader, joystick.GetAxisHumanName(axis) + ": " + axisValue + " - " + buttonValue);
				rectHeader.y += _lineHeight;
			}
			GUI.EndScrollView();

			//Choose your target controller
			GUIContent[] contents = new GUIContent[CInputManager.joysticks.Length];
			for (int i = 0; i < contents.Length; i++) {
				GUIContent content = new GUIContent();
				CJoystick curJoy = CInputManager.joysticks[i];
				if (curJoy != null) {
					content.text = curJoy.mapName;
					Sprite sprite = curJoy.GetControllerSprite();
					if (sprite != null) {
						content.image = sprite.texture;
					}
				} else {
					content.text = "NULL";

				}
				contents[i] = content;
			}
			// The popup is sized from the selected entry's text, which needs _joystickNum to be a
			// valid index into CInputManager.joysticks.
			selector.width = contents[_joystickNum].text.Length * _letterSize;
			// _joySelState is passed by ref so the popup's own state carries over between OnGUI
			// calls.
			_joystickNum = CGUI.Popup(selector, _joystickNum, ref _joySelState, contents);
			selector.x += selector.width + _spacing;

			//Option to enable Game config screen
			string label = string.Empty;
			if (_configMenu != null) {
				label = "Configuration";
				selector.width = label.Length * _letterSize;
				if (GUI.Button(selector, label)){
					// Enabling the other screen and disabling this one leaves a single component
					// drawing, since Unity skips OnGUI on disabled behaviours.
					_configMenu.enabled = true;
					enabled = false;
				}
				selector.x += selector.width + 5;
			}

			//Option to enable raw input screen
			if (_rawInputTester != null) {
				label = "Unity Input";
				selector.width = label.Length * _letterSize;
				if (GUI.Button(selector, label)){
					_rawInputTester.enabled = true;
					enabled = false;
				}
				selector.x += selector.width + 5;
			}

			// Toggle XInput
			selector.width = 200;
			// The label follows the current static flag in CInputControl, and a click flips that
			// shared flag.
			if (GUI.Button(selector, ((CInputControl.useXInput) ? "Disable" : "Enable") + " XInput")) {
				CInputControl.useXInput = !CInputControl.useXInput;
			}
			selector.x += selector.width + 5;
		} else {
			// Without a joystick, neither the selector nor the screen-switch buttons are drawn.
			GUI.Label(rectHeader, "No joystick");
		}
	}
}
