/*
 * Drives one item through lying in the scene, falling, being held and being thrown, with its own
 * per-frame movement in APIUpdate. IN_BACKGROUND and FALLING switch on the controller's grounded
 * flag, Grab moves to GRABBED and Throw to FLYING. While flying, each frame sweeps a box from the
 * previous to the current position and dispatches hits by tag, killing the item on solid walls,
 * other flying items, unblocked players, timeout or leaving the arena. SetParticles must run
 * before the item flies or is killed, since both use the trail objects. Kill and Revive let a
 * pooled instance be reused.
 */
using UnityEngine;

[RequireComponent(typeof(CCharacterController2D))]
public class CThrownItem : CCharacterGameObject2D {
	private const int MIN_COL_POINTS = 3;
	private const float MIN_BORDER = 0.01f;
	/// <summary>
	/// This is the share of scene gravity applied while flying; APIInit and Revive restore it after
	/// SetGravityFactor changes it.
	/// </summary>
	private const float GRAVITY_FACTOR = 0.5f;
	[SerializeField] protected bool _uiMode = false;
	[SerializeField] public bool _useGravity = true;
	[SerializeField] private bool _rotate = true;
	[SerializeField] private bool _rotateToDirection = false;
	private ParticleSystem _crashParticles;
	protected ParticleSystem _trailParticles;
	private Transform _crashParticlesTransform;
	protected Transform _trailParticlesTransform;
	private Color _particleColor;
	protected ParticleSystem[] _trailChilds;
	[SerializeField] protected Transform _mesh;
	private Quaternion _originalRotation;
	public float _timeToLive = 3f;
	private float _activeTimeToLive;
	public LayerMask _hitMask;
	protected CPlayer _player;
	private Collider2D _collider;
	/// <summary>
	/// This is the half-size used for overlap boxes and bounds tests.
	/// </summary>
	protected float _bound;
	/// <summary>
	/// This is the collider offset; position plus this is the point used for contacts and effects.
	/// </summary>
	private Vector3 _center;
	private bool _grabbedThisFrame = false;
	private float _gravityFactor = GRAVITY_FACTOR;
	private bool _ownedByEnemy = false;

	[SerializeField][ReadOnly] protected State _state = State.IN_BACKGROUND;
	protected enum State{
		IN_BACKGROUND,
		FALLING,
		GRABBED,
		FLYING
	}
	/// <summary>
	/// Seconds since the last SetState; FLYING compares it with _activeTimeToLive.
	/// </summary>
	protected float _stateTime = 0f;
	[SerializeField] private AudioClip[] _audioclip;
	public int _collisionPoints = 1;
	private Vector3 _angularSpeed = Vector3.zero;
	private int _direction = 0;
	private bool _wentThroughWall = false;
	/// <summary>
	/// Counted by AddBounce and reset by Throw; a hit on a player after at least one bounce unlocks
	/// an achievement.
	/// </summary>
	private int _bounces = 0;
	/// <summary>
	/// Subclasses set this after a teleport so the next sweep does not span the jump.
	/// </summary>
	protected bool _skipFrameCheck;
	private GameObject _crashParPrefab;

	public override void Awake()
	{
		base.Awake();
		_collider = GetComponent<Collider2D>();
		// Extents of 0.4 and 0.6 give a _bound of 0.5.
		_bound = CMath.Mean(_collider.bounds.extents.x, _collider.bounds.extents.y);
		_originalRotation = _mesh.rotation;
		_center = _collider.offset;
		_activeTimeToLive = _timeToLive;
	}

	public override void APIInit()
	{
		base.APIInit();
		SetState(State.IN_BACKGROUND);
		_gravityFactor = GRAVITY_FACTOR;
	}

	/// <summary>
	/// Resets the state timer, then sets spin, trigger flag and vertical acceleration for the new
	/// state; GRABBED leaves the trigger flag as it was.
	/// </summary>
	protected virtual void SetState(State aState)
	{
		_state = aState;
		_stateTime = 0f;

		if(_state == State.IN_BACKGROUND)
		{
			_angularSpeed = Vector3.zero;
			_collider.isTrigger = true;
			SetAccelY(0);
			SetVel(Vector3.zero);
		}
		else if(_state == State.FALLING)
		{
			_angularSpeed = Vector3.zero;
			_collider.isTrigger = true;
			// Enemy-owned items without gravity float; otherwise scene gravity is used, or the
			// global constant in UI mode.
			if(_ownedByEnemy && !_useGravity)
			{
				SetAccelY(0);
			}
			else
			{
				if(!_uiMode)
				{
					SetAccelY(-CGameManager.Inst.GetGravity());
				}
				else
				{
					SetAccelY(-CGlobalValues.Gravity);
				}
			}
		}
		else if(_state == State.GRABBED)
		{
			SetAccelY(0);
			_angularSpeed = Random.insideUnitSphere.normalized * CGlobalValues.ItemIdleAngularSpeed;
		}
		else if(_state == State.FLYING)
		{
			// The trail must already exist, which SetParticles ensures.
			_trailParticles.Play();
			// Throw sets velocity before this call, so spin scales with release speed: speed 10
			// spins ten times faster than a held item.
			_angularSpeed = Random.insideUnitSphere.normalized * CGlobalValues.ItemIdleAngularSpeed * GetVel().magnitude;
			_collider.isTrigger = false;
			if(_ownedByEnemy && !_useGravity)
			{
				SetAccelY(0);
			}
			else
			{
				if(!_uiMode)
				{
					// With scene gravity 20 and the default factor 0.5, vertical acceleration
					// becomes -10.
					SetAccelY(-CGameManager.Inst.GetGravity() * _gravityFactor);
				}
				else
				{
					SetAccelY(-CGlobalValues.Gravity * _gravityFactor);
				}
			}

			// Faces the mesh along the dominant axis: moving right or down keeps identity, left
			// turns 180 about y, up turns 180 about x.
			if(_rotateToDirection)
			{
				if(Mathf.Abs(GetVelX()) > Mathf.Abs(GetVelY()))
				{
					if(GetVelX() > 0)
					{
						_mesh.rotation = Quaternion.identity;
					}
					else
					{
						_mesh.rotation = Quaternion.Euler(Vector3.up * 180f);
					}
				}
				else
				{
					if(GetVelY() > 0)
					{
						_mesh.rotation = Quaternion.Euler(Vector3.right * 180f);
					}
					else
					{
						_mesh.rotation = Quaternion.identity;
					}
				}
			}
		}
	}

	public override void APIUpdate()
	{
		// Cleared at the start of every update, so the steal branch in Grab is only reachable by a
		// second Grab within the same frame as the first.
		_grabbedThisFrame = false;

		if(_state == State.IN_BACKGROUND)
		{
			// With _useGravity off, an ungrounded item stays in IN_BACKGROUND.
			if(_useGravity && !_controller.isGrounded)
			{
				SetState(State.FALLING);
				return;
			}
		}
		else if(_state == State.FALLING)
		{
			if(_controller.isGrounded)
			{
				SetState(State.IN_BACKGROUND);
				return;
			}
		}
		else if(_state == State.GRABBED)
		{
			// do nothing
		}
		else if(_state == State.FLYING)
		{
			_trailParticlesTransform.position = GetCenter();
			_trailParticles.loop = true;

			// Kill does not end the frame; the item keeps running this update with zeroed
			// velocity.
			if(_stateTime >= _activeTimeToLive)
			{
				Kill(false);
			}

			float tVelX = GetVelX(), tVelY = GetVelY();
			if(_rotateToDirection)
			{
				if(Mathf.Abs(tVelX) > Mathf.Abs(tVelY))
				{
					if(tVelX > 0)
					{
						_mesh.rotation = Quaternion.identity;
					}
					else
					{
						_mesh.rotation = Quaternion.Euler(Vector3.up * 180f);
					}
				}
				else
				{
					if(tVelY > 0)
					{
						_mesh.rotation = Quaternion.Euler(Vector3.right * 180f);
					}
					else
					{
						_mesh.rotation = Quaternion.identity;
					}
				}
			}
		}
		
		// FLYING moves the transform directly and then looks for hits itself; other states use
		// Translate.
		ApplyAccel();
		if(_state == State.FLYING)
		{
			BasicTranslate();
			CheckCollisions();
			if(IsOutOfBounds())
			{
				// Leaving the arena kills silently, without sound or crash particles.
				Kill(false, false);
			}
		}
		else
		{
			Translate();
		}

		if(_rotate)
		{
			// The angular speed is in degrees per second, applied as a small rotation each frame.
			Quaternion tDeltaRotation = Quaternion.Euler(_angularSpeed * Time.deltaTime);
			_mesh.rotation *= tDeltaRotation;
		}
		_stateTime += Time.deltaTime;
		// The sweep in the next CheckCollisions starts from the position stored here.
		SetPrevPos();
	}

	protected virtual void BasicTranslate()
	{
		_transform.position += GetVel() * Time.deltaTime;
	}

	/// <summary>
	/// The trail is detached and set to stop looping so it can finish where the item died; only the
	/// first Kill while alive shows effects, plays sound and zeroes motion.
	/// </summary>
	public virtual void Kill(bool aPlayFX = true, bool aShowCrashParticles = true)
	{
		_trailParticlesTransform.SetParent(_transform.parent);
		_trailParticles.loop = false;
		for(int i = 0; i < _trailChilds.Length; i++)
		{
			_trailChilds[i].loop = false;
		}

		if(!IsDead())
		{
			if(aShowCrashParticles)
			{
				_crashParticlesTransform.position = GetCenter();
				_crashParticles.gameObject.SetActive(true);
				_crashParticles.Play();
			}
			if(aPlayFX)
			{
				CAudioManager.Inst.PlayRandomFX(_audioclip);
			}
			SetDead(true);
			SetVel(Vector3.zero);
			SetAccel(Vector3.zero);
		}
		
	}

	/// <summary>
	/// Restores a fresh resting state for reuse: trail back under the item and hidden, crash
	/// particles hidden, rotation and lifetime reset.
	/// </summary>
	public virtual void Revive()
	{
		SetDead(false);
		SetState(State.IN_BACKGROUND);
		SetAccelY(0);
		SetVel(Vector3.zero);
		SetPrevPos();
		_gravityFactor = GRAVITY_FACTOR;
		_mesh.rotation = _originalRotation;
		_activeTimeToLive = _timeToLive;
		
		if(_trailParticles != null)
		{
			_trailParticles.loop = true;
			_trailParticles.gameObject.SetActive(false);

			if(_trailParticlesTransform != null)
			{
				_trailParticlesTransform.SetParent(_transform);
				_trailParticlesTransform.localPosition = Vector3.zero;
			}
		}
		if(_crashParticles != null)
		{
			_crashParticles.gameObject.SetActive(false);
		}
	}

	public void SetPlayer(CPlayer aPlayer)
	{
		_player = aPlayer;
	}

	public CPlayer GetPlayer()
	{
		return _player;
	}

	/// <summary>
	/// Only an item lying in the scene can be grabbed, except that a second grab in the same frame
	/// wins on a coin flip.
	/// </summary>
	public bool Grab(CPlayer aPlayer)
	{
		bool tGrabbed = _state == State.IN_BACKGROUND;
		if(_grabbedThisFrame)
		{
			// A second grab in the same frame takes the item on a coin flip.
			tGrabbed = Random.value > 0.5f;
		}
		if(tGrabbed)
		{
			if(_grabbedThisFrame)
			{
				// _player still refers to the first grabber here, because SetPlayer runs after
				// this call.
				_player.StealItem();
			}
			SetState(State.GRABBED);
			SetPlayer(aPlayer);
			_grabbedThisFrame = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// After switching to FLYING, an overlap test of the _bound square around the center catches
	/// targets already touching the item at release.
	/// </summary>
	public virtual void Throw(Vector3 aVel)
	{
		SetVel(aVel);
		SetState(State.FLYING);

		Vector3 tPos = GetCenter();
		Vector2 tMin = (Vector2)tPos;
		tMin -= Vector2.one * _bound;
		Vector2 tMax = (Vector2)tPos;
		tMax += Vector2.one * _bound;

		Collider2D[] tCollisions = Physics2D.OverlapAreaAll(tMin, tMax, _hitMask);
		if(tCollisions.Length > 0)
		{
			HandleCollisions(tCollisions, tPos);
		}

		_bounces = 0;
		_wentThroughWall = false;
	}

	public void Drop()
	{
		Kill();
	}

	public bool IsFlying()
	{
		return _state == State.FLYING;
	}

	public bool IsNoticeable()
	{
		return _state != State.FLYING && _state != State.GRABBED && !IsDead();
	}

	public void SetGravityFactor(float aFactor)
	{
		_gravityFactor = aFactor;
	}

	public void SetUseGravity(bool aBool)
	{
		_useGravity = aBool;
	}

	/// <summary>
	/// Sweeps the area between the previous and current position, padded by _bound, and hands any
	/// overlaps to HandleCollisions.
	/// </summary>
	private void CheckCollisions()
	{
		if(_skipFrameCheck)
		{
			_skipFrameCheck = false;
			return;
		}

		if(IsDead())
		{
			return;
		}
		Vector3 tDisplacement = GetPos() - GetPrevPos();
		float tSqrMag = tDisplacement.sqrMagnitude;
		if(tSqrMag > 0)
		{
			Vector3 tMin;
			Vector3 tMax;

			// calculate our bounding box
			if(Mathf.Abs(tDisplacement.x) > Mathf.Abs(tDisplacement.y))
			{
				if(tDisplacement.x > 0)
				{
					tMin = GetPrevPos() + _center + (-Vector3.right + Vector3.up) * _bound;
					tMax = GetPos()     + _center + ( Vector3.right - Vector3.up) * _bound;
				}
				else
				{
					tMin = GetPos()     + _center + (-Vector3.right + Vector3.up) * _bound;
					tMax = GetPrevPos() + _center + ( Vector3.right - Vector3.up) * _bound;
				}
			}
			else
			{
				if(tDisplacement.y > 0)
				{
					tMin = GetPos()     + _center + (-Vector3.right + Vector3.up) * _bound;
					tMax = GetPrevPos() + _center + ( Vector3.right - Vector3.up) * _bound;
				}
				else
				{
					tMin = GetPrevPos() + _center + (-Vector3.right + Vector3.up) * _bound;
					tMax = GetPos()     + _center + ( Vector3.right - Vector3.up) * _bound;
				}
			}

			// The box's midpoint stands in as the contact point for every hit in this sweep.
			Vector3 tContact = (tMin + tMax) / 2;

			Collider2D[] tCollisions = Physics2D.OverlapAreaAll((Vector2)tMin, (Vector2)tMax, _hitMask);
			
			if(tCollisions.Length > 0)
			{
				HandleCollisions(tCollisions, tContact);
			}
		}
	}

	/// <summary>
	/// Skips the item's own collider. For trigger colliders, it sends OnTriggerEnter2D and then
	/// dispatches by tag. For solid colliders, it sends a built collision to the other object and
	/// handles a mirrored copy here.
	/// </summary>
	private void HandleCollisions(Collider2D[] tCollisions, Vector3 tContact)
	{
		for(int i = 0; i < tCollisions.Length; i++)
		{
			Collider2D tCollider = tCollisions[i];
			if(tCollider.gameObject.GetInstanceID() != gameObject.GetInstanceID())
			{

				if(tCollider.isTrigger)
				{
					tCollider.SendMessage("OnTriggerEnter2D", _collider, SendMessageOptions.DontRequireReceiver);
					if(tCollider.tag == "Player")
					{
						CollisionWithPlayer(tCollider.gameObject, tContact);
					}
					else if(tCollider.tag == "Enemy" && !_ownedByEnemy)
					{
						CollisionWithEnemy(tCollider.gameObject, tContact);
					}
					else if(_state == State.FLYING && tCollider.gameObject.tag == "Item")
					{
						if(tCollider.GetComponent<CThrownItem>().IsFlying())
						{
							// This places the item's center on the contact point before dying.
							SetPos(tContact - _center);
							Kill();
						}
					}
				}
				else
				{
					CCollision2D tColReflex = new CCollision2D();
					CContact tContactReflex = new CContact();
					// The contact normal points against the direction of travel.
					tContactReflex.normal = -GetVel().normalized;
					tContactReflex.point = tContact;
					tColReflex.AddContact(tContactReflex);
					tColReflex.NULL = false;
					tColReflex.collider = _collider;
					tColReflex.gameObject = gameObject;

					tCollider.SendMessage(CCollision2D.ON_COLLISION_ENTER_CALLBACK, tColReflex, SendMessageOptions.DontRequireReceiver);

					CCollision2D tCol = tColReflex.CopyReflection();
					tCol.collider = tCollider;
					tCol.gameObject = tCollider.gameObject;
					APIOnCollisionEnter2D(tCol);
				}
			}
		}
	}

	/// <summary>
	/// This runs from Unity or from another item's HandleCollisions message; two flying items
	/// meeting both die.
	/// </summary>
	void OnTriggerEnter2D(Collider2D aCol)
	{
		if(_state == State.FLYING && aCol.gameObject.tag == "Item")
		{
			if(aCol.GetComponent<CThrownItem>().IsFlying())
			{
				Kill();
			}
		}
	}

	private void APIOnCollisionEnter2D(CCollision2D aCol)
	{
		if(_state == State.FLYING)
		{
			if(aCol.gameObject.tag == "Glass")
			{
				// The contact normals are summed into one direction; if the glass lets the item
				// through, the flag feeds an achievement.
				CGlassWall tGlass = aCol.gameObject.GetComponent<CGlassWall>();
				Vector3 tDir = Vector3.zero;
				for(int i = 0; i < aCol.contacts.Count; i++)
				{
					tDir += aCol.contacts[i].normal;
				}
				tDir.Normalize();
				if(!tGlass.Hit(this, tDir))
				{
					Kill();
				}
				else
				{
					_wentThroughWall = true;
				}
			}
			else if(aCol.gameObject.tag == "Player" || aCol.gameObject.tag == "Portal")
			{
				// do nothing
			}
			else if(aCol.gameObject.tag == "Item")
			{
				if(aCol.gameObject.GetComponent<CThrownItem>().IsFlying())
				{
					Kill();
				}
			}
			else if(!aCol.collider.isTrigger)
			{
				// Any other solid collider stops the item at the first contact point.
				SetPos(aCol.contacts[0].point - _center);
				Kill();
			}
		}
	}

	/// <summary>
	/// Ignores dead players, the thrower, and UI mode.
	/// </summary>
	private void CollisionWithPlayer(GameObject aPlayer, Vector3 aContact)
	{
		CPlayer tPlayer = aPlayer.GetComponent<CPlayer>();
		if(!tPlayer.IsDead() && tPlayer != _player && !_uiMode)
		{
			// Order matters: enemy-owned items have a null _player, and the first test skips
			// _player.GetTeam().
			if(_ownedByEnemy || CGameManager.Inst.extraRules.rules.Get(CExtraRules.Rules.FriendlyFire) || tPlayer.GetTeam() != _player.GetTeam())
			{
				tPlayer.Hit(this, false);
				SetPos(aContact - _center);
				if(!tPlayer.IsBlocking())
				{
					if(!_ownedByEnemy)
					{
						if(_wentThroughWall)
						{
							CAchievements.Inst.UnlockAchievement(CAchievements.Achievements.TRICKY_TRICKY, null);
						}
						if(_bounces > 0)
						{
							CAchievements.Inst.UnlockAchievement(CAchievements.Achievements.PASS, null);
						}
					}
					Kill();
				}
				else
				{
					// A blocked item keeps flying but loses the glass flag, so that achievement
					// needs a new pass through glass.
					_wentThroughWall = false;
				}
			}
		}
	}

	/// <summary>
	/// Enemies are hit and the item is moved to the contact, but it is not killed here.
	/// </summary>
	private void CollisionWithEnemy(GameObject aEnemy, Vector3 aContact)
	{
		CEnemy tEnemy = aEnemy.GetComponent<CEnemy>();
		if(!tEnemy.IsDead() && !_uiMode)
		{
			tEnemy.Hit(this);
			SetPos(aContact - _center);
		}
	}

	/// <summary>
	/// Replaces the trail with a tinted, looping instance parented to the item and registered for
	/// purge outside UI mode, then updates the crash effect.
	/// </summary>
	public virtual void SetParticles(GameObject aTrail, GameObject aCrash, Color aColor)
	{
		if(_trailParticles != null)
		{
			Destroy(_trailParticles.gameObject);
		}

		_trailParticles = Instantiate(aTrail).GetComponent<ParticleSystem>();
		_trailParticles.Play();
		_trailParticles.GetComponent<CParticleTinter>().TintParticle(aColor);
		
		_trailParticlesTransform = _trailParticles.transform;
		_trailParticlesTransform.SetParent(_transform);
		_trailParticlesTransform.localPosition = Vector3.zero;
		if(!_uiMode)
		{
			CGameManager.Inst.AddObjectToPurge(_trailParticles.gameObject);
		}
		_trailChilds = _trailParticles.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < _trailChilds.Length; i++)
		{
			_trailChilds[i].loop = true;
		}

		SetCrashParticles(aCrash, aColor);
	}

	public void SetCrashParticles(GameObject aCrash, Color aColor)
	{
		// A new crash instance is made only when the prefab changes, so a new color alone does not
		// retint the existing one.
		if(aCrash != _crashParPrefab)
		{
			if(_crashParticles != null)
			{
				if(!_uiMode)
				{
					CGameManager.Inst.RemoveObjectFromPurge(_crashParticles.gameObject);
				}
				Destroy(_crashParticles.gameObject);
			}
			_crashParticles = Instantiate(aCrash).GetComponent<ParticleSystem>();
			if(!_uiMode)
			{
				CGameManager.Inst.AddObjectToPurge(_crashParticles.gameObject);
			}
			_crashParticles.Stop();
			_crashParticles.GetComponent<CParticleTinter>().TintParticle(aColor);
			_crashParticlesTransform = _crashParticles.transform;
			_crashParPrefab = aCrash;
		}
	}

	public void StopParticles()
	{
		_trailParticles.Stop();
	}

	public virtual Vector3 GetDamage(CPlayer aPlayer)
	{
		return GetVel();
	}

	public virtual Vector3 GetEnemyDamage()
	{
		return GetVel();
	}

	/// <summary>
	/// There is no top border test, so an item can rise above the arena and fall back; the whole
	/// item must pass a border, as in x + _bound &lt; left.
	/// </summary>
	protected virtual bool IsOutOfBounds()
	{
		if(_uiMode)
		{
			return false;
		}

		if(GetPosX() + _bound < CGameManager.Inst.GetBorderLeft())
		{
			return true;
		}
		if(GetPosX() - _bound > CGameManager.Inst.GetBorderRight())
		{
			return true;
		}
		
		if(GetPosY() + _bound < CGameManager.Inst.GetBorderBottom())
		{
			return true;
		}

		return false;
	}

	public void SetOwnedByEnemy(bool aState)
	{
		_ownedByEnemy = aState;
		if(aState)
		{
			SetPlayer(null);
		}
	}

	public bool IsOwnedByEnemy()
	{
		return _ownedByEnemy;
	}

	protected void ResetSpeed()
	{
		_angularSpeed = Vector3.zero;
		SetAccelY(0f);
		SetVel(Vector3.zero);
	}

	public void AddBounce()
	{
		_bounces++;
		if(_bounces >= 5)
		{
			CAchievements.Inst.UnlockAchievement(CAchievements.Achievements.LOST_BALL, null);
		}
	}

	public Vector3 GetCenter()
	{
		return GetPos() + _center;
	}

	public void SlerpTo(Vector3 aDestination, float aPower)
	{
		// Vector3.Slerp treats both positions as vectors from the world origin; aPower 0 keeps the
		// position, and 1 puts the center on aDestination.
		SetPos(Vector3.Slerp(GetPos(), aDestination - _center, aPower));
	}

	/// <summary>
	/// Reverses the dominant velocity axis: vx 8, vy 2 and an increase of 3 give vx -11.
	/// JelloShields instead uses the maximum speed. The reflecting player becomes the owner.
	/// </summary>
	public virtual void Reflect(float aSpeedIncrease, CPlayer aPlayer)
	{
		float vx = GetVelX(), vy = GetVelY();
		if(Mathf.Abs(vx) > Mathf.Abs(vy))
		{
			if(!_uiMode && CGameManager.Inst.GetRule(CExtraRules.Rules.JelloShields))
			{
				SetVelX(-Mathf.Sign(vx) * GetMaxSpeed());
			}
			else
			{
				SetVelX(-Mathf.Sign(vx) * (Mathf.Abs(vx) + aSpeedIncrease));
			}	
		}
		else
		{
			if(!_uiMode && CGameManager.Inst.GetRule(CExtraRules.Rules.JelloShields))
			{
				SetVelY(-Mathf.Sign(vy) * GetMaxSpeed());
			}
			else
			{
				SetVelY(-Mathf.Sign(vy) * (Mathf.Abs(vy) + aSpeedIncrease));
			}
		}
		
		SetPlayer(aPlayer);
	}
}
