/*
 * Tracks which noticeable item sits inside this trigger area and reports it to the owning player
 * through SetTouchItem. The item is cleared when it leaves, or when a physics step passes with no
 * trigger contact.
 */
using UnityEngine;

public class CPlayerGrabArea : MonoBehaviour {

	bool _collidedThisFrame;
	CPlayer _player;

	// Use this for initialization
	void Awake () {

		this.GetComponent<Collider2D>().isTrigger = true;
	}

	#region COLLISION
	void FixedUpdate () {

		// Unity runs trigger callbacks after FixedUpdate, so the flag reflects the previous step.
		// If nothing set it, the player's item is cleared, and the flag is then reset for the next
		// step.
		if(!_collidedThisFrame){
			_player.SetTouchItem( null );
		}

		_collidedThisFrame = false;
	}

	void OnTriggerExit2D(Collider2D aCol){

		if (aCol.gameObject.tag == "Item") {
			CThrownItem entry = aCol.GetComponent<CThrownItem>();
			if(entry == _player.GetTouchItem()){
				_player.SetTouchItem( null );
			}
		}	
	}

	void OnTriggerEnter2D(Collider2D aCol){
		CheckTouchItem(aCol);
	}
	void OnTriggerStay2D(Collider2D aCol){
		CheckTouchItem(aCol);
	}

	void CheckTouchItem(Collider2D aCol){
		if(aCol.gameObject.tag == "Item"){
			CThrownItem entry = aCol.GetComponent<CThrownItem>();
			if(entry.IsNoticeable()){
				_player.SetTouchItem(entry);
				_collidedThisFrame = true;
			}
		}	
	}

	#endregion

	/// <summary>
	/// Must be called before physics runs, because FixedUpdate and the trigger callbacks use
	/// _player without a null check.
	/// </summary>
	public void SetPlayer(CPlayer aPLayer){
		_player = aPLayer;
	}
}
