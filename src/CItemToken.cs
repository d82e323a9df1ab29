/*
 * Tracks one item slot. While alive, Update watches the item and marks the token dead once the
 * item dies. While dead, Update counts elapsed time and revives the token after respawnTime, and
 * onDead is told of each change.
 */
using UnityEngine;
using System;

public class CItemToken
{
    public bool uiMode;

    public Vector3 position;
    public Quaternion rotation;

    public CThrownItem item;

    public Action<CItemToken, bool> onDead;

    private bool _dead;

    public float respawnTime;
    public float downTime;

    /// <summary>
    /// Every assignment, even of the same value, resets downTime and calls onDead. Going dead takes
    /// respawnTime from the game manager, or 0.5 s in UI mode.
    /// </summary>
    public bool dead
    {
        get { return _dead; }
        set
        {
            downTime = 0.0f;
            _dead = value;

            if (_dead)
            {
                if (!uiMode)
                {
                    respawnTime = CGameManager.Inst.GetItemRespawnTime();
                }
                else
                {
                    respawnTime = 0.5f;
                }
            }


            if (onDead != null)
                onDead(this, _dead);
        }
    }

    public void Update()
    {
        if (!dead)
        {
            if (item.IsDead())
            {
                dead = true;
            }
        }
        else
        {
            if (downTime >= respawnTime)
            {
                dead = false;
            }

            // The check runs before the addition. With respawnTime 0.5 and 0.25 s frames, the
            // token revives on the third dead frame and downTime is then 0.25 while alive; the
            // next death resets it.
            downTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Sets the state without using the property, so onDead is not called.
    /// </summary>
    public void Init(bool aDead)
    {
        _dead = aDead;
        downTime = 0.0f;

        if (!uiMode)
        {
            respawnTime = CGameManager.Inst.GetItemRespawnTime();
        }
        else
        {
            respawnTime = 0.5f;
        }
    }
}
