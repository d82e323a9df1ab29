/*
 * Per-object flag that blocks repeated teleports. Once a portal clears the flag, each frame it
 * box-casts the object's collider shape at its position. It sets the flag again only when no
 * Portal-tagged collider on the Default layer overlaps.
 */
using UnityEngine;

public class CPortalToken : MonoBehaviour
{
    [ReadOnly, SerializeField] bool _canTeleport;
    public bool CanTeleport
    {
        get { return _canTeleport; }
        set { _canTeleport = value; }
    }

    LayerMask _mask;
    Vector2 _offset;
    Vector2 _size;
    CGameObject _object;

    void Awake()
    {
        _mask = (1 << LayerMask.NameToLayer("Default"));
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        _offset = collider.offset;
        _size = collider.size;

        _object = GetComponent<CGameObject>();
    }

    void Update()
    {
        bool found = false;
        if (!CanTeleport)
        {
            // A zero-distance cast works as an overlap test using the box collider's offset and
            // size.
            RaycastHit2D[] hits = Physics2D.BoxCastAll((Vector2)_object.GetPos() + _offset, _size, 0, Vector2.up, 0, _mask);

            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider.tag == "Portal")
                {
                    found = true;
                }
            }
        }

        if (!found)
        {
            CanTeleport = true;
        }
    }

    public CGameObject GetObject()
    {
        return _object;
    }
}
