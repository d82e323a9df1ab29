/*
 * Projects a blob shadow onto the floor below the object. Each frame it casts a ray down, then
 * places, tilts and shrinks a child shadow instance at the hit point.
 */
using UnityEngine;

public class CFloorShadow : MonoBehaviour
{
	[SerializeField]
	private LayerMask		_layer;
	[SerializeField]
	private float			_maxHeight = 10;
	[SerializeField]
	private float		_fixedHeight = 0.1f;

	[SerializeField]
	private GameObject		_shadowPrefab;

	private Transform		_transform;
	private GameObject		_shadow;
	private Transform		_shadowTransform;

	private Vector3			_initScale;

	private void Awake()
	{
		_transform = transform;
		_shadow = Instantiate(_shadowPrefab);
		_shadowTransform = _shadow.transform;
		_shadowTransform.SetParent(_transform);
		_initScale = _shadowTransform.localScale;
	}

	// Update is called once per frame
	private void Update ()
	{
		// The ray starts _fixedHeight above the pivot so a floor at the object's feet is still
		// hit.
		Ray ray = new Ray(_transform.position + (Vector3.up *_fixedHeight), Vector3.down);
		RaycastHit hit;
		Physics.Raycast(ray, out hit,_maxHeight, _layer);

		// With no floor within _maxHeight the shadow hides.
		if(hit.collider != null)
		{
			// Lifted 0.02 units off the surface it rests on.
			_shadowTransform.position = hit.point + (Vector3.up * 0.02f);
			if(hit.distance < _maxHeight)
			{
				// Scale falls linearly with height: with _maxHeight 10, a hit 4 units away gives
				// 0.6 of the initial scale.
				_shadowTransform.localScale = _initScale * (_maxHeight-hit.distance)/_maxHeight;
				_shadowTransform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				if(!_shadow.activeSelf)
				{
					_shadow.SetActive(true);
				}
			}
			else
			{
				_shadow.SetActive(false);
			}
		}
		else
		{
			_shadow.SetActive(false);
		}
	}
}
