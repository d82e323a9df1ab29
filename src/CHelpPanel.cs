/*
 * Each time the panel is enabled, it shows the help images at full opacity for _showTime, fades
 * their alpha linearly over _fadeTime, then disables itself; timing uses scaled delta time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CHelpPanel : CMenu {
	private enum State {
		ON,
		FADING,
		OFF
	}
	[SerializeField] private float	_showTime = 1;
	[SerializeField] private float	_fadeTime = 0.5f;
	private Image[]	_images;
	private State	_state;
	private float	_stateTime;

	public override void Awake() {
		base.Awake();
		// Only Image components present under the panel at Awake are faded.
		_images = GetComponentsInChildren<Image>();
	}

	public override void Enable() {
		base.Enable();
		// Enabling restarts at full opacity with the timer at 0.
		SetState( State.ON );
	}
	private void SetState( State aState ) {
		_state = aState;
		_stateTime = 0;
		
		switch( _state ) {
		case State.ON:
			for( int i = 0; i < _images.Length; i++ ) {
				Image image = _images[i];
				image.color = new Color( image.color.r, image.color.g, image.color.b, 1 );
			}
			break;
		case State.FADING:
			break;
		case State.OFF:
			Disable();
			break;
		}
	}

	public override void APIUpdate() {
		base.APIUpdate();
		switch( _state ) {
		case State.ON:
			if( _stateTime >= _showTime ) {
				SetState( State.FADING );
				return;
			}
			break;
		case State.FADING:
			if( _stateTime <= _fadeTime ) {
				for( int i = 0; i < _images.Length; i++ ) {
					Image image = _images[i];
					// Alpha runs from 1 to 0; with _fadeTime 0.5, 0.2 s into the fade gives 0.6.
					image.color = new Color( image.color.r, image.color.g, image.color.b, 1-_stateTime/_fadeTime );
				}
			}
			else {
				SetState( State.OFF );
				return;
			}
			break;
		case State.OFF:
			break;
		}
		// Disables the panel once a state has lasted the whole show and fade time, so a fade
		// longer than _showTime still runs to its end.
		if( _stateTime >= _showTime + _fadeTime ) {
			Disable();
		}
		_stateTime += Time.deltaTime;
	}
}
