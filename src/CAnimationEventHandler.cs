/*
 * Lets animation events reach other code, either as a message name sent to a target object or as
 * an index into a list of UnityEvents set in the inspector.
 */
using UnityEngine;

public class CAnimationEventHandler : MonoBehaviour
{
    #region MEMBERS
    [SerializeField]
    GameObject _target;

    [SerializeField]
    UnityEngine.Events.UnityEvent[] _events;
    #endregion //MEMBERS
    #region MISC
    public void SendMessageToTarget(string aMessage)
    {
        _target.SendMessage(aMessage, SendMessageOptions.DontRequireReceiver);
    }

    public void PlayEvent(int aEvent)
    {
        // Indices below zero or past the end of the list are ignored.
        if(aEvent >= 0 && aEvent < _events.Length)
        {
            _events[aEvent].Invoke();
        }
    }
    #endregion //MISC
}
