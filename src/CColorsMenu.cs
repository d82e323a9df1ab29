/*
 * Numbers its colour buttons once at Start and updates each of them every frame.
 */
using UnityEngine;

/// <summary>
/// Colour settings menu; leaving it saves the game options.
/// </summary>
public class CColorsMenu : CMenu {
	[SerializeField] private CColorButton[] _buttons;

	private void Start() {
		for( int i = 0; i < _buttons.Length; i++ ) {
			_buttons[i].SetIndex( i );
		}
	}

	public override void Hide() {
		base.Hide();
		CGlobalValues.SaveData();
	}

	public override void APIUpdate() {
		base.APIUpdate();
		bool inMenu = false;
		for( int i = 0; i < _buttons.Length; i++ ) {
			CColorButton button = _buttons[i];
			if( button.InMenu() ) inMenu = true;
			button.APIUpdate();
		}
		// Back leaves only when no button is in its own menu, so a back press there does not also
		// close this screen.
		if( !inMenu && CMainUiManager.Inst.BackPressed() ) {
			CMainUiManager.Inst.ShowPreviousMenu();
		}
	}
}
