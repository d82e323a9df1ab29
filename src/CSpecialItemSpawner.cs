/*
 * Runs one spawn point that preloads one instance of every globally listed special item and shows
 * a single, randomly chosen one at a time through an item token. ApiInit must run before ApiUpdate
 * or Respawn, since both use the token and the pool it builds. The token calls OnDead back: on
 * death the current item is hidden, and on revival a new random item is picked, respawned and
 * activated.
 */
using UnityEngine;

public class CSpecialItemSpawner : MonoBehaviour
{
	private CThrownItem[] _items;
	private CItemToken _token;

	public void ApiInit()
	{
		_token = new CItemToken();
		_token.position = transform.position;
		_token.rotation = transform.rotation;
		_token.onDead = OnDead;

		// Every pooled item starts dead, inactive and parked at the spawner's pose, so only the
		// chosen one is ever shown.
		_items = new CThrownItem[CGlobalValues.SpecialItems.Length];
		for(int i = 0; i < CGlobalValues.SpecialItems.Length; i++)
		{
			GameObject tObj = Instantiate(CGlobalValues.SpecialItems[i]);
			CThrownItem tItem = tObj.GetComponent<CThrownItem>();
			_items[i] = tItem;
			tItem.SetDead(true);
			tItem.SetParent(transform);
			tItem.gameObject.SetActive(false);
			tItem.SetPos(_token.position);
			tItem.SetRotation(_token.rotation);
		}

		ChoseItem();
		_token.Init(false);
		CGameManager.Inst.RespawnItem(_token, false, false);
		_token.item.Revive();
	}

	public void ApiUpdate()
	{
		_token.Update();
		_token.item.APIUpdate();
	}

	private void ChoseItem()
	{
		// Integer Random.Range excludes the upper bound, so with three items any index from 0 to 2
		// can be picked.
		_token.item = _items[Random.Range(0, _items.Length)];
	}

	private void OnDead(CItemToken aToken, bool aDead)
	{
		if(aDead)
		{
			aToken.item.gameObject.SetActive(false);
		}
		else
		{
			ChoseItem();
			CGameManager.Inst.RespawnItem(aToken, true, false);
			aToken.item.gameObject.SetActive(true);
			aToken.item.Revive();
		}
	}

	public void Respawn()
	{
		for(int i = 0; i < _items.Length; i++)
		{
			_items[i].gameObject.SetActive(false);
		}

		_token.dead = false;
	}

	void OnDrawGizmos() 
	{
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
		Gizmos.matrix = rotationMatrix;
		
		Gizmos.DrawCube(Vector3.zero, Vector3.one);
	}
}
