// Stand-in for the Cartoon FX spawn system (third-party, absent): a real pool of effect instances per
// prefab. An inactive instance is reused; with every instance busy a new one is made, up to a limit
// past which the oldest is restarted.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
	const int MAX_PER_PREFAB = 16;

	static readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		return Next(sourceObj, null, activateObject);
	}

	public static GameObject GetNextObject(GameObject sourceObj, Vector3 position, bool activateObject = true)
	{
		return Next(sourceObj, position, activateObject);
	}

	/// <summary>Turns every pooled effect off.</summary>
	public static void StopAll()
	{
		foreach (List<GameObject> pool in _pools.Values)
			foreach (GameObject go in pool)
				if (go != null) go.SetActive(false);
	}

	static GameObject Next(GameObject source, Vector3? position, bool activate)
	{
		if (source == null) return null;
		List<GameObject> pool;
		if (!_pools.TryGetValue(source, out pool)) _pools[source] = pool = new List<GameObject>();
		pool.RemoveAll(g => g == null);
		GameObject obj = pool.Find(g => !g.activeSelf);
		if (obj == null && pool.Count >= MAX_PER_PREFAB)
		{
			obj = pool[0];
			pool.RemoveAt(0);
			pool.Add(obj);
			obj.SetActive(false);
		}
		if (obj == null)
		{
			obj = Instantiate(source);
			obj.SetActive(false);
			pool.Add(obj);
		}
		if (position.HasValue) obj.transform.position = position.Value;
		if (activate) obj.SetActive(true);
		return obj;
	}
}
