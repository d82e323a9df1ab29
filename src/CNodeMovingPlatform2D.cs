/*
 * Moves a platform along a chain of CObjectNode positions, one node per request. GoToNext or
 * GoToPrevious picks a neighbour and enters MOVING, which interpolates in a straight line from the
 * current position to that node over distance divided by _velocity seconds. When that time runs
 * out the platform snaps to the node and goes IDLE with zero displacement. The state starts as
 * IDLE, the enum's default value.
 */
using UnityEngine;

public class CNodeMovingPlatform2D : CMovingPlatform2D
{
    public CObjectNode _firstNode;

    [SerializeField]
    float _velocity = 1;
    bool _smoothApproach;

    Vector3 _origin;
    protected CObjectNode _currentNode;
    float _travelTime;

    State _state;
    float _stateTime;

    public override void Awake()
    {
        base.Awake();

        _currentNode = _firstNode;
    }
    public override void APIInit()
    {
        // Placed on the first node before base.APIInit, so the stored previous position is that
        // node and the first displacement leaves out the jump there.
        SetPos(_firstNode.GetPos());

        base.APIInit();
    }

    // State
    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0;

        switch(_state)
        {
            case State.IDLE:
                SetDisplacement(Vector3.zero);

                SetPos(_currentNode.GetPos());
                break;
            case State.MOVING:
                _origin = GetPos();
                // For example, 3 units at a velocity of 1.5 take 2 seconds.
                _travelTime = (_currentNode.GetPos() - _origin).magnitude / _velocity;
                break;
        }
    }

    // UPDATE
    public override void APIUpdate()
    {
        switch(_state)
        {
            case State.IDLE:
                break;

            case State.MOVING:
                if(!_smoothApproach)
                {
                    // The timer starts at 0 and grows after the update, so the first moving frame
                    // stays at the origin.
                    if(_stateTime <= _travelTime)
                    {
                        SetPos(Vector3.Lerp(_origin, _currentNode.GetPos(), _stateTime / _travelTime));
                    }
                    else
                    {
                        SetState(State.IDLE);
                        // Returns before base.APIUpdate and the timer, so the displacement stays
                        // at the zero set in SetState.
                        return;
                    }
                }
                break;
        }

        base.APIUpdate();
        _stateTime += Time.deltaTime;
    }

    // Next / Previous
    public void GoToNext()
    {
        // At the end of the chain nothing happens and the state is unchanged.
        if(_currentNode.Next)
        {
            _currentNode = _currentNode.Next;
            SetState(State.MOVING);
        }
    }
    public void GoToPrevious()
    {
        if (_currentNode.Previous)
        {
            _currentNode = _currentNode.Previous;
            SetState(State.MOVING);
        }
    }

    // GET/SET
    public State GetState()
    {
        return _state;
    }
    public float GetStateTime()
    {
        return _stateTime;
    }

    // STATES
    public enum State
    {
        IDLE,
        MOVING,
    };
}
