/*
 * Moves a 2D character through a CCharacterController2D, adds an extra speed and a ridden
 * platform's displacement to its motion, and turns the controller's per-side collisions into
 * callbacks and messages. Each APIUpdate reads the platform displacement, runs the base update,
 * and drops the platform once the character is no longer grounded. Then, if the controller
 * collided this frame, it queries the right, left, top and bottom sides in that order. Each side's
 * array goes to its callback as given, while entries with hits merge into one list per distinct
 * collider, and each collider in that list gets one collision-enter message. CCollision2D and
 * CContact hold the hit data, and copies are made so normals can be negated without changing the
 * controller's entries.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CCharacterController2D))]
public class CCharacterGameObject2D : CGameObject
{
    #region MEMBERS
    /// <summary>
    /// A callback receives one side's whole array, including entries whose NULL flag is set.
    /// </summary>
    public delegate void OnCollision(CCollision2D[] aCollisions);

    /// <summary>
    /// Layers whose colliders below the character are checked for a CMovingPlatform2D to ride.
    /// </summary>
    [SerializeField]
    LayerMask _movingPlatformsMask;  

    protected CCharacterController2D _controller;

    Vector3 _deltaMovement;
    Vector3 _deltaSpeed;
    /// <summary>
    /// Displacement of the ridden platform in its last update, added unscaled in Translate; zero
    /// while not riding.
    /// </summary>
    Vector3 _movingPlatformMovement;

    /// <summary>
    /// One callback per side; a null callback is skipped for that side.
    /// </summary>
    protected OnCollision _collisionTopCallback;
    protected OnCollision _collisionRightCallback;
    protected OnCollision _collisionBottomCallback;
    protected OnCollision _collisionLeftCallback;

    CMovingPlatform2D _movingPlatform;
    protected bool _onMovingPlatform;
    #endregion //MEMBERS

    #region UNITY
    public override void Awake()
    {
        base.Awake();

        _controller = GetComponent<CCharacterController2D>();
        _deltaSpeed = Vector3.zero;
        _deltaMovement = Vector3.zero;
    }
    #endregion //UNITY
    /********/
    #region ALG
    /**********/

    // MOVING PLATFORM
    protected override void Translate()
    {
        // Speeds are scaled by frame time, but the platform offset is already a per-frame
        // distance: velocity (2,0,0) plus delta speed (1,0,0) at dt 0.02 gives 0.06, and a
        // platform offset of 0.01 makes the move 0.07 along x.
        _controller.Move((GetVel() + _deltaSpeed) * Time.deltaTime + _deltaMovement + _movingPlatformMovement);
    }

    /**********/


    #endregion 
    /********/
    #region GET_SET
    /**********/

    public void SetOnCollisionTop(OnCollision aCallback)
    {
        _collisionTopCallback = aCallback;
    }
    public void SetOnCollisionRight(OnCollision aCallback)
    {
        _collisionRightCallback = aCallback;
    }
    public void SetOnCollisionBottom(OnCollision aCallback)
    {
        _collisionBottomCallback = aCallback;
    }
    public void SetOnCollisionLeft(OnCollision aCallback)
    {
        _collisionLeftCallback = aCallback;
    }

    /// <summary>
    /// Delta speed is in units per second and stays in effect until it is set again.
    /// </summary>
    public void SetDeltaSpeed(Vector3 aSpeed)
    {
        _deltaSpeed = aSpeed;
    }
    public void SetDeltaSpeedX(float aX)
    {
        _deltaSpeed.x = aX;
    }
    public void SetDeltaSpeedY(float aY)
    {
        _deltaSpeed.y = aY;
    }
    public void SetDeltaSpeedZ(float aZ)
    {
        _deltaSpeed.z = aZ;
    }
    
    public float GetDeltaSpeedX()
    {
        return _deltaSpeed.x;
    }
    public float GetDeltaSpeedY()
    {
        return _deltaSpeed.y;
    }
    public float GetDeltaSpeedZ()
    {
        return _deltaSpeed.z;
    }
    public Vector3 GetDeltaSpeed()
    {
        return _deltaSpeed;
    }
    #endregion //GET_SET
    /********/
    #region MESSAGES
    /*******/
    public override void APIUpdate()
    {
        // MOVING PLATFORM
        if(_onMovingPlatform)
        {
            // Taken before base.APIUpdate so any movement done there uses this frame's platform
            // offset.
            _movingPlatformMovement = _movingPlatform.GetDisplacement();
        }
        
        base.APIUpdate();

        // MOVING PLATFORM
        if (_onMovingPlatform && !_controller.IsGrounded())
        {
            // Once grounding is lost the platform offset is cleared, and a platform is only ridden
            // again after a later bottom hit.
            _onMovingPlatform = false;
            _movingPlatformMovement = Vector3.zero;
        }

        // COLLISION HANDLING
        if(_controller.collidesThisFrame)
        {
            // Rebuilt on every colliding frame, so it holds only this frame's colliders.
            List<CCollision2D> uniqueCollidings = new List<CCollision2D>();

            CCollision2D[] sideCollisions;

            // The side order decides which side's hit becomes the first stored entry for a
            // collider that touches several sides.
            sideCollisions = _controller.GetCollisions(CCharacterController2D.Direction.RIGHT);
            if (_collisionRightCallback != null) _collisionRightCallback(sideCollisions);
            foreach (CCollision2D col in sideCollisions)
            {
                AddUniqueCollision(ref uniqueCollidings, col);
            }

            sideCollisions = _controller.GetCollisions(CCharacterController2D.Direction.LEFT);
            if (_collisionLeftCallback != null) _collisionLeftCallback(sideCollisions);
            foreach (CCollision2D col in sideCollisions)
            {
                AddUniqueCollision(ref uniqueCollidings, col);
            }

            sideCollisions = _controller.GetCollisions(CCharacterController2D.Direction.TOP);
            if (_collisionTopCallback != null) _collisionTopCallback(sideCollisions);
            foreach (CCollision2D col in sideCollisions)
            {
                AddUniqueCollision(ref uniqueCollidings, col);
            }

            // Bottom hits are checked for a platform before the bottom callback runs, so that
            // callback already sees the new riding state.
            sideCollisions = _controller.GetCollisions(CCharacterController2D.Direction.BOTTOM);
            // MOVING PLATFORM
            foreach (var col in sideCollisions)
            {
                // Only the first qualifying hit while not already riding is taken; a hit on the
                // platform layer without a CMovingPlatform2D is not ridden.
                if (!col.NULL && !_onMovingPlatform && CMath.LayerInMask(col.gameObject.layer, _movingPlatformsMask))
                {
                    _movingPlatform = col.gameObject.GetComponent<CMovingPlatform2D>();
                    _onMovingPlatform = _movingPlatform != null;
                }
            }

            if(_collisionBottomCallback != null) _collisionBottomCallback(sideCollisions);
            foreach (CCollision2D col in sideCollisions)
            {
                AddUniqueCollision(ref uniqueCollidings, col);
            }

            // SEND ON_COLLISION_ENTER
            for (int i = 0; i < uniqueCollidings.Count; i++ )
            {
                // Sent on every frame the controller reports collisions, not only when contact
                // begins; a receiver needs a method with this name on this GameObject.
                SendMessage(CCollision2D.ON_COLLISION_ENTER_CALLBACK, uniqueCollidings[i], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    /**********/
    #endregion //MESSAGES
    /********/
    #region MISC
    /********/

    // COLLISION HANDLING
    private void AddUniqueCollision(ref List<CCollision2D> aUniqueCollisions, CCollision2D aCol)
    {
        // If NULL collision -> exit
        if (aCol.NULL) return;

        // Check if is already contained in the list
        int uniqueIndex = ContainsCollision(aUniqueCollisions, aCol);

        // New collider case
        if (uniqueIndex == -1)
        {
            // The first time a collider appears, a copy with negated normals is stored, so the
            // controller's own entry keeps its normals.
            aUniqueCollisions.Add(aCol.CopyReflection());
        }
        // Collider already in the list
        else
        {
            // A repeat adds only its main hit as one more contact, negated to match the first
            // entry; for example, a wall hit on the right and bottom becomes one entry with two
            // contacts.
            CContact contact = new CContact();
            contact.SetFromHit(aCol.hit);
            // Invert the normal
            contact.normal *= -1;
            aUniqueCollisions[uniqueIndex].AddContact(contact);
        }
    }
    /// <summary>
    /// Linear search by collider reference; returns -1 when the collider is not in the list.
    /// </summary>
    private int ContainsCollision(List<CCollision2D> tList, CCollision2D aCol)
    {
        for (int i = 0; i < tList.Count; i++ )
        {
            if (tList[i].collider == aCol.collider)
            {
                return i;
            }
        }
        return -1;
    }

    #endregion // MISC
}

/// <summary>
/// Hit data for one collider; NULL stays true until SetFromHit fills it, marking an entry that
/// holds no hit.
/// </summary>
public class CCollision2D
{
    #region MESSAGES
    /// <summary>
    /// Method names used with SendMessage; receivers take a CCollision2D argument.
    /// </summary>
    public static string ON_COLLISION_ENTER_CALLBACK   = "APIOnCollisionEnter2D";  
    public static string ON_COLLISION_STAY_CALLBACK    = "APIOnCollisionStay2D";   
    public static string ON_COLLISION_EXIT_CALLBACK    = "APIOnCollisionExit2D";   
    #endregion //MESSAGES

    /// <summary>
    /// Stays null until the first contact is added.
    /// </summary>
    public List<CContact> contacts;

    public Collider2D collider;

    public RaycastHit2D hit;
    public GameObject gameObject;

    public bool NULL = true;

    #region ALG
    /// <summary>
    /// aHit.collider must be set, or reading its gameObject throws; contacts are appended, so
    /// repeated calls without Empty pile up.
    /// </summary>
    public void SetFromHit(RaycastHit2D aHit)
    {
        AddContact(aHit);

        collider = aHit.collider;
        gameObject = aHit.collider.gameObject;

        hit = aHit;

        NULL = false;
    }

    public void AddContact(RaycastHit2D aHit)
    {
        CContact contact = new CContact();
        contact.SetFromHit(aHit);
        AddContact(contact);
    }
    public void AddContact(CContact aContact)
    {
        if (contacts == null) contacts = new List<CContact>();

        contacts.Add(aContact);
    }
    /// <summary>
    /// Only the flag and the contacts are reset; collider, hit and gameObject keep their old
    /// references.
    /// </summary>
    public void Empty()
    {
        NULL = true;
        if (contacts != null) contacts.Clear();
    }

    /// <summary>
    /// The copy is always marked as holding a hit, even when the source is NULL; each contact is a
    /// new object, so editing the copy leaves the source alone.
    /// </summary>
    public CCollision2D Copy()
    {
        CCollision2D copy = new CCollision2D();
        copy.NULL = false;
        copy.collider = collider;
        copy.hit = hit;
        copy.gameObject = gameObject;

        if(contacts != null)
        {
            copy.contacts = new List<CContact>();

            for (int i = 0; i < contacts.Count; i++ )
            {
                copy.contacts.Add(contacts[i].Copy());
            }
        }
        return copy;
    }
    /// <summary>
    /// Each copied normal is negated, for example (0,1,0) becomes (0,-1,0).
    /// </summary>
    public CCollision2D CopyReflection()
    {
        CCollision2D c = Copy();
        if(c.contacts != null)
        {
            for (int i = 0; i < c.contacts.Count; i++)
            {
                c.contacts[i].normal *= -1;
            }
        }
        return c;
    }

    #endregion //ALG
}
/// <summary>
/// Normal and point of one hit, widened from the Vector2 values of RaycastHit2D to Vector3 with z
/// at 0.
/// </summary>
public class CContact
{
    public Vector3 normal;
    public Vector3 point;

    #region ALG
    /******/
    public void SetFromHit(RaycastHit2D aHit)
    {
        normal = aHit.normal;
        point = aHit.point;
    }
    public CContact Copy()
    {
        CContact c = new CContact();
        c.normal = normal;
        c.point = point;
        return c;
    }
    /*********/
    #endregion
}
