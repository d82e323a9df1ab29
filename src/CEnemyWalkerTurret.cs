using UnityEngine;

/// <summary>
/// Enemigo que camina y dispara.
/// </summary>
public class CEnemyWalkerTurret : CEnemyWalker
{
    /// <summary>
    /// Estados del ataque.
    /// </summary>
    private enum ShootState
    {
        /// <summary>
        /// FIRING waits _shootTime and then fires once; RELOADING waits _reloadTime. The cycle
        /// restarts only by running through both states again.
        /// </summary>
        FIRING, // Tiempo en el que está disparando. Le dice al animator que se ponga en fire.
        RELOADING, // Tiempo hasta que puede volver a disparar.
    }

    #region variables
    #region editor

    /// <summary>
    /// Tiempo que se tarda en recargar.
    /// </summary>
    [SerializeField]
    private float _reloadTime = 0.3f;

    /// <summary>
    /// Tiempo que está disparando.
    /// </summary>
    [SerializeField]
    private float _shootTime = 0.1f;

    /// <summary>
    /// Bala que lanza al apuntar.
    /// </summary>
    [SerializeField]
    private GameObject _bulletPref;

    /// <summary>
    /// Velocidad de la bala.
    /// </summary>
    [SerializeField]
    private float _bulletSpeed;

    /// <summary>
    /// Colas que están todo el rato generando partículas.
    /// </summary>
    [SerializeField]
    private GameObject _trailParticles;
    
    /// <summary>
    /// Hacerlas cuando se destruye.
    /// </summary>
    [SerializeField]
    private GameObject _crashParticles;
    #endregion

    private ShootState _shootState;

    private float _shootStateTime;

    private readonly int TRIGGER_FIRE = Animator.StringToHash("Fire");

    #endregion

    #region api calls
    /// <summary>
    /// Se llama en el último Awake posible. Solo se usa en struct.
    /// </summary>
    public override void APIInit()
    {
        base.APIInit();
        // Setting FIRING here sets the animator's Fire trigger as soon as the walker is
        // initialised.
        SetShootState(ShootState.FIRING);
    }
    #endregion

    /// <summary>
    /// Cambios relacionados con cambiar de estado.
    /// </summary>
    /// <param name="aState">El estado al que se cambia.</param>
    private void SetShootState(ShootState aState)
    {
        _shootState = aState;
        _shootStateTime = 0.0f;
        // En el caso de firing, siempre dispara.
        if (_shootState == ShootState.FIRING)
        {
            _animator.SetTrigger(TRIGGER_FIRE);
        } else if (_shootState == ShootState.RELOADING)
        {
        }
    }
    /// <summary>
    /// Comportamiento cada frame.
    /// </summary>
    protected override void Behaviour()
	{
        base.Behaviour();
        // The shoot timers advance only while the walker is walking, so idle, jumping, falling and
        // turning walkers pause the cycle in the middle.
        if (_bState == BehaviourState.WALKING)
        {
            // Cuando dispara.
            if (_shootState == ShootState.FIRING)
            {
                if (_shootStateTime >= _shootTime)
                {
                    // With the defaults, shots are 0.3 + 0.1 = 0.4 s apart, plus up to a frame of
                    // lag at each state change.
                    Shoot(_direction * Vector3.right);
                    SetShootState(ShootState.RELOADING);
                    return;
                }
            } // Recargar.
            else if (_shootState == ShootState.RELOADING)
            {
                // Termina su espera.
                if (_shootStateTime >= _reloadTime)
                {
                    SetShootState(ShootState.FIRING);
                    return;
                }
            }

            _shootStateTime += Time.deltaTime;
        }
	}

	/// <summary>
	/// Lanza una bala en la dirección en la que mira.
	/// </summary>
	/// <param name="aDirection"></param>
	private void Shoot(Vector3 aDirection)
	{
        // The bullet's direction comes from _direction, not from aDirection, and its speed is
        // _bulletSpeed along x.
        ThrowItem(_bulletPref, Vector3.right * _bulletSpeed * _direction, _crashParticles, _trailParticles, false);
	}
}
