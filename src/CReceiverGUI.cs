/*
 * Drives a two-menu UI over the CReceiver singleton. Start switches to broadcast mode, and while
 * broadcasting, each Update rebuilds a list of item objects whenever the receiver's slots change;
 * each item shows "address:port" for a filled slot. StartListening switches the menus and puts the
 * receiver into listening mode, after which the list is left as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net;

public class CReceiverGUI : MonoBehaviour 
{
	enum State
	{
		Broadcast,
		Listen,
	}

    [SerializeField]
    GameObject _broadcastMenu;
    [SerializeField]
    GameObject _listenMenu;
	[SerializeField]
	Transform _listRoot;
	[SerializeField]
	GameObject _itemPrefab;
	State _state;
	/// <summary>
	/// Text form of each slot from the last rebuild, with an empty string for a free slot. These
	/// are kept as strings because GetConnectedControllers returns the receiver's live array, so a
	/// stored reference would always match itself.
	/// </summary>
	string[] _controllers;
	GameObject[] _items;

	void Start()
	{
		SetState(State.Broadcast);
	}

	void SetState(State aState)
	{
		_state = aState;
		if( _state == State.Broadcast )
		{
			_broadcastMenu.SetActive(true);
			_listenMenu.SetActive(false);
			UDPController.CReceiver.Inst.Broadcast();
		}
		else if(_state == State.Listen)
		{
			_broadcastMenu.SetActive(false);
			_listenMenu.SetActive(true);
			UDPController.CReceiver.Inst.StartListening();
		}
	}

	void Update()
	{
		if( _state == State.Broadcast )
		{
			var controllers = UDPController.CReceiver.Inst.GetConnectedControllers();
			// _controllers is null until the first rebuild, and CompareLists returns false in that
			// case, so the first broadcast frame always builds the list.
			if ( !CompareLists(_controllers, controllers) )
			{
				//Destroy
				if (_items != null)
				{
					for (int i = 0; i < _items.Length; i++)
					{
						Destroy(_items[i]);
					}
				}
				//Create
				_items = new GameObject[controllers.Length];
				_controllers = new string[controllers.Length];
				for( int i=0; i<controllers.Length; i++ )
				{
					var c = controllers[i];
					if ( c != null )
					{
						_controllers[i] = c.Address.ToString() + ":"+ c.Port.ToString();
						// A null slot gets no item, so _items keeps a null entry at that index;
						// Destroy is still called on it at the next rebuild.
						var go = Instantiate<GameObject>(_itemPrefab);
						go.transform.SetParent( _listRoot );
                        go.transform.localScale = Vector3.zero;
						go.transform.localPosition = Vector3.zero;
						go.GetComponentInChildren<Text>().text = _controllers[i];
						_items[i] = go;
					}
					else
					{
						_controllers[i] = string.Empty;
					}
				}
				_listRoot.GetComponent<CInLineLayout>().Fix();
			}
		}
		else if( _state == State.Listen )
		{
		}
	}

	bool CompareLists( string[] aList1, IPEndPoint[] aList2 )
	{
		// Any null list counts as different, including both being null.
		if ( aList1 == null && aList2 == null ) return false;
		if ( aList1 == null && aList2 != null ) return false;
		if ( aList1 != null && aList2 == null ) return false;

		if ( aList1.Length != aList2.Length ) return false;
		for( int i=0; i<aList1.Length; i++)
		{
			var c = aList2[i];
			if ( c != null )
			{
				string ip = c.Address.ToString() + ":"+ c.Port.ToString();
				if (aList1[i] != ip ) return false;
			}
			else if( aList1[i] != string.Empty )
			{
				return false;
			}
		}
		return true;
	}

	public void StartListening()
	{
		SetState(State.Listen);
	}
}
