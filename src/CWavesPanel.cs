/*
 * Announces a wave by fading every child graphic in from clear, holding it for _duration seconds,
 * then fading it out and hiding the panel. FadeOn sets the text and starts the sequence, and
 * FadeOff cuts the hold short. Unity's Update drives the states with unscaled time, so the
 * sequence runs even when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CWavesPanel : CMenu {
    [SerializeField]
    private Text _waveText = null;

    [SerializeField]
    private Animator _animator = null;

    [SerializeField]
    private float _fadeTime = 1f;

    [SerializeField]
    private float _duration = 3f;

    [SerializeField]
    private string _inAnimation = "in";

    [SerializeField]
    private string _waveString = "WAVE", _lastWaveString = "LAST_WAVE";


    /// <summary>
    /// Every MaskableGraphic under the panel is found once in Awake, and _originalColors holds
    /// their colors at the same indices.
    /// </summary>
    private MaskableGraphic[] _graphics;
    private Color[] _originalColors;

    private int _inAnimHash;



    private enum State {
        WAITING,
        FADINGIN,
        FADINGOFF,
        SHOWING
    }

    private State _state;
    private float _stateTime;

    public override void Awake() {
        base.Awake();
        _graphics = GetComponentsInChildren<MaskableGraphic>();
        _originalColors = new Color[ _graphics.Length ];
        for( int i = 0;i < _graphics.Length;++i ) {
            _originalColors[ i ] = _graphics[ i ].color;
            _graphics[ i ].color = Color.clear;
        }
        _inAnimHash = Animator.StringToHash( _inAnimation );

        SetState( State.WAITING );
    }

    private void SetState( State aState ) {
        _state = aState;
        _stateTime = 0f;
        switch( _state ) {
            case State.WAITING:
                // The animator object stays inactive between waves; FADINGIN reactivates it before
                // playing.
                _animator.gameObject.SetActive( false );
                break;
            case State.FADINGOFF:
                break;
            case State.FADINGIN:
                _animator.gameObject.SetActive( true );
                _animator.Play( _inAnimHash );
                break;
            case State.SHOWING:
                break;
            default:
                break;
        }
    }

    private void Update() {
        switch( _state ) {
            case State.WAITING:
                break;
            case State.FADINGOFF:
                // Once the fade time is reached, graphics are set exactly to clear, since the last
                // lerp step stops short; the panel then hides and returns to WAITING.
                if( _stateTime >= _fadeTime ) {
                    for( int i = 0;i < _graphics.Length;++i ) {
                        _graphics[ i ].color = Color.clear;
                    }
                    Hide();
                    SetState( State.WAITING );
                } else {
                    for( int i = 0;i < _graphics.Length;++i ) {
                        _graphics[ i ].color = Color.Lerp( _originalColors[ i ], Color.clear, _stateTime / _fadeTime );
                    }
                }
                break;
            case State.FADINGIN:
                if( _stateTime >= _fadeTime ) {
                    for( int i = 0;i < _graphics.Length;++i ) {
                        _graphics[ i ].color = _originalColors[ i ];
                    }
                    SetState( State.SHOWING );
                } else {
                    for( int i = 0;i < _graphics.Length;++i ) {
                        _graphics[ i ].color = Color.Lerp( Color.clear, _originalColors[ i ], _stateTime / _fadeTime );
                    }
                }
                break;
            case State.SHOWING:
                if( _stateTime >= _duration ) {
                    FadeOff();
                }
                break;
            default:
                break;
        }
        // Time advances after the checks, so the first frame of each state sees zero and starts
        // from the beginning colors.
        _stateTime += Time.unscaledDeltaTime;
    }

    public void FadeOff() {
        SetState( State.FADINGOFF );
    }

    public void FadeOn( int pWave, bool aLast ) {
        if( !aLast ) {
            // For wave 3 this gives the localized wave word, a space and "3"; the last wave shows
            // only its own localized string with no number.
            _waveText.text = CGameStrings.Inst.GetGeneral( _waveString ) + " " + pWave;
        } else {
            _waveText.text = CGameStrings.Inst.GetGeneral( _lastWaveString );
        }
        SetState( State.FADINGIN );
    }

    public void SetDuration( float aDuration ) {
        _duration = aDuration;
    }
}
