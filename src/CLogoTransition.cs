/*
 * Base logo step for CLogoScene: starting shows its object, ending hides it, and IsDone returns
 * true at once.
 */
using UnityEngine;

public class CLogoTransition : MonoBehaviour
{
    public virtual bool IsDone()
    {
        return true;
    }

    public virtual void StartTransition()
    {
        gameObject.SetActive(true);
    }

    public virtual void EndTransition()
    {
        gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
    }
}
