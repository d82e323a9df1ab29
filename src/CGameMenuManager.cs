/*
 * Wraps menu changes in a two-half shader transition. ShowMenu records the target and raises the
 * transition material's cutoff from 0 to 1. At the midpoint it swaps the menu through the base
 * class, then lowers the cutoff back to 0 and selects the new menu's default item. Requests
 * arriving mid-transition are ignored, and time advances by unscaled delta, so transitions run
 * while the time scale is zero.
 */
using UnityEngine;

public class CGameMenuManager : CMenuManager {
	private enum State {
		IDLE,
		TRANSITION_IN,
		TRANSITION_OUT
	}
	private const string CUTOFF = "_Cutoff";
	private const string TRANSITION_TEX = "_TransitionTex";
	private State			 _state;
	private float			 _stateTime;
	private Transform		 _transform;
	private CMenu			 _nextMenu;
	private bool			 _savePrev;
	private float			 _halfTransitionTime;

	protected virtual void Start() {
		_halfTransitionTime = CGlobalValues.MenuHalfTransitionTime;
		SetBackSound( CGlobalValues.BackSound );
	}
	private void SetState( State aState ) {
		_stateTime = 0;
		_state = aState;
		switch( _state ) {
		case State.IDLE:
			_transform.localScale = Vector3.one;
			break;
		case State.TRANSITION_IN:
			SelectNothing();
			_transform = GetActiveMenu().transform;
			// Each transition picks one configured texture at random; Random.Range with int bounds
			// excludes the upper one.
			CGlobalValues.UITransitionMaterial.SetTexture( TRANSITION_TEX, CGlobalValues.UITransitionTextures[Random.Range(0, CGlobalValues.UITransitionTextures.Length)] );
			break;
		case State.TRANSITION_OUT:
			_transform.localScale = Vector3.one;
			base.ShowMenu( _nextMenu, _savePrev );
			SelectNothing();
			_transform = GetActiveMenu().transform;
			break;
		}
	}
	public override void APIUpdate() {
		base.APIUpdate();
		switch( _state ) {
		case State.IDLE:
			break;
		case State.TRANSITION_IN:
			if( _stateTime < _halfTransitionTime ) {
				// E.g. with a half time of 0.25, 0.1 s in gives a cutoff of 0.4.
				CGlobalValues.UITransitionMaterial.SetFloat( CUTOFF, _stateTime/_halfTransitionTime );
			}
			else {
				CGlobalValues.UITransitionMaterial.SetFloat( CUTOFF, 1 );
				SetState( State.TRANSITION_OUT );
				return;
			}
			break;
		case State.TRANSITION_OUT:
			if( _stateTime < _halfTransitionTime ) {
				CGlobalValues.UITransitionMaterial.SetFloat( CUTOFF, 1-_stateTime/_halfTransitionTime );
			}
			else {
				CGlobalValues.UITransitionMaterial.SetFloat( CUTOFF, 0 );
				_transform.localScale = Vector3.one;
				_nextMenu.SelectDefault();
				SetState( State.IDLE );
				return;
			}
			break;
		}
		// Branches that change state return first, so a new state begins at time 0 without this
		// frame's delta.
		_stateTime += Time.unscaledDeltaTime;
	}
	public override void ShowMenu( CMenu aMenu, bool aSavePrev ) {
		if( _state != State.TRANSITION_IN && _state != State.TRANSITION_OUT ) {
			_nextMenu = aMenu;
			_savePrev = aSavePrev;
			SetState( State.TRANSITION_IN );
		}
	}
	public override void ShowMenu( CMenu aMenu ) {
		ShowMenu( aMenu, true );
	}

	public override void ShowMenu( int aMenu, bool aSavePrev=true ) {
		ShowMenu( GetMenu(aMenu), aSavePrev );
	}
}
