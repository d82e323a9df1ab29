/*
 * Drives a simple controllable character through a state machine of idle, walking, jumping,
 * falling, hit, dying and taunt, reading one joystick through CGameInput. APIUpdate runs the
 * current state's logic first, then clears the ceiling flag and calls the base update. After that
 * it checks ground contact and jump or taunt presses for IDLE and WALKING. SetState applies each
 * state's entry velocity, gravity, animator trigger, particles and sound. FixedUpdate copies
 * velocity and grounding into the animator. SetNumber binds the character to a player assignment,
 * and TAUNT reads that assignment's sound.
 */
using UnityEngine;

public class CPlayerSimple : CCharacterGameObject2D {
    const int ANIM_LAYER_HOLDING = 1;

    /// <summary>
    /// START_ROUND is the default value of _state because it is the first member. It only applies
    /// gravity until the game manager reports play.
    /// </summary>
    protected enum State{    
        START_ROUND,
        IDLE,
        WALKING,
        JUMPING,
        FALLING,
        HIT,
        DYING,
        TAUNT,
    }

    [SerializeField]
    protected SpriteRenderer                _sprite;
    [SerializeField]
    protected ParticleSystem                _parMovement;

    [SerializeField]
    protected int                           _joystick;
    [SerializeField]
    protected float                         _jumpSpeed;

    [SerializeField]
    GameObject                              _parJump;

    [SerializeField]
    AudioClip[]                             _jumpSounds;
    [SerializeField]
    AudioClip                               _fallSound;
    [SerializeField]
    float                                   _tauntDuration;

    protected Animator                      _animator;
    protected CReskinWithReference          _outlineReskiner;
    protected SpriteRenderer                _outlineSprite;

    protected Vector3                       _center;
    protected Vector3                       _feet;

    protected bool                          _collidesTop;

    CPlayerAssign _assign;
    protected CCharacter _char;

    Color   _color;

    #region Animation Hashes
    int ANIM_VAR_SPEED = Animator.StringToHash("Speed");
    int ANIM_VAR_SPEED_Y = Animator.StringToHash("SpeedY");
    int ANIM_VAR_JUMP = Animator.StringToHash("Jump");
    int ANIM_VAR_GROUNDED = Animator.StringToHash("Grounded");
    int ANIM_VAR_HIT_TRIGGER = Animator.StringToHash("HitTrigger");
    int ANIM_VAR_TAUNT_TRIGGER = Animator.StringToHash("Taunt");
    int ANIM_VAR_TAUNT_EXIT_TRIGGER = Animator.StringToHash("TauntExit");
    #endregion
    [SerializeField]
    [ReadOnly]
    protected State _state;
    protected float _stateTime;

    [SerializeField, Header("Movement")]
    float                                   _walkSpeed = 5f;

    CControllerScheme _controllerScheme = CControllerScheme.DefaultController;

    Collider2D _collider;

    /// <summary>
    /// 1 means facing right with sprites unflipped, and -1 means facing left. Only
    /// HorizontalMovement changes it.
    /// </summary>
    int _direction = 1;

    public override void Awake(){
        base.Awake();

        _animator = this.GetComponentInChildren<Animator>();
        _outlineReskiner = this.GetComponentInChildren<CReskinWithReference>();
        _outlineSprite = _outlineReskiner.GetComponent<SpriteRenderer>();

		// Registers OnCollisionTop as the ceiling handler. The flag it sets is read by the JUMPING
		// state.
		SetOnCollisionTop(new OnCollision(OnCollisionTop));

        // Movement particles start stopped and play only while WALKING.
        _parMovement.Stop();


		BoxCollider2D box = this.GetComponent<BoxCollider2D>();
		_center = box.offset;
		// The feet point is the box offset moved down by half the collider's world height. For
		// example, an offset of (0, 0.5) with a half-height of 0.5 puts the feet at (0, 0). It is
		// computed once here.
		_feet = _center - (Vector3.up * box.bounds.extents.y);

		_collider = this.GetComponent<Collider2D>();
    }
    void OnCollisionTop(CCollision2D[] aCollisions){

		for(int i = 0; i < aCollisions.Length; i++){
			CCollision2D col = aCollisions[i];
			// Entries whose NULL flag is set are ignored. Any other entry marks a ceiling contact.
			if(!col.NULL){
				_collidesTop = true;
			}
		}
	}

    public override void APIInit()
    {
        base.APIInit();

        SetState(State.IDLE);
    }
    void SetState(State aState){
        _state = aState;
        // Resetting the timer is what lets TAUNT measure its own duration from entry.
        _stateTime = 0f;

        // Particles stop on every transition and restart only when entering WALKING.
        _parMovement.Stop();

        if(_state == State.IDLE){

            SetAccel(Vector3.zero);
            SetVel(Vector3.zero);
        }
        else if(_state == State.WALKING)
        {
            _parMovement.Play();

            // Walking zeroes vertical speed and acceleration. Walking off a ledge is caught by the
            // grounded check after the base update.
            SetAccelY(0f);
            SetVelY(0f);
        }
        else if (_state == State.JUMPING)
        {
            // A jump is gravity plus an initial upward speed of _jumpSpeed, and it also spawns the
            // jump effect and a random jump sound.
            SetAccelY(-CGlobalValues.Gravity);
            SetVelY(_jumpSpeed);

            _animator.SetTrigger(ANIM_VAR_JUMP);

            Transform fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
            fx.position = this.GetPos();

            CAudioManager.Inst.PlayRandomFX(_jumpSounds, false , new Vector3());
            

        }
        else if (_state == State.FALLING)
        {
            SetAccelY(-CGlobalValues.Gravity);
        }
        else if(_state == State.HIT)
        {
            _animator.SetTrigger(ANIM_VAR_HIT_TRIGGER);
            SetVel(Vector3.zero);
            SetAccelY(-CGlobalValues.Gravity);
        }
        else if(_state == State.DYING)
        {
            SetVel(Vector3.zero);
            SetAccel(Vector3.zero);

            CCamera.Inst.Shake(CGlobalValues.PlayerDieShake);
        }
        else if(_state == State.TAUNT)
        {
            SetVel(Vector3.zero);

            _animator.SetTrigger(ANIM_VAR_TAUNT_TRIGGER);

            // Requires SetNumber to have run first, since the sound comes from the assigned
            // character.
            CAudioManager.Inst.PlayFX(_assign.character.tauntSound, false, new Vector3());
        }
    }
    public override void APIUpdate()
    {
        if(_state == State.START_ROUND){

            // Gravity applies only while airborne, so the character settles onto the ground while
            // waiting for play.
            if(!_controller.isGrounded){
                SetAccelY( -CGlobalValues.Gravity );
            }else{
                SetAccelY( 0f );
            }

            if(CGameManager.Inst.IsInPlay()){
                SetState(State.IDLE);
                return;
            }

        }else if(_state == State.IDLE){

            if(HorizontalMovement() != 0){
                SetState(State.WALKING);
                return;
            }

        }else if(_state == State.WALKING){

            // HorizontalMovement also turns the sprites when the input changes sign. Zero input
            // drops back to IDLE.
            float speed = HorizontalMovement();
            SetVelX(speed);

            if(speed == 0){
                SetState(State.IDLE);
                return;
            }

        }else if(_state == State.JUMPING){

            SetVelX(HorizontalMovement());
           
            // A ceiling contact cuts the upward speed and switches to FALLING. Landing requires
            // downward speed, so touching ground while still rising does not end the jump.
            if(_collidesTop){
                SetVelY(0f);
                SetState(State.FALLING);
                return;
            }
            //Indication of impact with a platform
            else if(GetVelY() < 0f && _controller.isGrounded)
            {
                Transform fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                fx.position = this.GetPos();

                CAudioManager.Inst.PlayFX(_fallSound, false, new Vector3());

                // Landing chooses WALKING or IDLE from the horizontal speed set just above.
                if(GetVelX() != 0){
                    SetState(State.WALKING);
                }else{
                    SetState(State.IDLE);
                }
                return;
            }

        }else if(_state == State.DYING){


        }else if(_state == State.FALLING){
            
            SetVelX(HorizontalMovement());

            // Landing from a fall always spawns the jump effect, whether it ends in WALKING or
            // IDLE.
            if(_controller.isGrounded){

                if(GetVelX() != 0){
                    SetState(State.WALKING);
                    
                    Transform fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                    fx.position = this.GetPos();

                }else{
                    SetState(State.IDLE);

                    Transform fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                    fx.position = this.GetPos();
                }
                return;
            }

        }else if(_state == State.HIT){	

            // While grounded in HIT, gravity is off and the jump effect is spawned on every
            // update.
            if(!_controller.isGrounded){
                SetAccelY(-CGlobalValues.Gravity);
            }else{
                SetAccelY(0);
                Transform fx = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                fx.position = this.GetPos();
            }

        }else if(_state == State.TAUNT)
        {
            // The taunt ends after _tauntDuration seconds, or earlier if the ground is lost. Both
            // exits fire the taunt-exit trigger so the animator leaves the taunt pose.
            if(_stateTime >= _tauntDuration)
            {
				_animator.SetTrigger(ANIM_VAR_TAUNT_EXIT_TRIGGER);
				SetState(State.IDLE);
				return;
			}
            else if(!_controller.isGrounded)
            {
				_animator.SetTrigger(ANIM_VAR_TAUNT_EXIT_TRIGGER);
				SetState(State.FALLING);
				return;
			}
        }
    
        // Cleared after the state logic has read it, so the flag only reflects contacts reported
        // from here on.
        _collidesTop = false;

        base.APIUpdate();

        // These transitions run after the base update. Losing the ground takes precedence over a
        // jump press, and a jump press over a taunt press.
        if(_state == State.IDLE)
        {
            if (!_controller.isGrounded)
            {
				SetState(State.FALLING);
				return;
			}
            else if (JumpFirstPress())
            {
				SetState(State.JUMPING);
				return;
			}
            else if (_controller.isGrounded && TauntFirstPress())
            {
				SetState(State.TAUNT);
				return;
			}
        }
        else if(_state == State.WALKING)
        {
            if (!_controller.isGrounded)
            {
				SetState(State.FALLING);
				return;
			}
            else if (JumpFirstPress())
            {
				SetState(State.JUMPING);
				return;
			}
            else if (_controller.isGrounded && TauntFirstPress())
            {
				SetState(State.TAUNT);
				return;
			}


		}

        // Every early return skips this, so a frame that changes state does not add time.
        _stateTime += Time.deltaTime;
    }

    float HorizontalMovement(){
		// Axis value times walk speed. For example, an axis of -0.5 with a walk speed of 5 gives
		// -2.5 and turns the character to face left.
		float speed = CGameInput.HorizontalAxis(_joystick, _controllerScheme) * _walkSpeed;

        // Facing changes only on a sign change, so zero input keeps the current facing.
        if(_direction == 1 && speed < 0f){
            _direction = -1;
            Turn(_direction);
        }else if(_direction == -1 && speed > 0f){
            _direction = 1;
            Turn(_direction);
        }

        return speed;
	}
	bool JumpFirstPress(){
		return CGameInput.JumpFirstPress(_joystick, _controllerScheme);
	}

    bool TauntFirstPress()
    {
        return CGameInput.TauntFirstPress(_joystick, _controllerScheme);
    }

    void Turn(int aDir){

        // Both the sprite and its outline are flipped so they stay aligned. Values other than 1
        // and -1 change nothing.
        if(aDir == 1){

            _sprite.flipX = false;
            _outlineSprite.flipX = false;

        }else if(aDir == -1){

            _sprite.flipX = true;
            _outlineSprite.flipX = true;
        }
    }

    public void SetNumber(CPlayerAssign aAssign, int aNumber){

        _assign = aAssign;

		_joystick = _assign.joystickNum;
        // The outline is always tinted black.
        _color = Color.black;

        this.gameObject.SetActive(false);

        _animator.runtimeAnimatorController = null;
        // The controller is cleared and replaced with the assigned character's while the object is
        // inactive, then the object is re-enabled.
        _animator.runtimeAnimatorController = aAssign.character.controller;

        this.gameObject.SetActive(true);
 
        _outlineReskiner.SetSpriteSheet(_assign.character.outline);
        _outlineReskiner.GetComponent<SpriteRenderer>().color = _color;

    }
    /// <summary>
    /// Returns the offset computed in Awake relative to the object, not a world position.
    /// </summary>
    public Vector3 GetFeetPos()
    {
        return _feet;
    }
	#region COLLISION

    void FixedUpdate(){
        // The absolute value makes left and right movement drive the same speed parameter.
        _animator.SetFloat(ANIM_VAR_SPEED, Mathf.Abs(GetVelX()));
        _animator.SetFloat(ANIM_VAR_SPEED_Y, GetVelY());
        _animator.SetBool(ANIM_VAR_GROUNDED, _controller.isGrounded);
       
    }

	#endregion

	public Collider2D GetCollider(){
		return _collider;
	}

}
