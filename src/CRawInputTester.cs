/*
 * Shows Unity's raw Input state for one joystick chosen from Input.GetJoystickNames. Numbered
 * buttons pick the joystick, and further buttons hand over to sibling screens. A scroll view then
 * lists every Unity button and axis for it in columns that wrap near the bottom. Key codes and
 * axis names come from CJoystick tables indexed by joystick number.
 */
using UnityEngine;

using GartaLio.ObmeLio;

public class CRawInputTester : MonoBehaviour {
	private const float LINE_HEIGHT = 20f;
	private const float LINE_WIDTH = 150f;

	// Parameters
	[SerializeField] private int _joystickNum;

	// Other testers
	CInputTester _inputTester;
	CInputConfigMenu _configMenu;

	// Scroll vectors
	Vector2 _scrollPos = Vector2.zero;

	void Awake() {
		_inputTester = GetComponent<CInputTester>();
		_configMenu = GetComponent<CInputConfigMenu>();
	}

	void OnGUI() {
		string[] names = Input.GetJoystickNames();

		// Clamped every frame because the name list can change size. With no names the index ends
		// at -1, and the empty check below returns before it is used.
		if (_joystickNum < 0) {
			_joystickNum = 0;
		}
		else if (_joystickNum >= names.Length) {
			_joystickNum = names.Length - 1;
		}

		// Setup content boxes
		Rect rectHeader = new Rect(30, 5, Screen.width, 30);
		Rect rectButton = new Rect(rectHeader.x + 5, rectHeader.y, LINE_HEIGHT, LINE_HEIGHT);

		// Show joystick selectors
		for (int i = 0; i < names.Length; i++){
			if (GUI.Button(rectButton, (i + 1).ToString())) {
				_joystickNum = i;
			}

			rectButton.x += rectButton.width + 5;
		}

		//Option to enable Game config screen
		if (_configMenu != null) {
			rectButton.width = 120;
			if (GUI.Button(rectButton, "Configuration")){
				_configMenu.enabled = true;
				enabled = false;
			}
			rectButton.x += rectButton.width + 5;
		}

		//Option to enable input tester screen
		if (_inputTester != null) {
			rectButton.width = 80;
			if (GUI.Button(rectButton, "ObmeLio")){
				_inputTester.enabled = true;
				enabled = false;
			}
			rectButton.x += rectButton.width + 5;
		}

		// Show current joystick
		rectHeader.y += rectHeader.height;
		if (names.Length == 0) {
			GUI.Label(rectHeader, "No joystick");
			return;
		}
		GUI.Label(rectHeader, (_joystickNum + 1) + ": " + names[_joystickNum]);
		rectHeader.y += LINE_HEIGHT;

		// Setup content
		rectHeader.width = Screen.width - 125;
		rectHeader.height = Screen.height - 45 - LINE_HEIGHT; // Bottom margin
		float viewHeight = rectHeader.height;

		// For example, a viewHeight of 200 gives ceil(2) × 150 = 300 and ceil(2.8) × 150 = 450,
		// for a content width of 750.
		float width1 = Mathf.Ceil(400 / viewHeight) * LINE_WIDTH;
		float width2 = Mathf.Ceil(560 / viewHeight) * LINE_WIDTH;

		// Display Buttons
		using (var scrollView = new GUI.ScrollViewScope(rectHeader, _scrollPos, new Rect(0, 0, width1 + width2, rectHeader.height - 25))) {
			// The scope returns the dragged position, and storing it keeps scrolling across
			// frames.
			_scrollPos = scrollView.scrollPosition;
			rectHeader.x = 0;
			rectHeader.y = 0;

			// Show buttons
			for (int i = 0; i < CJoystick.UNITY_BUTTONS; i++){
				// JOYSTICK_BUTTONS is indexed by joystick and then by button, giving the KeyCode
				// to poll.
				GUI.Label(rectHeader, "Button " + i + ": " + Input.GetKey((CJoystick.JOYSTICK_BUTTONS[_joystickNum][i])));

				rectHeader.y += LINE_HEIGHT;
				// Wraps to the next column once the next row would fall within a line plus 25 px
				// of the bottom. With viewHeight 400, rows 0 through 340 are drawn, giving 18 per
				// column.
				if (rectHeader.y >= viewHeight - LINE_HEIGHT - 25) {
					rectHeader.y = 0;
					rectHeader.x += LINE_WIDTH;
				}
			}

			// Show axis
			rectHeader.y = 0;
			rectHeader.x += LINE_WIDTH;
			for (int i = 0; i < CJoystick.UNITY_AXES; i++){
				// The table entry's text is used as the axis name, so it must match an axis
				// defined in Unity's Input Manager.
				GUI.Label(rectHeader, "Axis " + i + ": " + Input.GetAxis(CJoystick.JOYSTICK_AXES[_joystickNum][i].ToString()));

				rectHeader.y += LINE_HEIGHT;
				if (rectHeader.y >= viewHeight - LINE_HEIGHT - 25) {
					rectHeader.y = 0;
					rectHeader.x += LINE_WIDTH;
				}
			}
		}
	}
}
