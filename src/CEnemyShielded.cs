/*
 * Gives a walking enemy a frontal shield. Thrown items and player melee attacks from the side it
 * faces are blocked, while those from behind reach the base class. Reflected items are marked
 * enemy-owned, and enemy-owned items never reach base.Hit here. Behaviour runs the walker logic
 * first and then advances a melee-shield cooldown.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemyShielded : CEnemyWalker 
{
    [SerializeField]
    [Header("Shield enemy")]
    private AudioClip[] _fxShieldBounce;

    [SerializeField]
    private AudioClip _fxMeleeShield;

    [SerializeField]
    private GameObject _parMeleeHitWeak;

    /// <summary>
    /// Passed to Reflect when a thrown item is bounced back.
    /// </summary>
    [SerializeField]
    private float _shieldSpeedIncrease = 2;
    private float _meleeShieldTimer;
    private bool _meleeShieldFlag;
    [SerializeField]
    private float _meleeShieldCooldown = 0.5f;

    //-------------------------------------------------------------------------------------------
    private readonly int TRIGGER_PROTECT = Animator.StringToHash("Protect");

    //-------------------------------------------------------------------------------------------
    public override void Hit(CThrownItem aItem)
    {
        // Facing right (_direction > 0) with the item moving left, or the mirror case, means the
        // item is flying into the shield.
        if (_state != State.HIT)
        {
            if (_direction > 0 && aItem.GetVelX() < 0 ||
                _direction < 0 && aItem.GetVelX() > 0)
            {
                _animator.SetTrigger(TRIGGER_PROTECT);
                CAudioManager.Inst.PlayRandomFX(_fxShieldBounce);
                aItem.SetOwnedByEnemy(true);
                aItem.Reflect(_shieldSpeedIncrease, null);
                EndTurn();
                return;
            }
            else if (!aItem.IsOwnedByEnemy())
            {
                base.Hit(aItem);
            }
        }
        else if (!aItem.IsOwnedByEnemy())
        {
            base.Hit(aItem);
        }
    }

    //-------------------------------------------------------------------------------------------
    public override void MeleeHit(CGameObject aObject)
    {
        if (_state != State.HIT)
        {
            // The attacker is in front when it is on the facing side of the center. A frontal
            // attack always returns without calling base.MeleeHit, so during the cooldown, or from
            // a non-player, it is simply ignored.
            if (_direction > 0 && aObject.GetPosX() > GetCenter().x ||
                _direction < 0 && aObject.GetPosX() < GetCenter().x)
            {
                if (!_meleeShieldFlag && aObject.CompareTag("Player"))
                {
                    _animator.SetTrigger(TRIGGER_PROTECT);

                    Transform vfx = CFX_SpawnSystem.GetNextObject(_parMeleeHitWeak, true).transform;
                    CPlayer player = aObject.GetComponent<CPlayer>();
                    vfx.position = player.GetCenter();
                    CAudioManager.Inst.PlayFX(_fxMeleeShield);

                    StartMeleeShieldCooldown(_meleeShieldCooldown);
                    EndTurn();
                    player.MeleeEnemyHit(this);
                }
                return;
            }
        }
        base.MeleeHit(aObject);
    }

    //-------------------------------------------------------------------------------------------
    private void StartMeleeShieldCooldown(float aTime)
    {
        // The timer starts from 0; Behaviour clears the flag once the timer reaches
        // _meleeShieldCooldown.
        _meleeShieldTimer = 0;
        _meleeShieldFlag = true;
    }
    //-------------------------------------------------------------------------------------------
    private void StopMeleeShieldCooldown()
    {
        _meleeShieldFlag = false;
    }

    //-------------------------------------------------------------------------------------------
    protected override void Behaviour()
    {
        base.Behaviour();

        if (_meleeShieldFlag)
        {
            // The timer is checked before it is incremented, so with the default 0.5 at 60 ticks
            // per second the shield blocks again after roughly 30 ticks.
            if (_meleeShieldTimer >= _meleeShieldCooldown)
            {
                StopMeleeShieldCooldown();
            }
            _meleeShieldTimer += Time.deltaTime;
        }
    }
}
