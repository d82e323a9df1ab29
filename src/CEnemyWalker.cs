using UnityEngine;

/// <summary>
/// Objeto especializado en enemigos que caminan.
/// </summary>
public class CEnemyWalker : CEnemy
{
    /// <summary>
    /// Estados del comportamiento.
    /// </summary>
    protected enum BehaviourState
    {
        IDLE,
        WALKING,
        JUMPING,
        FALLING,
        TURNING
    }

    #region variables
	#region editor
	[SerializeField]
	[Header("Movement")]
    private float _enemyWalkSpeed; // Velocidad de movimiento en x.

	[SerializeField]
	private LayerMask _collidesWith; // !!

	[SerializeField]
	private float _turningDelay; // El tiempo que se queda quieto.

	[SerializeField]
	private bool _turnsInBorders; // Si es que este se da la vuelta cuando llega a un borde.

    [SerializeField]
    private bool _jumpsInBorders; // Si es que en lugar de darse la vuelta salta al llegar a uno.

    [SerializeField]
	private float _jumpSpeedY;
	
	[SerializeField]
	private float _jumpSpeedX;

    [SerializeField]
    private GameObject _parJump;

    [SerializeField]
    private AudioClip[] _fxJump;

    [SerializeField]
    private AudioClip _fxLand;
	#endregion

    /// <summary>
    /// Título de la animación para interpolar a volteada.
    /// </summary>
    private const string ANIM_TURN = "Turn";

    /// <summary>
    /// Trigger de giro.
    /// </summary>
    private readonly int TRIGGER_TURN = Animator.StringToHash("Turn"); // Si lo añado a mano no funciona.

    /// <summary>
    /// Saltar según el animator.
    /// </summary>
    private readonly int TRIGGER_JUMP = Animator.StringToHash("Jump");

    /// <summary>
    /// Hash de el bool de si está en el suelo o no.
    /// </summary>
    private readonly int BOOL_GROUNDED = Animator.StringToHash("Grounded");

    /// <summary>
    /// Sound que se reproduce al saltar.
    /// </summary>
    private CAudioSource _jumpSound;

    /// <summary>
    /// Temporizador de el giro.
    /// </summary>
    private float _delayTimer;

    /// <summary>
    /// El enemigo se ha girado.
    /// </summary>
    private bool _turned;

    /// <summary>
    /// Si ha colisionado por arriba.
    /// </summary>
    private bool _collidesTop;

    /// <summary>
    /// Colisas por la derecha.
    /// </summary>
    private CCollision2D[] _collisionsRight;

    /// <summary>
    /// Colisas por la izquierda.
    /// </summary>
    private CCollision2D[] _collisionsLeft;

    /// <summary>
    /// Estado en el que se encuentra.
    /// </summary>
    protected BehaviourState _bState;

    #endregion

    #region unity calls

    /// <summary>
    /// Inicialización de componentes (struct).
    /// </summary>
    public override void Awake()
	{
        // The three handlers only store what they receive; Behaviour reads it and then clears it
        // at the end of every frame, so each frame sees only that frame's contacts.
        base.Awake();
        SetOnCollisionTop(OnCollisionTop);
        SetOnCollisionRight(OnCollisionRight);
        SetOnCollisionLeft(OnCollisionLeft);
    }
    #endregion
    #region api calls

    /// <summary>
    /// Se llama en el último Awake posible. Solo se usa en struct.
    /// </summary>
    public override void APIInit()
    {
        base.APIInit();
        // The first state is set one frame later, presumably so the animator and controller are
        // ready before SetBehaviourState reads them. Walkers that jump at borders start out
        // already jumping.
        StartCoroutine(CGame.ExecuteNextFrame(delegate {
            if (_jumpsInBorders)
            {
                SetBehaviourState(BehaviourState.JUMPING);
            } else
            {
                SetBehaviourState(BehaviourState.IDLE);
            }
        }));
    }
    #endregion

    /// <summary>
    /// Cambios relacionados con cambiar de estado.
    /// </summary>
    /// <param name="aState">El estado al que se cambia.</param>
    private void SetBehaviourState(BehaviourState aState)
    {
        _bState = aState;
        // Every change of state stops a jump sound that is still playing and throws away stored
        // side contacts, so a new state never acts on contacts gathered under the old one.
        StopFX(ref _jumpSound);
        _collisionsLeft = null;
        _collisionsRight = null;
        var tStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
        // Siempre que no se haya volteado ya.
        if (!tStateInfo.IsName(ANIM_TURN))
        {
            Turn(_direction);
        }
        if (_bState == BehaviourState.IDLE)
        {
            SetAccel(Vector3.zero);
            SetVel(Vector3.zero);
        } else if (_bState == BehaviourState.WALKING)
        {
            // Resetting the timer here means each TURNING state waits the full _turningDelay
            // again.
            _delayTimer = 0.0f;
            SetAccelY(0.0f);
            SetVelY(0.0f);
        } else if (_bState == BehaviourState.JUMPING)
        {
            SetAccelY(-CGlobalValues.Gravity);
            SetVelY(_jumpSpeedY);
            // The horizontal jump speed follows the current facing, so a walker that jumps at a
            // border leaves the ledge moving forwards.
            SetVelX(_jumpSpeedX * _direction);
            Transform tFX = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
            tFX.position = GetPos();

            _jumpSound = CAudioManager.Inst.PlayRandomFX(_fxJump);

            _animator.SetTrigger(TRIGGER_JUMP);
        } else if (_bState == BehaviourState.FALLING)
        {
            SetAccelY(-CGlobalValues.Gravity);
        } else if (_bState == BehaviourState.TURNING)
        {
            _turned = false;
            _animator.SetTrigger(TRIGGER_TURN);
            SetVelX(0.0f);
        }
    }
    /// <summary>
    /// Comportamiento cada frame.
    /// </summary>
    protected override void Behaviour()
	{
        // IDLE
        if (_bState == BehaviourState.IDLE)
        {
            // Puede que tengamos que empezar a andar.
            if (HorizontalMovement() != 0.0f)
            {
                SetBehaviourState(BehaviourState.WALKING);
                return;
            }

            // An idle walker whose ground disappears under it falls instead of staying suspended
            // in the air.
            if (!_controller.isGrounded)
            {
                SetBehaviourState(BehaviourState.FALLING);
                return;
            }
        } // WALKING
        else if (_bState == BehaviourState.WALKING)
        {
            float tSpeed = HorizontalMovement();
            // When _enemyWalkSpeed is zero the velocity is zero, and the walker goes straight back
            // to IDLE.
            SetVelX(tSpeed);
            if (tSpeed == 0.0f)
            {
                SetBehaviourState(BehaviourState.IDLE);
                return;
            }

            if (!_controller.isGrounded)
            {
                SetBehaviourState(BehaviourState.FALLING);
                return;
            }

            if (_direction == 1)
            {
                // A missing ground contact ahead means a ledge. Turning takes priority over
                // jumping when both flags are set.
                if (_turnsInBorders || _jumpsInBorders)
                {
                    // Si está por detrás.
                    if (!_controller.GetLastGround())
                    {
                        if (_turnsInBorders)
                        {
                            SetBehaviourState(BehaviourState.TURNING);
                            return;
                        } else if (_jumpsInBorders)
                        {
                            SetBehaviourState(BehaviourState.JUMPING);
                            return;
                        }
                    }
                }

                if (_collisionsRight != null)
                {
                    for (int i = 0; i < _collisionsRight.Length; i++)
                    {
                        CCollision2D c = _collisionsRight[i];
                        // Glass never makes the walker turn. A contact counts only when it lies
                        // ahead of the centre, for example a contact point at x = 5 with the
                        // walker at x = 4 while facing right.
                        if (c.gameObject != null && !c.gameObject.CompareTag(CTags.Glass))
                        {
                            if (c.contacts != null && c.contacts.Count > 0)
                            {
                                if (GetPosX() < c.contacts[0].point.x)
                                {
                                    SetBehaviourState(BehaviourState.TURNING);
                                    return;
                                }
                            }
                        }
                    }
                }

                // Si es un char alíado lo atraviesa.
                RaycastHit2D tHit = Physics2D.Raycast(GetCenter(), Vector2.right, _collider.bounds.extents.x + 0.5f, _collidesWith);
                // Comprobar siempre
                if (tHit.collider != null)
                {
                    #region se atraviesa
                    if (tHit.collider.CompareTag(CTags.Enemy))
                    {
                        if (tHit.collider.GetComponent<CEnemy>().IsObstacle())
                        {
                            SetBehaviourState(BehaviourState.TURNING);
                            return;
                        }
                    } else
                    {
                        SetBehaviourState(BehaviourState.TURNING);                        
                        return;
                    }
                    #endregion
                }

                // En el piso
                if (_controller.isGrounded)
                {
                    // The walker is clamped back inside the camera edge before turning, so it
                    // never walks off screen. With a border at 10 and a half width of 0.5, it ends
                    // at x = 9.5.
                    if (GetPosX() + _collider.bounds.extents.x > CGameManager.Inst.GetCameraBorderRight())
                    {
                        SetPosX(CGameManager.Inst.GetCameraBorderRight() - _collider.bounds.extents.x);
                        SetBehaviourState(BehaviourState.TURNING);
                        return;
                    }
                }
            } else
            {
                // This block mirrors the facing-right branch, using the first ground contact and
                // the left camera border.
                if (_turnsInBorders || _jumpsInBorders)
                {
                    // Si está por detrás.
                    if (!_controller.GetFirstGround())
                    {
                        if (_turnsInBorders)
                        {
                            SetBehaviourState(BehaviourState.TURNING);
                            return;
                        }
                        else if (_jumpsInBorders)
                        {
                            SetBehaviourState(BehaviourState.JUMPING);
                            return;
                        }
                    }
                }

                if (_collisionsLeft != null)
                {
                    for (int i = 0; i < _collisionsLeft.Length; i++)
                    {
                        CCollision2D c = _collisionsLeft[i];
                        if (c.gameObject != null && !c.gameObject.CompareTag(CTags.Glass))
                        {
                            if (c.contacts != null && c.contacts.Count > 0)
                            {
                                if (GetPosX() > c.contacts[0].point.x)
                                {
                                    SetBehaviourState(BehaviourState.TURNING);
                                    return;
                                }
                            }
                        }
                    }
                }

                // Si es un char alíado lo atraviesa.
                RaycastHit2D tHit = Physics2D.Raycast(GetCenter(), Vector2.left, _collider.bounds.extents.x + 0.5f, _collidesWith);
                // Comprobar siempre
                if (tHit.collider != null)
                {
                    #region se atraviesa
                    if (tHit.collider.CompareTag(CTags.Enemy))
                    {
                        if (tHit.collider.GetComponent<CEnemy>().IsObstacle())
                        {
                            SetBehaviourState(BehaviourState.TURNING);
                            return;
                        }
                    } else
                    {
                        SetBehaviourState(BehaviourState.TURNING);
                        return;
                    }
                    #endregion
                }

                // En el piso.
                if (_controller.isGrounded)
                {
                    // Clamping against the left border works the same way: with a border at 0 and
                    // a half width of 0.5, the walker ends at x = 0.5.
                    if (GetPosX() - _collider.bounds.extents.x < CGameManager.Inst.GetCameraBorderLeft())
                    {
                        SetPosX(CGameManager.Inst.GetCameraBorderLeft() + _collider.bounds.extents.x);
                        SetBehaviourState(BehaviourState.TURNING);
                        return;
                    }
                }
            }
        }
        // FALLING
        else if (_bState == BehaviourState.FALLING)
        {
            if (_controller.isGrounded)
            {
                // Efecto de aterrizaje.
                Transform tFX = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                tFX.position = GetPos();

                CAudioManager.Inst.PlayFX(_fxLand);

                // Any horizontal speed kept through the fall decides whether the walker starts
                // walking or stands idle.
                if (GetVelX() != 0.0f)
                {
                    SetBehaviourState(BehaviourState.WALKING);
                    return;
                }
                else
                {
                    SetBehaviourState(BehaviourState.IDLE);
                    return;
                }
            }
        }
        // JUMPING
        else if (_bState == BehaviourState.JUMPING)
        {
            // El aterrizaje solo se comprueba en esta posición por velocidad de la gravedad
            // ya que puede que colisione con algo por delante.
            if (GetVelY() < 0.0f && _controller.isGrounded)
            {
                // Efecto de aterrizaje.
                Transform tFX = CFX_SpawnSystem.GetNextObject(_parJump, true).transform;
                tFX.position = GetPos();

                CAudioManager.Inst.PlayFX(_fxLand);
                
                if (GetVelX() != 0.0f)
                {
                    SetBehaviourState(BehaviourState.WALKING);
                    return;
                } else
                {
                    SetBehaviourState(BehaviourState.IDLE);
                    return;
                }
            }

            // Hitting a ceiling cancels the upward speed and switches to FALLING, which keeps the
            // horizontal speed.
            if (_collidesTop)
            {
                SetVelY(0);
                SetBehaviourState(BehaviourState.FALLING);
            }

        }
        // TURNING
        else if (_bState == BehaviourState.TURNING)
        {
            // Espera
            if (_delayTimer >= _turningDelay && !_turned)
            {
                _turned = true;
                _direction *= -1;
            }

            _delayTimer += Time.deltaTime;
            // Gravity acts only while the walker is in the air, so a turn that starts at a ledge
            // can still fall.
            if (!_controller.isGrounded)
            {
                SetAccelY(-CGlobalValues.Gravity);
            }
            else
            {
                SetAccelY(0.0f);
            }
        }

        _animator.SetBool(BOOL_GROUNDED, _controller.isGrounded);
        // Top contacts and side contacts are reset at the end of every frame, so they only count
        // for the frame in which they arrive.
        _collidesTop = false;
        _collisionsLeft = null;
        _collisionsRight = null;
    }
    /// <summary>
    /// Comportamiento con respecto al player.
    /// </summary>
    protected override void OnBehaviour()
    {
        // Each call resets the behaviour to IDLE or FALLING, depending on whether the walker is on
        // the ground.
        if (_controller.isGrounded)
        {
            SetBehaviourState(BehaviourState.IDLE);
        } else
        {
            SetBehaviourState(BehaviourState.FALLING);
        }
    }

    /// <summary>
    /// Se llama cuando este colisiona por arriba.
    /// </summary>
    /// <param name="aCollisions">El struct que describe el collider con el que ha colisionado.</param>
    private void OnCollisionTop(CCollision2D[] aCollisions)
    {
        for (int i = 0; i < aCollisions.Length; i++)
        {
            CCollision2D c = aCollisions[i];
            // Entries flagged NULL are ignored, so an array made up only of empty contacts never
            // counts as hitting a ceiling.
            if (!c.NULL)
            {
                _collidesTop = true;
            }
        }
    }

    /// <summary>
    /// Cuando colisiona por la derecha.
    /// </summary>
    /// <param name="aCollisions">El struct que describe el collider con el que ha colisionado.</param>
    private void OnCollisionRight(CCollision2D[] aCollisions)
    {
        _collisionsRight = aCollisions;
    }

    /// <summary>
    /// Cuando colisiona por la izquierda.
    /// </summary>
    /// <param name="aCollisions">El struct que describe el collider con el que ha colisionado.</param>
    private void OnCollisionLeft(CCollision2D[] aCollisions)
    {
        _collisionsLeft = aCollisions;
    }

    /// <summary>
    /// Variables necesarias para el control por software.
    /// </summary>
    private float HorizontalMovement()
	{
        // The speed's sign decides _direction. A negative _enemyWalkSpeed reverses the facing
        // every time this runs, and a speed of zero leaves it unchanged.
        float tSpeed = _direction * _enemyWalkSpeed;
        if (tSpeed < 0)
        {
            _direction = -1;
        }
        else if (tSpeed > 0)
        {
            _direction = 1;
        }

        return tSpeed;
	}

    #region turning
    /// <summary>
    /// Colocar todos los valores necesarios para terminar bien el proceso del turning.
    /// </summary>
    private void TurnExit()
    {
        SetBehaviourState(BehaviourState.WALKING);
    }
    #endregion

    #region reactions
    /// <summary>
    /// Reacciones al recibir un golpe. No puede ser virtual porque se define en la clase Actor.
    /// </summary>
    public override void Hit(CThrownItem aItem)
    {
        // Getting hit in the middle of a turn cuts it short and sends the walker back to WALKING.
        // A dead walker skips this and goes straight to the base reaction.
        if (!IsDead())
        {
            if (_bState == BehaviourState.TURNING)
            {
                TurnExit();
            }
        }
        
        base.Hit(aItem);
    }
    /// <summary>
    /// Reacciones al recibir un golpe cuerpo a cuerpo.
    /// </summary>
    public override void MeleeHit(CGameObject aObject)
    {
        if (_bState == BehaviourState.TURNING)
        {
            TurnExit();
        }
        
        base.MeleeHit(aObject);
    }

    /// <summary>
    /// Cuando la girada haya terminado y el enemigo gire una vez.
    /// </summary>
    protected void EndTurn()
    {
        // EndTurn lines up the sprite with the direction that has just flipped. It only changes
        // state if the walker is still in TURNING.
        Turn(_direction);
        if (_bState == BehaviourState.TURNING)
        {
            TurnExit();
        }
    }
    #endregion
}
