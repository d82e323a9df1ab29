/*
 * Drives a 2D enemy through a round-start wait, its own movement, knockback after being hit, a
 * warp back to the top after dropping below the camera, and death. Each APIUpdate first runs the
 * current state. It then decays the accumulated knockback force and hands it to the base character
 * update, and last checks the borders. Thrown items, melee contact and other knocked-back enemies
 * all lead into Knockback and the HIT state, and wall or floor collisions queue a bounce that the
 * next HIT update applies. Subclasses supply movement through OnBehaviour, run once on entering
 * BEHAVING, and Behaviour, run on every BEHAVING frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using InControl;

public class CEnemy : CCharacterGameObject2D
{
    protected enum State
    {
        START_ROUND,
        BEHAVING,
        WARPING,
        HIT,
        DYING
    }
    [Tooltip("Do other enemies turn when face with this?")]
    [SerializeField]
    bool _obstacleToOthers = true;

    /// <summary>
    /// Collider offset taken in Awake; GetCenter adds it to the position, so the centre follows the
    /// object without reading the collider again.
    /// </summary>
    Vector3 _center;

    [SerializeField, ReadOnly]
    protected State _state;

    [SerializeField]
    SpriteRenderer _sprite;

    /// <summary>
    /// Minimum time between two bounces in HIT, so one impact that reports contacts over several
    /// frames reflects the velocity only once.
    /// </summary>
    [SerializeField]
    float _minBounceInterval = 0.2f;
    /// <summary>
    /// Bounce scales the reflected velocity along the contact normal by this factor and the part
    /// along the surface by _hBounceFactor.
    /// </summary>
    [Range(0, 1), SerializeField]
    float _vBounceFactor = 0.7f;
    [Range(0, 1), SerializeField]
    float _hBounceFactor = 0.3f;
    [Range(0, 1), SerializeField]
    float _throughGlassFactor = 0.8f;

    /// <summary>
    /// While true, collisions in HIT queue no bounce; set by IgnoreBounce and cleared by APIUpdate
    /// once _bounceTimer reaches _minBounceInterval.
    /// </summary>
    bool _ignoreBounceThisFrame;
    float _bounceTimer;
    /// <summary>
    /// Set with _bounceNormal by APIOnCollisionEnter2D and consumed by the next HIT update, which
    /// applies the bounce.
    /// </summary>
    bool _bounceThisFrame;
    Vector3 _bounceNormal;
    protected Collider2D _collider;

    /// <summary>
    /// Facing as 1 or -1; mirrors the bullet spawn offset and is flipped when a HIT bounce hits a
    /// mostly horizontal normal.
    /// </summary>
    protected int _direction = 1;

    protected bool _collidesLeft, _collidesRight;
    /// <summary>
    /// Latch for the side collision callbacks: the first qualifying contact sets _collidesLeft or
    /// _collidesRight and clears this.
    /// </summary>
    protected bool _canCheck = false;
    protected bool _isHiding = false;

    //knockback
    [SerializeField]
    float _knockbackResistance = 0.1f;
    [SerializeField]
    float _verticalKnockbackFactor = 0.5f;
    [SerializeField]
    float _knockbackIncreaseInitial = 0.1f;
    [SerializeField]
    float _knockbackLimit = 1f;
    [SerializeField]
    float _knockbackStart = 0.7f;
    [SerializeField, Header("Hit and knockback")]
    float _hitTimeExtra;
    /// <summary>
    /// Overwritten by each Knockback with the current _knockbackValue, so hit stun gets longer with
    /// every hit until the limit is reached.
    /// </summary>
    [SerializeField]
    float _hitTime;
    /// <summary>
    /// Knockback accumulated from every hit; it decays each update and is passed to the base as
    /// delta speed.
    /// </summary>
    Vector3 _knockbackForce;
    /// <summary>
    /// Grows by _knockbackIncreaseInitial per hit up to _knockbackLimit; APIInit resets it to
    /// _knockbackStart.
    /// </summary>
    float _knockbackValue = 0.7f;

    [SerializeField]
    float _shieldAttack = 30f;
    float _stateTime = 0;

    //particles
    [SerializeField, Header("Particles")]
    GameObject _parMeleeHit;

    //items
    [SerializeField, Header("Items")]
    protected Vector3 _bulletSpawnPos;

    [SerializeField]
    protected Animator _animator;
    readonly int BOOL_HIT = Animator.StringToHash("Hit");

    //sfx
    [SerializeField, Header("Sounds")]
    AudioClip[] _fxDeath;
    [SerializeField]
    AudioClip[] _fxMeleeHit;
    [SerializeField]
    float _fallSoundTime = 0.5f;
    [SerializeField]
    AudioClip[] _fxFall;
    [SerializeField]
    AudioClip[] _fxFire;
    /// <summary>
    /// Looping fall sound while it plays; StopFX nulls it so a new one may start later.
    /// </summary>
    CAudioSource _soundFallingTemp;
    /// <summary>
    /// Player credited with the kill; it is kept across hits and overwritten only by a non-null
    /// player or an enemy's attacker.
    /// </summary>
    CPlayer _attacker;

    public override void Awake()

    {
        base.Awake();

        // The collider must be a BoxCollider2D on this object, as its offset and the subclass
        // bounds checks rely on it.
        _collider = GetComponent<BoxCollider2D>();
        _center = _collider.offset;
        SetState(State.START_ROUND);
        SetOnCollisionRight(OnCollisionRight);
        SetOnCollisionLeft(OnCollisionLeft);

    }

    public override void APIInit()
    {
        base.APIInit();
        SetVel(Vector3.zero);
        SetDeltaSpeed(Vector3.zero);
        _knockbackForce = Vector3.zero;
        // Restarting the scale means the first hit after reinit uses _knockbackStart for both hit
        // time and force multiplier.
        _knockbackValue = _knockbackStart;

        SetState(State.START_ROUND);
    }

    /// <summary>
    /// Switches state, restarts _stateTime and always stops the fall sound, then does the entry
    /// work of the new state.
    /// </summary>
    void SetState(State aState )
    {
        _state = aState;
        _stateTime = 0;

        //音
        StopFX(ref _soundFallingTemp);

        switch (_state)
        {
            case State.START_ROUND:
                break;
            case State.BEHAVING:
                OnBehaviour();
                break;
            case State.HIT:
                SetVel(Vector3.zero);
                // Turns gravity back on for the knocked-back flight, as subclasses may have set
                // vertical acceleration to zero.
                SetAccelY(-CGameManager.Inst.GetGravity());

                // Opens the ignore window at once, so the contact that caused the hit does not
                // bounce the enemy on the same frame.
                IgnoreBounce();
                break;
            case State.DYING:
                SetVel(Vector3.zero);
                SetAccel(Vector3.zero);
                CCamera.Inst.Shake(CGlobalValues.PlayerDieShake);
                break;
            case State.WARPING:
                SetVelY(0);
                // The object stays hidden for CGlobalValues.EnemyRespawnTime before the WARPING
                // case reactivates it.
                gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Per-frame step: run the state, add time, decay knockback, apply it, call the base update,
    /// then kill or wrap at the borders; a state change returns early and skips everything after
    /// the switch.
    /// </summary>
    public override void APIUpdate()
    {
        switch (_state)
        {
            case State.START_ROUND:
                if (CGameManager.Inst.IsInPlay())
                {
                    SetState(State.BEHAVING);
                    return;
                }
                break;
            case State.BEHAVING:
                Behaviour();

                //音
                if (_fxFall != null)
                {
                    // _stateTime counts from entering BEHAVING, so the sound waits only for the
                    // first _fallSoundTime of the state, and only one clip plays at a time.
                    if (GetVelY() < 0 && _soundFallingTemp == null && _stateTime > _fallSoundTime)
                    {
                        _soundFallingTemp = CAudioManager.Inst.PlayRandomFX(_fxFall, false);
                    }
                    else if (GetVelY() >= 0)
                    {
                        StopFX(ref _soundFallingTemp);
                    }
                }


                break;
            case State.HIT:
                if(_controller.isGrounded)
                {
                    StopFX(ref _soundFallingTemp);
                }
                // Applies the queued bounce to both the velocity and the knockback force so they
                // keep pointing the same way; a mostly horizontal normal means a side wall and
                // turns the enemy around.
                if (_bounceThisFrame)
                {
                    SetVel(Bounce(GetVel(), _bounceNormal));
                    _knockbackForce = Bounce(_knockbackForce, _bounceNormal);
                    if (Mathf.Abs(_bounceNormal.x) > Mathf.Abs(_bounceNormal.y))
                    {
                        SetDirection(_direction * -1);
                        Turn(_direction);
                    }
                    IgnoreBounce();
                    _bounceThisFrame = false;
                }
                if (_ignoreBounceThisFrame)
                {
                    // The check comes before the increment, so with an interval of 0.2 and frames
                    // of 0.05 the flag clears on the fifth update after the window opened.
                    if (_bounceTimer >= _minBounceInterval)
                    {
                        _ignoreBounceThisFrame = false;
                    }
                    _bounceTimer += Time.deltaTime;
                }

                // Hit stun ends only when both the time is up and the enemy is grounded; a knocked
                // enemy still in the air stays in HIT.
                if (_stateTime >= _hitTime && _controller.isGrounded)
                {
                    SetRotation(Quaternion.identity);
                    _animator.SetBool(BOOL_HIT, false);

                    _knockbackForce = Vector3.zero;
                    SetState(State.BEHAVING);
                    return;
                }
                break;
            case State.WARPING:
                if (_stateTime >= CGlobalValues.EnemyRespawnTime)
                {
                    gameObject.SetActive(true);
                    CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>().Play(GetCenter());
                    SetState(State.BEHAVING);
                    return;
                }
                break;
            default:
                break;
        }

        _stateTime += Time.deltaTime;

        // Forces whose squared length is under _threshold are zeroed; normalized of a zero vector
        // is zero, so the next line then changes nothing.
        if (_knockbackForce.sqrMagnitude < _threshold)
        {
            _knockbackForce = Vector3.zero;
        }
        // Linear decay of the length: with a resistance of 0.1 and a 0.02 s frame, 0.002 is
        // removed per frame whatever the direction.
        _knockbackForce -= _knockbackForce.normalized * _knockbackResistance * Time.deltaTime;
        

        // An upward component is pulled down by the current vertical acceleration, which is
        // negative while gravity is on; a downward component is left alone.
        if (Mathf.Abs(_knockbackForce.y) <= _threshold)
        {
            _knockbackForce.y = 0;
        }
        else
        {
            float gravityForce = (GetAccelY() * Time.deltaTime);
            if (_knockbackForce.y > 0)
            {
                _knockbackForce.y += gravityForce;
            }
        }
        // Must be set before base.APIUpdate so that this frame's base update sees the decayed
        // force.
        SetDeltaSpeed(_knockbackForce);
        base.APIUpdate();

        if (!IsDead())
        {
            // In HIT, leaving any edge of the game area kills; in BEHAVING, dropping below the
            // camera warps the enemy to the top and crossing a side edge wraps it to the other
            // side.
            if (_state == State.HIT)
            {
                if (GetPosY() < CGameManager.Inst.GetBorderBottom())
                {
                    Kill();
                }
                else if (GetPosX() < CGameManager.Inst.GetBorderLeft())
                {
                    Kill();
                }
                else if (GetPosX() > CGameManager.Inst.GetBorderRight())
                {
                    Kill();
                }
                else if (GetPosY() > CGameManager.Inst.GetBorderTop())
                {
                    Kill();
                }
            }
            else if (_state == State.BEHAVING)
            {
                //out of bot
                if (GetPosY() < CGameManager.Inst.GetCameraBorderBot() + CGlobalValues.SpawnDistanceBottom)
                {
                    // One portal plays at the old position; the WARPING case plays another at the
                    // new top position when the enemy reappears.
                    CEnemyRespawnPortal port = CObjectsPool.GetNextObject(CGlobalValues.EnemyRespawnPortal).GetComponent<CEnemyRespawnPortal>();

                    port.Play(GetCenter());
                    port.Rotate(0);
                    SetPosY(CGameManager.Inst.GetCameraBorderTop() - CGlobalValues.SpawnDistanceTop);
                    SetState(State.WARPING);
                }
                else if (GetPosX() < CGameManager.Inst.GetBorderLeft())
                {
                    // Horizontal wrap: the enemy is placed on the opposite border.
                    SetPosX(CGameManager.Inst.GetBorderRight());
                }
                else if (GetPosX() > CGameManager.Inst.GetBorderRight())
                {
                    SetPosX(CGameManager.Inst.GetBorderLeft());
                }
            }
        }

    }

    /// <summary>
    /// Hook run once on each entry into BEHAVING, from round start, hit recovery or warp.
    /// </summary>
    protected virtual void OnBehaviour()
    {

    }

    /// <summary>
    /// Hook run on every BEHAVING update before knockback and the base update.
    /// </summary>
    protected virtual void Behaviour()
    {
    }


    /// <summary>
    /// Only contacts whose first point lies right of the enemy's position count, so a contact on
    /// the other side does not set the flag.
    /// </summary>
    void OnCollisionRight(CCollision2D[] aCollisions)
    {
        if (_canCheck)
            for (int i = 0; i < aCollisions.Length; i++)
            {
                CCollision2D col = aCollisions[i];
                if (!col.NULL)
                {
                    if (GetPosX() < col.contacts[0].point.x)
                    {
                        _collidesRight = true;
                        _canCheck = false;
                    }
                }
            }
    }
    void OnCollisionLeft(CCollision2D[] aCollisions)
    {
        if (_canCheck)
            for (int i = 0; i < aCollisions.Length; i++)
            {
                CCollision2D col = aCollisions[i];
                if (!col.NULL)
                {
                    if (GetPosX() > col.contacts[0].point.x)
                    {
                        _collidesLeft = true;
                        _canCheck = false;
                    }
                }
            }
    }

    /// <summary>
    /// A player touching a non-hiding enemy is hit unless blocking or dead; a knocked-back enemy
    /// passes the hit on to any enemy it touches.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D aCol)
    {
        if (aCol.gameObject.tag == "Player" && !aCol.GetComponent<CPlayer>().IsBlocking() && !aCol.GetComponent<CPlayer>().IsDead() && !_isHiding)
        {
            CPlayer player = aCol.GetComponent<CPlayer>();
            player.MeleeEnemyHit(this);
        }
        else if (aCol.gameObject.tag == "Enemy" && _state == State.HIT)
        {
            CEnemy enemy = aCol.gameObject.GetComponent<CEnemy>();
            enemy.MeleeHit(this);
        }
    }

    /// <summary>
    /// Values other than 1 and -1 leave the sprite flip as it is.
    /// </summary>
    public void Turn(int aDir)
    {
        if (aDir == 1)
        {
            _sprite.flipX = false;
        }
        else if (aDir == -1)
        {
            _sprite.flipX = true;
        }
    }

    /// <summary>
    /// Marks the enemy dead and places the death particles at the nearest screen edge, turned to
    /// point inward, so a death off-screen stays visible; then plays the sound, hides the object
    /// and credits the attacker if one is known.
    /// </summary>
    public void Kill()
    {
        SetDead(true);
        SetState(State.DYING);
        // Screen corners in world space.
        Vector3 topRight = CCamera.Inst.ScreenToWorld(Vector2.one, GetCenter());
        Vector3 bottomLeft = CCamera.Inst.ScreenToWorld(Vector2.zero, GetCenter());
        Quaternion rotation = Quaternion.identity;
        Vector3 pos = GetCenter();

        if (pos.x > topRight.x)//I'm outside on right
        {
            // Outside on the right but above the bottom of the screen counts as the side; below
            // the bottom it counts as the corner and uses the corner angle and offset.
            if (pos.y > bottomLeft.y)//I'm the side?
            {
                rotation *= Quaternion.Euler(Vector3.forward * CGameManager.Inst.GetDieParticlesSideAngle());
                pos.x = topRight.x + CGameManager.Inst.GetDieDistanceFromBorderSide().x;
                pos.y += CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            }
            else//I'm the corner!
            {
                rotation *= Quaternion.Euler(Vector3.forward * CGameManager.Inst.GetDieParticlesCornerAngle());
                pos.x = topRight.x + CGameManager.Inst.GetDieDistanceFromBorderCorner().x;
                pos.y += CGameManager.Inst.GetDieDistanceFromBorderCorner().y;
            }
        }
        else if (pos.x < bottomLeft.x)//I'm outside on left
        {
            if (pos.y > bottomLeft.y)//I'm the side?
            {
                rotation *= Quaternion.Euler(Vector3.forward * -CGameManager.Inst.GetDieParticlesSideAngle());
                pos.x = bottomLeft.x - CGameManager.Inst.GetDieDistanceFromBorderSide().x;
                pos.y += CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            }
            else//I'm the corner!
            {
                rotation *= Quaternion.Euler(Vector3.forward * -CGameManager.Inst.GetDieParticlesCornerAngle());
                pos.x = bottomLeft.x - CGameManager.Inst.GetDieDistanceFromBorderCorner().x;
                pos.y += CGameManager.Inst.GetDieDistanceFromBorderCorner().y;
            }
        }
        // The vertical clamp runs after the horizontal case, so a bottom-corner death takes its y
        // from here instead of the corner offset; the top edge adds a 180 degree turn.
        if (pos.y > topRight.y)
        {
            pos.y = topRight.y + CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            rotation *= Quaternion.Euler(Vector3.forward * 180f);
        }
        else if (pos.y < bottomLeft.y)
        {
            pos.y = bottomLeft.y - CGameManager.Inst.GetDieDistanceFromBorderSide().y;
        }

        Transform par = CFX_SpawnSystem.GetNextObject(CGameManager.Inst.GetDieParticles(), true).transform;
        par.position = pos;
        par.rotation = rotation;
        ParticleSystem part = par.GetComponent<ParticleSystem>();
        part.Play();
        //sound
        CAudioManager.Inst.PlayRandomFX(_fxDeath, false);

        gameObject.SetActive(false);

        if (_attacker != null)
        { CMatchDataCollection.RegisterEnemyKill(_attacker); }
    }

    /// <summary>
    /// Hits while dead or hiding are ignored and the item survives; otherwise the item is killed
    /// and its player becomes the attacker.
    /// </summary>
    public virtual void Hit(CThrownItem aItem)
    {
        if (!IsDead() && !_isHiding)
        {
            Vector3 damage = aItem.GetEnemyDamage();
            HitForce(damage, aItem.GetPlayer());
            aItem.Kill(true, true);
            if (aItem.GetPlayer() != null)
            {
                _attacker = aItem.GetPlayer();
            }
        }
    }

    /// <summary>
    /// On the ground, part of the hit is redirected so the enemy lifts off instead of sliding or
    /// being driven into the floor; in the air the damage is used as given.
    /// </summary>
    private void HitForce(Vector3 aDamage, CPlayer aAttacker)
    {
        if (_controller.isGrounded)
        {
            // With a deviation of 0.3, damage (10, 2) becomes (7, 5) and (-10, 2) becomes (-7, 5):
            // the lost horizontal part is always added upward.
            if (Mathf.Abs(aDamage.x) > Mathf.Abs(aDamage.y))
            {
                float dif = aDamage.x * (CGlobalValues.KnockbackDeviation);
                aDamage.x -= dif;
                aDamage.y += Mathf.Abs(dif);
            }
            else if (aDamage.y < 0)
            {
                // With a deviation of 0.3, (0, -10) becomes y = -7, and 3 units go sideways away
                // from the attacker.
                float dif = aDamage.y * (CGlobalValues.KnockbackDeviation);
                aDamage.y -= dif;
                //lado do playerHit
                if (aAttacker == null)
                {
                    // With no attacker the side is picked at random.
                    dif = ((UnityEngine.Random.value > 0.5f) ? 1 : -1) * dif;
                }
                else if ((aAttacker.GetCenter() - GetCenter()).x < 0)
                {
                    // Attacker on the left: push to the right.
                    dif = Mathf.Abs(dif);
                }
                else
                {
                    dif = -Mathf.Abs(dif);
                }

                aDamage.x += dif;
            }
        }
        Knockback(aDamage);
        SetState(State.HIT);
        //bouncing stuff done in entercol
    }

    /// <summary>
    /// Reflects the velocity about the summed, normalized normal, then damps the normal and
    /// tangential parts apart. With velocity (4, -6), normal (0, 1) and the default factors, the
    /// reflection is (4, 6) and the result is (1.2, 4.2).
    /// </summary>
    public Vector3 Bounce(Vector3 aVel, Vector3 aNormal)
    {
        aNormal.Normalize();
        Vector3 reflect = Vector3.Reflect(aVel, aNormal);
        Vector3 proj = aNormal * Vector3.Dot(reflect, aNormal);
        Vector3 tangent = reflect - proj;
        reflect = proj * _vBounceFactor + tangent * _hBounceFactor;
        return reflect;
    }
    public Vector3 Bounce(Vector3 aVel, List<CContact> aContacts)
    {
        return Bounce(aVel, GetNormal(aContacts));
    }

    /// <summary>
    /// Opens the bounce ignore window and restarts its timer.
    /// </summary>
    void IgnoreBounce()
    {
        _ignoreBounceThisFrame = true;
        _bounceTimer = 0;
    }

    public virtual void MeleeHit(CGameObject aObject)
    {
        if (!_isHiding)
        {
            // Mathf.Sign returns 1 for zero, so a hitter exactly level in x pushes the enemy to
            // the right.
            float sign = Mathf.Sign(GetPosX() - aObject.GetPosX());
            MeleeHitCalculate(sign);
        }

        if (aObject.transform.CompareTag("Player"))
        {
            // The attacker is recorded even while hiding; when the hitter is another enemy, that
            // enemy's attacker is credited, so chain hits score for the player who began them.
            _attacker = aObject.GetComponent<CPlayer>();
        }
        else if (aObject.transform.CompareTag("Enemy"))
        {
            CEnemy enemy = aObject.GetComponent<CEnemy>();
            _attacker = enemy.GetAttacker();
        }
    }

    /// <summary>
    /// Melee knockback uses a fixed strength of _shieldAttack in the direction pSign, then enters
    /// HIT with particles and sound.
    /// </summary>
    public void MeleeHitCalculate(float pSign)
    {

        Knockback(_shieldAttack * pSign);
        SetState(State.HIT);
        //Particles

        GameObject par = CFX_SpawnSystem.GetNextObject(_parMeleeHit, true);
        par.transform.position = GetCenter();

        //sound
        CAudioManager.Inst.PlayRandomFX(_fxMeleeHit, false);
    }

    /// <summary>
    /// Adds the hit to the running knockback. Start 0.7, step 0.1 and limit 1 give multipliers 1.7,
    /// 1.8, 1.9, 2.0 and then 2.0 on later hits, with matching hit times.
    /// </summary>
    private void Knockback(Vector3 aHitForce)
    {
        _hitTime = _knockbackValue;
        Vector3 force = aHitForce * (1f + _knockbackValue);
        _knockbackValue += _knockbackIncreaseInitial;
        if (_knockbackValue > _knockbackLimit)
        {
            _knockbackValue = _knockbackLimit;
        }

        _knockbackForce += force;
        // Faces toward where the hit came from, the opposite of the push.
        Turn(-CMath.Sign(force.x));
        CCamera.Inst.PlayerHitShake();
        _animator.SetBool(BOOL_HIT, true);
    }
    /// <summary>
    /// Unlike the vector version, the force is not scaled by the knockback value; only hit time and
    /// the counter grow.
    /// </summary>
    private void Knockback(float aHitForce)
    {
        _hitTime = _knockbackValue;
        float force = aHitForce;
        _knockbackValue += _knockbackIncreaseInitial;
        if (_knockbackValue > _knockbackLimit)
        {
            _knockbackValue = _knockbackLimit;
        }

        // The vertical part is always upward: force -30 with factor 0.5 adds (-30, 15).
        _knockbackForce += new Vector3(force, Mathf.Abs(force * _verticalKnockbackFactor));
        Turn(-CMath.Sign(force));
        CCamera.Inst.PlayerHitShake();
        _animator.SetBool(BOOL_HIT, true);
    }

    /// <summary>
    /// Glass that breaks slows the enemy in any state; glass that holds bounces a HIT enemy at
    /// once, outside the ignore window. Other contacts only queue a bounce for the HIT update.
    /// </summary>
    void APIOnCollisionEnter2D(CCollision2D aCol)
    {
        if (aCol.gameObject.tag == "Glass")
        {
            CGlassWall wall = aCol.gameObject.GetComponent<CGlassWall>();
            bool broke = wall.Hit(this, aCol.contacts[0].normal);
            if (broke == false && _state == State.HIT)
            {
                SetVel(Bounce(GetVel(), aCol.contacts));
            }
            else if (broke == true)
            {
                SetVel(GetVel() * _throughGlassFactor);
            }
        }
        else
        {
            if (!_ignoreBounceThisFrame && _state == State.HIT)
            {
                _bounceNormal = GetNormal(aCol.contacts);
                _bounceThisFrame = true;
            }

        }

    }

    public void SetDirection(int aDir)
    {
        _direction = aDir;
    }
    /// <summary>
    /// Position plus the collider offset saved in Awake.
    /// </summary>
    public Vector3 GetCenter()
    {
        return GetPos() + _center;
    }

    /// <summary>
    /// Sums the contact normals without normalizing; Bounce normalizes the result, and an empty
    /// list gives zero.
    /// </summary>
    Vector3 GetNormal(List<CContact> aContacts)
    {
        Vector3 norm = Vector3.zero;
        for (int i = 0; i < aContacts.Count; i++)
        {
            CContact contact = aContacts[i];
            norm += contact.normal;
        }

        return norm;
    }

    public CPlayer GetAttacker()
    {
        return _attacker;
    }

    /// <summary>
    /// Takes the reference by ref so the caller's field is nulled and the fall sound can start
    /// again.
    /// </summary>
    protected void StopFX(ref CAudioSource aSource)
    {
        if (aSource != null)
        {
            aSource.Stop();
            aSource.SetDead(true);
            aSource = null;
        }
    }

    /// <summary>
    /// Takes a bullet from the wave manager, places it at the spawn offset mirrored by _direction,
    /// marks it as enemy-owned and throws it with aVel.
    /// </summary>
    protected CThrownItem ThrowItem(GameObject aPref, Vector3 aVel, GameObject aCrashParticles, GameObject aTrailParticles, bool aUsesGravity = false)
    {
        CThrownItem bullet = CWavesManager.Inst.GetBullet(aPref);
        bullet.SetPos(GetPos() + Vector3.up * _bulletSpawnPos.y + Vector3.right * _direction * _bulletSpawnPos.x);
        bullet.Revive();
        bullet.SetParticles(aTrailParticles, aCrashParticles, Color.black);
        bullet.SetOwnedByEnemy(true);
        bullet.SetUseGravity(aUsesGravity);

        bullet.Throw(aVel);

        //audio
        CAudioManager.Inst.PlayRandomFX(_fxFire, false);

        return bullet;
    }

    /// <summary>
    /// Flag set in the inspector; other enemies turn when they face this one.
    /// </summary>
    public bool IsObstacle()
    {
        return _obstacleToOthers;
    }

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.DrawSphere(GetPos() + Vector3.up * _bulletSpawnPos.y + Vector3.right * _direction * _bulletSpawnPos.x, 0.2f);
    }
}
