/*
 * Sends velocity to a Rigidbody. The velocity accessors read and write the body's velocity, and
 * APIUpdate adds acceleration times deltaTime while Translate does nothing, so the physics engine
 * moves the object. This APIUpdate skips the base friction, the threshold, the speed cap and the
 * previous position.
 */
using UnityEngine;

public class CRigidGameObject : CGameObject
{
  protected Rigidbody _rigidBody;

  public override void Awake()
  {
    base.Awake();

    _rigidBody = GetComponent<Rigidbody>();
    _transform = GetComponent<Transform>();
  }

  public override void APIUpdate()
  {
    SetVel(GetVel() + GetAccel() * Time.deltaTime);

    Translate();
  }

  protected override void Translate()
  {
    //Don't do anything
  }

  public override void SetVel(Vector3 aVel)
  {
    _rigidBody.velocity = aVel;
  }

  public override void SetVel(float aX, float aY, float aZ)
  {
    _rigidBody.velocity = new Vector3(aX, aY, aZ);
  }

  public override void SetVelX(float aX)
  {
    // Rigidbody.velocity returns a copy, so a whole new vector is built to change one component.
    _rigidBody.velocity = new Vector3(aX, _rigidBody.velocity.y, _rigidBody.velocity.z);
  }

  public override void SetVelY(float aY)
  {
    _rigidBody.velocity = new Vector3(_rigidBody.velocity.x, aY, _rigidBody.velocity.z);
  }

  public override void SetVelZ(float aZ)
  {
    _rigidBody.velocity = new Vector3(_rigidBody.velocity.x, _rigidBody.velocity.y, aZ);
  }

  public override Vector3 GetVel()
  {
    return _rigidBody.velocity;
  }

  public override float GetVelX()
  {
    return _rigidBody.velocity.x;
  }

  public override float GetVelY()
  {
    return _rigidBody.velocity.y;
  }

  public override float GetVelZ()
  {
    return _rigidBody.velocity.z;
  }
}
