/*
 * Shows a number in a centered Text counting down from _countdownFrom, and IsDone reports when the
 * count has run out. StartCountdown shows the text and its background, then enters ENTERING.
 * APIUpdate, called each frame, steps through ENTERING, WAITING and LEAVING on unscaled time. Each
 * finished LEAVING decrements the value and re-enters ENTERING. ENTERING switches to OFF and sets
 * the done flag once the value reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CCountdown : CGUIObject
{
	public enum Effect
	{
		ZOOM,
		SLIDE_FROM_RIGHT,
		SLIDE_FROM_LEFT
	}

	private enum State
	{
		OFF,
		ENTERING,
		WAITING,
		LEAVING
	}

	[SerializeField]
	private float _transitionTime = 0.5f;

	[SerializeField]
	private float _waitTime = 0.1f;

	[SerializeField]
	private AnimationCurve _effectCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	[SerializeField]
	private CCountdown.Effect _effect;

	[SerializeField]
	private int _countdownFrom = 3;

	[SerializeField]
	private Vector3 _zoom;

	[SerializeField]
	private GameObject _background;

	private Text _text;

	private Vector3 _originalPosition;

	private Vector3 _outPoint;

	private int _value;

	private bool _done;

	[SerializeField]
	[ReadOnly]
	private CCountdown.State _state;

	private float _stateTime;

	public override void Awake()
	{
		base.Awake();
		this._text = base.GetComponent<Text>();
		// Centered anchors make anchoredPosition relative to the parent's middle, which the slide
		// offsets in SetState rely on. The starting position becomes the resting point.
		this._transform.anchorMin = Vector2.one * 0.5f;
		this._transform.anchorMax = Vector2.one * 0.5f;
		this._originalPosition = this._transform.anchoredPosition;
	}

	private void SetState(CCountdown.State aState)
	{
		this._state = aState;
		this._stateTime = 0f;
		if (this._state == CCountdown.State.ENTERING)
		{
			// With _countdownFrom 3 the texts shown are 3, 2 and 1. The fourth entry finds 0,
			// shows nothing, and the recursive call switches to OFF.
			if (this._value == 0)
			{
				this._done = true;
				this.SetState(CCountdown.State.OFF);
				return;
			}
			this._text.text = this._value.ToString();
			// ZOOM skips the slide-in and goes straight to WAITING.
			if (this._effect == CCountdown.Effect.ZOOM)
			{
				this.SetState(CCountdown.State.WAITING);
				return;
			}
			if (this._effect == CCountdown.Effect.SLIDE_FROM_RIGHT)
			{
				// The off-screen start lies half the screen width plus the text width right of
				// center. For example, a 1920-pixel screen and a width of 200 give x = 1160, at
				// the resting height.
				this._outPoint = Vector3.right * ((float)Screen.width * 0.5f + this._transform.sizeDelta.x) + Vector3.up * this._originalPosition.y;
				this._transform.anchoredPosition = Vector2.up * this._originalPosition.y + Vector2.right * this._outPoint.x;
			}
		}
		else if (this._state == CCountdown.State.LEAVING && this._effect == CCountdown.Effect.SLIDE_FROM_RIGHT)
		{
			// The exit point mirrors the entry point on the left, so each number slides in from
			// the right and out to the left.
			this._outPoint = -Vector3.right * ((float)Screen.width * 0.5f + this._transform.sizeDelta.x) + Vector3.up * this._originalPosition.y;
		}
	}

	public override void APIUpdate()
	{
		base.APIUpdate();
		if (this._state == CCountdown.State.ENTERING)
		{
			if (this._effect == CCountdown.Effect.SLIDE_FROM_RIGHT)
			{
				if (this._stateTime >= this._transitionTime)
				{
					this._transform.anchoredPosition = Vector2.up * this._originalPosition.y + Vector2.right * this._originalPosition.x;
					this.SetState(CCountdown.State.WAITING);
					return;
				}
				// Eases from the off-screen point to the resting x through _effectCurve, by the
				// fraction of _transitionTime elapsed.
				this._transform.anchoredPosition = Vector2.up * this._originalPosition.y + Vector2.right * CMath.Lerp(this._outPoint.x, this._originalPosition.x, this._stateTime / this._transitionTime, this._effectCurve);
			}
		}
		else if (this._state == CCountdown.State.WAITING)
		{
			if (this._effect == CCountdown.Effect.SLIDE_FROM_RIGHT && this._stateTime >= this._waitTime)
			{
				this.SetState(CCountdown.State.LEAVING);
				return;
			}
		}
		else if (this._state == CCountdown.State.LEAVING && this._effect == CCountdown.Effect.SLIDE_FROM_RIGHT)
		{
			if (this._stateTime >= this._transitionTime)
			{
				this._transform.anchoredPosition = Vector2.up * this._originalPosition.y + Vector2.right * this._outPoint.x;
				this._value--;
				this.SetState(CCountdown.State.ENTERING);
				return;
			}
			// Passing 1 minus the progress runs the same curve backwards, moving from the resting
			// x toward the left exit point.
			this._transform.anchoredPosition = Vector2.up * this._originalPosition.y + Vector2.right * CMath.Lerp(this._outPoint.x, this._originalPosition.x, 1f - this._stateTime / this._transitionTime, this._effectCurve);
		}
		// Unscaled time keeps the countdown running while the time scale is zero.
		this._stateTime += Time.unscaledDeltaTime;
	}

	public override void Show()
	{
		base.Show();
		this._background.SetActive(true);
	}

	public override void Hide()
	{
		base.Hide();
		this._background.SetActive(false);
	}

	public void StartCountdown()
	{
		this._done = false;
		this._value = this._countdownFrom;
		this.Show();
		this.SetState(CCountdown.State.ENTERING);
	}

	/// <summary>
	/// Leaves the done flag as it was; only StartCountdown clears it.
	/// </summary>
	public void StopCountdown()
	{
		this.Hide();
		this.SetState(CCountdown.State.OFF);
	}

	public void SetEffect(CCountdown.Effect aEffect)
	{
		this._effect = aEffect;
	}

	public bool IsDone()
	{
		return this._done;
	}
}
