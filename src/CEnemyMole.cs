/*
 * Runs a ground enemy that hides while a player is close or grabbing nearby, pops back up once the
 * way is clear, and otherwise aims and fires horizontal volleys at the nearest player in its
 * horizontal band. Behaviour() is called each tick and branches on _bState. Every transition goes
 * through SetBState, which zeroes _bTime and sets the entry animator flags; _bTime only advances
 * at the end of a tick that kept its state. GetInRange answers two questions: with true it finds a
 * threatening player to hide from, and with false it finds the target to shoot. Hide and
 * ChangePopingState only set the flags that the HIDING and POPING branches read.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemyMole : CEnemy 
{
    private const string ANIM_TURN = "Turn";   

    /// <summary>
    /// A volley runs AIMING, then FIRING and RELOADING in turn until _shots bullets are out. HIDING
    /// and POPING take over whenever CheckEnemiesToHide finds a threat.
    /// </summary>
    private enum BehaviourState
    {
        IDLE,
        FALLING,
        AIMING,
        POPING,
        HIDING,
        FIRING,
        RELOADING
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
    /// Full height of the band that GetInRange searches. A player counts when its center is within
    /// _range * 0.5 above or below the mole's center, so the default 1 gives ±0.5. In defend mode,
    /// a non-grabbing player may also be up to _range above.
    /// </summary>
    [SerializeField]
    private float _range = 1;
    /// <summary>
    /// These timings are in seconds and are compared with _bTime, which counts from the moment the
    /// current state was entered.
    /// </summary>
    [SerializeField]
    private float _aimingTime = 0.5f;
    [SerializeField]
    private float _shootTime = 0.1f;
    /// <summary>
    /// Bullets per volley. Each FIRING entry increments _shotsTaken, so with 3 the sequence is
    /// FIRING, RELOADING, FIRING, RELOADING, FIRING, then IDLE.
    /// </summary>
    [SerializeField]
    private int _shots = 3;
    [SerializeField]
    private float _reloadTime = 0.3f;
    /// <summary>
    /// When true, leaving the ground in IDLE, AIMING, FIRING, RELOADING, HIDING or POPING switches
    /// to FALLING. When false, the mole never enters FALLING.
    /// </summary>
    [SerializeField]
    private bool _useGravity = true;

    /// <summary>
    /// Layers the HIDING branch scans for a thrown item before it pops up.
    /// </summary>
    [SerializeField]
    private LayerMask _itemLayer;


    [SerializeField]
    private AudioClip[] _fxPop;
    [SerializeField]
    private AudioClip[] _fxHide;

    /// <summary>
    /// Set true on entering POPING. POPING returns to IDLE only after ChangePopingState(false)
    /// clears it.
    /// </summary>
    bool _isPoping;
    private CPlayer _target;
    /// <summary>
    /// Reset to 0 on entering AIMING and counted up on each FIRING entry.
    /// </summary>
    private int _shotsTaken;
    private bool _turning;

    private readonly int TRIGGER_FIRE = Animator.StringToHash("Fire");
    private readonly int BOOL_CHARGE = Animator.StringToHash("Charge");
    private readonly int TRIGGER_TURN = Animator.StringToHash("Turn");
    private readonly int BOOL_HIDE = Animator.StringToHash("Hide");

    [ReadOnly]
    [SerializeField]
    private BehaviourState _bState;
    /// <summary>
    /// Seconds spent in the current state. SetBState zeroes it, and Behaviour adds Time.deltaTime
    /// at the end of a tick that kept its state.
    /// </summary>
    private float _bTime;


    //-------------------------------------------------------------------------------------------
    private void SetBState(BehaviourState aState)
    {
        _bState = aState;
        _bTime = 0;

        if (_bState == BehaviourState.IDLE)
        {
            _animator.SetBool(BOOL_HIDE, false);
            SetAccelY(0);
            _animator.SetBool(BOOL_CHARGE, false);
        }
        else if (_bState == BehaviourState.FALLING)
        {
            // Pulls the mole down with the game's gravity until the FALLING branch sees the
            // controller grounded and returns to IDLE.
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
        else if (_bState == BehaviourState.POPING)
        {
            ChangePopingState(true);
        }
    }

    //-------------------------------------------------------------------------------------------
    protected override void Behaviour()
    {
        if (_bState == BehaviourState.IDLE)
        {
            // Hiding takes priority over shooting: a threatening player triggers HIDING before any
            // target is looked for.
            if (CheckEnemiesToHide())
            {
                return;
            }

            CPlayer playerInRange = GetInRange(false);
            if(playerInRange != null)
            {
                _target = playerInRange;
                SetBState(BehaviourState.AIMING);
                return;
            }
            else if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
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
            if(CheckEnemiesToHide())
            {
                return;
            }

            // A negative diff.x means the target is to the right, so the mole should face 1. The
            // turn trigger fires only when the facing actually changes.
            Vector3 diff = GetCenter() - _target.GetCenter();
            // Check player orientation
            if (diff.x < 0)
            {
                if (_direction != 1)
                {
                    SetDirection(1);
                    _animator.SetTrigger(TRIGGER_TURN);
                }
            }
            else if (_direction != -1)
            {             
                _animator.SetTrigger(TRIGGER_TURN);
                SetDirection(-1);    

            }

            // The comparison is strict, so aiming lasts until _bTime passes _aimingTime, not
            // merely reaches it.
            if (_bTime > _aimingTime)
            {
                SetBState(BehaviourState.FIRING);
                return;
            }
            else if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
            }
        }
        else if (_bState == BehaviourState.FIRING)
        {
            if(CheckEnemiesToHide())
            {
                return;
            }

            // Each FIRING entry waits _shootTime and then fires one bullet. The aim vector drops
            // its vertical part, so an offset of (3, 2, 0) becomes (1, 0, 0).
            if (_bTime >= _shootTime)
            {
                Vector3 dir = (_target.GetCenter() - GetCenter());
                dir.y = 0;
                dir.Normalize();
                Shoot(dir);

                // After the _shots-th bullet the volley ends in IDLE. Otherwise RELOADING waits
                // _reloadTime and then re-enters FIRING.
                if (_shotsTaken >= _shots)
                {
                    _animator.SetBool(BOOL_CHARGE, false);
                    SetBState(BehaviourState.IDLE);
                }
                else
                {
                    SetBState(BehaviourState.RELOADING);
                }
                return;
            }
            else if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
            }
        }
        else if (_bState == BehaviourState.RELOADING)
        {
            if (_bTime > _reloadTime)
            {
                SetBState(BehaviourState.FIRING);
                return;
            }
            else if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
            }
        }
        else if(_bState == BehaviourState.HIDING)
        {
            // Look at player
            if (_isHiding)
            {
                // Only while _isHiding is set (through Hide) does the mole track the nearest
                // player in its band. It turns with Turn rather than the animator trigger used in
                // AIMING, and _target may become null here.
                _target = GetInRange(false);
                if (_target != null)
                {
                    Vector3 diff = GetCenter() - _target.GetCenter();
                    // Check player orientation
                    if (diff.x < 0)
                    {
                        if (_direction != 1)
                        {
                            SetDirection(1);
                            Turn(1);
                        }
                    }
                    else if (_direction != -1)
                    {
                        SetDirection(-1);
                        Turn(-1);
                    }
                }
            }
            // Check if the player is present and pop
            if (GetInRange(true) == null)
            {
                // No threat is left. Before popping up, scan an 80-wide, 5-tall box centered on
                // the mole for an item on _itemLayer.
                Collider2D itemInRange = Physics2D.OverlapArea(new Vector2(transform.position.x - 40, transform.position.y + 2.5f),
                    new Vector2(transform.position.x + 40, transform.position.y - 2.5f),
                    _itemLayer);

                if(itemInRange != null)
                {
                    // An item to the left moving right, or to the right moving left, is heading
                    // toward the mole, so it stays hidden. An item moving away, one with zero
                    // horizontal velocity, or no item at all lets it pop up.
                    if (transform.position.x > itemInRange.transform.position.x && itemInRange.GetComponent<CThrownItem>().GetVelX() > 0
                        || transform.position.x < itemInRange.transform.position.x && itemInRange.GetComponent<CThrownItem>().GetVelX() < 0)
                    { }
                    else
                    {                        
                        PopUp();
                    }
                }
                else
                {                    
                    PopUp();
                }
            }
            // This fall check also runs on the tick PopUp switched to POPING, and can replace
            // POPING with FALLING.
            if (_useGravity)
            {
                if (!_controller.isGrounded)
                {
                    SetBState(BehaviourState.FALLING);
                    return;
                }
            }
        }
        else if (_bState == BehaviourState.POPING)
        {
            if (CheckEnemiesToHide())
            {
                return;
            }

            // When _isPoping is clear, IDLE is set without returning, so the gravity check below
            // can still move to FALLING on the same tick.
            if (!_isPoping)
            {
                SetBState(BehaviourState.IDLE);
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
        _bTime += Time.deltaTime;
    }

    //-------------------------------------------------------------------------------------------
    public bool CheckEnemiesToHide()
    {

        CPlayer playerInRange = GetInRange(true);
        if (playerInRange != null)
        {
            _animator.SetBool(BOOL_HIDE, true);
            SetBState(BehaviourState.HIDING);
            return true;
        }
        return false;
    }

    //-------------------------------------------------------------------------------------------
    public void PopUp()
    {
        // POPING's entry sets _isPoping. Lowering the hide bool lets the animator leave the hidden
        // pose.
        SetBState(BehaviourState.POPING);
        _animator.SetBool(BOOL_HIDE, false);
    }

    //-------------------------------------------------------------------------------------------
    private void EndTurn()
    {
        // Re-applies the current facing through Turn.
        Turn(_direction);       
    }
    //-------------------------------------------------------------------------------------------
    public void Hide(bool pHide)
    {
        _isHiding = pHide;
    }
    //-------------------------------------------------------------------------------------------
    public void ChangePopingState(bool pState)
    {
        _isPoping = pState;
    }

    //-------------------------------------------------------------------------------------------
    public void PlayPopFX()
    {
        CAudioManager.Inst.PlayRandomFX(_fxPop);
    }

    //-------------------------------------------------------------------------------------------
    public void PlayHideFX()
    {
        CAudioManager.Inst.PlayRandomFX(_fxHide);
    }

    //-------------------------------------------------------------------------------------------
    private CPlayer GetInRange(bool pDefend)
    {
        CPlayer closestPlayer = null;
        // Comparing squared distances picks the same nearest player as true distances, without a
        // square root.
        float closestDistance = CMath.INFINITY;
        float halfRange = _range * 0.5f;

        for (int i = 0; i < CGameManager.Inst.GetAmountOfPlayers(); i++)
        {
            CPlayer player = CGameManager.Inst.GetPlayer(i);
            Vector3 playerCenter = player.GetCenter();
            Vector3 center = GetCenter();

            if (playerCenter.y >= center.y - halfRange
            &&  playerCenter.y <= center.y + halfRange)
            {
                if (!pDefend)
                {
                    float dist = (playerCenter - center).sqrMagnitude;
                    if (dist < closestDistance)
                    {
                        closestPlayer = player;
                        closestDistance = dist;
                    }
                }
                else
                {
                    if (player.IsGrabbing())
                    {
                        return player;
                    }
                }
            }
            if (pDefend
            && playerCenter.x >= center.x - halfRange
            && playerCenter.x <= center.x + halfRange
            && playerCenter.y >= center.y - halfRange)
            {
                if (player.IsGrabbing())
                {
                    return player;
                }
                else if (playerCenter.y <= center.y + _range)
                {
                    return player;
                }
            }
        }

        // In defend mode, reaching here means no player qualified.
        if (!pDefend)
        {
            return closestPlayer;
        }
        return null;
    }
    //-------------------------------------------------------------------------------------------
    protected override void OnBehaviour()
    {
        // Starts the state machine in IDLE, which clears the hide and charge bools and the
        // vertical acceleration.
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
        // Launches one bullet horizontally at _bulletSpeed along the current facing; for example,
        // speed 8 facing -1 gives velocity (-8, 0, 0). The facing was turned toward the target
        // during AIMING.
        ThrowItem(
            _bulletPref,
            Vector3.right * _bulletSpeed * _direction,
            _crashParticles,
            _trailParticles, false);
    }    


    //-------------------------------------------------------------------------------------------
    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }
}
