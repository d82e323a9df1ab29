/*
 * Sets one Animator parameter at random intervals. In WAITING it picks a period between _timeFrom
 * and _timeTo and counts unscaled time. When the period is reached, SETTING writes the configured
 * value for _type. On the next frame it returns to WAITING with a new period.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class CPeriodicAnimSetting : MonoBehaviour
{
	private enum State
	{
		WAITING,
		SETTING
	}

	[SerializeField]
	private string					_variable;
	[SerializeField]
	private AnimatorControllerParameterType _type;
	[SerializeField]
	private bool					_boolValue;
	[SerializeField]
	private int						_intValue;
	[SerializeField]
	private float					_floatValue;

	[SerializeField]
	private float					_timeFrom;
	[SerializeField]
	private float					_timeTo;

	private int						_animVar;
	private float					_period;

	private Animator				_animator;
	private State					_state;
	private float					_time;

	private void Awake()
	{
		// Hashed once so each set skips a string lookup; the Animator must be on this same object.
		_animVar = Animator.StringToHash(_variable);
		_animator = GetComponent<Animator>();
		SetState(State.WAITING);
	}

	private void SetState(State aState)
	{
		_time = 0;
		_state = aState;

		if(_state == State.WAITING)
		{
			_period = Random.Range(_timeFrom, _timeTo);
		}
		else if (_state == State.SETTING)
		{
			if(_type == AnimatorControllerParameterType.Trigger)
			{
				_animator.SetTrigger(_animVar);
			}
			else if(_type == AnimatorControllerParameterType.Int)
			{
				_animator.SetInteger(_animVar, _intValue);
			}
			else if(_type == AnimatorControllerParameterType.Float)
			{
				_animator.SetFloat(_animVar, _floatValue);
			}
			else if(_type == AnimatorControllerParameterType.Bool)
			{
				_animator.SetBool(_animVar, _boolValue);
			}
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if(_state == State.WAITING && _time >= _period)
		{
			SetState(State.SETTING);
		}
		else if (_state == State.SETTING)
		{
			SetState(State.WAITING);
		}
		else
		{
			// The timer only advances while waiting, and unscaled time keeps it running when
			// Time.timeScale is 0.
			_time += Time.unscaledDeltaTime;
		}
	}
}
