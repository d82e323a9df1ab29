/*
 * Plays the animator's IN state when Fade is called, then hides the panel once the base layer is
 * in the OUT state and that clip has played to its end. Before Fade it does nothing beyond the
 * base update.
 */
using UnityEngine;

public class CSuddenDeathPanel : CMenu {
    private const string ANIM_OUT = "OUT";

    /// <summary>
    /// Play takes the hash, while IsName compares against a name string, so OUT is kept as a
    /// string.
    /// </summary>
    private readonly int ANIM_IN = Animator.StringToHash( "IN" );

    [SerializeField]
    private Animator _animator = null;

    private enum State {
        WAITING,
        FADING
    }

    private State _state;
    private float _stateTime;

    public override void Awake() {
        base.Awake();
        SetState( State.WAITING );
    }

    private void SetState( State aState ) {
        _state = aState;
        _stateTime = 0f;
        switch( _state ) {
            case State.WAITING:
                break;
            case State.FADING:
                _animator.Play( ANIM_IN );
                break;
            default:
                break;
        }
    }

    public override void APIUpdate() {
        base.APIUpdate();
        switch( _state ) {
            case State.WAITING:
                break;
            case State.FADING:
                var stateInfo = _animator.GetCurrentAnimatorStateInfo( 0 );
                // A normalizedTime of 1 or more means OUT has played through once; playing IN
                // alone never triggers the hide.
                if( stateInfo.IsName(ANIM_OUT) && stateInfo.normalizedTime >= 1f ) {
                    Hide();
                }
                break;
            default:
                break;
        }
        _stateTime += Time.deltaTime;
    }

    public void Fade() {
        SetState( State.FADING );
    }
}
