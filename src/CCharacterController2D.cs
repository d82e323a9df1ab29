using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Raycast mover: Move clamps a frame's displacement against the solid colliders of the collision
/// mask, casting a row of rays from the collider's centre line through each side it moves towards
/// (the bottom row always, so resting and riding count as ground). Every ray keeps one CCollision2D,
/// NULL when it found no contact. Each collider touched gets the enter message on every frame of
/// contact and the exit message on the frame contact ends, with this object as the collision's
/// object and the raw hit normals.
/// </summary>
public class CCharacterController2D : MonoBehaviour
{
    #region MEMBERS
    public enum Direction
    {
        RIGHT,
        LEFT,
        TOP,
        BOTTOM
    }

    [SerializeField]
    LayerMask _collisionMask = Physics2D.DefaultRaycastLayers;

    /// <summary>
    /// Rows start this far in from the corners, so the floor never counts as a wall, and a surface
    /// this close after the move still counts as a contact.
    /// </summary>
    [SerializeField]
    float _skinWidth = 0.02f;

    // Rays on the left and right sides, and on the top and bottom sides.
    [SerializeField]
    int _horizontalRays = 4;
    [SerializeField]
    int _verticalRays = 4;

    Collider2D _collider;
    CCollision2D[][] _collisions;
    RaycastHit2D[] _hits;
    float[] _gaps;

    List<Collider2D> _touching = new List<Collider2D>();
    List<Collider2D> _touchingBefore = new List<Collider2D>();

    public bool isGrounded { get; private set; }
    public bool collidesThisFrame { get; private set; }
    #endregion //MEMBERS

    #region UNITY
    void Awake()
    {
        _collider = GetComponent<Collider2D>();

        _horizontalRays = Mathf.Max(2, _horizontalRays);
        _verticalRays = Mathf.Max(2, _verticalRays);

        _collisions = new CCollision2D[4][];
        for (int d = 0; d < 4; d++)
        {
            int lCount = d <= (int)Direction.LEFT ? _horizontalRays : _verticalRays;
            _collisions[d] = new CCollision2D[lCount];
            for (int i = 0; i < lCount; i++)
            {
                _collisions[d][i] = new CCollision2D();
            }
        }
        _hits = new RaycastHit2D[Mathf.Max(_horizontalRays, _verticalRays)];
        _gaps = new float[_hits.Length];
    }
    #endregion //UNITY

    #region ALG
    /// <summary>
    /// Moves by aDelta (a distance, not a speed): first along x, then along y from the new x.
    /// </summary>
    public void Move(Vector3 aDelta)
    {
        for (int d = 0; d < 4; d++)
        {
            for (int i = 0; i < _collisions[d].Length; i++)
            {
                _collisions[d][i].Empty();
            }
        }

        Bounds lBounds = _collider.bounds;
        Vector2 lCenter = lBounds.center;
        Vector2 lExtents = lBounds.extents;
        float lSkinX = Mathf.Min(_skinWidth, lExtents.x);
        float lSkinY = Mathf.Min(_skinWidth, lExtents.y);

        // HORIZONTAL
        float lX = aDelta.x;
        if (lX != 0.0f)
        {
            Direction lSide = lX > 0.0f ? Direction.RIGHT : Direction.LEFT;
            Vector2 lFirst = new Vector2(lCenter.x, lCenter.y - lExtents.y + lSkinY);
            Vector2 lLast = new Vector2(lCenter.x, lCenter.y + lExtents.y - lSkinY);
            float lMove = CastSide(lSide, lFirst, lLast, lExtents.x, Mathf.Abs(lX));
            lX = Mathf.Sign(lX) * lMove;
        }

        // VERTICAL: the top row only when rising; the bottom row always, from the new x
        float lY = aDelta.y;
        float lXLeft = lCenter.x - lExtents.x + lSkinX + lX;
        float lXRight = lCenter.x + lExtents.x - lSkinX + lX;
        if (lY > 0.0f)
        {
            lY = CastSide(Direction.TOP, new Vector2(lXLeft, lCenter.y), new Vector2(lXRight, lCenter.y), lExtents.y, lY);
        }
        // The bottom row moves down by -lY; a floor that rose into the collider (a platform going
        // up) makes that move negative and lifts the collider onto it.
        lY = -CastSide(Direction.BOTTOM, new Vector2(lXLeft, lCenter.y), new Vector2(lXRight, lCenter.y), lExtents.y, -lY);

        transform.position += new Vector3(lX, lY, aDelta.z);

        isGrounded = HasContact(Direction.BOTTOM);
        collidesThisFrame = isGrounded || HasContact(Direction.TOP) || HasContact(Direction.LEFT) || HasContact(Direction.RIGHT);

        SendCollisionMessages();
    }

    /// <summary>
    /// Casts the row of rays of aSide, spread from aFirst to aLast, each reaching aExtent (centre to
    /// side) plus aMove plus the skin. Returns the move towards that side: aMove, or the nearest gap
    /// between side and surface when that is smaller (below zero when a surface is already inside,
    /// which moves the collider back out). Rays whose gap after the move is within the skin are
    /// stored as contacts.
    /// </summary>
    float CastSide(Direction aSide, Vector2 aFirst, Vector2 aLast, float aExtent, float aMove)
    {
        CCollision2D[] lRow = _collisions[(int)aSide];
        Vector2 lDir = aSide == Direction.RIGHT ? Vector2.right : aSide == Direction.LEFT ? Vector2.left : aSide == Direction.TOP ? Vector2.up : Vector2.down;
        float lLength = aExtent + Mathf.Max(aMove, 0.0f) + _skinWidth;
        RaycastHit2D[] lHits = _hits;

        float lMove = aMove;
        for (int i = 0; i < lRow.Length; i++)
        {
            Vector2 lOrigin = Vector2.Lerp(aFirst, aLast, (float)i / (lRow.Length - 1));
            lHits[i] = FirstSolidHit(lOrigin, lDir, lLength);
            _gaps[i] = lHits[i] ? lHits[i].distance - aExtent : float.PositiveInfinity;
            if (_gaps[i] < lMove)
            {
                lMove = _gaps[i];
            }
        }

        for (int i = 0; i < lRow.Length; i++)
        {
            if (lHits[i] && _gaps[i] - lMove <= _skinWidth)
            {
                lRow[i].SetFromHit(lHits[i]);
            }
        }
        return lMove;
    }

    /// <summary>
    /// Nearest hit on a solid collider that is not part of this object. A ray starting inside a
    /// collider does not hit it.
    /// </summary>
    RaycastHit2D FirstSolidHit(Vector2 aOrigin, Vector2 aDir, float aLength)
    {
        RaycastHit2D[] lHits = Physics2D.RaycastAll(aOrigin, aDir, aLength, _collisionMask);
        for (int i = 0; i < lHits.Length; i++)
        {
            Collider2D lCol = lHits[i].collider;
            if (lHits[i].distance > 0.0f && !lCol.isTrigger && !lCol.transform.IsChildOf(transform))
            {
                return lHits[i];
            }
        }
        return new RaycastHit2D();
    }

    bool HasContact(Direction aSide)
    {
        CCollision2D[] lRow = _collisions[(int)aSide];
        for (int i = 0; i < lRow.Length; i++)
        {
            if (!lRow[i].NULL) return true;
        }
        return false;
    }

    /// <summary>
    /// One enter message per collider touched this frame, holding a contact per ray that touched it;
    /// one exit message per collider touched last frame and not now.
    /// </summary>
    void SendCollisionMessages()
    {
        List<CCollision2D> lSent = new List<CCollision2D>();
        List<Collider2D> lTemp = _touchingBefore;
        _touchingBefore = _touching;
        _touching = lTemp;
        _touching.Clear();

        for (int d = 0; d < 4; d++)
        {
            CCollision2D[] lRow = _collisions[d];
            for (int i = 0; i < lRow.Length; i++)
            {
                if (lRow[i].NULL) continue;

                int lIndex = _touching.IndexOf(lRow[i].collider);
                if (lIndex == -1)
                {
                    _touching.Add(lRow[i].collider);
                    lSent.Add(OwnCollision());
                    lIndex = lSent.Count - 1;
                }
                lSent[lIndex].AddContact(lRow[i].hit);
            }
        }

        for (int i = 0; i < _touching.Count; i++)
        {
            _touching[i].SendMessage(CCollision2D.ON_COLLISION_ENTER_CALLBACK, lSent[i], SendMessageOptions.DontRequireReceiver);
        }
        for (int i = 0; i < _touchingBefore.Count; i++)
        {
            Collider2D lCol = _touchingBefore[i];
            if (lCol != null && !_touching.Contains(lCol))
            {
                lCol.SendMessage(CCollision2D.ON_COLLISION_EXIT_CALLBACK, OwnCollision(), SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    CCollision2D OwnCollision()
    {
        CCollision2D lCol = new CCollision2D();
        lCol.NULL = false;
        lCol.collider = _collider;
        lCol.gameObject = gameObject;
        lCol.contacts = new List<CContact>();
        return lCol;
    }
    #endregion //ALG

    #region GET_SET
    public bool IsGrounded()
    {
        return isGrounded;
    }

    /// <summary>
    /// One entry per ray of that side (bottom to top, or left to right); NULL where the ray found no
    /// contact this frame.
    /// </summary>
    public CCollision2D[] GetCollisions(Direction aDirection)
    {
        return _collisions[(int)aDirection];
    }

    /// <summary>
    /// Whether the leftmost ground ray touches ground (false at a ledge on the left).
    /// </summary>
    public bool GetFirstGround()
    {
        return !_collisions[(int)Direction.BOTTOM][0].NULL;
    }

    /// <summary>
    /// Whether the rightmost ground ray touches ground (false at a ledge on the right).
    /// </summary>
    public bool GetLastGround()
    {
        CCollision2D[] lRow = _collisions[(int)Direction.BOTTOM];
        return !lRow[lRow.Length - 1].NULL;
    }
    #endregion //GET_SET
}
