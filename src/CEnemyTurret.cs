/*
 * Runs a turret that rises away from the floor when it gets too low, aims at the nearest player
 * level with it, and fires horizontal volleys. Behaviour branches on _bState each tick. SetBState
 * performs every transition, zeroes _bTime and applies entry effects, such as clearing velocity in
 * IDLE or rising in BACK_AWAY. IsTooCloseToFloor uses raycasts and the camera's top border to
 * decide when to back away. OnCollisionTop, registered in Awake, reports a ceiling contact that
 * ends the rise.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemyTurret : CEnemy 
{
    private const string ANIM_TURN = "Turn";

    private enum BehaviourState
    {
        IDLE,
        FALLING,
        AIMING,
        FIRING,
        RELOADING,
        BACK_AWAY
    }

    [SerializeField]
    private GameObject _bulletPref;

    [SerializeField]
    private float _bulletSpeed;

    [SerializeField]
    private GameObject _trailParticles;

    [SerializeField]
    private GameObject _crashParticles;

    /// <summary>
    /// Length of the three downward rays. Floor on _floorLayer closer than this makes the turret
    /// back away.
    /// </summary>
    [SerializeField]
    private float _minDistanceToFloor;

    [SerializeField]
    private LayerMask _floorLayer;

    /// <summary>
    /// A player counts when its center is within _range * 0.5 above or below the turret's center.
    /// </summary>
    [SerializeField]
    private float _range = 1;
    [SerializeField]
    private float _aimingTime = 0.4f;
    [SerializeField]
    private float _shootTime = 0.1f;
    [SerializeField]
    private int _shots = 3;
    [SerializeField]
    private float _reloadTime = 0.3f;
    /// <summary>
    /// When false, the turret never enters FALLING.
    /// </summary>
    [SerializeField]
    private bool _useGravity = true;
    /// <summary>
    /// Upward speed set on entering BACK_AWAY.
    /// </summary>
    [SerializeField]
    private float _upVel = 10;

    private CPlayer _target;
    private int _shotsTaken;
    /// <summary>
    /// Set by StartTurn and cleared by EndTurn. While it is true, the AIMING branch does nothing
    /// except let _bTime keep growing.
    /// </summary>
    private bool _turning;
    /// <summary>
    /// Set by OnCollisionTop and cleared on entering BACK_AWAY.
    /// </summary>
    private bool _collidesTop;

    private readonly int TRIGGER_FIRE = Animator.StringToHash("Fire");
    private readonly int BOOL_CHARGE = Animator.StringToHash("Charge");
    private readonly int TRIGGER_TURN = Animator.StringToHash("Turn");

    [SerializeField]
    private BehaviourState _bState;
    /// <summary>
    /// Seconds in the current state. SetBState zeroes it, and only ticks that keep their state add
    /// Time.deltaTime.
    /// </summary>
    private float _bTime;

    //-------------------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        // Routes top collisions into OnCollisionTop so that BACK_AWAY can stop at a ceiling.
        SetOnCollisionTop(OnCollisionTop);
    }

    //-------------------------------------------------------------------------------------------
    private void SetBState(BehaviourState aState)
    {
        _bState = aState;
        _bTime = 0;
        if (_bState == BehaviourState.IDLE)
        {
            SetAccelY(0);
            SetVelY(0);
            // A volley cut short by a fall or a back-away ends its charge pose here.
            _animator.SetBool(BOOL_CHARGE, false);
        }
        else if (_bState == BehaviourState.FALLING)
        {
            // Gravity pulls the turret down until FALLING sees the controller grounded.
            SetAccelY(-CGameManager.Inst.GetGravity());
        }
        else if (_bState == BehaviourState.AIMING)
        {
            _shotsTaken = 0;
            _animator.SetBool(BOOL_CHARGE, true);
        }
        else if (_bState == BehaviourState.FIRING)
        {
            _shotsTaken++;
            _animator.SetTrigger(TRIGGER_FIRE);
        }
        else if (_bState == BehaviourState.RELOADING)
        {

        }
        else if (_bState == BehaviourState.BACK_AWAY)
        {
            // A constant upward velocity; it is cancelled only when IDLE is entered. Only a top
            // touch from now on ends the back-away.
            _collidesTop = false;
            SetVelY(_upVel);
        }
    }

    //-------------------------------------------------------------------------------------------
    protected override void Behaviour()
    {       
        // Each state change returns at once, so the new state's timer starts counting on the next
        // tick.
        if (_bState == BehaviourState.IDLE)
        {
            // In IDLE the fall check runs first and the floor check second, so an airborne turret
            // with gravity falls instead of backing away.
            if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
            }

            if (IsTooCloseToFloor())
            {
                SetBState(BehaviourState.BACK_AWAY);
                return;
            }

            CPlayer playerInRange = GetInRange();
            if (playerInRange != null)
            {
                _target = playerInRange;
                SetBState(BehaviourState.AIMING);
                return;
            }
        }
        else if(_bState == BehaviourState.BACK_AWAY)
        {
            // BACK_AWAY ends on a ceiling contact, at the camera's top border, or once the floor
            // is farther away than _minDistanceToFloor.
            if (_collidesTop)
            {
                SetBState(BehaviourState.IDLE);
                return;
            }

            if(GetCenter().y + _collider.bounds.extents.y >= CGameManager.Inst.GetCameraBorderTop())
            {               
                // At the border the turret is moved 0.01 down so it sits just inside, then IDLE
                // zeroes its vertical velocity.
                SetPosY(GetPosY() - 0.01f);
                SetBState(BehaviourState.IDLE);
                return;
            }

            if(!IsTooCloseToFloor())
            {
                SetBState(BehaviourState.IDLE);
                return;
            }
        }
        else if (_bState == BehaviourState.FALLING)
        {
            if (_controller.isGrounded)
            {
                SetBState(BehaviourState.IDLE);
                return;
            }
        }
        else if (_bState == BehaviourState.AIMING)
        {
            if (!_turning)
            {
                // A negative diff.x means the target is to the right. StartTurning only fires the
                // turn trigger, and the direction itself changes in EndTurn.
                Vector3 diff = GetCenter() - _target.GetCenter();
                Debug.Log(diff.x + "porque"); 
                // Check player orientation
                if (diff.x < 0)
                {
                    if (_direction != 1)
                    {
                        StartTurning();
                    }
                }
                else if(_direction != -1)
                {
                    StartTurning();
                }

                // The comparison is strict, so aiming lasts until _bTime passes _aimingTime.
                if (_bTime > _aimingTime)
                {
                    SetBState(BehaviourState.FIRING);
                    return;
                }

                if (_useGravity)
                {
                    if (!_controller.isGrounded)
                    {
                        SetBState(BehaviourState.FALLING);
                        return;
                    }
                }
            }
        }
        else if (_bState == BehaviourState.FIRING)
        {
            // Each FIRING entry fires one bullet after _shootTime. With _shots 3 the volley is
            // FIRING, RELOADING, FIRING, RELOADING, FIRING, then IDLE.
            if (_bTime >= _shootTime)
            {
                Vector3 dir = (_target.GetCenter() - GetCenter());
                dir.y = 0;
                dir.Normalize();
                Shoot(dir);
                
                if (_shotsTaken >= _shots)
                {
                    _animator.SetBool(BOOL_CHARGE, false);
                    SetBState(BehaviourState.IDLE);
                }
                else
                {
                    // Keeps shooting
                    SetBState(BehaviourState.RELOADING);
                }
                return;
            }
        }
        else if (_bState == BehaviourState.RELOADING)
        {
            if (_bTime > _reloadTime)
            {
                SetBState(BehaviourState.FIRING);
                return;
            }
            else
            {
                // Between shots the turret checks both for falling and for floor distance, so a
                // volley can be cut short into FALLING or BACK_AWAY.
                if (_useGravity)
                {
                    if (!_controller.isGrounded)
                    {
                        SetBState(BehaviourState.FALLING);
                        return;
                    }
                }
                if (IsTooCloseToFloor())
                {
                    SetBState(BehaviourState.BACK_AWAY);
                    return;
                }
            }
        }
        _bTime += Time.deltaTime;
    }

    //-------------------------------------------------------------------------------------------
    private void StartTurning()
    {
        // Only fires the animator trigger; neither _turning nor _direction changes here.
        _animator.SetTrigger(TRIGGER_TURN);        
    }
    //-------------------------------------------------------------------------------------------
    private void OnCollisionTop(CCollision2D[] aCollisions)
    {
        // Any non-NULL entry in the batch counts as a top contact. The flag stays set until the
        // next BACK_AWAY entry clears it.
        for(int i = 0; i < aCollisions.Length; i++)
        {
            CCollision2D col = aCollisions[i];
            if(!col.NULL)
            {
                _collidesTop = true;
            }
        }
    }

    //-------------------------------------------------------------------------------------------
    private bool IsTooCloseToFloor()
    {
        // Returns true when floor on _floorLayer lies within _minDistanceToFloor below the center
        // or either side edge. It returns false early when the collider top is within 0.01 of the
        // camera's top border, pulling it back inside if it is past the border. It also returns
        // false when any of three upward rays, each half the collider height plus 0.01, hits
        // _floorLayer.
        if(GetCenter().y + _collider.bounds.extents.y + 0.01f > CGameManager.Inst.GetCameraBorderTop())
        {
            if(GetCenter().y + _collider.bounds.extents.y > CGameManager.Inst.GetCameraBorderTop())
            {
                // Subtracting both the extent and the collider offset puts the collider's top
                // exactly on the border.
                SetPosY(CGameManager.Inst.GetCameraBorderTop() - _collider.bounds.extents.y - _collider.offset.y);
            }
            return false;
        }

        RaycastHit2D hit = Physics2D.Raycast(GetCenter(), Vector2.up, _collider.bounds.extents.y + 0.01f, _floorLayer);
        bool touchesCeiling = hit.collider != null;

        if (!touchesCeiling)
        {
            // The edge rays start at the left and right sides of the bounds, so a ceiling over
            // only part of the turret is still found.
            hit = Physics2D.Raycast((Vector2)GetCenter() - Vector2.right * _collider.bounds.extents.x, 
                Vector2.up, 0.01f + _collider.bounds.extents.y, _floorLayer);
            if (hit.collider != null)
            {
                touchesCeiling = true;
            }
        }
        if (!touchesCeiling)
        {
            hit = Physics2D.Raycast((Vector2)GetCenter() + Vector2.right * _collider.bounds.extents.x, 
                Vector2.up, 0.01f + _collider.bounds.extents.y, _floorLayer);
            if (hit.collider != null)
            {
                touchesCeiling = true;
            }
        }
        if (!touchesCeiling)
        {
            // Example: with _minDistanceToFloor 2 and floor 1.5 below the right edge only, the
            // first two rays miss and the third returns true.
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

    //-------------------------------------------------------------------------------------------
    private void EndTurn()
    {
        // Flips the facing to the opposite side and clears _turning. OnBehaviour also calls this
        // once at start, so the turret begins facing away from its previous _direction.
        Turn(-_direction);
        SetDirection(-_direction);
        _turning = false;
    }
    //-------------------------------------------------------------------------------------------
    private void StartTurn()
    {
        _turning = true;
    }

    //-------------------------------------------------------------------------------------------
    private CPlayer GetInRange()
    {
        // Returns the nearest player by squared distance among those within half of _range above
        // or below the turret's center, at any horizontal distance, or null if none. Example: with
        // _range 4 and the turret at y 5, players from y 3 to y 7 qualify.
        CPlayer closestPlayer = null;
        float closestDistance = CMath.INFINITY;
        float halfRange = _range * 0.5f;

        for (int i = 0; i < CGameManager.Inst.GetAmountOfPlayers(); i++)
        {
            CPlayer player = CGameManager.Inst.GetPlayer(i);
            Vector3 playerCenter = player.GetCenter();
            Vector3 center = GetCenter();

            if (playerCenter.y >= center.y - halfRange
                  && playerCenter.y <= center.y + halfRange)
            {
                float dist = (playerCenter - center).sqrMagnitude;
                if (dist < closestDistance)
                {
                    closestPlayer = player;
                    closestDistance = dist;
                }
            }
        }
        
        return closestPlayer;
    }
    //-------------------------------------------------------------------------------------------
    protected override void OnBehaviour()
    {
        // Flips the facing and starts the state machine in IDLE, clearing velocity and
        // acceleration.
        EndTurn();
        SetBState(BehaviourState.IDLE);        
    }

    //-------------------------------------------------------------------------------------------
    public override void APIUpdate()
    {       
        base.APIUpdate();        
    }

    //-------------------------------------------------------------------------------------------
    private void Shoot(Vector3 aDirection)
    {
        // Sends a horizontal bullet along the facing at _bulletSpeed; the turret was turned toward
        // the target during AIMING.
        ThrowItem(
            _bulletPref,
            Vector3.right * _bulletSpeed * _direction,
            _crashParticles,
            _trailParticles, false);
    }
   

    //-------------------------------------------------------------------------------------------
    protected override void OnDrawGizmosSelected()
    {
    }
}
