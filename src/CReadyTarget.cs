/*
 * Target with a meter that fills when a thrown item or a shield hits it, marking it ready. A hit
 * sets the fill to the strength over _maxStr, clamped to 0..1, and starts a timed scale animation
 * that Update runs. Reaching a full meter plays a sound and spawns tinted particles. Becoming
 * ready shows the ready object and calls the SetOnReady callback; SetStart and SetColor reset the
 * meter to empty and not ready.
 */
using UnityEngine;

public class CReadyTarget : CGameObject 
{
	#region Members
	[SerializeField] Transform _meter = null;
	[SerializeField] GameObject _readyObject = null;
	
	[SerializeField] float _transitionTime = 0.3f;
	[SerializeField] Animator _animator = null;
	[SerializeField] AudioClip[] _fullSound = null;
	[SerializeField] Vector3 _particlesPos = Vector3.zero;
	[SerializeField] GameObject _particles = null;
	[SerializeField] SpriteRenderer[] _colorables = null;

	Color _color = Color.white;
	bool _ready = false;
	float _value = 0f;
	float _origin = 0f;
	bool _transitioning = false;
	float _time = 0f;
	int _hit;
	int _maxHit;
	[SerializeField]float _maxStr = 70;
	[SerializeField]string _hitAnimation = "normal";
	[SerializeField]string _maxHitAnimation = "max";
	CParticleTinter _tinter;
	System.Action _onReady;
	#endregion

	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		_hit = Animator.StringToHash(_hitAnimation);
		_maxHit = Animator.StringToHash(_maxHitAnimation);
	}

	void HitTarget(float aStrength)
	{
		SetReady(true);
		// With _maxStr at 70, an item moving at 35 fills half the meter and plays the normal hit
		// animation; a speed of 70 or more fills it and plays the max animation.
		SetValue(Mathf.Clamp01(aStrength / _maxStr));
		if (aStrength >= _maxStr)
		{
			_animator.Play(_maxHit);
		}
		else
		{
			_animator.Play(_hit);
		}
	}

	void Update()
	{
		// Lerps the meter's y scale from _origin to _value over _transitionTime, then snaps to
		// _value on the first frame past it.
		if (_transitioning)
		{
			if (_time < _transitionTime)
			{
				_meter.localScale = new Vector3(1f, Mathf.Lerp(_origin, _value, _time/_transitionTime), 1f);
			}
			else
			{
				// The full-meter effects fire once, when the transition ends, and only at a value
				// of 1.
				if (_value >= 1f)
				{
					CAudioManager.Inst.PlayRandomFX(_fullSound, false, default(Vector3));
					GameObject go = CFX_SpawnSystem.GetNextObject(_particles, true);
					go.transform.position = _particlesPos;
					_tinter = go.GetComponent<CParticleTinter>();
					_tinter.TintParticle(_color);
				}
				_meter.localScale = new Vector3(1f, _value, 1f);
				_transitioning = false;
				return;
			}
			_time += Time.deltaTime;
		}
	}
	
	void APIOnCollisionEnter2D(CCollision2D aCol)
	{
		// Only thrown items count as hits, and the item's speed is the strength.
		CThrownItem item = aCol.gameObject.GetComponent<CThrownItem>();
		if (item != null)
		{
			HitTarget(item.GetVel().magnitude);
			return;
		}	
	}
	
	void SetValue(float aValue)
	{
		_transitioning = true;
		_time = 0f;
		// Every fill starts from the meter as shown; a hit sets the value, never adds to it.
		_origin = _meter.localScale.y;
		_value = aValue;
	}

	public bool IsReady()
	{
		return _ready;
	}

	public void SetReady(bool aReady)
	{
		_ready = aReady;
		// The callback fires on every call with true, including repeat hits while already ready.
		if (_ready)
		{
			_readyObject.SetActive(true);
			if (_onReady != null)
			{
				_onReady();
			}
		}
	}
	
	public void SetStart()
	{
		// Snaps the meter to the pending value before Empty starts a new transition toward zero.
		_meter.localScale = new Vector3(1f, _value, 1f);
		Empty();
		_readyObject.SetActive(false);
	}

	public void SetColor(Color aColor)
	{
		_time = 0f;
		_color = aColor;
		SetStart();
		for (int i=0; i<_colorables.Length; i++)
		{
			_colorables[i].color = _color;
		}
	}

	public void Empty()
	{
		SetValue(0f);
		SetReady(false);
	}

	public void SetOnReady(System.Action aCallback)
	{
		_onReady = aCallback;
	}

	public void ShieldHit()
	{
		// A shield hit counts as half strength: half the fill and the normal animation.
		HitTarget(_maxStr*0.5f);
	}
	#endregion
}
