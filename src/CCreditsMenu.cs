/*
 * Scrolls the credits view while up or down is held on the keyboard, or pushed past the axis
 * threshold on any joystick, moving the normalized position by _scrollSpeed per second.
 */
using UnityEngine;
using GartaLio.ObmeLio;
using UnityEngine.UI;

public class CCreditsMenu  : CBasicMenu {
	[SerializeField] private float _scrollSpeed = 0.5f;
	[SerializeField] private ScrollRect _scrollRect;

	public override void APIUpdate() {
		base.APIUpdate();
		// Move down
		if( GetKey(CInputModule.Inst.keyUp) || GetAxis( CInputModule.Inst.axisVertical, true ) ) {
			// Scaling by deltaTime keeps the speed frame-independent: at 0.5 the whole 0 to 1
			// range takes two seconds.
			_scrollRect.verticalNormalizedPosition += _scrollSpeed * Time.deltaTime;
		}
		// Move up
		else if( GetKey(CInputModule.Inst.keyDown) || GetAxis( CInputModule.Inst.axisVertical, false ) ) {
			_scrollRect.verticalNormalizedPosition -= _scrollSpeed * Time.deltaTime;
		}
	}

	private bool GetKey( KeyCode[] aKeys ) {
		for( int i = 0; i < aKeys.Length; i++ ) {
			if( Input.GetKey( aKeys[i] ) ) return true;
		}
		return false;
	}
	private bool GetAxis( CJoystick.Axis[] aAxes, bool aPositive ) {
		for( int i = 0; i < CInputManager.joysticks.Length; i++ ) {
			for( int j = 0; j < aAxes.Length; j++ ) {
				// An axis counts only when its sign matches aPositive and its size exceeds
				// axisThreshold, e.g. -0.8 counts as negative with a threshold of 0.5.
				float axis = CInputControl.GetAxis( i, aAxes[j] );
				if( aPositive == axis > 0 && Mathf.Abs(axis) > CInputModule.Inst.axisThreshold )
					return true;
			}
		}
		return false;
	}
	private bool GetButton( CJoystick.Axis[] aButtons ) {
		for( int i = 0; i < CInputManager.joysticks.Length; i++ ) {
			for( int j = 0; j < aButtons.Length; j++ ) {
				if( CInputControl.GetButton( i, aButtons[j] ) )
					return true;
			}
		}
		return false;
	}
}
