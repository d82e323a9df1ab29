/*
 * Keeps a list of CGameObject instances, initialising and updating them each call and dropping
 * those that report dead. A dropped object is either destroyed or, when destroyWhenDead is false,
 * deactivated and parked so Revive can return it to the live list. Loops run from the end so
 * RemoveAt never shifts an item that has yet to be visited.
 */
using UnityEngine;
using System.Collections.Generic;

public class CManager
{
    List<CGameObject> _objects = new List<CGameObject>();
    List<CGameObject> _deadObjects = new List<CGameObject>();

    /// <summary>
    /// It is read at each removal, so changing it only affects later removals.
    /// </summary>
    public bool destroyWhenDead = true;

    public CGameObject GetObject(int aIndex)
    {
        return _objects[aIndex];
    }

    public virtual void APIInit()
    {
        for (int i = _objects.Count - 1; i >= 0; i--)
        {
            if (GetObject(i) != null) 
                GetObject(i).APIInit();
            else
                RemoveByIndex(i);
        }
    }

    public virtual void APIUpdate()
    {
        for (int i = _objects.Count-1; i >= 0; i--)
        {
            GetObject(i).APIUpdate();

            if (GetObject(i).IsDead()) 
                RemoveByIndex(i);
        }
    }

    public void AddObject(CGameObject aObject)
    {
        _objects.Add(aObject);
    }

    public void AddObjects(CGameObject[] aObjects)
    {
        for (int i = 0; i < aObjects.Length; i++)
        {
            AddObject(aObjects[i]);
        }
    }

    void RemoveByIndex(int aIndex)
    {
        CGameObject removed = GetObject(aIndex);

        if (destroyWhenDead)
        {
            // Object.Destroy takes effect at the end of the frame, while the list entry is removed
            // at once.
            if (removed != null)
                Object.Destroy(removed.gameObject);
        }

        _objects.RemoveAt(aIndex);

        if (!destroyWhenDead && removed != null)
        {
            removed.gameObject.SetActive(false);
            _deadObjects.Add(removed);
        }
    }

    public void Revive(CGameObject aObject)
    {
        // Only objects parked by a removal can be revived; anything else is ignored.
        if (_deadObjects.Remove(aObject))
        {
            aObject.gameObject.SetActive(true);
            _objects.Add(aObject);
        }
    }

    public int Length()
    {
        return _objects.Count;
    }

    public void Flush()
    {
        for (int i = _objects.Count - 1; i >= 0; i--)
        {
            RemoveByIndex(i);
        }
    }

    public bool HasObject(CGameObject aObject)
    {
        return _objects.Contains(aObject) || _deadObjects.Contains(aObject);
    }
}
