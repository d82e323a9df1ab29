/*
 * Breakable glass wall with three visual stages: healthy, shattered and broken. Hit breaks the
 * wall outright for thrown items and enemies, and for other objects only when their speed along
 * the normal is high enough. Explode picks a break direction from where a blast sits relative to
 * the wall. WallBreak plays particles and sound, then advances one stage, or goes straight to
 * broken when asked, and turns the collider off at the end. Restart resets every stage and the
 * shattered mesh's rotation.
 */
using UnityEngine;

public class CGlassWall : MonoBehaviour
{
	public GameObject _particles;

	public GameObject _meshHealthy;
	public GameObject _meshShattered;
	public GameObject _meshBroken;

	bool _isShattered = false;
	Collider2D _collider;
	Transform _transform;
	bool _broken = false;

	[SerializeField]
	AudioClip[] _audioClip = null;

	public bool isBroken
	{
		get { return _broken; }
	}

	Transform _meshShatteredTransform;
	Quaternion _originalShatteredRotation;

	public void Awake()
	{
		_collider = GetComponent <Collider2D>();
		_transform = transform;
		_meshShatteredTransform = _meshShattered.transform;
		// Kept so Restart can undo the flip that WallBreak applies to the shattered mesh.
		_originalShatteredRotation = _meshShatteredTransform.rotation;
	}

	public void Restart()
	{
		_meshHealthy.SetActive(true);
		_meshShattered.SetActive(false);
		_meshBroken.SetActive(false);
		_collider.enabled = true;
		_broken = false;
		_isShattered = false;
		_meshShattered.transform.rotation = _originalShatteredRotation;
	}

	public void WallBreak(Vector3 aDir, bool aCompletely)
	{
		Transform fx = CFX_SpawnSystem.GetNextObject(_particles, true).transform;
        fx.rotation = Quaternion.LookRotation(aDir);
        fx.position = this._transform.position;
        fx.GetComponent <ParticleSystem>().Play();
        CAudioManager.Inst.PlayRandomFX(_audioClip);

		if (!_isShattered && !aCompletely)
		{
			Vector3 normal = this._transform.rotation * Vector3.up;
			// If the hit direction is within 90 degrees of the wall's local up, the shattered mesh
			// is turned 180 degrees about Z.
			if (Vector3.Angle (normal, aDir) < 90)
			{
				_meshShatteredTransform.rotation *= Quaternion.Euler (Vector3.forward * 180);
			}

			_meshHealthy.SetActive(false);
			_meshShattered.SetActive(true);
			_isShattered = true;

			CCamera.Inst.Shake(CGlobalValues.GlassBreakShake);
		}
		else if (_isShattered || aCompletely)
		{
			// A second break, or a complete one, shows the broken mesh and turns the collider off
			// so objects pass through.
			_meshHealthy.SetActive(false);
			_meshShattered.SetActive(false);
			_meshBroken.SetActive(true);
			_collider.enabled = false;

			CCamera.Inst.Shake(CGlobalValues.GlassBreakShake);
			_broken = true;
			CMatchDataCollection.RegisterBrokenGlass();
		}
	}

	public bool Hit(CCharacterGameObject2D aObj, Vector3 aNormal)
	{
		if (aObj.GetComponent <CThrownItem>() != null)
		{
			WallBreak(aNormal, true);
			return true;
		}
		if (aObj.GetComponent <CEnemy>() != null)
		{
			WallBreak(aNormal, true);
			return true;
		}

		// Speed into the wall is velocity plus the pending speed change, projected on the normal.
		// Dividing by the normal's length handles non-unit normals. For example, vel (0,-5) and
		// normal (0,-2) give a dot of 10, then 5.
		float dot = Vector3.Dot(aObj.GetVel() + aObj.GetDeltaSpeed(), aNormal);
		dot /= aNormal.magnitude;
		if (dot > CGlobalValues.GlassBreakThreshold)
		{
			WallBreak(aNormal, false);
			return true;
		}
		
		return false;
	}

	public Vector3 GetPos()
	{
		return _transform.position;
	}

	public Quaternion GetRotation()
	{
		return _transform.rotation;
	}

	public void Explode(Vector3 aPos)
	{
		Vector3 breakDir = Vector3.up;
		Vector3 thisToPos = aPos - GetPos();
		Vector3 ext = _collider.bounds.extents;
		// The blast position is moved into the wall's local frame, so the tests below compare it
		// against the collider extents.
		thisToPos = Quaternion.Inverse(GetRotation()) * thisToPos;
		
		if (thisToPos.x > -_collider.bounds.extents.x && thisToPos.x < _collider.bounds.extents.x)
		{
			if (thisToPos.y > 0.0f)
				breakDir = -Vector3.up;
			else
				breakDir = Vector3.up;
		}
		else if (thisToPos.y > -_collider.bounds.extents.y && thisToPos.y < _collider.bounds.extents.y)
		{
			if (thisToPos.x > 0.0f)
				breakDir = -Vector3.right;
			else
				breakDir = Vector3.right;
		}
		else if (thisToPos.y > 0.0f && thisToPos.x > 0.0f)
		{
			if (thisToPos.y > thisToPos.x - ext.x + ext.y)
				breakDir = -Vector3.up;
			else
				breakDir = -Vector3.right;
		}
		else if (thisToPos.y > 0.0f && thisToPos.x < 0.0f)
		{
			if (thisToPos.y > -thisToPos.x - ext.x + ext.y)
				breakDir = -Vector3.up;
			else
				breakDir = Vector3.right;
		}
		else if (thisToPos.y < 0.0f && thisToPos.x < 0.0f)
		{
			if (thisToPos.y > thisToPos.x + ext.x - ext.y)
				breakDir = Vector3.right;
			else
				breakDir = Vector3.up;
		}
		else if (thisToPos.y < 0.0f && thisToPos.x > 0.0f)
		{
			if (thisToPos.y > -thisToPos.x + ext.x - ext.y)
				breakDir = -Vector3.right;
			else
				breakDir = Vector3.up;
		}

		WallBreak(GetRotation () * breakDir, true);
	}
}
