/*
 * Tracks the scene's players and placed thrown items, and publishes the newest instance through
 * the static Inst. SetPlayers and SetTransform mark it unflushed. Flush then destroys the current
 * players, respawns previously tracked items, rebuilds an item CManager from every CThrownItem
 * found, stops effect systems and destroys particle systems under the transform. APIUpdate drives
 * players, the item manager and each item token, so Flush must run first and SetPlayers must
 * supply players after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayersManager
{
    public static CPlayersManager Inst { get; private set; }

    private Transform _transform;

    private CManager _itemManager;
    private CPlayer[] _players;

    private List<CItemToken> _fixedItems;

    /// <summary>
    /// Stops repeated Flush calls from running again until SetPlayers or SetTransform resets it.
    /// </summary>
    private bool _flushed;

    public CPlayersManager()
    {
        Inst = this;
        _flushed = false;
    }

    public void Flush()
    {
        if (!_flushed)
        {
            FlushPlayers();

            //Respawn fixed items
            if (_fixedItems != null)
            {
                // Items tracked by the previous flush go back to their recorded pose before the
                // token list is replaced.
                for (int i = 0; i < _fixedItems.Count; i++)
                {
                    RespawnItem(_fixedItems[i]);
                }
            }

            _itemManager = new CManager();
            _itemManager.destroyWhenDead = false;
            _itemManager.APIInit();

            _fixedItems = new List<CItemToken>();

            CThrownItem[] items = GameObject.FindObjectsOfType<CThrownItem>();
            for (int i = 0; i < items.Length; i++)
            {
                AddItem(items[i]);
            }

            CFX_SpawnSystem.StopAll();
            CObjectsPool.StopAll();

            // _transform must be set before Flush, since its child particle systems are looked up
            // here.
            foreach (ParticleSystem p in _transform.GetComponentsInChildren<ParticleSystem>())
            {
                if (p != null)
                    GameObject.Destroy(p.gameObject);
            }

            _flushed = true;
        }
    }

    public void APIUpdate()
    {
        for (int i = 0; i < _players.Length; i++)
        {
            _players[i].APIUpdate();
        }

        _itemManager.APIUpdate();

        for (int i = 0; i < _fixedItems.Count; i++)
        {
            _fixedItems[i].Update();
        }
    }

    //Fixed items
    private void AddItem(CThrownItem aObject)
    {
        _itemManager.AddObject(aObject);

        // The pose captured now is the one RespawnItem restores later.
        CItemToken token = new CItemToken();
        token.uiMode = true;
        token.position = aObject.GetPos();
        token.rotation = aObject.GetRotation();
        token.item = aObject;
        token.onDead = OnItemDead;
        _fixedItems.Add(token);
    }

    private void OnItemDead(CItemToken aToken, bool aDead)
    {
        // Only a false aDead triggers a respawn, and true leaves the item as it is.
        if (!aDead)
        {
            RespawnItem(aToken);
        }
    }

    public void RespawnItem(CItemToken aToken)
    {
        CThrownItem item = aToken.item;
        if (item != null)
        {
            item.SetPos(aToken.position);
            item.SetRotation(aToken.rotation);
            _itemManager.Revive(item);
            item.Revive();
        }
    }

    public void SetPlayers(CPlayer[] aPlayers)
    {
        _players = aPlayers;
        _flushed = false;
    }

    public void SetTransform(Transform aTransform)
    {
        _transform = aTransform;
        _flushed = false;
    }

    public Transform GetTransform()
    {
        return _transform;
    }

    public void FlushPlayers()
    {
        // Null entries are skipped, and afterwards _players is null, so GetPlayer and
        // GetNumberOfPlayers fail until SetPlayers runs again.
        if (_players != null)
        {
            for (int i = 0; i < _players.Length; i++)
            {
                CPlayer player = _players[i];
                if (player != null)
                    GameObject.Destroy(player.gameObject);
            }

            _players = null;
        }
    }

    public CPlayer GetPlayer(int aPlayer)
    {
        return _players[aPlayer];
    }

    public int GetNumberOfPlayers()
    {
        return _players.Length;
    }
}
