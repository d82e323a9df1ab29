/*
 * Wraps a Unity AudioSource as a pooled CGameObject that plays one clip and stops itself when a
 * non-looping clip runs out. Play and Stop both go through SetState. SetState activates or
 * deactivates the object and sets the dead flag that CAudioManager reads to recycle the source.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class CAudioSource : CGameObject
{
	private enum State
	{
		PLAY,
		STOP
	}

	private AudioSource		_source;
	private float			_length; //LENGHT IN SECONDS
	private float			_time;

	[ReadOnly]
	[SerializeField]
	private State			_state;

	public override void Awake()
	{
		base.Awake();

		_source = GetComponent<AudioSource>();
		if(_source == null)
		{
			_source = gameObject.AddComponent<AudioSource>();
		}
		_transform = transform;
		SetState(State.STOP);
		// A blend of 0.2 keeps the sound mostly 2D.
		_source.spatialBlend = 0.2f;
	}

	public override void APIInit()
	{
		base.APIInit();
	}

	private void SetState(State aState)
	{
		_state = aState;
		_time = 0;

		if(_state == State.PLAY)
		{
			gameObject.SetActive(true);
			SetDead(false);
			_source.Play();
			if(_source.clip != null)
			{
				// Length in real seconds at the current pitch: a 2 s clip at pitch 0.5 lasts 4 s.
				// The value is not updated by later pitch changes.
				_length = _source.clip.length / _source.pitch;
			}
		}
		else if (_state == State.STOP)
		{
			SetDead(true);
			gameObject.SetActive(false);
		}
	}

	public override void APIUpdate()
	{
		//IF TIME EXCEEDS LENGTH, STOPS
		if(_state == State.PLAY)
		{
			if(!_source.loop && _time > _length)
			{
				SetState(State.STOP);
				return;
			}
		}
		base.APIUpdate();

		// Unscaled time keeps this countdown in step with audio playback whatever Time.timeScale
		// is.
		_time += Time.unscaledDeltaTime;
	}

	public void SetGroup(AudioMixerGroup aGroup)
	{
		_source.outputAudioMixerGroup = aGroup;
	}

	public void Play(AudioClip aClip, bool aLoops = false)
	{
		_source.clip = aClip;
		_source.loop = aLoops;
		SetState(State.PLAY);
	}

	public void PlayClip()
	{
		SetState(State.PLAY);
	}

	public void Stop()
	{
		SetState(State.STOP);
	}

	public void SetVolume(float aVolume)
	{
		_source.volume = aVolume;
	}

	public void SetPitch(float aPitch, float aTime = 0)
	{
		_source.pitch = aPitch;
	}

	public void SetLoop(bool aLoop)
	{
		_source.loop = aLoop;
	}

	public float GetPitch()
	{
		return _source.pitch;
	}

	public AudioClip GetClip()
	{
		return _source.clip;
	}

}
