/*
 * Teleporter node that sends players and thrown items entering its trigger to the next node in its
 * chain. Their velocity is turned by the rotation difference between the two portals. A
 * CPortalToken on the traveller stops it from teleporting again until it leaves portal colliders.
 */
using UnityEngine;

[RequireComponent(typeof(CObjectNode))]
public class CPortal : CGameObject
{
	CObjectNode _node;

	public override void Awake()
	{
		base.Awake();
		_node = GetComponent <CObjectNode>();
		if (!_node.Next)
		{
			Debug.LogError("Teleporter nodes must be in loop");
		}
	}

	void OnTriggerEnter2D(Collider2D aCol)
	{
        CGameObject traveller = GetObject(aCol);
		if (traveller != null)
		{
			CPortalToken token = aCol.GetComponent<CPortalToken>();
			if (token == null)
			{
				token = aCol.gameObject.AddComponent<CPortalToken>();
				token.CanTeleport = true;
			}

			if (token.CanTeleport)
			{
				traveller.SetPos(_node.Next.GetPos());
				// Velocity is put into this portal's local frame, then out through the next
				// portal's rotation.
				traveller.SetVel(Quaternion.Inverse(GetRotation()) * _node.Next.GetRotation() * traveller.GetVel());

				token.CanTeleport = false;
			}
		}
	}

    CGameObject GetObject(Collider2D aCol)
    {
        CThrownItem projectile = aCol.GetComponent<CThrownItem>();
        if (projectile != null)
        {
            return projectile;
        }

        CPlayer player = aCol.GetComponent<CPlayer>();
        if (player != null)
        {
            return player;
        }

        return null;
    }
}
