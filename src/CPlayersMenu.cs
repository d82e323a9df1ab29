/*
 * Scene manager for the player and character select menus. It plays the character select music
 * and, if stage select was requested, opens that menu.
 */
using UnityEngine;

public class CPlayersMenu : CGameMenuManager {

	#region INSPECTOR
	[SerializeField]
	private int _stageSelect;
	#endregion

	#region EVENTS
	protected override void Start() {
		base.Start();
		CGlobalValues.PlayMenuMusic(CGlobalValues.CharacterSelectMusic);
		CGlobalValues.SceneLoaded();
	}

	public override void Enable() {
		if(CGlobalValues.Inst.GetMenu() == CMainUiManager.Menu.STAGE_SELECT) {
			// Opens the stage select menu at its configured index, with true as the second
			// argument.
			ShowMenu(_stageSelect, true);
		} else
			base.Enable();
		CGlobalValues.PlayMenuMusic(CGlobalValues.CharacterSelectMusic);
		// Time is reset to normal speed on entry.
		CTimeKeeper.timeScale = 1;
		CInputModule.Inst.UnsetSingleController();
		CGlobalValues.Inst.RemoveRemainingStages();
	}
	#endregion
}
