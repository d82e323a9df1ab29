/*
 * Runs one player-controlled character in a 2D arena. Each APIUpdate reads this player's joystick
 * through CGameInput and drives two state machines: a movement one (round start, idle, walk, jump,
 * fall, hit, dying, taunt) and an item one (idle, grabbing, charging, firing). Decaying knockback
 * is then added to the velocity before the base character update runs. Hits arrive through Hit,
 * MeleeHit and MeleeEnemyHit; each grows a lasting knockback multiplier, reported as damage, and
 * puts the player in HIT, where contacts make it bounce. Setup order: Awake caches components,
 * SetNumber binds assignment, character and particles, then APIInit applies match rules and calls
 * Restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using GartaLio;

public class CPlayer : CCharacterGameObject2D
{
    #region VARIABLE ANIMATORS
    /// <summary>
    /// Movement states. SetState does each state's entry work and APIUpdate its per-frame work;
    /// START_ROUND waits for play to begin and DYING waits out the respawn timers.
    /// </summary>
    private enum State { START_ROUND, IDLE, WALKING, JUMPING, FALLING, HIT, DYING, TAUNT }
    /// <summary>
    /// Animator parameter hashes are computed once per instance, so the per-frame Animator calls
    /// pass ints instead of strings.
    /// </summary>
    private int ANIM_STATE_IDLE = Animator.StringToHash("IDLE");
    private int ANIM_STATE_DEFEAT = Animator.StringToHash("DEFEAT");

    private int ANIM_VAR_SPEED = Animator.StringToHash("Speed");
    private int ANIM_VAR_SPEED_Y = Animator.StringToHash("SpeedY");
    private int ANIM_VAR_JUMP = Animator.StringToHash("Jump");
    private int ANIM_VAR_GROUNDED = Animator.StringToHash("Grounded");
    private readonly int ANIM_VAR_GROUND_TIME = Animator.StringToHash("GroundTime");
    private readonly int ANIM_VAR_AIR_TIME = Animator.StringToHash("AirTime");
    private int ANIM_VAR_HIT = Animator.StringToHash("Hit");
    private int ANIM_VAR_VICTORY = Animator.StringToHash("Victory");
    private int ANIM_VAR_HIT_TRIGGER = Animator.StringToHash("HitTrigger");
    private int ANIM_VAR_TAUNT_TRIGGER = Animator.StringToHash("Taunt");
    private int ANIM_VAR_PODIUM_TAUNT_TRIGGER = Animator.StringToHash("PodiumTaunt");
    private int ANIM_VAR_TAUNT_EXIT_TRIGGER = Animator.StringToHash("TauntExit");
    #endregion

    #region VARIABLES

    // PARTICLES
    [SerializeField] private ParticleSystem _parMovement = default;
    /// <summary>
    /// True from the start of a jump until the jump is cut short or _jumpHoldTime passes; while
    /// true, releasing jump drops the upward speed to _smallJumpSpeed.
    /// </summary>
    private bool _jumpHoldActive = false;
    [Header("Movement")]
    [SerializeField] private float _walkSpeed = 5.0f;
    /// <summary>
    /// With the defaults a jump launches at 6 units/s; releasing the button within 0.3 s of the
    /// jump starting replaces the vertical speed with 2, giving a short hop, while releasing later
    /// changes nothing.
    /// </summary>
    [SerializeField] private float _jumpSpeed = 6.0f;
    [SerializeField] private float _jumpHoldTime = 0.3f;
    [SerializeField] private float _smallJumpSpeed = 2.0f;
    /// <summary>
    /// Bounce keeps this share of the velocity along the contact normal and _hBounceFactor of the
    /// part along the surface; bounces happen only in the HIT state.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float _vBounceFactor = 0.7f;
    [SerializeField, Range(0f, 1f)] private float _hBounceFactor = 0.3f;
    /// <summary>
    /// Velocity multiplier after breaking a glass wall: the default 0.8 keeps 80% of the speed.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float _throughGlassFactor = 0.8f;
    [SerializeField] private GameObject _parJump = default;
    /// <summary>
    /// 1 faces right and -1 faces left; also mirrors the item hold point and the direction of
    /// horizontal throws.
    /// </summary>
    private int _direction = 1;
    /// <summary>
    /// Jump buffer length: a jump pressed in the air is remembered this long and, if still held,
    /// fires on landing.
    /// </summary>
    [SerializeField] private float _landJumpWindow = 0.1f;
    /// <summary>
    /// Window after landing on glass during which a jump press while FALLING still jumps;
    /// _glassJumpTimer only advances on FALLING frames without a press.
    /// </summary>
    [SerializeField] private float _glassJumpTime = 0.5f;
    [SerializeField] private GameObject _parGlassJump = default;
    private float _glassJumpTimer = 0;
    private bool _canGlassJump = false;

    // CONTROLLERS
    [SerializeField] private int _joystick = 0;
    private CControllerScheme _controllerScheme = null;

    // RENDERER
    [SerializeField] private SpriteRenderer _sprite = default;

    // STATES
    [SerializeField, ReadOnly] private State _state = State.IDLE;
    /// <summary>
    /// Seconds since the last SetState; reset there and advanced near the end of APIUpdate.
    /// </summary>
    private float _stateTime = 0.0f;

    // FIRING
    private enum FireState { IDLE, GRABBING, CHARGING, FIRING }
    /// <summary>
    /// Item cycle: IDLE goes to GRABBING when fire grabs the targeted item, to CHARGING on a second
    /// press or after holding fire _autoChargeTime, to FIRING on release (the throw happens on
    /// entry), and back to IDLE on the next Fire call.
    /// </summary>
    private enum FireDirection { UP, DOWN, HORIZONTAL }
    [SerializeField, ReadOnly] private FireState _fireState = FireState.IDLE;
    private float _fireStateTime = 0.0f;
    /// <summary>
    /// While GRABBING this counts how long fire is held toward auto-charge; entering CHARGING
    /// resets it, and it then measures the charge, capped at _maxChargeTime when firing.
    /// </summary>
    private float _chargeTime = 0;
    /// <summary>
    /// Set by OnCollisionTop and cleared just before the base update each frame; JUMPING reads it
    /// to end the rise on a ceiling.
    /// </summary>
    private bool _collidesTop = false;
    /// <summary>
    /// Time the current item has been held, counted across GRABBING and CHARGING, for the
    /// ItemTimeLimit rule.
    /// </summary>
    private float _holdItemTimer = 0;

    // ELEVATOR
    private CElevator _elevator = null;

    // FLIPPING
    private Animator _animator = null;

    // KNOCKBACK
    private bool _jumpPressed = false;
    /// <summary>
    /// Seconds since the buffered jump press, compared against _landJumpWindow.
    /// </summary>
    private float _jumpPressedTime = 0f;
    /// <summary>
    /// Upper bound on a HIT state. Restart sets it to _hitTimeInitial, and each knockback adds the
    /// current _knockbackIncrease, so later hits stun longer.
    /// </summary>
    private float _hitTime = 0;
    [Header("Hit and knockback")]
    [SerializeField] private float _hitTimeInitial = 1.0f;
    /// <summary>
    /// Subtracted from the knockback vector's length per second of play.
    /// </summary>
    [SerializeField] private float _knockbackResistance = 0.1f;
    [SerializeField] private float _verticalKnockbackFactor = 0.5f;
    /// <summary>
    /// Each damaging knockback adds this to _knockbackIncrease, which is capped at _knockbackLimit;
    /// GetDamage reports the ratio of the two.
    /// </summary>
    [SerializeField] private float _knockbackIncreaseInitial = 0.1f;
    [SerializeField] private float _knockbackLimit = 2.0f;
    /// <summary>
    /// Hit multiplier growth: knockback is scaled by 1 + this value. Restart sets it to 0, so the
    /// first hit after a respawn is unscaled.
    /// </summary>
    private float _knockbackIncrease = 0.1f;
    [SerializeField] private float _recoveryTime = 0.1f;
    private Vector3 _knockbackForce = Vector3.zero;
    private bool _invincible = false;
    private float _invincibleTime = 0;
    /// <summary>
    /// HIT ends early once the knockback vector's squared length falls below this value.
    /// </summary>
    [SerializeField] private float _gainControlKnockback = 0.5f;

    // DAMAGE
    [SerializeField] private float _respawnDamage = 5;
    /// <summary>
    /// Player credited with the last hit; cleared after CGlobalValues.SaveAttackerTime without a
    /// new hit and read through GetAttacker.
    /// </summary>
    private CPlayer _attacker = null;
    private float _attackerTimer = 0;

    // THROWN ITEM
    [SerializeField, ReadOnly] private FireDirection _fireDirection = FireDirection.HORIZONTAL;
    [Header("Item throwing")]
    [SerializeField] private float _minFireVel = 30;
    [SerializeField] private float _maxFireVel = 45;
    [SerializeField] private float _minGravityFactor = 0.1f;
    [SerializeField] private float _maxGravityFactor = 0.5f;
    /// <summary>
    /// Holding fire this long while GRABBING starts charging without a second press.
    /// </summary>
    [SerializeField] private float _autoChargeTime = 0.2f;
    [SerializeField] private float _maxChargeTime = 2.0f;
    /// <summary>
    /// Recoil pushes the thrower back by the throw force times this factor; at the default 0 the
    /// Recoil rule adds no push.
    /// </summary>
    [SerializeField] private float _recoil = 0;
    [SerializeField] private float _maxRecoilTime = 0.5f;
    /// <summary>
    /// Above this horizontal speed the damage particles get a 0.3 s lifetime instead of 0.6 s.
    /// </summary>
    [SerializeField] private float _damageParticleXThreshold = 1.0f;

    // PARTICLES
    [Header("Particles")]
    [SerializeField] private ParticleSystem _parFeedback = default;
    /// <summary>
    /// Category of the grab and charge particles currently built; CreateParticles compares against
    /// it, and the item particle sets are chosen from it, with any category other than MAGIC or
    /// ELECTRIC using the PSYCHIC set.
    /// </summary>
    [SerializeField] private CCharacterData.Category _particleType = CCharacterData.Category.MAGIC;
    [SerializeField] private GameObject _parGrabPsychic = default;
    [SerializeField] private GameObject _parChargePsychic = default;
    [SerializeField] private GameObject _parTrailPsychic = default;
    [SerializeField] private GameObject _parCrashPsychic = default;
    [SerializeField] private GameObject _parGrabElectric = default;
    [SerializeField] private GameObject _parChargeElectric = default;
    [SerializeField] private GameObject _parTrailElectric = default;
    [SerializeField] private GameObject _parCrashElectric = default;
    [SerializeField] private GameObject _parGrabMagic = default;
    [SerializeField] private GameObject _parChargeMagic = default;
    [SerializeField] private GameObject _parTrailMagic = default;
    [SerializeField] private GameObject _parCrashMagic = default;
    [SerializeField] private GameObject _parNoticePrefab = default;
    [SerializeField] private ParticleSystem _throwParticles = default;
    [SerializeField] private ParticleSystem _throwParticlesSmall = default;
    [SerializeField] private ParticleSystem _damageParticles = null;
    [SerializeField] private float _damageParticlesMaxEmission = 50;
    /// <summary>
    /// True once CreateParticles has instantiated a grab/charge particle pair for this player.
    /// </summary>
    private bool _instantiatedParticles = false;
    private ParticleSystem _noticeParticles = null;
    private ParticleSystem _grabParticles = null;
    private ParticleSystem _chargeParticles = null;
    private Transform _parNoticeTransform = null;
    private Transform _parGrabTransform = null;
    private Transform _parChargeTransform = null;
    private GameObject _parCrashPrefab = null;
    private GameObject _parTrailPrefab = null;
    private float _gravityFactor = 0;

    // SHIELD
    [Header("Shield")]
    [SerializeField] public Vector3 _itemPos = Vector3.zero;
    /// <summary>
    /// Blend amount passed to SlerpTo every frame while the item is held.
    /// </summary>
    [SerializeField] public float _grabPower = 0.5f;
    [SerializeField] private float _shieldDuration = 0.35f;
    [SerializeField] private float _shieldCooldown = 1.0f;
    [SerializeField] private float _shieldSpeedIncrease = 2.0f;
    [SerializeField] private float _shieldAttack = 30.0f;
    /// <summary>
    /// Share of explosion damage taken while blocking; non-explosion items are reflected instead of
    /// hurting.
    /// </summary>
    [SerializeField] private float _shieldingExplosionFactor = 0.5f;
    [SerializeField] private GameObject _parMeleeHit = null;
    private CPlayerShield _shieldCollider = null;
    [SerializeField] private ParticleSystem _parShield = null;
    /// <summary>
    /// Shield length after the HalfShieldTime or DoubleShieldTime rule, set in APIInit.
    /// </summary>
    private float _actualShieldDuration = 0.35f;
    private bool _isMeleeAttacking = false;
    private bool _isBlocking = false;
    /// <summary>
    /// Both timers count from the last Block: _shieldTimer ends the block once it passes
    /// _actualShieldDuration, and _shieldCooldownTimer must reach _shieldCooldown before the next
    /// one.
    /// </summary>
    private float _shieldTimer = 0;
    private float _shieldCooldownTimer = 0;
    [SerializeField] private GameObject _shieldBarPrefab = null;
    private CPlayerShieldUI _shieldUI = null;
    [SerializeField] private Vector3 _shieldBarPos = Vector3.zero;

    // MISC
    private int _playerNumber = 1;
    [Header("Misc")]
    [SerializeField] private CPlayerIndicator _playerIndicator = default;
    /// <summary>
    /// Team id from the assignment; respawn pushes skip teammates unless FriendlyFire is on.
    /// </summary>
    [ReadOnly, SerializeField] private int _team = 0;
    [SerializeField] private float _respawnInvulnerabilityTime = 0.5f;
    /// <summary>
    /// After a HIT bounce or a hit start, further non-glass contacts are not turned into bounces
    /// for this many seconds.
    /// </summary>
    [SerializeField] private float _minBounceInterval = 0.2f;
    [SerializeField] private CPlayerGrabArea _grabArea = default;
    private float _blinkTimer = 0;
    [SerializeField] private float _blinkingTime = 0.05f;
    private float _flashTimer = 0;
    /// <summary>
    /// At full charge the flash strength is _flashDecay divided by the time since full charge,
    /// clamped to 0..1 by Lerp.
    /// </summary>
    [SerializeField] private float _flashDecay = 0.05f;
    private Collider2D _collider = null;
    private Color _color = Color.white;
    /// <summary>
    /// Item targeted or held: the nearest touched item while the notice shows, kept while GRABBING
    /// or CHARGING, and cleared on throw or drop.
    /// </summary>
    private CThrownItem _item = null;
    private Camera _playerCamera = null;
    private bool _meleeMode = false;
    private Material _spriteMat;
    private float _flashingAmount = 0;
    /// <summary>
    /// Set from outside through SetTouchItem; feeds the notice logic in APIUpdate.
    /// </summary>
    private CThrownItem _touchItem = null;
    [SerializeField] private CVibration _spawnRumble = null;
    [SerializeField] private float _tauntDuration = 2.1f;
    private CCharacterData _character = null;
    private bool _canTaunt = true;
    /// <summary>
    /// Set by PreRespawn so that it runs once per death; cleared by Restart.
    /// </summary>
    private bool _isRespawning = false;
    private Vector3 _respawnPoint = Vector3.zero;
    [SerializeField] private GameObject _preSpawnParticlesPrefab = default;
    [SerializeField] private CVibration _preSpawnRumble = null;
    /// <summary>
    /// Seconds on the ground and in the air, counted in FixedUpdate and fed to the animator.
    /// </summary>
    private float _groundedTime = 0;
    private float _airTime = 0;
    private bool _isTrailing = false;
    private float _trailTimer = 0;
    [SerializeField] private float _trailInterval = 0.5f;
    [SerializeField] private GameObject _trailPrefab = null;
    private bool _hasNotice = false;
    private CPlayerAssign _assign = null;

    // EXTRA RULES
    [Header("Extra rules")]
    [SerializeField] private bool _clonesActive = false;
    /// <summary>
    /// Bomb clone and graffiti flags are switched on by SetState in WALKING, JUMPING and FALLING
    /// and off in IDLE, HIT, DYING and TAUNT; they only take effect when _clonesActive or
    /// _graffitiActive is set.
    /// </summary>
    private bool _isBombTrailing = false;
    private float _bombcloneTimer = 0;
    [SerializeField] private float _bombcloneInterval = 0.5f;
    [SerializeField] private GameObject _bombclonePrefab = default;

    private bool _graffitiActive = false;
    private bool _isGraffiting = false;
    private float _graffitiTimer = 0;
    [SerializeField] private GameObject _parGraffitiHit = null;
    [SerializeField] private float _graffitiHitHorizontal = 1;
    [SerializeField] private float _graffitiHitVertical = 1;

    /// <summary>
    /// Decided on entering DYING: whether the respawn timers in APIUpdate bring this player back.
    /// </summary>
    private bool _revive = false;
    /// <summary>
    /// Recoil window: once _recoilTimer reaches _recoilTimeLimit, leftover knockback is cleared
    /// unless the player is in HIT.
    /// </summary>
    private bool _recoilState = false;
    private float _recoilTimer = 0;
    private float _recoilTimeLimit = 0;

    // ACHIEVEMENTS
    private bool _movedSides = false;
    /// <summary>
    /// Achievement flags read through MovedSides and Damaged; SetNumber resets them.
    /// </summary>
    private bool _damaged = false;
    /// <summary>
    /// True until the That_key achievement has been unlocked by pressing one of the scheme's
    /// useless buttons.
    /// </summary>
    private bool _checkForUselessKeys = false;

    // VIBRATIONS
    [Header("Vibrations")]
    [Range(0, 1), SerializeField] private float _vibrationHit = 1;
    [SerializeField] private CVibration _vibrationShoot = null;
    [SerializeField] private CVibration _vibrationCharge = null;
    /// <summary>
    /// Set by FullCharge and cleared on entering CHARGING; drives the flash in APIUpdate.
    /// </summary>
    private bool _fullCharged = false;
    [SerializeField] private CVibration _vibrationDie = null;
    /// <summary>
    /// In UI mode GetRule reports every rule off, gravity comes from CGlobalValues, and particles
    /// are parented to the players manager instead of the match.
    /// </summary>
    private bool _uiMode = false;
    private bool _hitByEnemy = false;
    private SpriteRenderer _outlineSprite = null;
    private CReskinWithReference _outlineReskiner = null;
    private Vector3 _center = Vector3.zero;
    private Vector3 _feet = Vector3.zero;
    [ReadOnly, SerializeField] private int _lives = 1;
    /// <summary>
    /// Stays true for _minBounceInterval, timed by _bounceTimer, after each bounce or hit start;
    /// while true, APIOnCollisionEnter2D queues no bounce.
    /// </summary>
    private bool _ignoreBounceThisFrame = false;
    private float _bounceTimer = 0;
    /// <summary>
    /// Queued bounce: the collision callback stores the summed contact normal here, and the HIT
    /// branch of APIUpdate applies it.
    /// </summary>
    private bool _bounceThisFrame = false;
    private Vector3 _bounceNormal = Vector3.zero;
    private CPaletteSwapper _paletteSwapper = null;
    [Header("Sounds")]
    [SerializeField] private AudioClip[] _fxGrab = null;
    [SerializeField] private AudioClip[] _fxMeleeHit = null;
    [SerializeField] private AudioClip[] _fxDeath = null;
    [SerializeField] private AudioClip[] _fxFireShort = null;
    [SerializeField] private AudioClip[] _fxFireLong = null;
    [SerializeField] private AudioClip[] _fxJump = null;
    [SerializeField] private AudioClip _fxLandJump = null;
    [SerializeField] private AudioClip _fxCharge = null;
    [SerializeField] private AudioClip[] _fxShield = null;
    [SerializeField] private AudioClip[] _fxShieldBounce = null;
    [SerializeField] private AudioClip _fxTaunt = null;
    [SerializeField] private AudioClip _fxRespawn = null;
    [SerializeField] private AudioClip _fxPreRespawn = null;
    [SerializeField] private AudioClip _fxFeedback = null;
    [SerializeField] private AudioClip _fxFlash = null;
    [SerializeField] private AudioClip[] _fxFall = null;
    /// <summary>
    /// The taunt, fall and charge sounds each get their own child audio source, created in Awake,
    /// so each can be stopped on its own.
    /// </summary>
    private CAudioSource _soundTauntTemp = null;
    private CAudioSource _soundFallingTemp = null;
    [SerializeField] private float _fallSoundTime = 0.4f;
    private CAudioSource _soundChargingTemp = null;
    [SerializeField] private float _chargePitchMax = 2.0f;
    private float _pitchStep = 0;
    #endregion

    #region PROPERTIES
    // For the note on the character
    private bool itemNotice
    {
        get { return _hasNotice; }
        // Turning the notice on targets _touchItem, which must be non-null then; APIUpdate only
        // sets it true in that case. Turning it off keeps _item while grabbing, because the held
        // item is still in use.
        set
        {
            _hasNotice = value;
            if (_hasNotice)
            {
                _item = _touchItem;
                _noticeParticles.Play();
                _parNoticeTransform.position = _item.GetCenter();
            }
            else
            {
                if (!IsGrabbing())
                {
                    _item = null;
                }
                if (_noticeParticles != null)
                {
                    _noticeParticles.Stop();
                }                
            }
        }
    }
    #endregion

    #region UNITY_FUNCTIONS
    /// <summary>
    /// Caches components, registers the top and bottom collision callbacks, creates the notice
    /// particles and three child audio sources, and derives the center and feet offsets. SetNumber
    /// and APIInit rely on all of these.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _animator = GetComponentInChildren<Animator>();
        _outlineReskiner = GetComponentInChildren<CReskinWithReference>();
        _outlineSprite = _outlineReskiner.GetComponent<SpriteRenderer>();

        // Delegates
        SetOnCollisionTop(this.OnCollisionTop);
        SetOnCollisionBottom(this.OnCollisionBottom);

        // Particles
        _noticeParticles = Instantiate(_parNoticePrefab).GetComponent<ParticleSystem>();
        _parNoticeTransform = _noticeParticles.transform;
        _parMovement.Stop();
        _noticeParticles.Stop();

        // Shield initialization
        _grabArea.SetPlayer(this);
        _shieldCollider = GetComponentInChildren<CPlayerShield>();
        _shieldCollider.SetPlayer(this);

        // Center
        var col2D = GetComponent<BoxCollider2D>();
        _center = col2D.offset;
        // Feet lie half the collider's world height below the center; e.g. an offset of (0, 0.5)
        // with height 1 puts the feet at (0, 0).
        _feet = _center - Vector3.up * col2D.bounds.extents.y;

        // Initial controller sceme
        _controllerScheme = CControllerScheme.DefaultController;

        // Reading .material gives this renderer its own material instance, so the _FlashAmount set
        // on it affects only this player.
        _spriteMat = _sprite.GetComponent<SpriteRenderer>().material;
        _collider = GetComponent<Collider2D>();

        // The AudioSources created by this object
        _soundChargingTemp = new GameObject("ChargeSound").AddComponent<CAudioSource>();
        _soundFallingTemp = new GameObject("FallSound").AddComponent<CAudioSource>();
        _soundChargingTemp.transform.SetParent(_transform);
        _soundFallingTemp.transform.SetParent(_transform);
        _soundTauntTemp = new GameObject("TauntSound").AddComponent<CAudioSource>();
        _soundTauntTemp.transform.SetParent(_transform);

        // Palette swapper
        _paletteSwapper = _sprite.GetComponent<CPaletteSwapper>();
    }
    #endregion

    #region METHODS

    /// <summary>
    /// Applies match settings: shield duration rule, particle parenting, lives, then Restart, and
    /// tints the throw and damage particles with the player color. The shield bar and notice
    /// particles are reused if they already exist, so calling it again creates no duplicates.
    /// </summary>
    public override void APIInit()
    {
        base.APIInit();
        if (_shieldUI == null)
        {
            _shieldUI = Instantiate(_shieldBarPrefab).GetComponent<CPlayerShieldUI>();
        }
        _shieldUI.Hide();
        if (_noticeParticles == null)
        {
            _noticeParticles = Instantiate(_parNoticePrefab).GetComponent<ParticleSystem>();
            _parNoticeTransform = _noticeParticles.transform;
        }
        if (!_uiMode)
        {
            // Shield parenting
            if (CGameManager.Inst.GetRule(CExtraRules.Rules.HalfShieldTime))
            {
                // HalfShieldTime wins if both shield rules are on; with the default 0.35 s the
                // shield lasts 0.175 s, or 0.7 s when doubled.
                _actualShieldDuration = _shieldDuration * 0.5f;
            } else if (CGameManager.Inst.GetRule(CExtraRules.Rules.DoubleShieldTime))
            {
                _actualShieldDuration = _shieldDuration * 2;
            } else
            {
                _actualShieldDuration = _shieldDuration;
            }
            _parNoticeTransform.SetParent(CGameManager.Inst.GetPlayerParticlesTransform());
        }
        else
        {
            _actualShieldDuration = _shieldDuration;
            _parNoticeTransform.SetParent(CPlayersManager.Inst.GetTransform());
        }
        // Shield particles live exactly as long as the block lasts.
        _parShield.startLifetime = _actualShieldDuration;
        _shieldUI.SetParent(CGameCanvas.Inst.GetHudTransform());
        _shieldUI.SetPlayer(this);

        if (!_uiMode)
        {
            // Lives come from the match only outside UI mode; in UI mode _lives keeps its earlier
            // value.
            _lives = CGameManager.Inst.GetLives();
        }
        
        Restart();

        _throwParticles.GetComponent<CParticleTinter>().TintParticle(GetColor());
        _throwParticles.Stop();

        _damageParticles.GetComponent<CParticleTinter>().TintParticle(GetColor());        
    }

    /// <summary>
    /// Returns the player to a fresh state: active, still, undamaged, not blocking, holding
    /// nothing, briefly invincible for _respawnInvulnerabilityTime, and in START_ROUND (IDLE in UI
    /// mode). APIInit, Respawn and SetOnPodium use it.
    /// </summary>
    public void Restart()
    {        
        gameObject.SetActive(true);
        SetVel(Vector3.zero);
        SetDeltaSpeed(Vector3.zero);
        _knockbackForce = Vector3.zero;
        // Knockback growth restarts from 0, so GetDamage is 0 again.
        _knockbackIncrease = 0;
        _hitTime = _hitTimeInitial;
        SetDead(false);
        // Any value above _actualShieldDuration leaves the shield off; 1 exceeds the durations
        // that come from the default _shieldDuration (0.35, 0.175 or 0.7 s).
        _shieldTimer = 1;
        _shieldCollider.SetActive(false);
        _isBlocking = false;
        _isMeleeAttacking = false;
        if (!_uiMode)
        {
            SetState(State.START_ROUND);
        } else
        {
            SetState(State.IDLE);
        }

        SetFireState(FireState.IDLE);
        // Starting the idle animation at a random normalized time keeps players from animating in
        // step with each other.
        _animator.Play(ANIM_STATE_IDLE, 0, Random.value);
        _animator.updateMode = AnimatorUpdateMode.Normal;
        // Runs the property setter, which also clears _item because the fire state was just set to
        // IDLE.
        itemNotice = false;
        _touchItem = null;
        _soundChargingTemp.Stop();
        _playerIndicator.Restart();
        SetInvincible(_respawnInvulnerabilityTime);
        _shieldUI.Hide();
        SetVisible(true);
        _isRespawning = false;
        _bounceNormal = Vector3.zero;
        _shieldUI.APIInit();
        _isTrailing = false;
        _isBombTrailing = false;
        _isGraffiting = false;

        // Under PlayerInvisible the player stays hidden except while blocking or holding an item,
        // where Block and the GRABBING entry call Show.
        if (GetRule(CExtraRules.Rules.PlayerInvisible))
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Enters a movement state: resets _stateTime, stops the walk particles and the trail,
    /// refreshes damage particle emission, and then does the entry work for that state. In
    /// APIUpdate each transition is followed by return, so the rest of that frame's update,
    /// including the base update, is skipped.
    /// </summary>
    private void SetState(State aState)
    {        
        _state = aState;
        _stateTime = 0;

        _parMovement.Stop();
        _isTrailing = false;
        ControlDamageParticle();
        if (_state == State.IDLE)
        {
            SetAccel(Vector3.zero);
            SetVel(Vector3.zero);

            _isBombTrailing = false;
            _isGraffiting = false;
        } else if (_state == State.WALKING)
        {
            _movedSides = true;
            _parMovement.Play();
            SetAccelY(0);
            SetVelY(0);

            _isBombTrailing = true;
            _isGraffiting = true;
        } else if (_state == State.JUMPING)
        {
            if (!_uiMode)
            {
                // Gravity is a downward acceleration from the match, or the global constant in UI
                // mode; the same choice recurs in every airborne state.
                SetAccelY(-CGameManager.Inst.GetGravity());
            }
            else
            {
                SetAccelY(-CGlobalValues.Gravity);
            }
            // Starting a jump clears the jump buffer, so one buffered press gives only one jump.
            _jumpHoldActive = true;
            SetVelY(_jumpSpeed);
            _jumpPressed = false;
            _animator.SetTrigger(ANIM_VAR_JUMP);
            
            var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
            fx.position = GetPos();
            CAudioManager.Inst.PlayRandomFX(_fxJump);

            _isBombTrailing = true;
            _isGraffiting = true;

            CMatchDataCollection.RegisterJump();
        } else if (_state == State.FALLING)
        {            
            if (!_uiMode)
            {
                SetAccelY(-CGameManager.Inst.GetGravity());                
            }
            else
            {
                SetAccelY(-CGlobalValues.Gravity);
            }           
            _isBombTrailing = true;
            _isGraffiting = true;
        } else if (_state == State.HIT)
        {
            // A hit turns on the short-lived damage particles and the afterimage trail, cancels a
            // taunt sound, zeroes velocity so knockback alone moves the player, and grants
            // _recoveryTime of invincibility.
            ControlDamageParticle(true);
            _isTrailing = true;            

            _isBombTrailing = false;
            _isGraffiting = false;

            StopFX(ref _soundTauntTemp);
            _animator.SetBool(ANIM_VAR_HIT, true);
            _animator.SetTrigger(ANIM_VAR_HIT_TRIGGER);
            SetVel(Vector3.zero);
            if (!_uiMode)
            {
                SetAccelY(-CGameManager.Inst.GetGravity());
            } else
            {
                SetAccelY(-CGlobalValues.Gravity);
            }
            SetInvincible(_recoveryTime);
            // Contacts in the first _minBounceInterval of a hit are not turned into bounces.
            IgnoreBounce();
        } else if (_state == State.DYING)
        {
            _isBombTrailing = false;
            _isGraffiting = false;

            CGameInput.Vibrate(_joystick, _vibrationDie);

            SetVel(Vector3.zero);
            SetAccel(Vector3.zero);
            _knockbackForce = Vector3.zero;

            CCamera.Inst.Shake(CGlobalValues.PlayerDieShake);

            // With lives in use and 1 life left, Kill has already decremented to 0, so _revive is
            // false; with lives not in use it is always true. Arcade matches instead ask the
            // arcade manager for an extra life.
            if (CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade)
            {                
                _revive = CArcadeManager.Instance.HasExtraLife();
            } else
            {
                _revive = !CGameManager.Inst.UseLives() || _lives > 0;
            }            
        } else if (_state == State.TAUNT)
        {
            _isBombTrailing = false;
            _isGraffiting = false;

            SetVel(Vector3.zero);
            _soundTauntTemp.Play(_fxTaunt);
            _animator.SetTrigger(ANIM_VAR_TAUNT_TRIGGER);

            // Provocateur unlocks when this player taunts while a full lobby is down to one living
            // player.
            if (!_uiMode && CGameManager.Inst.GetAmountOfPlayers() >= CGlobalValues.MaxPlayers &&
                CGameManager.Inst.PlayersAlive() == 1)
            {
                CAchievements.Inst.UnlockAchievement(CAchievements.Achievement.Provocateur);
            }
        }

        // The falling sound stops on any state change made while not moving downward, e.g. on
        // landing, where the new state zeroes vertical speed.
        if (GetVelY() >= 0)
        {
            StopFX(ref _soundFallingTemp);
        }
    }
    /// <summary>
    /// Per frame: move the held item, run the current state's pre-physics logic, update particles,
    /// trails, clones, graffiti, shield and recoil, decay knockback and add it as delta speed, run
    /// the base update, then take grounded-dependent IDLE/WALKING transitions and advance timers,
    /// item notice, blinking, credit of the last hit, jump buffer and flash.
    /// </summary>
    public override void APIUpdate()
    {
        if (IsGrabbing())
        {
            // Hold point example with _itemPos.x = 0.5: facing right the term is 0, so the item
            // goes to center + (0.5, y); facing left it is -2 × 0.5 = -1, so it goes to center +
            // (-0.5, y).
            _item.SlerpTo(GetCenter() + Vector3.right * (_direction - 1) * _itemPos.x + _itemPos, _grabPower);
        }

        // firstJump is read before the base update but acted on after it, once grounded status is
        // current; it also keeps IDLE or WALKING from switching to the other state on a jump
        // frame.
        bool firstJump = false;
        if (_state == State.START_ROUND)
        {
            // Before play starts the player can settle onto the ground under gravity but cannot
            // act.
            if (!_controller.isGrounded)
            {
                if (!_uiMode)
                {
                    SetAccelY(-CGameManager.Inst.GetGravity());
                    
                }
                else
                {
                    SetAccelY(-CGlobalValues.Gravity);                    
                }
            } else {
                SetAccelY(0.0f);
            }

            if (CGameManager.Inst.IsInPlay())
            {
                SetState(State.IDLE);
                return;
            }
        } else if (_state == State.IDLE)
        {
            Fire();
            firstJump = JumpFirstPress();

            if (!firstJump && HorizontalMovement() != 0)
            {
                SetState(State.WALKING);
                return;
            }
        } else if (_state == State.WALKING)
        {
            float hMovement = HorizontalMovement();
            // Walking sets horizontal speed straight from the stick each frame and ends as soon as
            // the input reads zero.
            SetVelX(hMovement);

            Fire();
            firstJump = JumpFirstPress();
            if (!firstJump && hMovement == 0.0f)
            {
                SetState(State.IDLE);
                return;
            }
        } else if (_state == State.JUMPING)
        {
            Fire();

            if (_jumpHoldActive)
            {
                // Releasing early inside _jumpHoldTime cuts the jump to a small hop; this check
                // acts only once, since _jumpHoldActive is cleared either way.
                if (_stateTime <= _jumpHoldTime && !JumpPressed())
                {
                    //Jump over
                    SetVelY(_smallJumpSpeed);
                    _jumpHoldActive = false;
                }

                if (_stateTime > _jumpHoldTime)
                {
                    //Jump over because time runs out
                    _jumpHoldActive = false;
                }
            }

            SetVelX(HorizontalMovement());
            if (Mathf.Abs(GetVelX()) > 0) _movedSides = true;

            // A press while airborne is buffered so it can fire on landing.
            if (JumpFirstPress())
            {
                _jumpPressedTime = 0.0f;
                _jumpPressed = true;
            }

            // A ceiling contact stops the rise at once and switches to FALLING.
            if (_collidesTop)
            {
                SetVelY(0.0f);
                SetState(State.FALLING);
                return;
            } else if (GetVelY() < 0 && _controller.isGrounded)
            {                
                // Landing counts only while moving down, so ground contact at the moment of
                // takeoff does not end the jump. A buffered press jumps again; otherwise
                // horizontal speed picks WALKING or IDLE.
                var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                fx.position = GetPos();
                CAudioManager.Inst.PlayFX(_fxLandJump);

                if (_jumpPressed)
                {
                    SetState(State.JUMPING);
                } else if (GetVelX() != 0)
                {
                    SetState(State.WALKING);
                } else
                {
                    SetState(State.IDLE);
                }
                return;
            } else if (GetVelY() < 0)
            {
                // Falling sound
                if (_soundFallingTemp.IsDead() && _stateTime > _fallSoundTime)
                {
                    // The falling sound starts only after _fallSoundTime in the state and only
                    // once the previous clip has finished, so it does not restart every frame.
                    _soundFallingTemp.Play(_fxFall[Random.Range(0, _fxFall.Length)]);
                }
            }

        } else if (_state == State.DYING)
        {
            // Revive timeline: at GetRespawnTime PreRespawn shows the spawn marker once, and
            // CGlobalValues.PreRespawnTime later Respawn brings the player back. Without revive
            // the player stays in DYING.
            if (_revive)
            {
                if (!_isRespawning)
                {
                    if (_stateTime > CGameManager.Inst.GetRespawnTime())
                    {
                        PreRespawn();
                    }
                }
                if (_stateTime > CGameManager.Inst.GetRespawnTime() + CGlobalValues.PreRespawnTime)
                {
                    _revive = false;
                    Respawn();
                    return;
                }
            }
            
        } else if (_state == State.FALLING)
        {
            Fire();

            if (JumpFirstPress())
            {
                _jumpPressedTime = 0.0f;
                _jumpPressed = true;
            }

            SetVelX(HorizontalMovement());
            if (Mathf.Abs(GetVelX()) > 0) _movedSides = true;

            // Glass jump: within _glassJumpTime after landing on glass, a jump press while falling
            // still jumps, with its own particle.
            if (_canGlassJump && _glassJumpTimer <= _glassJumpTime)
            {
                if (JumpFirstPress())
                {
                    SetState(State.JUMPING);
                    _canGlassJump = false;
                    var fx = CFX_SpawnSystem.GetNextObject(_parGlassJump, true).transform;
                    fx.position = GetPos();
                    return;
                } else
                {
                    _glassJumpTimer += Time.deltaTime;
                }
            }

            // Landing from a fall uses the same order as from a jump: buffered jump, then walking,
            // then idle, each with landing dust.
            if (_controller.isGrounded)
            {
                if (_jumpPressed)
                {
                    SetState(State.JUMPING);
                    var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                    fx.position = GetPos();
                } else if (GetVelX() != 0)
                {
                    SetState(State.WALKING);
                    var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                    fx.position = GetPos();

                } else
                {
                    SetState(State.IDLE);                    
                    var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                    fx.position = GetPos();
                }
                return;
            } else
            {
                // Falling sound
                if (_stateTime > _fallSoundTime && _soundFallingTemp.IsDead() && GetVelY() < 0)
                {
                    _soundFallingTemp.Play(_fxFall[Random.Range(0, _fxFall.Length)]);
                }                
            }

        } else if (_state == State.HIT)
        {
            // In HIT gravity applies only in the air; on the ground vertical acceleration is zero
            // and landing dust spawns on every grounded frame.
            if (!_controller.isGrounded)
            {
                if (!_uiMode)
                {
                    SetAccelY(-CGameManager.Inst.GetGravity());
                }
                else
                {
                    SetAccelY(-CGlobalValues.Gravity);
                }
                // Falling sound
                if (GetVelY() < 0 && _soundFallingTemp.IsDead() && _stateTime > _fallSoundTime)
                {
                    _soundFallingTemp.Play(_fxFall[Random.Range(0, _fxFall.Length)]);
                }
            } else
            {
                SetAccelY(0.0f);
                var fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                fx.position = GetPos();
            }

            // Rumble fades linearly from _vibrationHit to 0 over _hitTime; e.g. halfway through
            // with _vibrationHit 1, both motors run at 0.5.
            if (_stateTime <= _hitTime)
            {
                var vib = Mathf.Lerp(_vibrationHit, 0, _stateTime / _hitTime);
                GartaLio.ObmeLio.CInputControl.Vibrate(_joystick, vib, vib);
            }

            // A queued bounce reflects both the velocity and the remaining knockback through
            // Bounce, so both lose energy at each wall.
            if (_bounceThisFrame)
            {                
                SetVel(Bounce(GetVel(), _bounceNormal));
                _knockbackForce = Bounce(_knockbackForce, _bounceNormal);

                // The facing flips only when the normal is more sideways than upright, on wall
                // hits. A floor or ceiling bounce keeps the facing.
                if (Mathf.Abs(_bounceNormal.x) > Mathf.Abs(_bounceNormal.y))
                {
                    SetDirection(_direction * -1);
                    Turn(_direction);
                }

                IgnoreBounce();
                _bounceThisFrame = false;
            }

            // Bounce suppression lifts after _minBounceInterval; the timer only advances in HIT.
            if (_ignoreBounceThisFrame)
            {
                _bounceTimer += Time.deltaTime;
                if (_bounceTimer >= _minBounceInterval)
                {
                    _ignoreBounceThisFrame = false;
                }
            }

            // Control returns when the stun time is up or the knockback has nearly died out; the
            // player then falls, loses invincibility early and stops rumbling.
            if (_stateTime >= _hitTime || _knockbackForce.sqrMagnitude < _gainControlKnockback)
            {
                SetRotation(Quaternion.identity);
                _animator.SetBool(ANIM_VAR_HIT, false);
                _knockbackForce = Vector3.zero;
                GartaLio.ObmeLio.CInputControl.Vibrate(_joystick, 0, 0);
                StopInvincible();
                SetState(State.FALLING);
                return;
            }                                
        } else if (_state == State.TAUNT)
        {
            // A taunt ends after _tauntDuration, or early when the ground disappears; both cases
            // signal the animator to leave the taunt.
            if (_stateTime >= _tauntDuration)
            {
                _animator.SetTrigger(ANIM_VAR_TAUNT_EXIT_TRIGGER);
                SetState(State.IDLE);
                return;
            }
            else if (!_controller.isGrounded)
            {
                _animator.SetTrigger(ANIM_VAR_TAUNT_EXIT_TRIGGER);
                SetState(State.FALLING);
                return;
            }
        }

        // E.g. a horizontal speed of 3 with the default threshold 1 gives 0.3 s; standing still
        // gives 0.6 s.
        if (Mathf.Abs(GetVelX()) - _damageParticleXThreshold > 0)
        {
            _damageParticles.startLifetime = 0.3f;
        } else
        {
            _damageParticles.startLifetime = 0.6f;
        }

        // Trail timing
        if (_isTrailing)
        {
            // Every _trailInterval seconds during HIT, spawns a copy of the current sprite one
            // unit further back on z, mirrored to the facing; the copy is not kept track of here.
            _trailTimer += Time.deltaTime;
            if (_trailTimer >= _trailInterval)
            {
                _trailTimer = 0;
                GameObject trail = Instantiate(_trailPrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z + 1), Quaternion.identity);

                SpriteRenderer sr = trail.GetComponent<SpriteRenderer>();
                sr.sprite = _sprite.sprite;
                if (_direction == -1)
                {
                    sr.flipX = true;
                } else
                {
                    sr.flipX = false;
                }                
            }
        }

        // Bomb clones        
        if (_isBombTrailing && _clonesActive)
        {
            // Bomb clones spawn like the trail but while walking, jumping or falling under the
            // clones rule, and each is told which player made it.
            _bombcloneTimer += Time.deltaTime;
            if (_bombcloneTimer >= _bombcloneInterval)
            {
                _bombcloneTimer = 0;
                GameObject bombClone = Instantiate(_bombclonePrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z + 1), Quaternion.identity);

                SpriteRenderer sr = bombClone.GetComponent<SpriteRenderer>();
                sr.sprite = _sprite.sprite;
                if (_direction == -1)
                {
                    sr.flipX = true;
                }
                else
                {
                    sr.flipX = false;
                }

                var trail = bombClone.GetComponent<CTrailBomb>();
                trail.SetPlayer(this);
            }
        }      

        // Graffiti setting
        if (_isGraffiting && _graffitiActive)
        {
            // Graffiti paints the collider's box at its current position on frames where the
            // player moved.
            if ((GetPos() - GetPrevPos()).sqrMagnitude > 0)
            {
                PaintOn(_collider.bounds.center, GetPrevPos() + (Vector3)_collider.offset);                
            }
        }

        // Shield disable
        if (_isBlocking && _shieldTimer > _actualShieldDuration)
        {
            // Blocking ends once _shieldTimer passes the shield duration; under PlayerInvisible
            // the player hides again.
            _isBlocking = false;
            _isMeleeAttacking = false;
            _shieldCollider.SetActive(false);

            if (GetRule(CExtraRules.Rules.PlayerInvisible))
            {
                Hide();
            }
        }
       
        // Item recoil remove
        if (_recoilState)
        {
            // Recoil lasts _recoilTimeLimit, which grows with the throw's charge; leftover
            // knockback is then discarded unless a hit is in progress, since HIT relies on it.
            if (_recoilTimer >= _recoilTimeLimit)
            {
                if (_state != State.HIT)
                {
                    _knockbackForce = Vector3.zero;
                }
                _recoilState = false;
            }
            _recoilTimer += Time.deltaTime;
        }

        // Knockback update
        _knockbackForce -= _knockbackForce.normalized * _knockbackResistance * Time.deltaTime;
        // Knockback first shrinks by _knockbackResistance per second along its own direction. Then
        // a small vertical part is dropped, a rising part is pulled down by the current vertical
        // acceleration, and the whole vector is cleared once its squared length is under
        // _threshold.
        if (Mathf.Abs(_knockbackForce.y) <= _threshold)
        {
            _knockbackForce.y = 0;
        }
        else
        {
            float gravity = GetAccelY() * Time.deltaTime;
            if (_knockbackForce.y > 0)
            {
                _knockbackForce.y += gravity;
            }
        }
        if (_knockbackForce.sqrMagnitude < _threshold)
        {
            _knockbackForce = Vector3.zero;
        }

        // Add $(_knockbackForce) to the speed
        SetDeltaSpeed(_knockbackForce);

        // Cleared here so that _collidesTop is only true if OnCollisionTop reports a ceiling
        // contact after this point.
        _collidesTop = false;
        base.APIUpdate();

        // After the base update, IDLE and WALKING use fresh grounded status: leaving an edge
        // falls, a jump press jumps, and a taunt press on the ground taunts.
        if (_state == State.IDLE)
        {
            if (!_controller.isGrounded)
            {
                SetState(State.FALLING);
                return;
            }
            else if (firstJump)
            {
                SetState(State.JUMPING);
                return;
            } else if (_controller.isGrounded && TauntFirstPress())
            {
                SetState(State.TAUNT);
                return;
            }
        } else if (_state == State.WALKING)
        {
            if (!_controller.isGrounded)
            {
                SetState(State.FALLING);
                return;
            }
            else if (firstJump)
            {
                SetState(State.JUMPING);
                return;
            } else if (_controller.isGrounded && TauntFirstPress())
            {
                SetState(State.TAUNT);
                return;
            }
        }

        // Timers advance only when no transition returned earlier, so a frame with a state change
        // leaves them where they were.
        _stateTime += Time.deltaTime;
        _shieldTimer += Time.deltaTime;
        _shieldCooldownTimer += Time.deltaTime;

        // Item notice
        if (itemNotice)
        {
            // While the notice is on it follows whichever of the targeted and the newest touched
            // item is nearer, by squared distance to the player. Grabbing, or losing either item,
            // turns it off.
            if (IsGrabbing())
            {
                itemNotice = false;
            }
            else if (_touchItem == null || _item == null)
            {
                itemNotice = false;
            }
            else
            {
                // Get closest item
                if (_touchItem != null && _touchItem != _item)
                {
                    float newDist = CMath.SquareDist(_touchItem.GetPos(), GetPos());
                    float oldDist = CMath.SquareDist(_item.GetPos(), GetPos());
                    if (newDist < oldDist)
                    {
                        _item = _touchItem;
                    }
                }
                
                _parNoticeTransform.position = _item.GetCenter();
            }
        }
        else if (!IsGrabbing() && _touchItem != null)
        {
            itemNotice = true;
        }

        _shieldUI.APIUpdate();

        // Blinking
        if (_invincible)
        {
            // Blinking toggles visibility every _blinkingTime seconds during invincibility, e.g.
            // about ten toggles in 0.5 s at 0.05 s; StopInvincible then forces the sprite visible.
            if (_blinkTimer >= _blinkingTime)
            {
                SetVisible(!IsVisible());
                _blinkTimer = 0;
            }
            if (_invincibleTime <= 0)
            {
                StopInvincible();
            }            
            _blinkTimer += Time.deltaTime;
            _invincibleTime -= Time.deltaTime;
        }

        // Attacker setting
        if (_attacker != null || _hitByEnemy)
        {
            // Credit for the last hit expires CGlobalValues.SaveAttackerTime seconds after that
            // hit, because HitForce and MeleeHitCalculate reset _attackerTimer.
            if (_attackerTimer > CGlobalValues.SaveAttackerTime)
            {
                _attacker = null;
                _hitByEnemy = false;
            }
            _attackerTimer += Time.deltaTime;
        }

        // Jump window
        if (_jumpPressed)
        {
            _jumpPressedTime += Time.deltaTime;
            // The buffer is dropped when the window passes or the button is released, so only a
            // jump still held carries into the landing.
            if (_jumpPressedTime > _landJumpWindow || !CGameInput.JumpPressed(_joystick, _controllerScheme))
            {
                _jumpPressed = false;
            }
        }

        if (_fullCharged)
        {
            // With _flashDecay 0.05 the strength is 1 for the first 0.05 s (the first frame
            // divides by 0, giving infinity, which Lerp clamps), then 0.5 at 0.1 s and 0.1 at 0.5
            // s.
            _flashingAmount = Mathf.Lerp(0, 1, _flashDecay / _flashTimer);
            _spriteMat.SetFloat("_FlashAmount", _flashingAmount);            

            _flashTimer += Time.deltaTime;
        }

        // Achievement check
        if (_checkForUselessKeys && CGameInput.ControllerButtonFirstPress(_joystick, _controllerScheme.uselessButtons))
        {
            CAchievements.Inst.UnlockAchievement(CAchievements.Achievement.That_key);
            _checkForUselessKeys = false;
        }
    }

    /// <summary>
    /// Converts the collider's world box centered on aPos into graffiti grid cells and marks that
    /// cell rectangle as this player's.
    /// </summary>
    private void PaintOn(Vector2 aPos, Vector2 aPrevPos)
    {
        float x1 = aPos.x - _collider.bounds.extents.x;
        float y1 = aPos.y - _collider.bounds.extents.y;
        float x2 = aPos.x + _collider.bounds.extents.x;
        float y2 = aPos.y + _collider.bounds.extents.y;

        int gridX1 = CGameManager.Inst.GetGridX(x1);
        int gridX2 = CGameManager.Inst.GetGridX(x2);
        int gridY1 = CGameManager.Inst.GetGridY(y1);
        int gridY2 = CGameManager.Inst.GetGridY(y2);

        CGameManager.Inst.SetGraffitiRect(gridX1, gridY1, gridX2, gridY2, this);
    }

    /// <summary>
    /// Sets _collidesTop if any reported top collision is non-null; an empty array leaves it
    /// unchanged.
    /// </summary>
    private void OnCollisionTop(CCollision2D[] aCollisions)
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
    /// Each non-null bottom collision overwrites glass, so only the last one decides; if it is a
    /// glass wall the glass-jump window opens and its timer restarts.
    /// </summary>
    private void OnCollisionBottom(CCollision2D[] aCollisions)
    {
        // Passing through glass?
        CGlassWall glass = null;
        for (int i = 0; i < aCollisions.Length; i++)
        {
            CCollision2D col = aCollisions[i];
            if (!col.NULL)
            {
                glass = aCollisions[i].gameObject.GetComponent<CGlassWall>();
            }
        }

        if (glass != null)
        {
            _canGlassJump = true;
            _glassJumpTimer = 0.0f;
        }
    }

    /// <summary>
    /// Grab and charge particles are disabled when stopped and re-enabled before playing;
    /// StopParticles accepts null, which happens before CreateParticles has run.
    /// </summary>
    private void PlayParticles(ParticleSystem aParticles)
    {
        aParticles.gameObject.SetActive(true);
        aParticles.Play();
    }

    private void StopParticles(ParticleSystem aParticles)
    {
        if (aParticles != null)
        {
            aParticles.Stop();
            aParticles.gameObject.SetActive(false);
        }
    }

    private void SetDirection(int aDir)
    {
        _direction = aDir;
    }

    /// <summary>
    /// Charging counts as grabbing: in both states the player holds _item.
    /// </summary>
    public bool IsGrabbing()
    {
        return _fireState == FireState.GRABBING || _fireState == FireState.CHARGING;
    }

    /// <summary>
    /// Mirrors the sprite and its outline. Values other than 1 and -1 leave the facing unchanged,
    /// and _direction is not updated here.
    /// </summary>
    private void Turn(int aDir)
    {
        if (aDir == 1) // RIGHTWARD
        {            
            _sprite.flipX = false;
            _outlineSprite.flipX = false;
        } else if (aDir == -1) // LEFTWARD
        {
            _sprite.flipX = true;
            _outlineSprite.flipX = true;
        }
    }

    /// <summary>
    /// First phase of respawning: picks a random spawn point, shows tinted marker particles there,
    /// moves the player to it and reactivates the object while keeping it hidden.
    /// </summary>
    private void PreRespawn()
    {        
        _respawnPoint = CGameManager.Inst.GetRandomSpawnPoint();        
        var particle = CFX_SpawnSystem.GetNextObject(_preSpawnParticlesPrefab, _respawnPoint);
        particle.GetComponent<CParticleTinter>().TintParticle(_color);
        SetPos(_respawnPoint);
        gameObject.SetActive(true);
        Hide();
        _playerIndicator.Restart();
        CAudioManager.Inst.PlayFX(_fxPreRespawn);
        CGameInput.Vibrate(_joystick, _preSpawnRumble);
        _isRespawning = true;
    }

    /// <summary>
    /// Second phase: Restart resets and shows the player at the stored point, then every other
    /// player overlapping its collider box is hit away with _respawnDamage force, teammates only
    /// under FriendlyFire. The overlap also finds this player, but with a positive
    /// _respawnInvulnerabilityTime its own Hit is ignored, because Restart has just made it
    /// invincible.
    /// </summary>
    private void Respawn()
    {        
        Restart();
        SetPos(_respawnPoint);

        //Damage on respawn
        Vector2 topLeft = (Vector2)GetCenter() - (Vector2)Vector3.right * _collider.bounds.extents.x +
            (Vector2)Vector3.up * _collider.bounds.extents.y;
        Vector2 bottomRight = (Vector2)GetCenter() + (Vector2)Vector3.right * _collider.bounds.extents.x -
            (Vector2)Vector3.up * _collider.bounds.extents.y;
        // The box spans the collider's extents around the center; e.g. extents (0.5, 1) around (2,
        // 3) give corners (1.5, 4) and (2.5, 2).
        Collider2D[] colliders = Physics2D.OverlapAreaAll(topLeft, bottomRight, CGlobalValues.PlayersLayer);
        for (int i = 0; i < colliders.Length; i++)
        {
            CPlayer p = colliders[i].GetComponent<CPlayer>();
            if (p != null)
            {
                if (CGameManager.Inst.extraRules.rules.Get(CExtraRules.Rules.FriendlyFire) || (p.GetTeam() != GetTeam()))
                {
                    // The push points from this center to the other's center and has length
                    // _respawnDamage; e.g. a player directly to the right gets (5, 0, 0) with the
                    // default.
                    Vector3 force = (p.GetCenter() - GetCenter());
                    force.Normalize();
                    force *= _respawnDamage;
                    p.Hit(force, this);
                    CAudioManager.Inst.PlayRandomFX(_fxMeleeHit);
                }
            }
        }

        // Feedback
                
        CAudioManager.Inst.PlayFX(_fxRespawn);
        CGameInput.Vibrate(_joystick, _spawnRumble);

        // In arcade matches each respawn spends one of the arcade life counters.
        if (CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade)
        {            
            (CGameManager.Inst as CArcadeManager).RemoveLifeCounter();
        }
    }

    private void StopFX(ref CAudioSource aSource)
    {
        if (aSource != null)
        {
            aSource.Stop();
        }
    }

    /// <summary>
    /// Every rule reads as off in UI mode, whatever the match settings.
    /// </summary>
    private bool GetRule(CExtraRules.Rules aRule)
    {
        return (!_uiMode) && CGameManager.Inst.GetRule(aRule);
    }

    /// <summary>
    /// Enters an item state and does its entry work; FIRING performs the actual throw, with speed
    /// and gravity derived from the charge fraction. Under AutoChargeItem, GRABBING recurses into
    /// CHARGING and returns, skipping the rest of its entry.
    /// </summary>
    private void SetFireState(FireState aState)
    {        
        _fireState = aState;
        _fireStateTime = 0.0f;
        if (_fireState == FireState.IDLE)
        {
            StopParticles(_grabParticles);
            StopParticles(_chargeParticles);
            _spriteMat.SetFloat("_FlashAmount", 0);

            if (GetRule(CExtraRules.Rules.PlayerInvisible))
            {
                Hide();
            }
        }
        else if (_fireState == FireState.GRABBING)
        {
            _noticeParticles.Stop();
            // The held item gets this player's category trail and crash particles, tinted with the
            // player color.
            if (_particleType == CCharacterData.Category.MAGIC)
            {
                _item.SetParticles(_parTrailMagic, _parCrashMagic, GetColor());
            } else if (_particleType == CCharacterData.Category.ELECTRIC)
            {
                _item.SetParticles(_parTrailElectric, _parCrashElectric, GetColor());
            } else
            {
                _item.SetParticles(_parTrailPsychic, _parCrashPsychic, GetColor());
            }
            _holdItemTimer = 0;
            _parGrabTransform.position = _item.GetCenter();
            PlayParticles(_grabParticles);
            _item.SetOwnedByEnemy(false);

            CAudioManager.Inst.PlayRandomFX(_fxGrab);

            // AutoChargeItem goes straight to a full charge and returns before the PlayerInvisible
            // Show below.
            if (GetRule(CExtraRules.Rules.AutoChargeItem))
            {
                SetFireState(FireState.CHARGING);
                FullCharge();
                return;
            }

            if (GetRule(CExtraRules.Rules.PlayerInvisible))
            {
                Show();
            }

        }
        else if (_fireState == FireState.CHARGING)
        {
            _fullCharged = false;
            StopParticles(_grabParticles);
            _parChargeTransform.position = _item.GetCenter();
            PlayParticles(_chargeParticles);
            _soundChargingTemp.Play(_fxCharge, true);
            _soundChargingTemp.SetPitch(1f);
            // The charge restarts here; time fire was held while GRABBING is discarded.
            _chargeTime = 0.0f;
        }
        else if (_fireState == FireState.FIRING)
        {
            StopParticles(_chargeParticles);

            if (_chargeTime > _maxChargeTime)
            {
                _chargeTime = _maxChargeTime;
            }

            // Charge fraction t in 0..1; e.g. 1 s of a 2 s maximum gives t = 0.5 and, without
            // Berserk, speed Lerp(30, 45, 0.5) = 37.5.
            float t = _chargeTime / _maxChargeTime;
            
            float fireVel = _maxFireVel;
            if (GetRule(CExtraRules.Rules.Berserk))
            {
                // Berserk raises only the top speed: at damage 0.5 it becomes 67.5, so the same t
                // = 0.5 gives 48.75.
                fireVel *= 1 + GetDamage();
            }
            float vel = Mathf.Lerp(_minFireVel, fireVel, t);

            Vector3 force = Vector3.zero;
            float gravity = 0;
            // Gravity factor by direction: up uses twice the maximum (1.0 by default), down half
            // of it (0.25), and horizontal falls from maximum to minimum as charge rises, e.g. 0.3
            // at t = 0.5.
            if (_fireDirection == FireDirection.UP)
            {
                force = Vector3.up * vel;
                gravity = _maxGravityFactor * 2;
                _throwParticles.transform.rotation = Quaternion.Euler(-90, 0, 0);
            }
            else if (_fireDirection == FireDirection.DOWN)
            {
                force = Vector3.down * vel;
                gravity = _maxGravityFactor / 2;
                _throwParticles.transform.rotation = Quaternion.Euler(90, 0, 0);
            }
            else if (_fireDirection == FireDirection.HORIZONTAL)
            {
                force = Vector3.right * vel * _direction;
                gravity = Mathf.Lerp(_maxGravityFactor, _minGravityFactor, t);
                _throwParticles.transform.rotation = Quaternion.Euler(0, 90 * _direction, 0);
            }            
            _item.SetGravityFactor(gravity);

            _throwParticlesSmall.gravityModifier = gravity * 2;
            // Small throw particles speed up with charge, from 30 at t = 0 to 200 at t = 1.
            _throwParticlesSmall.startSpeed = Mathf.Lerp(30, 200, t);

            _throwParticles.transform.position = GetCenter() + Vector3.right * (_direction - 1) * _itemPos.x + _itemPos;
            _throwParticles.Stop();
            _throwParticles.Play();

            _item.SetPosZ(GetPosZ());
            _item.SetPlayer(this);
            _item.SetOwnedByEnemy(false);


            if (!_uiMode)
            {
                // Throw speed rules are applied only outside UI mode and after the item's gravity
                // is set; HalfThrowSpeed wins if both are on, and the recoil below uses the
                // adjusted force.
                if (CGameManager.Inst.GetRule(CExtraRules.Rules.HalfThrowSpeed))
                {
                    force *= 0.5f;
                } else if (CGameManager.Inst.GetRule(CExtraRules.Rules.DoubleThrowSpeed))
                {
                    force *= 2f;
                }
            }
            _item.Throw(force);

            if (GetRule(CExtraRules.Rules.Recoil))
            {
                // Recoil lasts in proportion to charge: a full charge gives _maxRecoilTime, 0.5 s
                // by default.
                _recoilTimeLimit = _maxRecoilTime * t;
                Recoil(force);
            }
            
            CMatchDataCollection.RegisterShoot();

            // The thrown item is also cleared from _touchItem when it is the same object, so the
            // notice does not come back for it.
            if (_touchItem == _item)
            {
                _touchItem = null;
            }
            _item = null;
            StopFX(ref _soundChargingTemp);

            // Charged feedback is chosen by speed, not charge: vel reaches _maxFireVel at t = 1,
            // or earlier under Berserk, e.g. at full damage t = 0.25 gives Lerp(30, 90, 0.25) =
            // 45.
            if (vel >= _maxFireVel) // Charged fire
            {
                if (!_uiMode)
                {
                    CCamera.Inst.Shake(CGlobalValues.ItemMaxShake);
                }
                CGameInput.Vibrate(_joystick, _vibrationShoot);
                CAudioManager.Inst.PlayRandomFX(_fxFireLong);
            } else
            {
                CAudioManager.Inst.PlayRandomFX(_fxFireShort);
            }            
        }
    }

    /// <summary>
    /// Adds a push opposite the throw force, scaled by _recoil, and starts the timer that later
    /// clears it.
    /// </summary>
    private void Recoil(Vector3 aRecoil)
    {
        _recoilState = true;
        _recoilTimer = 0;
        _knockbackForce += -aRecoil * _recoil;
    }

    /// <summary>
    /// Item input for one frame, called from IDLE, WALKING, JUMPING and FALLING. Each state may
    /// return after a transition; otherwise the block check at the end runs: unless Reckless is on,
    /// a block press after the cooldown raises the shield and drops any held item.
    /// </summary>
    private void Fire()
    {
        if (_fireState == FireState.IDLE)
        {
            // A fresh fire press grabs the targeted item if Grab accepts it; in melee mode nothing
            // is grabbed. With no target, the press only plays feedback particles and sound at the
            // hold point.
            if (!_meleeMode && FireFirstPress() && _item != null && _item.Grab(this))
            {
                SetFireState(FireState.GRABBING);
                return;
            } else if (FireFirstPress() && _item == null)
            {                
                CAudioManager.Inst.PlayFX(_fxFeedback);
                _parFeedback.transform.position = GetCenter() + Vector3.right * (_direction - 1) * _itemPos.x + _itemPos;
                _parFeedback.GetComponent<CParticleTinter>().TintParticle(GetColor());
                _parFeedback.Play();
            }
        }
        else if (_fireState == FireState.GRABBING)
        {
            _parGrabTransform.position = _item.GetCenter();
            // Holding fire while grabbing counts toward _autoChargeTime; releasing resets the
            // count.
            if (FirePressed())
            {
                _chargeTime += Time.deltaTime;
                if (_chargeTime >= _autoChargeTime)
                {
                    SetFireState(FireState.CHARGING);
                    return;
                }
            }
            else
            {
                _chargeTime = 0;
            }

            // A fresh press while grabbing picks the throw direction, with down winning over up,
            // and starts charging.
            if (FireFirstPress())
            {
                _fireDirection = FireDirection.HORIZONTAL;
                if (DownPress())
                {
                    _fireDirection = FireDirection.DOWN;
                }
                else if (UpPress())
                {
                    _fireDirection = FireDirection.UP;
                }
                SetFireState(FireState.CHARGING);
                return;
            } else
            {
                _holdItemTimer += Time.deltaTime;
                // Under ItemTimeLimit the item drops after CGlobalValues.ItemTimeLimit seconds of
                // holding, counted across grabbing and charging.
                if (GetRule(CExtraRules.Rules.ItemTimeLimit) && _holdItemTimer >= CGlobalValues.ItemTimeLimit)
                {
                    DropItem();
                }
            }
        }
        else if (_fireState == FireState.CHARGING)
        {
            _parChargeTransform.position = _item.GetCenter();
            // Full charge fires once when _chargeTime reaches the maximum; before that the charge
            // sound's pitch rises, e.g. 1.5 halfway with _chargePitchMax 2.
            if (!_fullCharged && _chargeTime >= _maxChargeTime)
            {
                FullCharge();
                
            }
            else if (!_fullCharged && _chargeTime < _maxChargeTime)
            {
                _soundChargingTemp.SetPitch(Mathf.Lerp(1, _chargePitchMax, _chargeTime / _maxChargeTime));
            }            

            // Releasing fire throws. The direction is read again here, so the stick position at
            // release decides it.
            if (!FirePressed())
            {
                _fireDirection = FireDirection.HORIZONTAL;
                if (DownPress())
                {
                    _fireDirection = FireDirection.DOWN;
                } else if (UpPress())
                {
                    _fireDirection = FireDirection.UP;
                }
                SetFireState(FireState.FIRING);                
                StopFX(ref _soundChargingTemp);
                return;
            }
            else
            {
                _chargeTime += Time.deltaTime;
                _holdItemTimer += Time.deltaTime;
                if (GetRule(CExtraRules.Rules.ItemTimeLimit) && _holdItemTimer >= CGlobalValues.ItemTimeLimit)
                {
                    DropItem();                    
                }
            }
        }
        else if (_fireState == FireState.FIRING)
        {
            // FIRING lasts one Fire call, since the throw already happened on entry.
            SetFireState(FireState.IDLE);
            return;
        }

        _fireStateTime += Time.deltaTime;
        if (!GetRule(CExtraRules.Rules.Reckless) && BlockFirstPress() && _shieldCooldownTimer >= _shieldCooldown)
        {
            Block();
            DropItem();
        }
    }

    /// <summary>
    /// Under ItemLimitExplode a full charge hits the player backward with _shieldAttack force
    /// through Hit, so invincibility or a raised shield stops it. Otherwise it starts the flash,
    /// rumbles, and pins _chargeTime at the maximum so the throw uses t = 1.
    /// </summary>
    private void FullCharge()
    {
        if (!_uiMode && GetRule(CExtraRules.Rules.ItemLimitExplode))
        {
            Hit((Vector3)(-Vector2.right * _direction * _shieldAttack), null);
        }
        else
        {
            _flashTimer = 0;
            CAudioManager.Inst.PlayFX(_fxFlash);
            _fullCharged = true;

            CGameInput.VibrateRight(_joystick, _vibrationCharge.Copy());

            StopFX(ref _soundChargingTemp);
            _chargeTime = _maxChargeTime;
        }
    }

    /// <summary>
    /// Melee knockback from a signed horizontal force. The force is scaled by 1 +
    /// _knockbackIncrease before that value grows, and gains an upward part of half its size by
    /// default. E.g. with _knockbackIncrease 0.2, a force of 30 becomes 36 sideways and 18 up,
    /// _hitTime grows by 0.2, and _knockbackIncrease becomes 0.3.
    /// </summary>
    private void Knockback(float aHitForce)
    {
        if (GetRule(CExtraRules.Rules.OppositeLaunch))
        {
            aHitForce *= -1;
        }

        // DamageEvent gets a zero-based player index and the raw force before scaling.
        CGameManager.Inst.DamageEvent(_playerNumber - 1, aHitForce);
        _hitTime += _knockbackIncrease;
        float accForce = aHitForce * (1 + _knockbackIncrease);
        _knockbackIncrease += _knockbackIncreaseInitial;
        if (_knockbackIncrease > _knockbackLimit)
        {
            _knockbackIncrease = _knockbackLimit;
        }
        _knockbackForce += new Vector3(accForce,
            Mathf.Abs(accForce * _verticalKnockbackFactor));

        // The player turns to face against the push, toward the side the hit came from.
        Turn(-CMath.Sign(accForce));      
        
        CCamera.Inst.PlayerHitShake();
        CHudPanel.Inst.ShowDamage(this);
        _damaged = true;
    }

    /// <summary>
    /// Same scaling for a full vector. The explosion branch skips the damage event, the HUD display
    /// and the growth of _knockbackIncrease, but still lengthens _hitTime and scales by the current
    /// multiplier.
    /// </summary>
    private void Knockback(Vector3 aHitForce, bool isExplosion = false)
    {
        if (GetRule(CExtraRules.Rules.OppositeLaunch))
        {
            aHitForce *= -1;
        }

        if (!isExplosion)
        {
            float hitForce = aHitForce.magnitude;
            CGameManager.Inst.DamageEvent(_playerNumber - 1, hitForce);
            _hitTime += _knockbackIncrease;
            Vector3 accForce = aHitForce * (1 + _knockbackIncrease);
            _knockbackIncrease += _knockbackIncreaseInitial;
            if (_knockbackIncrease > _knockbackLimit)
            {
                _knockbackIncrease = _knockbackLimit;
            }
            _knockbackForce += accForce;

            Turn(-CMath.Sign(accForce.x));
            
            CCamera.Inst.PlayerHitShake();
            CHudPanel.Inst.ShowDamage(this);
            _damaged = true;
        }
        else
        {            
            _hitTime += _knockbackIncrease;
            Vector3 accForce = aHitForce * (1 + _knockbackIncrease);
            _knockbackForce += accForce;

            Turn(-CMath.Sign(accForce.x));

            CCamera.Inst.PlayerHitShake();
            _damaged = true;
        }
    }

    /// <summary>
    /// Item hit. A blocking player reflects a non-explosion item; every other case damages unless
    /// the player is invincible. OneHitKill kills outright when not blocking, crediting the item's
    /// player; otherwise damage is the item's damage, cut by _shieldingExplosionFactor when a
    /// shielded player takes an explosion. The item is killed afterwards.
    /// </summary>
    public void Hit(CThrownItem aItem, bool isExplosion = false)
    {
        if (!IsDead())
        {
            if (_isBlocking && !isExplosion)
            {
                Reflect(aItem);
            }             
            else if ((!_isBlocking && !isExplosion) || (!_isBlocking && isExplosion) || (_isBlocking && isExplosion))
            {
                if (!_invincible)
                {
                    // Graffiti hit
                    if (_graffitiActive && !_isBlocking)
                    {
                        // A graffiti hit paints a box with half-sizes _graffitiHitHorizontal by
                        // _graffitiHitVertical around the player for the thrower, and plays
                        // particles in the thrower's color.
                        float x1 = _collider.bounds.center.x - _graffitiHitHorizontal;
                        float y1 = _collider.bounds.center.y - _graffitiHitVertical;
                        float x2 = _collider.bounds.center.x + _graffitiHitHorizontal;
                        float y2 = _collider.bounds.center.y + _graffitiHitVertical;

                        int gridX1 = CGameManager.Inst.GetGridX(x1);
                        int gridX2 = CGameManager.Inst.GetGridX(x2);
                        int gridY1 = CGameManager.Inst.GetGridY(y1);
                        int gridY2 = CGameManager.Inst.GetGridY(y2);

                        Transform fx = CFX_SpawnSystem.GetNextObject(_parGraffitiHit, true).transform;
                        fx.GetComponent<CParticleTinter>().TintParticle(aItem.GetPlayer().GetColor());
                        fx.position = GetPos();
                        fx.GetComponent<ParticleSystem>().Play();

                        CGameManager.Inst.SetGraffitiRect(gridX1, gridY1, gridX2, gridY2, aItem.GetPlayer());
                    }

                    if (GetRule(CExtraRules.Rules.OneHitKill) && !_isBlocking)
                    {
                        _attacker = aItem.GetPlayer();
                        CGameManager.Inst.KillPlayer(this);
                    }
                    else
                    {
                        Vector3 damage = Vector3.zero;
                        if (_isBlocking && isExplosion)
                        {
                            damage = aItem.GetDamage(this) * _shieldingExplosionFactor;
                        }
                        else
                        {
                            damage = aItem.GetDamage(this);
                        }

                        HitForce(damage, aItem.GetPlayer());
                    }
                    // Records whether the item was enemy-owned, overwriting any earlier value.
                    _hitByEnemy = aItem.IsOwnedByEnemy();
                    aItem.Kill(true, true);                    
                }
            }
        }
    }

    /// <summary>
    /// Hit with a ready force vector, as used by respawn pushes and full-charge explosions; ignored
    /// while dead, blocking or invincible.
    /// </summary>
    public void Hit(Vector3 aDamage, CPlayer aAttacker)
    {
        if (!IsDead() && !_isBlocking && !_invincible)
        {
            if (GetRule(CExtraRules.Rules.OneHitKill))
            {
                _attacker = aAttacker;
                CGameManager.Inst.KillPlayer(this);
            }
            else
            {
                HitForce(aDamage, aAttacker);
                CFX_SpawnSystem.GetNextObject(_parMeleeHit, GetCenter());
            }
        }        
    }

    /// <summary>
    /// On the ground, moves part of a hit upward, then applies knockback, enters HIT, credits
    /// aAttacker and drops any item. With deviation d, a mostly sideways (10, 2) becomes (10 − 10d,
    /// 2 + 10d); a downward (1, −10) becomes (1 ± 10d, −10 + 10d), the sign pointing away from
    /// aAttacker, or random without one.
    /// </summary>
    private void HitForce(Vector3 aDamage, CPlayer aAttacker)
    {
        if (_controller.isGrounded)
        {
            if (Mathf.Abs(aDamage.x) > Mathf.Abs(aDamage.y))
            {
                float extra = aDamage.x * CGlobalValues.KnockbackDeviation;
                aDamage.x -= extra;
                aDamage.y += Mathf.Abs(extra);
            }
            else if (aDamage.y < 0)
            {
                float extra = aDamage.y * CGlobalValues.KnockbackDeviation;
                aDamage.y -= extra;
                if (aAttacker != null)
                {
                    if ((aAttacker.GetCenter() - GetCenter()).x < 0)
                    {
                        extra = Mathf.Abs(extra);
                    }
                    else
                    {
                        extra = -Mathf.Abs(extra);
                    }
                } else
                {
                    extra = ((Random.value > 0.5f) ? 1 : -1) * extra;
                }
                aDamage.x += extra;
            }
        }        
        Knockback(aDamage);
        SetState(State.HIT);

        _attackerTimer = 0;
        if (aAttacker != null)
        {
            _attacker = aAttacker;
        }

        DropItem();

        CMatchDataCollection.RegisterHit();
    }

    /// <summary>
    /// Lets go of a held item: back to IDLE, this player's particles reapplied, then Drop. When
    /// nothing is held it only stops the charge sound.
    /// </summary>
    public void DropItem()
    {
        StopFX(ref _soundChargingTemp);
        if (IsGrabbing())
        {
            SetFireState(FireState.IDLE);
            if (_particleType == CCharacterData.Category.MAGIC)
            {
                _item.SetParticles(_parTrailMagic, _parCrashMagic, GetColor());
            }
            else if (_particleType == CCharacterData.Category.ELECTRIC)
            {
                _item.SetParticles(_parTrailElectric, _parCrashElectric, GetColor());
            }
            else
            {
                _item.SetParticles(_parTrailPsychic, _parCrashPsychic, GetColor());
            }
            _item.Drop();
            _item = null;
        }
    }

    /// <summary>
    /// Forgets the item and returns to IDLE without calling Drop on it.
    /// </summary>
    public void StealItem()
    {
        SetFireState(FireState.IDLE);
        _item = null;
    }

    /// <summary>
    /// Raises the shield: restarts the duration and cooldown timers and activates the shield
    /// collider; the melee attack flag lasts exactly as long as the block.
    /// </summary>
    private void Block()
    {
        _shieldCooldownTimer = 0;
        _shieldTimer = 0;
        _isBlocking = true;
        _parShield.Play();
        CAudioManager.Inst.PlayRandomFX(_fxShield);
        _shieldUI.ShowBar();
        _shieldCollider.SetActive(true);
        _isMeleeAttacking = true;

        if (GetRule(CExtraRules.Rules.PlayerInvisible))
        {
            Show();
        }
    }

    /// <summary>
    /// Sends a blocked item back with _shieldSpeedIncrease and this player as reflector, takes it
    /// as _item with this player's particles, and counts a bounce. The cooldown timer is set 0.05 s
    /// short of ready, so a reflect lets the player block again almost at once.
    /// </summary>
    private void Reflect(CThrownItem aObject)
    {
        aObject.SetOwnedByEnemy(false);
        CAudioManager.Inst.PlayRandomFX(_fxShieldBounce);
        _shieldCooldownTimer = _shieldCooldown - 0.05f;
        aObject.Reflect(_shieldSpeedIncrease, this);
        aObject.SetOwnedByEnemy(false);
        aObject.StopParticles();        
        _item = aObject;

        if (_particleType == CCharacterData.Category.MAGIC)
        {
            _item.SetParticles(_parTrailMagic, _parCrashMagic, GetColor());
        }
        else if (_particleType == CCharacterData.Category.ELECTRIC)
        {
            _item.SetParticles(_parTrailElectric, _parCrashElectric, GetColor());
        }
        else
        {
            _item.SetParticles(_parTrailPsychic, _parCrashPsychic, GetColor());
        }
        aObject.AddBounce();

        CMatchDataCollection.RegisterBounce();
    }

    /// <summary>
    /// Melee knockback of _shieldAttack in the direction pSign, then HIT with hit particles. Unlike
    /// HitForce it calls Drop on a held item directly and leaves _attacker to the callers.
    /// </summary>
    public void MeleeHitCalculate(float pSign)
    {
        if (_soundChargingTemp != null)
        {
            _soundChargingTemp.Stop();
        }

        Knockback(_shieldAttack * pSign);

        SetState(State.HIT);

        var fx = CFX_SpawnSystem.GetNextObject(_parMeleeHit, true).transform;
        fx.transform.position = GetCenter();

        if (IsGrabbing())
        {
            SetFireState(FireState.IDLE);
            _item.Drop();
        }

        _attackerTimer = 0;

        CAudioManager.Inst.PlayRandomFX(_fxMeleeHit);
    }

    public void MeleeHit(CPlayer aEnemy)
    {
        if (!_invincible)
        {
            if (GetRule(CExtraRules.Rules.OneHitKill))
            {
                _attacker = aEnemy;
                CGameManager.Inst.KillPlayer(this);
            } else
            {
                // pSign pushes away from the enemy: at x 3 against 5 it is -1, a push of -30 by
                // default. Mathf.Sign gives 1 when both x values are equal.
                float pSign = Mathf.Sign(GetPosX() - aEnemy.GetPosX());

                MeleeHitCalculate(pSign);
                
                _attacker = aEnemy;            
            }            
        }
    }

    /// <summary>
    /// Melee from a non-player enemy: same knockback, but no OneHitKill and no player credit; only
    /// _hitByEnemy is set.
    /// </summary>
    public void MeleeEnemyHit(CEnemy aEnemy)
    {
        if (!_invincible)
        {
            float pSign = Mathf.Sign(GetPosX() - aEnemy.GetPosX());
            MeleeHitCalculate(pSign);
            _hitByEnemy = true;
        }
    }

    private void IgnoreBounce()
    {
        _ignoreBounceThisFrame = true;
        _bounceTimer = 0;
    }

    /// <summary>
    /// Stick axis times _walkSpeed, scaled by 1 + damage under HeavyBlood, e.g. 5 becomes 7.5 at
    /// damage 0.5. Nonzero input also updates the facing; zero keeps it.
    /// </summary>
    private float HorizontalMovement()
    {
        float speed = CGameInput.HorizontalAxis(_joystick, _controllerScheme) * _walkSpeed;
        if (GetRule(CExtraRules.Rules.HeavyBlood))
        {
            speed *= (1 + GetDamage());
        }

        if (speed < 0) // Leftward
        {
            _direction = -1;
            Turn(_direction);
        }
        else if (speed > 0) // Rightward
        {
            _direction = 1;
            Turn(_direction);
        }
        return speed;
    }

    /// <summary>
    /// Input wrappers: each reads this player's joystick with the current controller scheme.
    /// </summary>
    private bool JumpFirstPress()
    {
        return CGameInput.JumpFirstPress(_joystick, _controllerScheme);
    }

    private bool JumpPressed()
    {
        return CGameInput.JumpPressed(_joystick, _controllerScheme);
    }

    private bool UpFirstPress()
    {
        return CGameInput.UpFirstPress(_joystick, _controllerScheme);
    }

    private bool UpPress()
    {
        return CGameInput.UpPress(_joystick, _controllerScheme);
    }

    private bool DownFirstPress()
    {
        return CGameInput.DownFirstPress(_joystick, _controllerScheme);
    }

    private bool DownPress()
    {
        return CGameInput.DownPress(_joystick, _controllerScheme);
    }

    private bool FireFirstPress()
    {
        return CGameInput.FireFirstPress(_joystick, _controllerScheme);
    }

    private bool FirePressed()
    {
        return CGameInput.FirePressed(_joystick, _controllerScheme);
    }

    private bool BlockFirstPress()
    {
        return CGameInput.BlockFirstPress(_joystick, _controllerScheme);
    }

    public bool TauntFirstPress()
    {
        return CGameInput.TauntFirstPress(_joystick, _controllerScheme);
    }

    /// <summary>
    /// Glass-tagged objects are hit and may break: an unbroken pane bounces a HIT player at once,
    /// while a broken one only scales velocity by _throughGlassFactor and rumbles. Other contacts
    /// during HIT queue a bounce for APIUpdate unless bounces are suppressed.
    /// </summary>
    private void APIOnCollisionEnter2D(CCollision2D aCol)
    {
        if (aCol.gameObject.tag == "Glass")
        {
            var glass = aCol.gameObject.GetComponent<CGlassWall>();
            bool broke = glass.Hit(this, aCol.contacts[0].normal);
            if (!broke && _state == State.HIT)
            {
                SetVel(Bounce(GetVel(), aCol.contacts));                
            } else if (broke)
            {
                SetVel(GetVel() * _throughGlassFactor);
                CGameInput.Vibrate(_joystick, CGlobalValues.GlassBreakShake);
            }
        } else if (!_ignoreBounceThisFrame && _state == State.HIT)
        {            
            _bounceNormal = GetNormal(aCol.contacts);
            _bounceThisFrame = true;
        }
    }

    /// <summary>
    /// Counts grounded and airborne time per physics step and feeds movement values to the
    /// animator; the animator part is skipped while the sprite is inactive in the hierarchy.
    /// </summary>
    private void FixedUpdate()
    {
        if (_controller.isGrounded)
        {
            _groundedTime += Time.fixedDeltaTime;
            _airTime = 0;
        } else
        {
            _airTime += Time.fixedDeltaTime;
            _groundedTime = 0;
        }

        if (_sprite.gameObject.activeInHierarchy)
        {
            _animator.SetFloat(ANIM_VAR_SPEED, Mathf.Abs(GetVelX()));
            _animator.SetFloat(ANIM_VAR_SPEED_Y, GetVelY());
            _animator.SetBool(ANIM_VAR_GROUNDED, _controller.isGrounded);
            _animator.SetFloat(ANIM_VAR_GROUND_TIME, _groundedTime);
            _animator.SetFloat(ANIM_VAR_AIR_TIME, _airTime);
        }        
    }

    /// <summary>
    /// Extends but never shortens: with 0.3 s left, a request for 0.1 s keeps 0.3 s, while 0.5 s
    /// replaces it. Also restarts the blink timer.
    /// </summary>
    public void SetInvincible(float aTime)
    {
        if (_invincible)
        {
            if (_invincibleTime < aTime)
            {
                _invincibleTime = aTime;
            }
        } else
        {
            _invincibleTime = aTime;
        }
        _invincible = true;
        _blinkTimer = 0;
    }

    /// <summary>
    /// Ends invincibility at once; SetVisible(true) undoes a blink left in its hidden phase.
    /// </summary>
    public void StopInvincible()
    {
        _invincible = false;
        SetVisible(true);
    }

    /// <summary>
    /// Spends a life, marks the player dead, enters DYING, drops the item and reports the death,
    /// then bursts death particles at the screen edge the player crossed and disables the object.
    /// DYING's revive decision sees the decremented life count.
    /// </summary>
    public void Kill()
    {
        _lives--;
        SetDead(true);        
        SetState(State.DYING);
        DropItem();

        CGameManager.Inst.DeathEvent(_playerNumber - 1);
        
        var center = GetCenter();

        var topRight = CCamera.Inst.ScreenToWorld(Vector2.one, center);
        var bottomLeft = CCamera.Inst.ScreenToWorld(Vector2.zero, center);

        Quaternion deathRot = Quaternion.identity;

        // The death burst is pinned to the screen edge the player left, with a side or corner
        // angle. topRight and bottomLeft are the world points under screen coordinates one and zero
        // at the player's depth.
        if (center.x > topRight.x)
        {
            if (center.y > bottomLeft.y)
            {
                deathRot *= Quaternion.Euler(Vector3.forward * CGameManager.Inst.GetDieParticlesSideAngle());

                center.x = topRight.x + CGameManager.Inst.GetDieDistanceFromBorderSide().x;
                center.y += CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            }
            else
            {
                deathRot *= Quaternion.Euler(Vector3.forward * CGameManager.Inst.GetDieParticlesCornerAngle());
                center.x = topRight.x + CGameManager.Inst.GetDieDistanceFromBorderCorner().x;
                center.y += CGameManager.Inst.GetDieDistanceFromBorderCorner().y;
            }
        }
        else if (center.x < bottomLeft.x)
        {
            if (center.y > bottomLeft.y)
            {
                deathRot *= Quaternion.Euler(Vector3.forward * -CGameManager.Inst.GetDieParticlesSideAngle());
                center.x = bottomLeft.x - CGameManager.Inst.GetDieDistanceFromBorderSide().x;
                center.y += CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            }
            else
            {
                deathRot *= Quaternion.Euler(Vector3.forward * -CGameManager.Inst.GetDieParticlesCornerAngle());
                center.x = bottomLeft.x - CGameManager.Inst.GetDieDistanceFromBorderCorner().x;
                center.y += CGameManager.Inst.GetDieDistanceFromBorderCorner().y;
            }
        }

        // The vertical clamp runs after the side checks: above the top edge the burst sits above
        // it and turns 180 degrees; below the bottom edge it sits below it with only any side
        // rotation.
        if (center.y > topRight.y)
        {
            center.y = topRight.y + CGameManager.Inst.GetDieDistanceFromBorderSide().y;
            deathRot *= Quaternion.Euler(Vector3.forward * 180);
        } else if (center.y < bottomLeft.y)
        {
            center.y = bottomLeft.y - CGameManager.Inst.GetDieDistanceFromBorderSide().y;
        }

        var particles = CFX_SpawnSystem.GetNextObject(CGameManager.Inst.GetDieParticles(), true).transform;
        particles.position = center;
        particles.rotation = deathRot;
        var particleSys = particles.GetComponent<ParticleSystem>();
        particleSys.Play();

        StopFX(ref _soundChargingTemp);

        CAudioManager.Inst.PlayRandomFX(_fxDeath);        

        gameObject.SetActive(false);
    }

    private Vector3 GetPlaneIntersection(Vector3 aPos, Camera camera, Vector2 aScreenPos)
    {
        Ray ray = camera.ScreenPointToRay(aScreenPos);
        float distance = ray.origin.y - aPos.y;
        Vector3 normDir = ray.direction / ray.direction.y;
        Vector3 intersectionPoint = ray.origin - (normDir * distance);
        return intersectionPoint;
    }

    /// <summary>
    /// Binds this player to its assignment: number, joystick, color, team, character animator,
    /// outline and taunt sound, then the mode-dependent settings. Must run before any grab, which
    /// needs the particles created here.
    /// </summary>
    public void SetNumber(CPlayerAssign aAssign, int aNumber, bool aUIMode = false)
    {
        _assign = aAssign;
        _playerNumber = aNumber;
        _playerIndicator.SetPlayer(aNumber, _assign.color, aAssign.character.portrait);
        _joystick = _assign.joystickNum;
        _color = _assign.color;
        _character = aAssign.character;

        // Character animator        
        gameObject.SetActive(false);
        _animator.runtimeAnimatorController = null;
        _animator.runtimeAnimatorController = aAssign.character.controller;
        gameObject.SetActive(true);

        // Character border and color
        _outlineReskiner.SetSpriteSheet(_assign.character.outline);
        _outlineReskiner.GetComponent<SpriteRenderer>().color = _color;

        _team = _assign.team;

        // Character taunt sound
        _fxTaunt = aAssign.character.tauntSound;

        _uiMode = aUIMode;

        // _uiMode is set just above because GetRule and CreateParticles both read it; GetRule
        // returns false in UI mode, so melee mode is off there.
        _meleeMode = GetRule(CExtraRules.Rules.MeleeMode);

        CreateParticles(aAssign.character.category);

        // Achievements
        _movedSides = false;
        _damaged = false;
        _checkForUselessKeys = !CPlatformData.GetAchievement(CAchievements.Achievement.That_key).unlocked;

        // A negative palette index keeps the sprite's own colors; otherwise palettes[index]
        // replaces originalPalette.
        if (aAssign.palette < 0)
        {
            _paletteSwapper.SetSwapActive(false);            
        } else
        {
            _paletteSwapper.SetSwapActive(true);
            _paletteSwapper.SetPalettes(_character.originalPalette, _character.palettes[aAssign.palette]);            
            _paletteSwapper.ApplyPalette();
        }        
    }

    public void SetClonesActive(bool aActive)
    {
        _clonesActive = aActive;
    }

    public void SetGraffitiActive(bool aActive)
    {
        _graffitiActive = aActive;
    }

    /// <summary>
    /// Ensures a grab/charge particle pair exists for the category: rebuilds both if either is
    /// missing or the category changed, otherwise reuses them, so the first call always creates
    /// them. The pair is then parented to the match or UI holder, tinted with the player color and
    /// stopped.
    /// </summary>
    private void CreateParticles(CCharacterData.Category aCat)
    {
        bool create = false;
        if (_grabParticles == null || _chargeParticles == null)
        {
            if (_grabParticles != null)
            {
                Destroy(_grabParticles.gameObject);
            }
            if (_chargeParticles != null)
            {
                Destroy(_chargeParticles.gameObject);
            }
            create = true;
        }
        else if (_instantiatedParticles)
        {            
            if (_particleType != aCat)
            {                
                if (_grabParticles != null)
                {
                    Destroy(_grabParticles.gameObject);
                }
                if (_chargeParticles != null)
                {
                    Destroy(_chargeParticles.gameObject);
                }
                create = true;
            }
        } else
        {
            create = true;
        }
        _particleType = aCat;

        if (create)
        {
            if (_particleType == CCharacterData.Category.MAGIC)
            {
                _grabParticles = Instantiate(_parGrabMagic).GetComponent<ParticleSystem>();
                _chargeParticles = Instantiate(_parChargeMagic).GetComponent<ParticleSystem>();
            } else if (_particleType == CCharacterData.Category.ELECTRIC)
            {
                _grabParticles = Instantiate(_parGrabElectric).GetComponent<ParticleSystem>();
                _chargeParticles = Instantiate(_parChargeElectric).GetComponent<ParticleSystem>();
            } else
            {
                _grabParticles = Instantiate(_parGrabPsychic).GetComponent<ParticleSystem>();
                _chargeParticles = Instantiate(_parChargePsychic).GetComponent<ParticleSystem>();
            }

            _instantiatedParticles = true;
        }        

        _parGrabTransform = _grabParticles.transform;
        _parChargeTransform = _chargeParticles.transform;

        if (!_uiMode)
        {
            _parGrabTransform.SetParent(CGameManager.Inst.GetPlayerParticlesTransform());
            _parChargeTransform.SetParent(CGameManager.Inst.GetPlayerParticlesTransform());
        } else
        {
            _parGrabTransform.SetParent(CPlayersManager.Inst.GetTransform());
            _parChargeTransform.SetParent(CPlayersManager.Inst.GetTransform());
        }
        if (_noticeParticles == null)
        {
            _noticeParticles = Instantiate(_parNoticePrefab).GetComponent<ParticleSystem>();
            _parNoticeTransform = _noticeParticles.transform;
        }

        // Particle colors
        CParticleTinter tint = _parGrabTransform.GetComponent<CParticleTinter>();
        tint.TintParticle(GetColor());

        tint = _parChargeTransform.GetComponent<CParticleTinter>();
        tint.TintParticle(GetColor());

        tint = _parNoticeTransform.GetComponent<CParticleTinter>();
        tint.TintParticle(GetColor());

        StopParticles(_grabParticles);
        StopParticles(_chargeParticles);
    }

    /// <summary>
    /// Changes only the player number; the indicator and assignment stay as they were.
    /// </summary>
    public void SetNumber(int aNumber)
    {
        _playerNumber = aNumber;
    }

    public void TintBorder(Color aColor)
    {
        _outlineSprite.color = aColor;
    }

    public void SetLives(int aLives)
    {
        _lives = aLives;
    }

    public int GetLives()
    {
        return _lives;
    }

    public int GetNumber()
    {
        return _playerNumber;
    }

    public Color GetColor()
    {
        return _color;
    }

    /// <summary>
    /// Podium states switch the animator to unscaled time, so it ignores Time.timeScale; Restart
    /// sets it back to Normal. Victory allows PlayTaunt, while defeat blocks it.
    /// </summary>
    public void SetVictory()
    {
        _canTaunt = true;
        StopInvincible();
        _animator.SetTrigger(ANIM_VAR_VICTORY);
        _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    public void SetDefeat()
    {
        _canTaunt = false;
        StopInvincible();
        _animator.Play(ANIM_STATE_DEFEAT, 0, Random.value);
        _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    /// <summary>
    /// Podium taunt, throttled: PlayVictoryFX blocks further taunts for _tauntDuration real-time
    /// seconds.
    /// </summary>
    public void PlayTaunt()
    {
        if (_canTaunt)
        {
            _animator.SetTrigger(ANIM_VAR_PODIUM_TAUNT_TRIGGER);
            StartCoroutine(PlayVictoryFX());
        }
    }

    IEnumerator PlayVictoryFX()
    {
        CAudioManager.Inst.PlayFX(_fxTaunt);
        _canTaunt = false;
        yield return new WaitForSecondsUnscaled(_tauntDuration);
        _canTaunt = true;
    }

    public CCharacterData GetCharacter()
    {
        return _character;
    }

    // PHYSICS

    private Vector3 GetNormal(List<CContact> aContacts)
    {
        // Sums contact normals without normalizing; Bounce normalizes the sum. Opposite normals
        // can cancel to zero, and then Vector3.Normalize yields zero and Bounce returns the
        // velocity times _hBounceFactor.
        Vector2 result = Vector3.zero;
        for (int i = 0; i < aContacts.Count; i++)
        {
            CContact contact = aContacts[i];
            result += (Vector2)contact.normal;
        }
        return result;
    }

    public Vector3 Bounce(Vector3 aVel, List<CContact> aContacts)
    {
        return Bounce(aVel, GetNormal(aContacts));
    }

    /// <summary>
    /// Reflects the velocity off the normal, then damps the bounce-back part and the sliding part
    /// separately. E.g. velocity (4, -10) on a floor normal (0, 1) reflects to (4, 10); the normal
    /// part (0, 10) × 0.7 plus the sliding part (4, 0) × 0.3 gives (1.2, 7).
    /// </summary>
    public Vector3 Bounce(Vector3 aVel, Vector3 aNormal)
    {
        aNormal.Normalize();
        Vector3 result = Vector3.Reflect(aVel, aNormal);
        Vector3 normalResult = aNormal * Vector3.Dot(result, aNormal);
        Vector3 horizontalResult = result - normalResult;
        result = normalResult * _vBounceFactor + horizontalResult * _hBounceFactor;
        return result;
    }

    /// <summary>
    /// Damage smoke grows with the square of damage once above half: emission rate 0 at damage 0.5
    /// or less, 50 × 0.36 = 18 at 0.6, and 50 at full damage. isHit also shortens the lifetime to
    /// 0.3 s.
    /// </summary>
    private void ControlDamageParticle(bool isHit = false)
    {
        var emission = _damageParticles.emission;
        var rate = emission.rate;

        float emiss = 0;
        if (GetDamage() > 0.5f)
        {
            emiss = _damageParticlesMaxEmission * GetDamage() * GetDamage();
        }

        rate.constantMin = emiss;
        rate.constantMax = emiss;

        emission.rate = rate;
        if (isHit)
        {
            _damageParticles.startLifetime = 0.3f;
        }
    }

    public int GetDir()
    {
        return _direction;
    }

    /// <summary>
    /// Damage as a 0..1 share of the knockback cap; with defaults each hit adds 0.05, e.g. 0.2 / 2
    /// = 0.1 after two hits, and full damage takes 20 hits.
    /// </summary>
    public float GetDamage()
    {
        return _knockbackIncrease / _knockbackLimit;
    }

    public float GetBounceFactor()
    {
        return _vBounceFactor;
    }

    public bool IsBlocking()
    {
        return _isBlocking;
    }

    public bool IsMeleeAttacking()
    {
        return _isMeleeAttacking;
    }

    public void StartPlay()
    {
        SetState(State.IDLE);
    }

    public void SetTouchItem(CThrownItem aItem)
    {
        _touchItem = aItem;
    }

    public CThrownItem GetTouchItem()
    {
        return _touchItem;
    }

    public float GetShieldCooldown()
    {
        // This is the cooldown timer (the time since the last block, or near the cooldown after a
        // reflect) divided by the cooldown. It passes 1 once the shield is ready.
        return _shieldCooldownTimer / _shieldCooldown;
    }

    public Vector3 GetShieldPos()
    {
        return GetPos() + _shieldBarPos;
    }

    public int GetJoystick()
    {
        return _joystick;
    }

    public void SetJoystick(int aJoystick)
    {
        _joystick = aJoystick;
    }

    public int GetTeam()
    {
        return _team;
    }

    /// <summary>
    /// Sets damage to full at once and reports a large damage event; the next hit is then scaled by
    /// 1 + _knockbackLimit.
    /// </summary>
    public void FullDamage()
    {
        CGameManager.Inst.DamageEvent(_playerNumber - 1, 99999);
        _knockbackIncrease = _knockbackLimit;
    }

    public void IndicatorOff()
    {
        _playerIndicator.gameObject.SetActive(false);
    }

    public CPlayer GetAttacker()
    {
        return _attacker;
    }

    /// <summary>
    /// Center and feet are fixed offsets from Awake added to the current position.
    /// </summary>
    public Vector3 GetCenter()
    {
        return GetPos() + _center;
    }

    public Vector3 GetFeetPos()
    {
        return GetPos() + _feet;
    }

    /// <summary>
    /// Used by blinking. Does nothing under PlayerInvisible, where Hide and Show control
    /// visibility; under PlayerSpriteOff it can hide the sprite but not show it. The outline is
    /// never touched here.
    /// </summary>
    public void SetVisible(bool aVisible)
    {
        if (!GetRule(CExtraRules.Rules.PlayerInvisible))
        {
            if (aVisible)
            {
                if (!GetRule(CExtraRules.Rules.PlayerSpriteOff))
                {
                    _sprite.material.color = Color.white;
                }
            }
            else
            {
                _sprite.material.color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Hides both the sprite and the outline by clearing their material colors.
    /// </summary>
    private void Hide()
    {
        _sprite.material.color = Color.clear;
        _outlineSprite.material.color = Color.clear;
    }

    private void Show()
    {
        if (GetRule(CExtraRules.Rules.PlayerSpriteOff))
        {
            _sprite.material.color = Color.clear;
        }
        else
        {
            _sprite.material.color = Color.white;
        }
        _outlineSprite.material.color = Color.white;
    }

    /// <summary>
    /// Reads the sprite's alpha only, so the outline does not count.
    /// </summary>
    public bool IsVisible()
    {
        return _sprite.material.color.a > 0;
    }

    /// <summary>
    /// Places the player with its feet at aPos and forces both sprites visible, whatever the
    /// invisibility rules.
    /// </summary>
    public void SetOnPodium(Vector3 aPos)
    {
        Restart();
        SetPos(aPos - _feet);
        _sprite.material.color = Color.white;
        _outlineSprite.material.color = Color.white;
    }

    public Collider2D GetCollider()
    {
        return _collider;
    }

    public CControllerScheme GetScheme()
    {
        return _controllerScheme;
    }

    public bool IsGrounded()
    {
        return _controller.isGrounded;
    }

    public bool HitByEnemy()
    {
        return _hitByEnemy;
    }

    #endregion

    #region ACHIEVEMENTS FUNCTIONS

    public bool MovedSides()
    {
        return _movedSides;
    }

    public bool Damaged()
    {
        return _damaged;
    }

    public bool WillRevive()
    {
        return _revive;
    }

    #endregion

    #region DEBUG
    /// <summary>
    /// Draws the item hold point in the editor, using the same mirrored offset as APIUpdate.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        var col2D = GetComponent<Collider2D>();
        Gizmos.DrawSphere(transform.position + (Vector3)col2D.offset + Vector3.right * (_direction - 1) * _itemPos.x + _itemPos, 0.3f);
    }
    #endregion
}
