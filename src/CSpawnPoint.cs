/*
 * Exposes the world position, rotation and Transform of its own object through getters, filling
 * the cached Transform reference in Awake.
 */
using UnityEngine;

public class CSpawnPoint : MonoBehaviour {

	Transform _transformCache;
	Transform _transform
	{ 
		get
		{
			if(_transformCache == null)
			{ _transformCache = transform; }
			return transform;
		}
		set{ _transformCache = value; }
	}

	void Awake () 
	{ 
		_transform = transform;
	}

	public Vector3 GetPos(){ return _transform.position; }
	public Quaternion GetRotation(){ return _transform.rotation; }
	public Transform GetTransform(){ return _transform; }
}
