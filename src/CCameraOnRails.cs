/*
 * Moves an object along a chain of linked nodes toward the point on the rails nearest a followed
 * position. Follow picks the nearer end of the current segment, then that node's nearer neighbour,
 * projects the followed position onto the segment between them as the target, and stores the pair
 * in chain order. APIUpdate snaps onto the target while it lies within the outer radius, otherwise
 * it switches to catching up and steers a velocity toward it until inside the inner radius. Awake
 * has to run before Follow, since it sets up the first segment.
 */
using UnityEngine;

public class CCameraOnRails : CGameObject 
{
    public CObjectNode _firstNode;
    CObjectNode _previousNode;
    CObjectNode _nextNode;

    Vector3 _target;

    public CObjectNode Next { get { return _nextNode; } }
    public CObjectNode Previous { get { return _previousNode; } }

    enum State { FOLLOWING, ARRIVING, CATCHING_UP };
    [SerializeField]
    State _state;

    public float _inRadious = 0.4f;
    public float _outRadious = 1.0f;
    float _closeRange, _longRange;
    public float _speed = 1;

    public override void Awake()
    {
        // Squared radii are compared against CMath.SquareDist results; the defaults give 0.16 and
        // 1.0.
        _closeRange = _inRadious * _inRadious;
        _longRange = _outRadious * _outRadious;

        if (_firstNode == null)
        { print("First node not defined."); }

        base.Awake();

        // The first segment runs from the first node to its next node; if there is no next node,
        // the previous node becomes the segment start so _nextNode is the first node.
        _previousNode = _firstNode;

        // Initialize first segment
        if (_previousNode.Next)
        { _nextNode = _previousNode.Next; }
        else if (_previousNode.Previous)// The list only has one end
        {
            _previousNode = _firstNode.Previous;
            _nextNode = _firstNode;
        }

    }

    public void Follow(Vector3 aPos)
    {
        CObjectNode first;
        CObjectNode second;
        // On equal distances the previous node is taken as the anchor.
        if(CMath.SquareDist(aPos, _previousNode.GetPos()) > CMath.SquareDist(aPos, _nextNode.GetPos()))
        { first = _nextNode; }
        else
        { first = _previousNode; }

        // A missing neighbour keeps an infinite distance so the other side wins; on a tie the
        // previous neighbour is used.
        float secondSegment1 = CMath.INFINITY;
        float secondSegment2 = CMath.INFINITY;
        if(first.Previous){ secondSegment1 = CMath.SquareDist(aPos, first.Previous.GetPos()); }
        if(first.Next){ secondSegment2 = CMath.SquareDist(aPos, first.Next.GetPos()); }
        if(secondSegment1 > secondSegment2)
        { second = first.Next; }
        else
        { second = first.Previous; }
        
        Vector3 newPos = CMath.ClosestFromPointToSegment(aPos, first.GetPos(), second.GetPos());

        _target = newPos;
        // Reorder the pair so _previousNode always precedes _nextNode along the chain, whichever
        // was nearer.
        if (first.Next == second)
        {
            _previousNode = first;
            _nextNode = second;
        }
        else
        {
            _previousNode = second;
            _nextNode = first;
        }
    }

    public void Follow(Transform aTransform)
    {
        Follow(aTransform.position);
    }

    void SetState(State aState)
    {
        _state = aState;

        switch (_state)
        {
            case State.FOLLOWING:
                {
                    // Following sets the position directly each update, so any leftover catch-up
                    // velocity is cleared.
                    SetVel(Vector3.zero);
                    break;
                }
            case State.ARRIVING:
                {
                    break;
                }
            case State.CATCHING_UP:
                {

                    break;
                }
            default: { break; }
        }
    }

    public override void APIUpdate()
    {
        float dist = CMath.SquareDist(GetPos(), _target);

        switch (_state)
        {
            case State.FOLLOWING:
                {
                    // If the distance between target is greater than radious, catch up
                    if (dist > _longRange)
                    { SetState(State.CATCHING_UP); return; }
                    // Else set position
                    else
                    {
                        SetPos(_target);
                    }
                    break;
                }

            case State.CATCHING_UP:
                {
                    Vector3 vel = _target - GetPos();
                    vel.Normalize();
                    // Accelerate if outside range
                    if (dist > _longRange)
                    {
                        // Speed grows with the real distance over the outer radius: squared
                        // distance 4 with radius 1 gives sqrt(4/1) = 2 times _speed.
                        vel = vel * _speed * Mathf.Sqrt(dist / _longRange);
                    }
                    else
                    {
                        vel = vel * _speed;
                    }
                    SetVel(vel);
                    // If inside inradious and slow down
                    if(dist < _closeRange)
                    { SetState(State.FOLLOWING); return; }

                    break;
                }



            default: { break; }
        }

        base.APIUpdate();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 1, 0.1f);
        Gizmos.DrawWireSphere(transform.position, _inRadious);

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, _outRadious);
    }
}
