/*
 * Adds a bombing behaviour that runs while the base enemy is BEHAVING and is restarted as IDLE
 * each time that state is entered. Each update, Behaviour drives a sub-state machine on its own
 * timer: it hovers, aims when a player is inside a horizontal band below it, then drops a set
 * number of gravity bombs with a reload between them. Between decisions it falls when gravity is
 * on and it is airborne, or rises away when ground is within _minDistanceToFloor below it.
 * IsTooCloseToFloor also keeps it under the camera top, and OnCollisionTop reports ceiling
 * contacts.
 */
using UnityEngine;

public class CEnemyBomber : CEnemy
{
    enum BehaviourState
    {
        IDLE,
        FALLING,
        AIMING,
        FIRING,
        RELOADING,
        BACK_AWAY
    }

    [SerializeField]
    float _range = 1f;
    [SerializeField]
    float _aimingTime = 0.5f;
    [SerializeField]
    int _shots = 3;
    [SerializeField]
    float _reloadTime = 0.3f;

    [SerializeField]
    GameObject _bulletPref;
    /// <summary>
    /// A player counts as below when its centre y minus this value is under the bomber's centre y.
    /// </summary>
    [SerializeField]
    float _belowFactor;
    [SerializeField]
    GameObject _trailParticles;
    [SerializeField]
    GameObject _crashParticles;
    [SerializeField]
    bool _useGravity = true;
    [SerializeField]
    float _dropBombTime;
    /// <summary>
    /// Length of the downward rays in IsTooCloseToFloor; a hit within it makes the bomber rise.
    /// </summary>
    [SerializeField]
    float _minDistanceToFloor;
    [SerializeField]
    LayerMask _floorLayer;
    [SerializeField]
    float _upVel = 10;

    readonly int TRIGGER_FIRE = Animator.StringToHash("Attack");
    readonly int BOOL_CHARGE = Animator.StringToHash("Charge");
    /// <summary>
    /// Animator state name compared in RELOADING to wait for the attack animation to end.
    /// </summary>
    readonly string ANIM_FIRE = "Attack";
    int _shotsTaken;


    /// <summary>
    /// Set by OnCollisionTop; read by BACK_AWAY and cleared at the end of Behaviour.
    /// </summary>
    bool _collidesTop;

    BehaviourState _bState;
    float _bTime;


    public override void Awake()
    {
        base.Awake();
        SetOnCollisionTop(OnCollisionTop);
    }

    /// <summary>
    /// Clears the charge animation when leaving AIMING, resets the sub-state timer and sets the
    /// vertical motion for the new state; hovering states zero both vertical speed and
    /// acceleration.
    /// </summary>
    void SetBState(BehaviourState aState)
    {
        if (_bState == BehaviourState.AIMING)
        {
            _animator.SetBool(BOOL_CHARGE, false);
        }

        _bState = aState;
        _bTime = 0;

        switch (_bState)
        {
            case BehaviourState.IDLE:
                SetAccelY(0);
                SetVelY(0);
                break;
            case BehaviourState.FALLING:
                SetAccelY(-CGameManager.Inst.GetGravity());
                break;
            case BehaviourState.AIMING:
                _shotsTaken = 0;
                _animator.SetBool(BOOL_CHARGE, true);
                SetAccelY(0);
                SetVelY(0);
                break;
            case BehaviourState.FIRING:
                _shotsTaken++;
                SetAccelY(0);
                SetVelY(0);
                _animator.SetTrigger(TRIGGER_FIRE);
                break;
            case BehaviourState.RELOADING:
                SetAccelY(0);
                SetVelY(0);
                break;
            case BehaviourState.BACK_AWAY:
                // Only the start velocity is set here; Behaviour decides when to stop rising.
                SetVelY(_upVel);
                break;
        }
    }

    /// <summary>
    /// Each case may switch state and return, which skips the timer increment and the _collidesTop
    /// reset for that frame; the new state's timer starts from zero anyway.
    /// </summary>
    protected override void Behaviour()
    {
        switch (_bState)
        {
            case BehaviourState.IDLE:
                CPlayer closestPlayer = null;
                float closestDistance = CMath.INFINITY;
                // Only x is tested against this half width, together with the below test, so the
                // area is a band, not a circle.
                float radius = _range * 0.5f;//a circle

                for (int i = 0; i < CGameManager.Inst.GetAmountOfPlayers(); i++)
                {
                    CPlayer player = CGameManager.Inst.GetPlayer(i);
                    Vector3 playerPos = player.GetCenter();
                    Vector3 pos = GetCenter();

                    // Among qualifying players the nearest by squared distance is kept, though
                    // only whether one exists decides the move to AIMING.
                    if ((playerPos.y - _belowFactor) < pos.y && playerPos.x <= pos.x + radius && playerPos.x >= pos.x - radius)
                    {
                        float dist = (playerPos - pos).sqrMagnitude;
                        if (dist < closestDistance)
                        {
                            closestPlayer = player;
                            closestDistance = dist;
                        }
                    }
                }
                if (closestPlayer != null)
                {
                    SetBState(BehaviourState.AIMING);
                    return;
                }
                else if (_useGravity && !_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
                else if(IsTooCloseToFloor())
                {
                    SetBState(BehaviourState.BACK_AWAY);
                    return;
                }
                break;
            case BehaviourState.BACK_AWAY:
                if (_collidesTop)
                {
                    SetBState(BehaviourState.IDLE);
                    return;
                }
                else if (GetCenter().y + _collider.bounds.extents.y >= CGameManager.Inst.GetCameraBorderTop())
                {
                    // Nudged 0.1 down so the top check does not fire again at once.
                    SetPosY(GetPosY() - 0.1f);
                    SetBState(BehaviourState.IDLE);
                    return;
                }
                else if(!IsTooCloseToFloor())
                {
                    SetBState(BehaviourState.IDLE);
                    return;
                }
                break;
            case BehaviourState.FALLING:
                if (_controller.isGrounded)
                {
                    SetBState(BehaviourState.IDLE);
                    return;
                }
                break;
            case BehaviourState.AIMING:
                // Aiming leads to firing once _aimingTime has passed, even if the target has since
                // left the band.
                if (_bTime > _aimingTime)
                {
                    SetBState(BehaviourState.FIRING);
                    return;
                }
                else if (_useGravity && !_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
                else if (IsTooCloseToFloor())
                {
                    SetBState(BehaviourState.BACK_AWAY);
                    return;
                }
                break;
            case BehaviourState.FIRING:
                // The attack trigger fires on entering FIRING; the bomb drops _dropBombTime later.
                if (_bTime >= _dropBombTime)
                {
                    DropBomb();
                    SetBState(BehaviourState.RELOADING);
                    return;
                }
                break;
            case BehaviourState.RELOADING:
                AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
                bool shooting = stateInfo.IsName(ANIM_FIRE);
                // Waits until the attack animation has finished or is not playing, and also for
                // _reloadTime. With _shots at 3 the cycle is FIRING, RELOADING three times and
                // then IDLE.
                if ((shooting == true && stateInfo.normalizedTime >= 1) || shooting == false)
                {
                    if (_bTime > _reloadTime)
                    {
                        if (_shotsTaken >= _shots)
                        {
                            SetBState(BehaviourState.IDLE);
                        }
                        else
                        {
                            SetBState(BehaviourState.FIRING);
                        }
                        return;
                    }
                }
                if (_useGravity && !_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
                else if (IsTooCloseToFloor())
                {
                    SetBState(BehaviourState.BACK_AWAY);
                    return;
                }
                break;
        }
        _collidesTop = false;
        _bTime += Time.deltaTime;
    }

    /// <summary>
    /// Any non-null top collision in the batch sets the flag.
    /// </summary>
    void OnCollisionTop(CCollision2D[] aCollisions)
    {

        for (int i = 0; i < aCollisions.Length; i++)
        {
            CCollision2D col = aCollisions[i];
            if (!col.NULL)
            {
                _collidesTop = true;
            }
        }
    }

    /// <summary>
    /// True only when ground lies within _minDistanceToFloor below the centre or either side edge
    /// and nothing touches the top. At or above the camera top it returns false, pulling the bomber
    /// back down first if it crossed.
    /// </summary>
    bool IsTooCloseToFloor()
    {
        if (GetCenter().y + _collider.bounds.extents.y + 0.01f > CGameManager.Inst.GetCameraBorderTop())
        {
            if(GetCenter().y + _collider.bounds.extents.y > CGameManager.Inst.GetCameraBorderTop())
            {
                // Places the collider top exactly at the camera top: position plus offset plus
                // extent equals the border.
                SetPosY(CGameManager.Inst.GetCameraBorderTop() - _collider.bounds.extents.y - _collider.offset.y);
            }
            return false;
        }

        // Upward rays from the centre and both side edges, just past the collider top, detect a
        // ceiling; when touching one, rising is pointless and the method returns false.
        RaycastHit2D hit = Physics2D.Raycast(GetCenter(), Vector3.up, _collider.bounds.extents.y + 0.01f, _floorLayer);
        bool touchesCeiling = hit.collider != null;
        
        if (!touchesCeiling)
        {
            hit = Physics2D.Raycast((Vector2)GetCenter() - Vector2.right * _collider.bounds.extents.x, Vector3.up, 0.01f + _collider.bounds.extents.y, _floorLayer);
            if (hit.collider != null)
            {
                touchesCeiling = true;
            }
        }
        if (!touchesCeiling)
        {
            hit = Physics2D.Raycast((Vector2)GetCenter() + Vector2.right * _collider.bounds.extents.x, Vector3.up, 0.01f + _collider.bounds.extents.y, _floorLayer);
            if (hit.collider != null)
            {
                touchesCeiling = true;
            }
        }

        if (!touchesCeiling)
        {
            hit = Physics2D.Raycast(GetCenter(), Vector2.down, _minDistanceToFloor, _floorLayer);
            if (hit.collider != null)
            {
                return true;
            }

            hit = Physics2D.Raycast((Vector2)GetCenter() - Vector2.right * _collider.bounds.extents.x, Vector2.down, _minDistanceToFloor, _floorLayer);
            if (hit.collider != null)
            {
                return true;
            }

            hit = Physics2D.Raycast((Vector2)GetCenter() + Vector2.right * _collider.bounds.extents.x, Vector2.down, _minDistanceToFloor, _floorLayer);
            if (hit.collider != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every entry into BEHAVING restarts at IDLE, so a hit or a warp cancels any aim or reload in
    /// progress.
    /// </summary>
    protected override void OnBehaviour()
    {
        SetBState(BehaviourState.IDLE);
    }

    public override void APIUpdate()
    {
        base.APIUpdate();
    }

    /// <summary>
    /// The bomb starts at rest with gravity on, so it drops straight down from the spawn offset.
    /// </summary>
    void DropBomb()
    {
        ThrowItem(_bulletPref, Vector3.zero, _crashParticles, _trailParticles, true);
    }

    void OnDrawGizmos()
    {


    }
}
