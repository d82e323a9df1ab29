/*
 * Temporarily replaces the material of every child renderer with a flash material, then restores
 * the originals. APIInit caches each renderer and its first material and must run before Flash.
 * Update counts scaled time and returns to IDLE after _duration.
 */
using UnityEngine;

public class CFlashMaterial : MonoBehaviour
{
	private enum State
	{
		FLASHING,
		UNFLASHING,
		IDLE
	}

	[SerializeField]
	private Material		_material;
	[SerializeField]
	private float			_duration;

	private Renderer[]		_renderers;
	private Material[]		_originals;
	private float			_time;
	private State			_state;

	public void APIInit()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		_originals = new Material[_renderers.Length];
		for(int i = 0; i < _renderers.Length; i ++)
		{
			// Only the first material slot is saved and restored.
			_originals[i] = _renderers[i].materials[0];
		}
		SetState(State.IDLE);
	}

	private void SetState(State aState)
	{
		_state = aState;
		_time = 0f;

		if(_state == State.FLASHING)
		{
			for(int i = 0; i < _renderers.Length; i ++)
			{
				_renderers[i].material =_material;
			}
		}
		else if(_state == State.UNFLASHING)
		{

		}
		else if(_state == State.IDLE)
		{
			for(int i = 0; i < _renderers.Length; i ++)
			{
				_renderers[i].material = _originals[i];
			}
		}
	}

	private void Update()
	{
		if (_state == State.FLASHING)
		{
			if (_time >= _duration)
			{
				SetState(State.IDLE);
				return;
			}
		}

		_time += Time.deltaTime;
	}

	public void Flash()
	{
		// Flashing again restarts the timer, since SetState zeroes _time.
		SetState(State.FLASHING);
	}

	public void SetMaterial(Material aMaterial)
	{
		_material = aMaterial;
	}

	public void SetDuration(float aDuration)
	{
		_duration = aDuration;
	}


}
