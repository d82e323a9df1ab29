/*
 * Logo transition run as a five-state sequence: fade from black, wait, animate a shader cutoff
 * over a random transition texture with a random sound, wait, and fade back to black. Update
 * advances the states on unscaled time, so it does not depend on Time.timeScale. IsDone reports
 * true once the final fade finishes. StartTransition creates the one-pixel black texture and
 * enters the first state, and OnGUI draws that texture full-screen with an alpha that follows the
 * fades.
 */
using UnityEngine;

public class CSpriteTransitionLogo : CLogoTransition
{
	enum State
	{
		FadeIn,
		WaitIn,
		Transition,
		WaitOut,
		FadeOut
	}
    
    //Fields
    const string CUTOFF = "_Cutoff";
    const string TRANSITION_TEX = "_TransitionTex";
    
    [SerializeField]
    float _fadeTime = 0.0f;
    
    [SerializeField]
    float _idleTime = 0.0f;
    
    [SerializeField]
    float _transitionTime = 0.0f;
    
    [SerializeField]
    Texture2D[] _transitionTextures = null;

	[SerializeField]
	AnimationCurve _transitionCurve = AnimationCurve.Linear(0, 0, 1, 1);

	[SerializeField]
	Renderer _transitionObj = null;

	[SerializeField]
	AudioClip[] _audio = null;

	Material _material = null;
	State _state = State.FadeIn;
	float _time = 0.0f;
	bool _done = false;
	Texture2D _fadeTexture = null;
	float _fadeAlpha = 0.0f;
	AudioSource _source = null;

	void Awake()
	{
		_material = _transitionObj.material;
		_source = gameObject.AddComponent <AudioSource>();
		_source.playOnAwake = false;
	}

	public override void StartTransition()
	{
		base.StartTransition();
		_fadeTexture = new Texture2D(1, 1);
		_fadeTexture.SetPixel(0, 0, Color.black);
		_fadeTexture.Apply();

		SetState(State.FadeIn);
	}
	
	void SetState(State aState)
	{
        _state = aState;
		// Resetting the timer here lets each state measure its own duration.
		_time = 0;
		switch (_state)
		{
			case State.FadeIn:
				_done = false;
				_fadeAlpha = 1;
				_material.SetFloat(CUTOFF, 0);
				break;
			case State.Transition:
				if (_audio != null && _audio.Length > 0)
				{
					_source.clip = _audio[Random.Range(0, _audio.Length)];
					_source.Play();
				}
				// _transitionTextures needs at least one entry, and one is chosen at random for
				// each transition.
				_material.SetTexture (TRANSITION_TEX, _transitionTextures[Random.Range(0, _transitionTextures.Length)]);
				break;
			case State.WaitOut:
				break;
			case State.FadeOut:
				break;
		}
	}

	protected override void Update()
	{
		switch (_state)
		{
			case State.FadeIn:
				if (_time < _fadeTime)
				{
					// Alpha falls linearly from 1 to 0. For example, with a 2 s fade, at 0.5 s it
					// is 0.75.
					_fadeAlpha = 1.0f - (_time / _fadeTime);
				}
				else
				{
					_fadeAlpha = 0;
					SetState(State.WaitIn);
					// Returning skips the timer increment below, so the new state begins at
					// exactly zero.
					return;
				}
				break;
			case State.WaitIn:
				if (_time >= _idleTime)
				{
					SetState(State.Transition);
					return;
				}
				break;
			case State.Transition:
				if (_time < _transitionTime)
				{
					// The cutoff follows the curve over normalized time from 0 to 1.
					_material.SetFloat(CUTOFF, _transitionCurve.Evaluate(_time / _transitionTime));
				}
				else
				{
					_material.SetFloat(CUTOFF, 1);
					SetState(State.WaitOut);
					return;
				}
				break;
			case State.WaitOut:
				if (_time >= _idleTime)
				{
					SetState(State.FadeOut);
					return;
				}
				break;
			case State.FadeOut:
				if (_time < _fadeTime)
				{
					_fadeAlpha = _time / _fadeTime;
				}
				else
				{
					_fadeAlpha = 1;
					_done = true;
				}
				break;
		}
		_time += Time.unscaledDeltaTime;
	}

	public override bool IsDone()
	{
		return _done;
	}

	void OnGUI()
	{
		Color c = GUI.color;
		c.a = _fadeAlpha;
		GUI.color = c;
		GUI.depth = -1000;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeTexture);
	}
}
