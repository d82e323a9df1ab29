/*
 * Moves a character through a CharacterController and adds its own ground test. IsGrounded casts
 * rays down from nine points over the collider's footprint, rotated with the object and masked to
 * a floor layer, and stores the first hit point in Ground. The foot offsets are computed once in
 * Awake from the collider bounds. The floor mask starts as the layer named Floor and can be
 * replaced by a layer name or by a ready mask.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CCharacterGameObject : CGameObject
{
  protected CharacterController _controller;
  protected Collider _collider;
  protected Vector3[] _footPositions;

  private int _floorLayer;

  private Vector3 _ground;
  protected Vector3 Ground
  {
    get { return _ground; }
  }

  public override void Awake()
  {
    base.Awake();    

    _controller = GetComponent<CharacterController>();
    _collider = GetComponent<Collider>();
    SetFootPositions();

    // Shifting turns a layer index into the bit mask that Physics.Raycast expects.
    _floorLayer = 1 << LayerMask.NameToLayer("Floor");
  }

  protected override void Translate()
  {
    _controller.Move(GetVel() * Time.deltaTime);
  }

  protected virtual void SetFootPositions()
  {
    _footPositions = new Vector3[9];
    _footPositions[0] = Vector3.zero;
    _footPositions[1] = Vector3.right * _collider.bounds.extents.x + Vector3.forward * _collider.bounds.extents.z;
    _footPositions[2] = Vector3.right * _collider.bounds.extents.x - Vector3.forward * _collider.bounds.extents.z;
    _footPositions[3] = -Vector3.right * _collider.bounds.extents.x + Vector3.forward * _collider.bounds.extents.z;
    _footPositions[4] = -Vector3.right * _collider.bounds.extents.x - Vector3.forward * _collider.bounds.extents.z;
    _footPositions[5] = Vector3.right * _collider.bounds.extents.x;
    _footPositions[6] = -Vector3.right * _collider.bounds.extents.x;
    _footPositions[7] = Vector3.forward * _collider.bounds.extents.x;
    _footPositions[8] = -Vector3.forward * _collider.bounds.extents.x;
  }

  public void SetFloorLayer(string aLayer)
  {
    _floorLayer = 1 << LayerMask.NameToLayer(aLayer);
  }

  public void SetFloorLayer(int aLayer)
  {
    // This overload takes a mask, not an index: layer 8 must be passed as 256.
    _floorLayer = aLayer;
  }

  public virtual bool IsGrounded()
  {
    Vector3 lOrigin = _collider.bounds.center;

    for(int lIndex = 0; lIndex < _footPositions.Length; ++lIndex)
    {
      Ray lRay = new Ray(lOrigin + GetRotation() * _footPositions[lIndex], -Vector3.up);    
      RaycastHit lRayHit;
      // The length of half the height plus 0.1 reaches just past the collider's bottom; a missed
      // cast leaves the hit with a null collider, which the next line tests.
      Physics.Raycast(lRay, out lRayHit, _collider.bounds.extents.y + 0.1f, _floorLayer);
      if(lRayHit.collider != null)
      {
        // Points are tried in array order, center first, so the first hit found sets Ground.
        _ground = lRayHit.point;
        return true;
      }      
    }

    return false;
  }
}
