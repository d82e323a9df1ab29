/*
 * Shows the round-start banner. Show fills the round string with the current round number and
 * waits, and ShowGoImage reveals the go image and plays its sound. After _goTime every child text
 * fades to clear over _fadeTime, and then the menu disables itself. Awake records each text's
 * starting color, so each Show restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CStartRoundCountdown : CMenu {
    private enum State {
        WAITING,
        GO,
        FADING
    }
    [SerializeField]
    private CText _startRoundImage = null;
    [SerializeField]
    private CGUIObject _goImage = null;

    [SerializeField]
    private float _goTime = 1f, _fadeTime = 1f;

    [SerializeField]
    private AudioClip _soundGo = null;

    private State _state;
    private float _stateTime;

    private Color[] _originalColors;
    private Text[] _texts;

    public override void Awake() {
        base.Awake();
        // Child Text components are gathered once, and _originalColors is index-aligned with this
        // array.
        _texts = GetComponentsInChildren<Text>();
        _originalColors = new Color[ _texts.Length ];
        for( int i = 0;i < _texts.Length;++i ) {
            // In Arcade matches the text named TextRound is made clear before its color is stored,
            // so every later Show restores it as invisible.
            if( _texts[ i ].name == "TextRound" && CGlobalValues.Inst.GetMatchData().special == MatchData.Special.Arcade ) {
                _texts[ i ].color = Color.clear;
            }
            _originalColors[ i ] = _texts[ i ].color;
        }
    }

    public void ShowGoImage() {
        _goImage.Show();
        SetState( State.GO );
    }

    public override void Show() {
        base.Show();
        _startRoundImage.SetText( CGameStrings.Inst.GetGeneral( "ROUND" ).Replace("%R", CGameManager.Inst.GetRound().ToString() ) );

        _goImage.Hide();
        SetState( State.WAITING );
    }

    private void SetState( State aState ) {
        _state = aState;
        _stateTime = 0f;
        switch( _state ) {
            case State.WAITING:
                for( int i = 0;i < _texts.Length;++i ) {
                    _texts[ i ].color = _originalColors[ i ];
                }
                break;
            case State.GO:
                CAudioManager.Inst.PlayFX( _soundGo, false, Vector3.zero );
                break;
            case State.FADING:
                break;
            default:
                break;
        }
    }

    public override void APIUpdate() {
        switch( _state ) {
            case State.WAITING:
                break;
            case State.GO:
                // Returning here skips base.APIUpdate and the time step, so FADING starts counting
                // on the next frame.
                if( _stateTime >= _goTime ) {
                    SetState( State.FADING );
                    return;
                }
                break;
            case State.FADING:
                if( _stateTime > _fadeTime ) {
                    Disable();
                } else {
                    for( int i = 0;i < _texts.Length;++i ) {
                        // The fraction runs from 0 to 1; with _fadeTime 1 and 0.25 s elapsed, each
                        // text is a quarter of the way to clear.
                        _texts[ i ].color = Color.Lerp( _originalColors[ i ], Color.clear, ( _stateTime / _fadeTime ) );
                    }
                }
                break;
            default:
                break;
        }
        base.APIUpdate();
        _stateTime += Time.deltaTime;
    }
}
