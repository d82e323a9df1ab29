/*
 * Runs a node platform back and forth along its chain, waiting more than _waitTime seconds at each
 * node before it moves on. At an end it turns around: starting forward at A in a chain A, B, C, it
 * visits B, C, then B, A, then B again.
 */
using UnityEngine;



public class COscilatingPlatform : CNodeMovingPlatform2D
{
    [SerializeField]
    float _waitTime;

    bool _goingForward = true;
    
    public override void APIUpdate()
    {
        if(GetState() == State.IDLE && GetStateTime() > _waitTime)
        {
            if(_goingForward)
            {
                if(_currentNode.Next)
                {
                    GoToNext();
                }
                else
                {
                    GoToPrevious();
                    _goingForward = false;
                }
            }
            else
            {
                if (_currentNode.Previous)
                {
                    GoToPrevious();
                }
                else
                {
                    GoToNext();
                    _goingForward = true;
                }
            }
        }

        base.APIUpdate();
    }
}
