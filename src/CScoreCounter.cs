/*
 * Shows a score counter that drops from its current height to a floor and then sits idle. Drop
 * records the start height, target and duration, then enters FALLING, which fires the fall
 * animation trigger and a random fall sound. Each APIUpdate moves the counter toward the floor
 * using real (unscaled) time. When time runs out it snaps to the floor and enters IDLE, which
 * fires the land trigger, plays a crash sound and zeroes vertical motion.
 */
using UnityEngine;
using UnityEngine.UI;

public class CScoreCounter : CGameObject
{
    #region ENUM
    private enum State
    {
        FALLING,
        IDLE
    }
    #endregion

    #region PRIVATES
    [SerializeField]
    private Text _text;
    /// <summary>
    /// Cached in Awake; every positioning method uses it, so none of them may be called before
    /// Awake.
    /// </summary>
    RectTransform _rectTransform;
    Animator _animator;
    State _state;
    float _stateTime;
    float _floorPos;
    float _origin;
    float _fallTime;
    readonly int ANIM_VAR_FALL = Animator.StringToHash("Fall");
    readonly int ANIM_VAR_LAND = Animator.StringToHash("Land");
    readonly int ANIM_VAR_OFF = Animator.StringToHash("Off");
    readonly int ANIM_STATE_LAND = Animator.StringToHash("score_counter_anim_land");
    [SerializeField]
    private AudioClip[] _tvFallSound;
    [SerializeField]
    private AudioClip[] _tvCrashSound;
    /// <summary>
    /// Holds the current fall sound so a later drop or the landing can stop it.
    /// </summary>
    CAudioSource _fallSource;
    #endregion

    #region OVERRIDE
    public override void Awake()
    {
        base.Awake();
        _rectTransform = GetComponent<RectTransform>();
        _animator = GetComponentInChildren<Animator>();
    }
    #endregion

    #region PRIVATES
    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0;

        if (_state == State.FALLING)
        {
            _animator.SetTrigger(ANIM_VAR_FALL);
            // A drop that restarts mid-fall stops the previous fall sound so two fall sounds never
            // play together.
            if (_fallSource != null && !_fallSource.IsDead())
            {
                _fallSource.Stop();
            }
            _fallSource = CAudioManager.Inst.PlayRandomFX(_tvFallSound);
        }
        else if (_state == State.IDLE)
        {
            _animator.SetTrigger(ANIM_VAR_LAND);
            _fallSource.Stop();
            CAudioManager.Inst.PlayRandomFX(_tvCrashSound);
            SetAccelY(0);
            SetVelY(0);   
        }
    }
    #endregion

    #region API_OVERRIDES
    public override void APIUpdate()
    {
        if (_state == State.FALLING)
        {
            // Interpolates by elapsed fraction, e.g. fallTime 0.5 and stateTime 0.25 gives the
            // point halfway between origin and floor.
            if (_stateTime <= _fallTime)
            {
                _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, Mathf.Lerp(_origin, _floorPos, _stateTime / _fallTime));
            }
            else
            {
                _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, _floorPos);
                SetState(State.IDLE);
                // Returning skips the time increment, so IDLE starts at exactly zero.
                return;
            }
        }
        else if (_state == State.IDLE)
        {

        }

        _stateTime += CTimeKeeper.RealDeltaTime;
    }
    #endregion

    #region PUBLICS
    public void SetAnchoredPosition(Vector2 aPos)
    {
        _rectTransform.anchoredPosition = aPos;
    }
    public void Drop(float aFallTime, float aFloor)
    {
        _floorPos = aFloor;
        _origin = GetPosY();
        _fallTime = aFallTime;
        SetState(State.FALLING);
    }
    public bool IsFalling()
    {
        return _state == State.FALLING;
    }
    public override void SetParent(Transform aParent)
    {
        _rectTransform.SetParent(aParent);
        // Puts both anchors at the top centre of the parent, (0.5, 1).
        _rectTransform.anchorMin = Vector2.right * .5f + Vector2.up;
        _rectTransform.anchorMax = Vector2.right * .5f + Vector2.up;
    }
    public float GetHeight()
    {
        return _rectTransform.rect.height;
    }

    public void SetText(string aText)
    {
        _text.text = aText;
    }
    public void TurnOff()
    {
        SetText(string.Empty);
        _animator.SetTrigger(ANIM_VAR_OFF);
    }
    /// <summary>
    /// Jumps straight to the landing animation and crash sound without any fall or state change.
    /// </summary>
    public void PlayLandAnim()
    {
        _animator.Play(ANIM_STATE_LAND);
        CAudioManager.Inst.PlayRandomFX(_tvCrashSound);
    }
    #endregion
}
