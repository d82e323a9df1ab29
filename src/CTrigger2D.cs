/*
 * Turns the attached Collider2D into a trigger on Awake and passes Unity's 2D trigger enter, stay
 * and exit messages to callbacks set by other code, one per event, each given the other collider.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CTrigger2D : MonoBehaviour
{
    #region MEMBERS
    public delegate void Callback(Collider2D aCol);

    Callback _enterCallback;
    Callback _exitCallback;
    Callback _stayCallback;
    #endregion //MEMBERS
    #region INIT
    private void Awake()
    {
        Collider2D coll = GetComponent<Collider2D>();

        // With isTrigger set, Unity sends trigger messages for this collider instead of collision
        // ones.
        coll.isTrigger = true;
    }
    #endregion //INIT
    #region GET_SET
    public void SetEnterCallback(Callback aCallback)
    {
        _enterCallback = aCallback;
    }
    public void SetStayCallback(Callback aCallback)
    {
        _stayCallback = aCallback;
    }
    public void SetExitCallback(Callback aCallback)
    {
        _exitCallback = aCallback;
    }
    #endregion //GET_SET
    #region MESSAGES
    void OnTriggerEnter2D(Collider2D aCol)
    {
        _enterCallback(aCol);
    }
    void OnTriggerStay2D(Collider2D aCol)
    {
        // Stay arrives on every physics step while the colliders overlap and is passed on only
        // when a callback is set.
        if (_stayCallback != null) _stayCallback(aCol);
    }
    void OnTriggerExit2D(Collider2D aCol)
    {
        _exitCallback(aCol);
    }
    #endregion //MESSAGES
}
