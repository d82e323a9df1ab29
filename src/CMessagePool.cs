using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Single pool of kill messages; a message returns to the available list only after it reports
/// itself dead.
/// </summary>
public class CMessagePool : MonoBehaviour {
    public static CMessagePool Inst { get; private set; }

	[SerializeField] GameObject _killMessagePref;
	[SerializeField] int _preloadAmount = 4;
	[SerializeField] int _increment = 2;

	List<CKillMessage> _objects;               // all objects
	List<CKillMessage> _active;                // objects currently in the scene
	List<CKillMessage> _available;             // objects available to be pulled from the pool

    void Awake ()
    {
        // A second pool destroys itself so Inst always points to the first one.
        if (Inst != null && Inst != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Inst = this;
        }

        _objects = new List<CKillMessage>();
        _active = new List<CKillMessage>();
        _available = new List<CKillMessage>();
    }

    void Start ()
    {
		Preload(_preloadAmount);
	}

    public void APIUpdate ()
    {
		for (int i = _active.Count - 1; i >= 0; i--)		// iterate backwards because of array resizing
        {
			CKillMessage message = _active[i];
		    message.APIUpdate();
		    if (message.IsDead())
		    {
		        // Dead messages are moved back to the available list but stay active in the scene;
		        // Get activates them again.
		        Deactivate(i);
		    }
		}
	}

    void Preload (int aAmount) {
		for (int i = 0; i < aAmount; i++)
        {
			CKillMessage message = Instantiate(_killMessagePref).GetComponent<CKillMessage>();    // create new object and add it to the pool
			_objects.Add(message);
			_available.Add(message);
			message.gameObject.SetActive(false);
		}
	}
	
	void Deactivate(int aIndex)
    {
		_available.Add(_active[aIndex]);
		_active.RemoveAt(aIndex);
	}

	public CKillMessage Get()	// returns an object to work with
    {
		if (_available.Count == 0)		// add some available objects if there are none
        {
            // When empty, the pool grows by the increment rather than failing; the increment must
            // be at least 1 or the read below throws.
            Preload(_increment);
		}
		
        CKillMessage message = _available[0];									// pull the first available object
		_available.RemoveAt(0);									// remove it from the available pool
		_active.Add(message);											// add to the active list
		message.gameObject.SetActive(true);
	    // Clears the dead flag left from the previous use so the message is not returned to the
	    // pool on the next update.
	    message.SetDead(false);
        message.PutOnTop();
		return message;												// send the object back to the function that called this function
	}

    /// <summary>
    /// Hides and returns every active message at once, whatever its state.
    /// </summary>
    public void Clean()
    {
        for (int i = _active.Count - 1; i >= 0; i--)                 // iterate backwards because of array resizing
        {
            CKillMessage message = _active[i];
            message.Hide();
            Deactivate(i);
        }
    }
}
