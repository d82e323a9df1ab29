/*
 * Adds upward shooting to a walking enemy. When a player is above it inside a narrow column, it
 * stops, charges and fires a volley straight up, then resumes walking. _fireState chooses between
 * the base walker behaviour and the volley's own small state machine in _fState, whose timer
 * _fTime is reset by each SetFireState call. Losing the ground while aiming or reloading abandons
 * the volley.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemyTurtoise : CEnemyWalker 
{
    private enum FireState
    {
        AIMING,
        FIRING,
        RELOADING
    }

    private int _shotsTaken;
    private FireState _fState;
    /// <summary>
    /// True while a volley runs; base.Behaviour is skipped for that entire time.
    /// </summary>
    private bool _fireState;
    private float _fTime;

    private readonly int TRIGGER_FIRE = Animator.StringToHash("Fire");
    private readonly int BOOL_CHARGE = Animator.StringToHash("Charge");

    [SerializeField]
    private GameObject _bulletPref;
    [SerializeField]
    private float _bulletSpeed;
    [SerializeField]
    private GameObject _trailParticles;
    [SerializeField]
    private GameObject _crashParticles;
    /// <summary>
    /// A player counts only when its center is more than this far above the enemy's center.
    /// </summary>
    [SerializeField]
    private float _aboveFactor;
    /// <summary>
    /// Width of the searched column, with half of it on each side of the center.
    /// </summary>
    [SerializeField]
    private float _range = 1;
    [SerializeField]
    private float _aimingTime = 0.5f;
    [SerializeField]
    private float _shootTime = 0.1f;
    [SerializeField]
    private int _shots = 3;
    [SerializeField]
    private float _reloadTime = 0.3f;

    //-------------------------------------------------------------------------------------------
    public override void APIInit()
    {
        base.APIInit();

        // Initialization leaves the enemy walking rather than in the middle of a volley.
        _fireState = false;
    }
    //-------------------------------------------------------------------------------------------
    private void SetFireState(FireState aState)
    {
        // Every call marks the volley as active and zeroes _fTime. AIMING and FIRING stop the
        // enemy by clearing both velocity and acceleration.
        _fState = aState;
        _fTime = 0;
        _fireState = true;

        if (_fState == FireState.AIMING)
        {
            SetAccel(Vector3.zero);
            SetVel(Vector3.zero);
            _shotsTaken = 0;
            _animator.SetBool(BOOL_CHARGE, true);
        }
        else if (_fState == FireState.FIRING)
        {
            SetAccel(Vector3.zero);
            SetVel(Vector3.zero);
            _shotsTaken++;
            _animator.SetTrigger(TRIGGER_FIRE);
        }
        else if (_fState == FireState.RELOADING)
        {

        }
    }

    //-------------------------------------------------------------------------------------------
    protected override void Behaviour()
    {
        if (!_fireState)
        {
            base.Behaviour();

            // After the walker tick, a falling enemy does not start a volley.
            if (_bState == BehaviourState.FALLING)
            {
                return;
            }

            CPlayer playerInRange = GetInRange();
            if (playerInRange != null)
            {
                // Entering AIMING stops the walk on the same tick that the player is spotted.
                SetFireState(FireState.AIMING);
            }
        }
        else
        {
            if (_fState == FireState.AIMING)
            {
                if (_fTime > _aimingTime)
                {
                    SetFireState(FireState.FIRING);
                    return;
                }
                // Off the ground, the charge pose is dropped and the walker takes over again on
                // the next tick.
                if (!_controller.isGrounded)
                {
                    _animator.SetBool(BOOL_CHARGE, false);
                    _fireState = false;
                    return;
                }
            }
            else if (_fState == FireState.FIRING)
            {
                // Each FIRING entry fires one bullet after _shootTime. With _shots 3 the sequence
                // is FIRING, RELOADING, FIRING, RELOADING, FIRING, then walking again.
                if (_fTime >= _shootTime)
                {
                    Shoot();
                    if(_shotsTaken >= _shots)
                    {
                        _animator.SetBool(BOOL_CHARGE, false);
                        _fireState = false;
                    }
                    else
                    {
                        // Keeps shooting
                        SetFireState(FireState.RELOADING);
                    }
                    return;
                }
            }
            else if (_fState == FireState.RELOADING)
            {
                if (_fTime > _reloadTime)
                {
                    SetFireState(FireState.FIRING);
                    return;
                }
                else if (!_controller.isGrounded)
                {
                    _animator.SetBool(BOOL_CHARGE, false);
                    _fireState = false;
                    return;                    
                }
            }

            // Only reached by ticks that kept their fire state, so a new state's time starts on
            // the next tick.
            _fTime += Time.deltaTime;
        }
    }

    //-------------------------------------------------------------------------------------------
    private CPlayer GetInRange()
    {
        // Returns the nearest player by squared distance among those more than _aboveFactor above
        // and within half of _range to either side, or null if none. Example: with _range 2,
        // _aboveFactor 1 and the enemy at (0,0), a player at (0.8, 3) qualifies, but one at (1.2,
        // 3) or (0.5, 0.9) does not.
        CPlayer closestPlayer = null;
        float closestDistance = CMath.INFINITY;
        float halfRange = _range * 0.5f;

        for (int i = 0; i < CGameManager.Inst.GetAmountOfPlayers(); i++)
        {
            CPlayer player = CGameManager.Inst.GetPlayer(i);
            Vector3 playerCenter = player.GetCenter();
            Vector3 center = GetCenter();

            if (playerCenter.y > center.y + _aboveFactor
            && playerCenter.x >= center.x - halfRange
            && playerCenter.x <= center.x + halfRange)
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
    public override void APIUpdate()
    {
        base.APIUpdate();       
    }

    //-------------------------------------------------------------------------------------------
    private void Shoot()
    {
        // The bullet goes straight up at _bulletSpeed, whatever the facing.
        ThrowItem(
            _bulletPref,
            Vector3.up * _bulletSpeed,
            _crashParticles,
            _trailParticles, false);
    }

    //-------------------------------------------------------------------------------------------
    public override void Hit(CThrownItem aItem)
    {
        base.Hit(aItem);
        Debug.Log("HIT");
    }

    //-------------------------------------------------------------------------------------------
    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }
}
