/*
 * Scene-level menu manager for the main menu scene, kept as a single instance. Awake registers the
 * panels, and Start opens whichever menu CGlobalValues asked for, then resets that request to
 * MAIN. Update drives the active menu each frame, and public methods switch panels or load the
 * character select with arcade mode on or off.
 */
using UnityEngine;
using GartaLio.ObmeLio;

public class CMainUiManager : CGameMenuManager {

	public enum Menu { MAIN, CHARACTER_SELECT, OPTIONS, STAGE_SELECT, MODE_SELECT, TEAM_SELECT }

	#region SERIALIZED
	public CMenu _mainMenuPanel;
	public COptionsMenu _optionsPanel;
	public CMenu _creditsPanel;
	public CUdpControllerMenu _udpControllerMenu;
	public CColorsMenu _colorsMenu;
	#endregion
	#region STORED
	private static CMainUiManager _inst;
	#endregion
	#region EVENTS

	public static CMainUiManager Inst { get { return _inst; } }

	protected void Awake() {
		if (_inst != null && _inst != this) {
			Destroy(gameObject);
		} else {
			_inst = this;
			SetMenues(_mainMenuPanel, _optionsPanel, _creditsPanel, _colorsMenu, _udpControllerMenu);
		}
	}

	protected override void Start() {
		base.Start();

		APIInit();
		CInputModule.Inst.SetCanvasCamera(Camera.main);

		// The requested menu is consumed here. Resetting it to MAIN afterwards means a later load
		// opens the default menu unless another request is made.
		Menu goTo = CGlobalValues.Inst.GetMenu();
		switch (goTo) {
            case Menu.MAIN: break;
			case Menu.CHARACTER_SELECT:
				GoToCharacterSelect();
				break;
			case Menu.MODE_SELECT:
				// A MODE_SELECT request lands on the main menu panel.
				GoToMainMenu();
				break;
			case Menu.OPTIONS:
				ShowMenu(_optionsPanel);
				break;
		}
		CGlobalValues.Inst.SetMenu(Menu.MAIN);
		CTimeKeeper.pause = false;

		// Music starts one frame later, after the rest of the scene has started.
		StartCoroutine(CGame.ExecuteNextFrame(()=> {
			CGlobalValues.PlayMenuMusic(CGlobalValues.MenuMusic);
		}));

		// Reshows the active panel once the scene is reported as loaded.
		if (CGlobalValues.SceneLoaded() && GetActiveMenu()) {
			GetActiveMenu().Show();
		}
		CInputModule.Inst.UnsetSingleController();
		CGlobalValues.Inst.RemoveRemainingStages();
	}
	#endregion

	void Update() {
		APIUpdate();
	}

	#region API
	public void GoToMainMenu() {
		ShowMenu(_mainMenuPanel);
	}

	public void GoToCharacterSelect() {
		CGlobalValues.ArcadeModeOn = false;
		CGlobalValues.Inst.LoadMenu(Menu.CHARACTER_SELECT);
	}

	public void GoToArcade() {
		CGlobalValues.ArcadeModeOn = true;
		CGlobalValues.Inst.LoadMenu(Menu.CHARACTER_SELECT);
	}

	public void Exit() {
		Application.Quit();
	}

	public bool BackPressed() {
		return CGlobalValues.Inst.BackPressed();
	}

	public bool PlayerPressedBack() {
		return CGlobalValues.Inst.PlayerPressed(CGlobalValues.BackButton, CGlobalValues.BackKey);
	}

	public CJoystick.Axis[] GetBackButtons() {
		return CGlobalValues.BackButton;
	}

	public KeyCode[] GetBackKeys() {
		return CGlobalValues.BackKey;
	}
	#endregion

}
