/*
 * Moves an object toward a point and feeds its speed into an Animator float parameter. MoveTo
 * stores the target and speed and enters MOVING. Each Update then slerps the position toward the
 * target. Once the object is within _threshold, SetState(IDLE) zeroes the parameter.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CAnimator : MonoBehaviour
{
	private enum State
	{
		IDLE,
		MOVING
	}

	public string	_speedVar = "Speed";
	public float	_threshold = 0.1f;

	private Animator	_animator;
	private Transform	_transform;
	private Vector3		_target;
	private float		_speed;
	private State		_state;

	// Use this for initialization
	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_transform = transform;
	}

	private void SetState(State aState)
	{
		_state = aState;
		if(_state == State.IDLE)
		{
			_animator.SetFloat(_speedVar, 0);
		}
		else if (_state == State.MOVING)
		{
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if(_state == State.IDLE)
		{

		}
		else if (_state == State.MOVING)
		{
			// _speed is the slerp fraction per frame. At 0.1 each frame covers a tenth of the
			// remaining offset, so motion slows near the target and depends on frame rate.
			_transform.position = Vector3.Slerp(_transform.position, _target, _speed);
			_animator.SetFloat(_speedVar, _speed);
			// Squared distance is compared with the squared threshold, so _threshold 0.1 stops the
			// move inside 0.01 squared units.
			if(CMath.SquareDist(_transform.position, _target) < _threshold*_threshold)
			{
				SetState(State.IDLE);
			}
		}
	}

	public void MoveTo(Vector3 aTarget, float aSpeed)
	{
		_target = aTarget;
		_speed = aSpeed;
		SetState(State.MOVING);
	}

	public void Aim(Vector3 aTarget)
	{
		_transform.LookAt(aTarget);
	}
}
