/*
 * While active, samples a circle around the object every frame and reacts once to each collider
 * the first time it shows up. A flying item from the other side hits the owning player, enemies
 * are melee-hit, and ready targets take a shield hit. While the owner is melee attacking, glass
 * walls also shatter and other living players are struck. SetActive clears the memory of handled
 * colliders, so each activation can affect a given collider once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerShield : MonoBehaviour {

	[SerializeField]
	float _radius;
	[SerializeField]
	Vector2 _offset;

	Transform _transform;
	CPlayer _parent;
	bool _active;
	List<Collider2D> _collisions;
	
	void Awake(){

		_transform = this.transform;
		_active = false;		
		_collisions = new List<Collider2D>();
	}

	/// <summary>
	/// Checks run in a fixed order and stop at the first one that applies, so a collider carrying
	/// several components triggers only one reaction.
	/// </summary>
	void Collide(Collider2D aCol)
	{
		CThrownItem thrownItem = aCol.GetComponent<CThrownItem>();
		if (thrownItem != null && thrownItem.IsFlying()) {

			// An item with a thrower counts only when the thrower is on another team. An item with
			// no thrower counts only when it is enemy-owned.
			if(thrownItem.GetPlayer() != null){
				if (thrownItem.GetPlayer().GetTeam() != _parent.GetTeam()) {
					_parent.Hit(thrownItem, false);
					return;
				}
			}else if(thrownItem.IsOwnedByEnemy()){
				_parent.Hit(thrownItem, false);
				return;
			}
		}

		CGlassWall glassWall = aCol.GetComponent<CGlassWall>();
		if(glassWall != null && _parent.IsMeleeAttacking()){
			glassWall.Explode(GetPos());
			return;
		}

		CPlayer player = aCol.GetComponent<CPlayer>();
		if(player != null && !player.IsDead() && player != _parent && _parent.IsMeleeAttacking()){
			// A teammate is hit only when the FriendlyFire extra rule is on.
			if(CGameManager.Inst.extraRules.rules.Get(CExtraRules.Rules.FriendlyFire) || player.GetTeam() != _parent.GetTeam()){
				player.MeleeHit(_parent);
				return;
			}
		}

		CEnemy enemy = aCol.GetComponent<CEnemy>();
		if(enemy != null){
			enemy.MeleeHit(_parent);
			return;
		}

		CReadyTarget readyTarget = aCol.GetComponent<CReadyTarget>();
		if(readyTarget != null){
			readyTarget.ShieldHit();
			return;
		}
	}

	public Vector3 GetPos(){
		return _transform.position;
	}

	public void SetPlayer(CPlayer aPlayer){
		_parent = aPlayer;
	}

	public CPlayer GetPlayer(){
		return _parent;
	}

	public void SetActive(bool aActive){
		_active = aActive;
		_collisions.Clear();
	}

	void Update(){		

		if(_active){	
			// _offset shifts the circle's centre away from the transform. OnDrawGizmos draws the
			// same circle in red.
			Collider2D[] cols = Physics2D.OverlapCircleAll(GetPos() + (Vector3) _offset, _radius);
			for(int i = 0; i < cols.Length; i++){
				Collider2D col = cols[i];
				// A collider already in the list is skipped until SetActive clears it, even if it
				// left the circle and came back.
				if(!_collisions.Contains(col)){
					Collide(col);
				}			
			}
			UpdateList(cols);
		}
	}

	void UpdateList(Collider2D[] tList)
	{
		if (_collisions == null)
		{
			_collisions = new List<Collider2D>();
		}
		for(int i = 0; i < tList.Length; i++){
			Collider2D col = tList[i];
			if(!_collisions.Contains(col)){
				_collisions.Add(col);
			}
		}
	}

	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position + (Vector3) _offset, _radius);
	}
}
