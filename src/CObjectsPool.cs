using System.Collections.Generic;
using UnityEngine;

//This class allows the game to handle every object in the scene in dynamic way.
//This avoids slow downs when instantiating new things at real time.
public class CObjectsPool : MonoBehaviour
{
    //This is the object to preload at the begining of the game.
    //This way if you use this object later you'll simply activertate it instead istantiating new ones,
    //making things faster and smoother.
    [SerializeField]
    CObjectsList _objectsList;

    //This option allow you to hide the objects in the unity hierarchy.
    [SerializeField]
    bool _hideObjectsInHierarchy;

    /// <summary>
    /// Parent for every pooled copy, created under this object in Awake.
    /// </summary>
    Transform _parent;

    //Dictionaries to save instantiated, active and available objects
    Dictionary<int, List<GameObject>> _instantiatedObjects = new Dictionary<int, List<GameObject>>();
    Dictionary<int, List<GameObject>> _activeObjects = new Dictionary<int, List<GameObject>>();
    Dictionary<int, List<GameObject>> _availableObjects = new Dictionary<int, List<GameObject>>();

    bool _allObjectsLoaded;
    /// <summary>
    /// Reads _inst, so a pool must have run Awake first.
    /// </summary>
    public static bool AllObjectsLoaded { get { return _inst._allObjectsLoaded; } }

    static CObjectsPool _inst;

    void Awake()
    {
        // Only one pool lives at a time. Later copies destroy their whole GameObject.
        if (_inst != null && _inst != this)
        {
            Destroy(gameObject);
            return;
        }

        _inst = this;

        _parent = new GameObject("Pool").transform;
        _parent.SetParent(transform);

        _allObjectsLoaded = false;

        // objectsToPreloadTimes needs at least as many entries as objectsToPreload.
        for (int i = 0; i < _objectsList.objectsToPreload.Length; i++)
        {
            PreloadObject(_objectsList.objectsToPreload[i], _objectsList.objectsToPreloadTimes[i]);
        }

        _allObjectsLoaded = true;
    }


    public static void PreloadObject(GameObject aSourceObj, int aPoolSize = 1)
    {
        _inst.AddObjectToPool(aSourceObj, aPoolSize);
    }


    void AddObjectToPool(GameObject aSourceObject, int aNumber)
    {
        // Keyed by the source object's instance ID, so copies are requested by passing the source,
        // never a copy.
        int id = aSourceObject.GetInstanceID();

        //If this object has not been preloaded before, initializes de dictionary
        if (!_instantiatedObjects.ContainsKey(id))
        {
            _instantiatedObjects.Add(id, new List<GameObject>());
            _availableObjects.Add(id, new List<GameObject>());
            _activeObjects.Add(id, new List<GameObject>());
        }

        //Instantiates the amount of objects the user requires
        for (int i = 0; i < aNumber; i++)
        {
            // Calling again for a source already seen adds more copies to its existing lists.
            GameObject newObj = Instantiate(aSourceObject);
            newObj.SetActive(false);

            _instantiatedObjects[id].Add(newObj);
            _availableObjects[id].Add(newObj);

            newObj.transform.SetParent(_parent);
            // Hidden objects still exist and are still updated; only the hierarchy view changes.
            if (_hideObjectsInHierarchy) newObj.hideFlags = HideFlags.HideInHierarchy;
        }
    }


    /// <summary>
    /// Returns 0 for sources not in the preload list.
    /// </summary>
    int GetPreloadTimes(GameObject aObject)
    {
        for (int i = 0; i < _objectsList.objectsToPreload.Length; i++)
        {
            if (_objectsList.objectsToPreload[i].GetInstanceID() == aObject.GetInstanceID()) return _objectsList.objectsToPreloadTimes[i];
        }

        return 0;
    }


    void ExtendPoolSize(GameObject aObject)
    {
        int preloadTimes = GetPreloadTimes(aObject);
        // Adds at least one copy. A source preloaded 5 times gets 5 more.
        if (preloadTimes < 1) preloadTimes = 1;
        _inst.AddObjectToPool(aObject, preloadTimes);
    }


    public static GameObject GetNextObject(GameObject aSourceObj)
    {
        int id = aSourceObj.GetInstanceID();

        if (!_inst._instantiatedObjects.ContainsKey(id))
        {
            Debug.LogError("[CObjectsPool.GetNextObject()] Object hasn't been preloaded: " + aSourceObj.name + " (ID:" + id + ")");
            return null;
        }

        // Needs a preload of at least one copy. After that the list is never empty here, because
        // taking the last copy refills it below.
        GameObject obj = _inst._availableObjects[id][0];
        _inst._availableObjects[id].RemoveAt(0);
        _inst._activeObjects[id].Add(obj);

        obj.SetActive(true);

        // Refilled right after taking, so the next call always finds a copy.
        if (_inst._availableObjects[id].Count == 0) _inst.ExtendPoolSize(aSourceObj);

        return obj;
    }


    /// <summary>
    /// Callers hand a copy back by disabling it. The next Update moves it to the free list and back
    /// under _parent.
    /// </summary>
    void Update()
    {
        foreach (KeyValuePair<int,List<GameObject>> pair in _activeObjects)
        {
            List<GameObject> list = pair.Value;

            for (int i = list.Count-1; i >= 0; i--)
            {
                GameObject obj = list[i];

                //for some reason, by the moment of collecting the gameobject, the game engine have destroyed the object.
                if (obj == null)
                {
                    pair.Value.RemoveAt(i);
                }
                else
                {
                    if (!obj.activeSelf)
                    {
                        pair.Value.RemoveAt(i);
                        _availableObjects[pair.Key].Add(obj);
                        obj.transform.SetParent(_parent);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disables every handed-out copy and frees it at once without waiting for Update.
    /// </summary>
    public static void StopAll()
    {
        foreach (KeyValuePair<int, List<GameObject>> pair in _inst._activeObjects)
        {
            List<GameObject> list = pair.Value;

            for (int i = list.Count-1; i >= 0; i--)
            {
                GameObject obj = list[i];

                // A copy its user destroyed is dropped, as Update does.
                if (obj == null)
                {
                    pair.Value.RemoveAt(i);
                    continue;
                }
                obj.SetActive(false);
                pair.Value.RemoveAt(i);
                _inst._availableObjects[pair.Key].Add(obj);
            }
        }
    }
}
