/*
 * Base for objects that integrate their own motion. Each APIUpdate calls ApplyAccel, which adds
 * acceleration to velocity, applies friction, snaps tiny speeds to zero and caps the speed at
 * _maxSpeed. It then records the previous position and calls Translate to move. Subclasses
 * override Translate or the virtual velocity accessors to send motion elsewhere. APIInit and
 * APIUpdate are not Unity messages, so they run only when other code calls them.
 */
using UnityEngine;

public class CGameObject : MonoBehaviour
{
  /// <summary>
  /// Filled on first access or in Awake; the protected setter lets a subclass supply a different
  /// Transform.
  /// </summary>
  private Transform _transformCache;
  protected Transform _transform
  {
    get
    {
      if (_transformCache == null)
      {
        _transformCache = transform;
      }

      return _transformCache;
    }
    set
    {
      _transformCache = value;
    }
  }

  //Velocidad
  protected Vector3 _vel;

  //Aceleracion
  protected Vector3 _accel;

  //Posicion anterior a la actual
  private Vector3 _prevPos;

  //Muerto
  private bool _dead;

  //Maxima velocidad en terminos absolutos
  [SerializeField]
  protected float _maxSpeed = 100f;

  //Maxima velocidad al cuadrado
  protected float _sqrMaxSpeed;

  //Umbral de seguridad
  [SerializeField]
  protected float _threshold = 0.01f;

  //Friccion
  private float _friction = 1.0f;

  /// <summary>
  /// False until the first APIUpdate and reset by OnEnable, so a re-enabled object reports not
  /// started until it updates again.
  /// </summary>
  private bool _updateStarted;
  public bool updateStarted
  {
    get { return _updateStarted; }
  }

  public virtual void Awake()
  {
    _transform = transform;

    _vel = new Vector3(0.0f, 0.0f, 0.0f);
    _accel = new Vector3(0.0f, 0.0f, 0.0f);
    _prevPos = new Vector3(0.0f, 0.0f, 0.0f);
    // The squared cap is derived here and in SetMaxSpeed only; changing _maxSpeed any other way
    // leaves the cap stale.
    _sqrMaxSpeed = _maxSpeed * _maxSpeed;

    _updateStarted = false;
  }

  protected virtual void OnEnable()
  {
    _updateStarted = false;
  }

  public virtual void APIInit() { }

  /// <summary>
  /// Velocity is updated before the position is saved and moved, so the move uses this frame's
  /// velocity and GetPrevPos returns the position before this move.
  /// </summary>
  public virtual void APIUpdate()
  {
    //Actualiza la velocidad en funcion de la aceleracion
    ApplyAccel();

    //Guarda la posicion anterior
    SetPrevPos();

    //Traslada la posicion del objeto
    Translate();

    if (!_updateStarted)
    {
      _updateStarted = true;
    }
  }

  /// <summary>
  /// The threshold is compared with the squared speed, so 0.01 zeroes speeds under 0.1. Friction
  /// multiplies once per call, not by deltaTime, so a friction of 0.9 slows more per second at
  /// higher frame rates.
  /// </summary>
  public virtual void ApplyAccel()
  {
    //Aplica la aceleracion a la velocidad
    _vel += _accel * Time.deltaTime;

    //Aplica la friccion a la velocidad
    _vel *= _friction;

    //Si la velocidad es menor que el umbral
    if (_vel.sqrMagnitude < _threshold)
    {
      //Reinicia la velocidad
      _vel = Vector3.zero;
    }

    //Si supera la velocidad maxima
    if (_vel.sqrMagnitude > _sqrMaxSpeed)
    {
      // Example: velocity (300,400,0) has length 500, and with a cap of 100 it becomes (60,80,0).
      _vel.Normalize();
      _vel *= _maxSpeed;
    }
  }

  //Traslada la posicion del objeto en funcion de su velocidad (La que ya ha sido actualizada con la aceleracion)
  protected virtual void Translate()
  {
    // Writes position directly, with no collision handling.
    _transform.position += _vel * Time.deltaTime;
  }

  #region ACCESORS

  public void SetMaxSpeed(float aSpeed)
  {
    _maxSpeed = aSpeed;
    _sqrMaxSpeed = _maxSpeed * _maxSpeed;
  }

  public float GetMaxSpeed()
  {
    return _maxSpeed;
  }

  public float GetSqrMaxSpeed()
  {
    return _sqrMaxSpeed;
  }

  /// <summary>
  /// APIUpdate calls this before moving; calling it elsewhere overwrites the stored position.
  /// </summary>
  public void SetPrevPos()
  {
    _prevPos = GetPos();
  }

  public Vector3 GetPrevPos()
  {
    return _prevPos;
  }

  public void SetFriction(float aFriction)
  {
    _friction = aFriction;
  }

  public float GetFriction()
  {
    return _friction;
  }

  /// <summary>
  /// Only stores the flag, which IsDead returns.
  /// </summary>
  public virtual void SetDead(bool aDead)
  {
    _dead = aDead;
  }

  public bool IsDead()
  {
    return _dead;
  }

  public virtual void SetParent(Transform aParent)
  {
    // Without the flag, Unity keeps the world position and adjusts the local one.
    _transform.SetParent(aParent);
  }

  public virtual void SetParent(Transform aParent, bool aWorldPositionStays)
  {
    _transform.SetParent(aParent, aWorldPositionStays);
  }

  public void SetPos(Vector3 aPos)
  {
    _transform.position = aPos;
  }

  public void SetPos(float aX, float aY, float aZ)
  {
    _transform.position = new Vector3(aX, aY, aZ);
  }

  public void SetPosX(float aX)
  {
    // Transform.position returns a copy, so a whole new vector is assigned instead of setting one
    // component.
    _transform.position = new Vector3(aX, _transform.position.y, _transform.position.z);
  }

  public void SetPosY(float aY)
  {
    _transform.position = new Vector3(_transform.position.x, aY, _transform.position.z);
  }

  public void SetPosZ(float aZ)
  {
    _transform.position = new Vector3(_transform.position.x, _transform.position.y, aZ);
  }

  public Vector3 GetPos()
  {
    return _transform.position;
  }

  public float GetPosX()
  {
    return _transform.position.x;
  }

  public float GetPosY()
  {
    return _transform.position.y;
  }

  public float GetPosZ()
  {
    return _transform.position.z;
  }

  /// <summary>
  /// Velocity accessors are virtual so a subclass can redirect them; the acceleration accessors are
  /// not.
  /// </summary>
  public virtual void SetVel(Vector3 aVel)
  {
    _vel = aVel;
  }

  public virtual void SetVel(float aX, float aY, float aZ)
  {
    _vel = new Vector3(aX, aY, aZ);
  }

  public virtual void SetVelX(float aX)
  {
    _vel.x = aX;
  }

  public virtual void SetVelY(float aY)
  {
    _vel.y = aY;
  }

  public virtual void SetVelZ(float aZ)
  {
    _vel.z = aZ;
  }

  public virtual Vector3 GetVel()
  {
    return _vel;
  }

  public virtual float GetVelX()
  {
    return _vel.x;
  }

  public virtual float GetVelY()
  {
    return _vel.y;
  }

  public virtual float GetVelZ()
  {
    return _vel.z;
  }

  public void SetAccel(Vector3 aAccel)
  {
    _accel = aAccel;
  }

  public void SetAccel(float aX, float aY, float aZ)
  {
    _accel = new Vector3(aX, aY, aZ);
  }

  public void SetAccelX(float aX)
  {
    _accel.x = aX;
  }

  public void SetAccelY(float aY)
  {
    _accel.y = aY;
  }

  public void SetAccelZ(float aZ)
  {
    _accel.z = aZ;
  }

  public Vector3 GetAccel()
  {
    return _accel;
  }

  public float GetAccelX()
  {
    return _accel.x;
  }

  public float GetAccelY()
  {
    return _accel.y;
  }

  public float GetAccelZ()
  {
    return _accel.z;
  }

  public void SetRotation(Vector3 aRotation)
  {
    _transform.rotation = Quaternion.Euler(aRotation);
  }

  public void SetRotation(Quaternion aRotation)
  {
    _transform.rotation = aRotation;
  }

  public void SetRotation(float aX, float aY, float aZ)
  {
    _transform.rotation = Quaternion.Euler(aX, aY, aZ);
  }

  public void SetRotationX(float aX)
  {
    // The other two axes are read back from eulerAngles, which are in 0 to 360, so a Y of -90 is
    // rewritten as 270 with the same orientation.
    _transform.rotation = Quaternion.Euler(aX, _transform.eulerAngles.y, _transform.eulerAngles.z);
  }

  public void SetRotationY(float aY)
  {
    _transform.rotation = Quaternion.Euler(_transform.eulerAngles.x, aY, _transform.eulerAngles.z);
  }

  public void SetRotationZ(float aZ)
  {
    _transform.rotation = Quaternion.Euler(_transform.eulerAngles.x, _transform.eulerAngles.y, aZ);
  }

  public Quaternion GetRotation()
  {
    return _transform.rotation;
  }

  public float GetRotationX()
  {
    return _transform.eulerAngles.x;
  }

  public float GetRotationY()
  {
    return _transform.eulerAngles.y;
  }

  public float GetRotationZ()
  {
    return _transform.eulerAngles.z;
  }

  public void SetScale(Vector3 aScale)
  {
    // Scale is local to the parent, while position and rotation here are in world space.
    _transform.localScale = aScale;
  }

  public void SetScale(float aX, float aY, float aZ)
  {
    _transform.localScale = new Vector3(aX, aY, aZ);
  }

  public Vector3 GetScale()
  {
    return _transform.localScale;
  }

  #endregion
}
