/*
 * Recycles instances of one prefab: objects are created inactive under an Available child of the
 * pool root, handed out by GetObject, and returned when APIUpdate finds them dead. SetInitialData
 * must come before APIInit, which needs the prefab to build the starting stock, and APIInit must
 * run before GetObject or APIUpdate so the lists exist. _objectList tracks every instance the pool
 * owns, while _availableList and _activeList split it by state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CObjectPool
{
    GameObject _objectPrefab;
    List<CGameObject> _objectList;
    List<CGameObject> _availableList;
    List<CGameObject> _activeList;

    /// <summary>
    /// These are public fields, but SetInitialData overwrites both.
    /// </summary>
    public int _initialSize = 10;
    public int _increaseSize = 20;

    Transform _availableRoot;
    Transform _poolRoot;

    public virtual void APIInit(Transform aRoot, bool aPurge = true)
    {
        _poolRoot = aRoot;

        // Purge destroys every instance and the old Available root; the other branch keeps
        // existing instances and marks all of them available again, including active ones.
        if (aPurge)
        {
            Purge();
            _availableRoot = new GameObject("Available").transform;
            _availableRoot.SetParent(_poolRoot);
        }
        else
        {
            if (_availableRoot != null)
                Object.Destroy(_availableRoot.gameObject);
            _availableRoot = new GameObject("Available").transform;
            _availableRoot.SetParent(_poolRoot);

            if (_availableList != null) _availableList.Clear();
            else _availableList = new List<CGameObject>();

            if (_activeList != null) _activeList.Clear();
            else _activeList = new List<CGameObject>();

            if (_objectList == null) _objectList = new List<CGameObject>();
            else
            {
                for (int i = 0; i < _objectList.Count; i++)
                {
                    CGameObject go = _objectList[i];
                    go.gameObject.SetActive(false);
                    go.SetParent(_availableRoot);
                    _availableList.Add(go);
                }
            }
        }

        // Only the shortfall is added: with 4 available and _initialSize 10, six are made.
        if (_availableList.Count < _initialSize)
            AddNewObjects(_initialSize - _availableList.Count);
    }

    public void SetInitialData(GameObject aPrefab, int aInitialSize = 10, int aIncreaseSize = 10)
    {
        _objectPrefab = aPrefab;
        _initialSize = aInitialSize;
        _increaseSize = aIncreaseSize;
    }

    void AddNewObjects(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            GameObject go = MonoBehaviour.Instantiate(_objectPrefab);
            // The suffix is the instance's position in _objectList, so names stay unique until a
            // purge.
            go.name = _objectPrefab.name + "_" + _objectList.Count;
            go.SetActive(false);

            // The prefab needs a CGameObject on its root object for this to work.
            CGameObject cgo = go.GetComponent<CGameObject>();
            cgo.SetParent(_availableRoot);

            _objectList.Add(cgo);
            _availableList.Add(cgo);
        }
    }

    public virtual void APIUpdate()
    {
        // The loop runs backward so returning an object to the pool does not skip the next one.
        for (int i = _activeList.Count - 1; i >= 0; i--)
        {
            CGameObject go = _activeList[i];
            go.APIUpdate();

            if (go.IsDead())
                RemoveByIndex(i);
        }
    }

    public CGameObject GetObject()
    {
        // An empty pool grows by _increaseSize at once rather than by one.
        if (_availableList.Count == 0)
            AddNewObjects(_increaseSize);

        // Hands out the oldest available object, as returns go to the end of the list.
        CGameObject go = _availableList[0];
        _availableList.RemoveAt(0);
        _activeList.Add(go);

        go.gameObject.SetActive(true);
        go.SetDead(false);
        go.SetParent(_poolRoot);

        go.APIInit();

        return go;
    }

    void RemoveByIndex(int aIndex)
    {
        CGameObject go = _activeList[aIndex];
        go.gameObject.SetActive(false);
        _activeList.RemoveAt(aIndex);
        _availableList.Add(go);

        go.SetParent(_availableRoot);
    }

    public void Purge()
    {
        if (_objectList != null)
        {
            for (int i = 0; i < _objectList.Count; i++)
            {
                Object.Destroy(_objectList[i].gameObject);
            }

            _objectList.Clear();
        }
        else
        {
            _objectList = new List<CGameObject>();
        }

        if (_availableList != null)
            _availableList.Clear();
        else
            _availableList = new List<CGameObject>();

        if (_activeList != null)
            _activeList.Clear();
        else
            _activeList = new List<CGameObject>();

        // Destroy is deferred to the end of the frame, and the field still points at the old root
        // until APIInit assigns a new one.
        if (_availableRoot != null)
            Object.Destroy(_availableRoot.gameObject);
    }

    public int NumberOfActives()
    {
        return _activeList.Count;
    }

    public GameObject GetPrefab()
    {
        return _objectPrefab;
    }
}
