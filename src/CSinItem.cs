/*
 * A thrown item that flies along a sine wave. Throw records the start point, the travel direction
 * and a perpendicular. BasicTranslate places the item each frame from the elapsed flight time, and
 * GetVel returns the matching derivative so the mesh faces along the path. Reflect reverses travel
 * and restarts the wave from the current position. A child transform turns right or left by throw
 * direction, by the holding player's facing, or in the background state.
 */
using UnityEngine;

public class CSinItem : CSpecialItem 
{
    /// <summary>
    /// Yaw angles in degrees about the up axis, applied to _flippable.
    /// </summary>
    private const float RIGHT = 90.0f;
    private const float LEFT = 270.0f;

    [SerializeField]
    private Transform _flippable;

    [SerializeField]
    private float _amplitude = 20.0f;
    [SerializeField]
    private float _waveLength = 5.0f;
    [SerializeField]
    private float _speedFactor = 0.5f;

    private Vector3 _startPos;
    private Vector3 _xDir;
    private Vector3 _yDir;

    private float _speed;

    private float _flyTime;

    private Animator _animator;

    private readonly int ANIM_IDLE = Animator.StringToHash("Idle");
    private readonly int ANIM_HANDLED = Animator.StringToHash("Handled");

    public override void Awake()
    {
        base.Awake();

        _animator = GetComponentInChildren<Animator>();
    }

    protected override void BasicTranslate()
    {
        // The position is computed from _startPos each frame rather than accumulated. For example,
        // amplitude 20, wave length 5 and displacement 1.25 put the item 1.25 along _xDir and 20
        // along _yDir, at the sine's peak.
        float displacement = _speed * _flyTime;
        float y = _amplitude * Mathf.Sin((2.0f * Mathf.PI) / _waveLength * displacement);

        _transform.position = _startPos + _xDir * displacement + _yDir * y;

        Vector3 vel = GetVel();
        float angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;

        _mesh.rotation = Quaternion.Euler(Vector3.forward * angle);

        // Advanced after placing, so the first frame after Throw or Reflect sits exactly at
        // _startPos.
        _flyTime += Time.deltaTime;
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);

        if (_state == State.FLYING)
        {
            _animator.Play(ANIM_HANDLED);
        }
        else if (_state == State.IN_BACKGROUND)
        {
            _animator.Play(ANIM_IDLE);
            _flippable.localRotation = Quaternion.Euler(Vector3.up * RIGHT);
        }
    }

    public override void APIUpdate()
    {
        base.APIUpdate();

        if (_state == State.GRABBED && _player != null)
        {
            int dir = _player.GetDir();

            // A direction of zero or less faces left.
            _flippable.localRotation = dir > 0 ? Quaternion.Euler(Vector3.up * RIGHT) : Quaternion.Euler(Vector3.up * LEFT);
        }
    }

    protected override bool IsOutOfBounds()
    {
        if (_uiMode) return false;

        // Leaving past the top border counts as out of bounds here, in addition to whatever the
        // base class checks.
        if (GetPosY() - _bound > CGameManager.Inst.GetBorderTop()) return true;

        return base.IsOutOfBounds();
    }

    public override void Throw(Vector3 aVel)
    {
        // With aVel of length 10 and _speedFactor 0.5, the item advances 5 units per second along
        // _xDir.
        _speed = aVel.magnitude * _speedFactor;
        _startPos = GetPos();

        _xDir = aVel.normalized;
        // Crossing with forward gives a perpendicular in the XY plane: _xDir (1,0,0) yields _yDir
        // (0,-1,0).
        _yDir = Vector3.Cross(_xDir, Vector3.forward);
        _yDir.Normalize();

        base.Throw(aVel);

        // Reset after base.Throw so the wave's flight time starts at zero.
        _flyTime = 0.0f;

        _flippable.localRotation = aVel.x < 0.0f ?
            Quaternion.Euler(Vector3.right * 180.0f + Vector3.up * LEFT) :
            Quaternion.Euler(Vector3.up * RIGHT);

    }

    public override Vector3 GetVel()
    {
        if (_state == State.FLYING)
        {
            // Uses _flyTime as BasicTranslate does, so the phase also restarts on Reflect.
            float displacement = _speed * _flyTime;

            // Derivative of the path in time.
            Vector3 vel = _xDir * _speed + _yDir * _amplitude * (2.0f * Mathf.PI) / _waveLength * _speed * Mathf.Cos((2.0f * Mathf.PI) / _waveLength * displacement);

            // Dividing by _speedFactor undoes the scaling from Throw, so the straight component
            // returns to the thrown speed, for example 5 back to 10.
            return vel / _speedFactor;
        }

        return base.GetVel();
    }

    public override void Reflect(float aSpeedIncrease, CPlayer aPlayer)
    {
        // Only _xDir flips and _yDir keeps its value, so after reflecting (1,0,0) the sideways
        // axis stays (0,-1,0).
        _xDir *= -1.0f;

        if (CGameManager.Inst.GetRule(CExtraRules.Rules.JelloShields))
        {
            _speed = GetMaxSpeed();

        }
        else
        {
            _speed += aSpeedIncrease;
        }

        // Restarting from the current position with zero flight time keeps the path continuous at
        // the bounce.
        _startPos = _transform.position;
        _flyTime = 0;

        SetPlayer(aPlayer);
    }

}
