/*
 * Asset pairing each prefab with its preload count at the same index.
 */
using UnityEngine;

public class CObjectsList : ScriptableObject
{
    public GameObject[] objectsToPreload;
    public int[] objectsToPreloadTimes;
}
