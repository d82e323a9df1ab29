/*
 * Stage card for stage selection, with a name, an image, a lock overlay, a shaker and three
 * progress icons. Select and Deselect animate the panel between the size captured in APIInit and
 * that size times _selectedSize. APIUpdate steps that animation and also drives the shaker, so the
 * owner must call it every frame. In arcade mode SetChallenges shows all icons, greys out unearned
 * ones through a material value and adds a hint; otherwise it shows only the earned icons.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLio;

public class CStagePanel : CGUIObject
{
	private enum State
	{
		IDLE,
		CHANGING_SIZE,
	}
	
	private const string MAT_VALUE = "_EffectAmount";
	readonly int ANIM_UNLOCK = Animator.StringToHash("unlock");
	readonly int ANIM_LOCKED = Animator.StringToHash("closed");
	#region Members
	[SerializeField] RectTransform _panel = null;
	[SerializeField] CText _stageName = null;
	[SerializeField] Image _stageImage = null;
	[SerializeField] GameObject _lock = null;
	[SerializeField] CShaker2D _shaker = null;
	[SerializeField] CVibration _shakeData = null;
	[SerializeField] Image _clearedIcon = null;
	[SerializeField] Image _timeIcon = null;
	[SerializeField] Image _challengeIcon = null;
	[SerializeField] Text _challengeText = null;
	[SerializeField] float _selectedSize = 1.3f;
	[SerializeField] float _transitionTime = 0.1f;

	State _state;
	float _stateTime;
	Vector2 _originalSize;
	Vector2 _fromSize;
	Vector2 _toSize;
	Animator _lockAnimator;

	Material _clearedMat;
	Material _timeMat;
	Material _challengeMat;
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods

	public override void Awake()
	{
		base.Awake();
		_lockAnimator = _lock.GetComponent<Animator>();
		// Each icon gets its own copy of its material, so setting the effect value on one panel
		// leaves other panels using the same material unchanged.
		_clearedMat = new Material(_clearedIcon.material);
		_clearedIcon.material = _clearedMat;
		_timeMat = new Material(_timeIcon.material);
		_timeIcon.material = _timeMat;
		_challengeMat = new Material(_challengeIcon.material);
		_challengeIcon.material = _challengeMat;
	}

	public void SetChallenges(bool aCleared, bool aTime, bool aChallenge, float aTimeVal = 0, CProgress.Challenge aChallengeVal = CProgress.Challenge.DAMAGE)
	{
		if (CGlobalValues.ArcadeModeOn)
		{
			// The effect value is 0 for an earned goal and 1 for one not yet earned.
			_clearedMat.SetFloat(MAT_VALUE, aCleared?0f:1f);
			_timeMat.SetFloat(MAT_VALUE, aTime?0f:1f);
			_challengeMat.SetFloat(MAT_VALUE, aChallenge?0f:1f);
			// The hint names the first unmet goal in the order cleared, time, challenge. An
			// uncleared stage shows no hint, a cleared stage without the time goal shows the time
			// target, and a stage with both shows the challenge hint until that is met.
			if (aCleared)
			{
				if (aTime)
				{
					if (!aChallenge)
					{
						_challengeText.gameObject.SetActive(true);
						// Only NO_DEATHS has hint text; with any other challenge the label is shown
						// with whatever text it already had.
						if (aChallengeVal == CProgress.Challenge.NO_DEATHS)
						{
							_challengeText.text = CGameStrings.Inst.GetStages("CHALLENGE_NO_DIE");
						}
					}
					else
					{
						_challengeText.gameObject.SetActive(false);
					}
				}
				else
				{
					_challengeText.gameObject.SetActive(true);
					// "%T" in the localized string becomes the time as text; for example, 45.5
					// gives "45.5".
					_challengeText.text = CStringConstants.ReplaceGameString(CGameStrings.Inst.GetStages("BEAT_TIME"), "%T", aTimeVal.ToString());
				}
			}
			else
			{
				_challengeText.gameObject.SetActive(false);
			}
		}
		else
		{
			_clearedIcon.gameObject.SetActive(aCleared);
			_timeIcon.gameObject.SetActive(aTime);
			_challengeIcon.gameObject.SetActive(aChallenge);
			_challengeText.gameObject.SetActive(false);
		}
	}
	
	public void SetName(string aName)
	{
		_stageName.SetText(aName);
	}
	
	public void SetImage(Sprite aImage)
	{
		_stageImage.sprite = aImage;
	}

	public override void APIInit()
	{
		base.APIInit();
		// Select and Deselect size the panel relative to this captured size, so APIInit must run
		// before them.
		_originalSize = _panel.sizeDelta;
	}
	
	void SetState(State aState)
	{
		_state = aState;
		_stateTime = 0f;
		switch (_state)
		{
		case State.CHANGING_SIZE:
			{
				// Starting from the current size lets a selection change mid-transition continue
				// from where the panel is instead of jumping.
				_fromSize = _panel.sizeDelta;
			}break;
		}
	}

	public override void APIUpdate()
	{
		base.APIUpdate();
		_shaker.APIUpdate();
		switch(_state)
		{
		case State.IDLE:
			{
			}break;
		case State.CHANGING_SIZE:
			{
				// With a 0.1 s transition, at 0.05 s the panel is halfway between the two sizes;
				// once the time is reached it snaps to the target and goes idle.
				if (_stateTime < _transitionTime)
				{
					_panel.sizeDelta = Vector2.Lerp(_fromSize, _toSize, _stateTime / _transitionTime);
				}
				else
				{
					_panel.sizeDelta = _toSize;
					SetState(State.IDLE);
					// Returning skips the time increment, since SetState has just reset the time
					// to zero.
					return;
				}
			}break;
		}
		_stateTime += Time.deltaTime;
	}
	
	public void Select()
	{
		_toSize = _originalSize * _selectedSize;
		SetState(State.CHANGING_SIZE);
	}
	
	public void Deselect()
	{
		_toSize = _originalSize;
		SetState(State.CHANGING_SIZE);
	}
	
	public void Lock()
	{
		_lock.SetActive(true);
		// Lock shows the lock and plays its closed animation. Unlock only plays the unlock
		// animation and leaves the lock active until HideLock.
		_lockAnimator.Play(ANIM_LOCKED);
	}

	public void Unlock()
	{
		_lockAnimator.Play(ANIM_UNLOCK);
	}

	public void HideLock()
	{
		_lock.SetActive(false);
	}

	public void Shake()
	{
		_shaker.Shake(_shakeData);
	}
	#endregion
}
