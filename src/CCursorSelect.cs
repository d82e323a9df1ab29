/*
 * Moves a highlight frame onto a chosen RectTransform and keeps it there. Select either snaps the
 * frame onto the target or starts a timed transition. Update then interpolates from the values
 * recorded when the transition began, and once idle follows the target every frame. With
 * _sameParent the frame moves under the target's parent and copies its anchors and anchored
 * position, grown by _border. Otherwise it works in world position with bottom-left anchors and
 * the target's rect size. _normalizedTime exposes the progress to subclasses that draw their own
 * shape.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCursorSelect : CGUIObject
{
	protected enum State
	{
		IDLE,
		SELECTING
	}

	[SerializeField]
	private bool _onTop;

	[SerializeField]
	private float _border = 10f;

	[SerializeField]
	private bool _sameParent;

	[SerializeField]
	protected Color _color;

	[SerializeField]
	private float _transitionTime = 0.3f;

	private Vector2 _anchorMax;

	private Vector2 _anchorMin;

	private Vector2 _anchoredPosition;

	protected Vector2 _sizeDelta;

	private Vector3 _scale;

	private Vector2 _originAnchorMax;

	private Vector2 _originAnchorMin;

	private Vector2 _originAnchoredPosition;

	private Vector2 _originSizeDelta;

	private Vector3 _originScale;

	private RectTransform _target;

	protected Camera _camera;

	private float _zPos;

	private CCursorSelect.State _state;

	private float _stateTime;

	private Image[] _images;

	/// <summary>
	/// Transition progress from 0 to 1. It is set to 1 whenever the state becomes IDLE, so
	/// subclasses can treat 1 as settled.
	/// </summary>
	protected float _normalizedTime;

	public override void Awake()
	{
		base.Awake();
		this._transform = base.GetComponent<RectTransform>();
		this._images = base.GetComponentsInChildren<Image>();
		// Without a shared parent, zero anchors leave world position as the only placement the
		// frame follows.
		if (!this._sameParent)
		{
			this._transform.anchorMin = Vector2.zero;
			this._transform.anchorMax = Vector2.zero;
		}
		this._camera = Camera.main;
	}

	private void Start()
	{
		this._transform.localScale = Vector3.one;
	}

	protected virtual void SetState(CCursorSelect.State aState)
	{
		this._state = aState;
		this._stateTime = 0f;
		if (this._state == CCursorSelect.State.IDLE)
		{
			this._normalizedTime = 1f;
		}
		else if (this._state == CCursorSelect.State.SELECTING)
		{
			this._normalizedTime = 0f;
			// Recording the current transform makes a new transition start from wherever the frame
			// is, even partway through an earlier one.
			this._originAnchorMax = this._transform.anchorMax;
			this._originAnchorMin = this._transform.anchorMin;
			if (this._sameParent)
			{
				this._originAnchoredPosition = this._transform.anchoredPosition;
			}
			else
			{
				// The world position is stored in a Vector2, so z is dropped here and restored
				// from _zPos in Update.
				this._originAnchoredPosition = this._transform.position;
			}
			this._originSizeDelta = this._transform.sizeDelta;
			this._originScale = this._transform.localScale;
		}
	}

	public void Select(RectTransform aRect, bool aTransition = true, Camera aCamera = null)
	{
		this._target = aRect;
		// The target's depth keeps the frame at the same z while it moves in world space.
		this._zPos = aRect.position.z;
		if (aCamera != null)
		{
			this._camera = aCamera;
		}
		if (aTransition)
		{
			if (this._sameParent)
			{
				this._anchorMax = aRect.anchorMax;
				this._anchorMin = aRect.anchorMin;
				this._anchoredPosition = aRect.anchoredPosition;
				// The border is added on both sides: a 100 by 40 target with a border of 10 gives
				// a 120 by 60 frame.
				this._sizeDelta = aRect.sizeDelta + Vector2.one * this._border * 2f;
			}
			else
			{
				this._anchoredPosition = aRect.position;
				this._sizeDelta = aRect.rect.size;
			}
			this._scale = aRect.localScale;
			this.SetState(CCursorSelect.State.SELECTING);
		}
		else
		{
			if (this._sameParent)
			{
				this._transform.anchorMax = aRect.anchorMax;
				this._transform.anchorMin = aRect.anchorMin;
				this._transform.anchoredPosition = aRect.anchoredPosition;
				this._transform.sizeDelta = aRect.sizeDelta + Vector2.one * this._border * 2f;
			}
			else
			{
				this._transform.position = aRect.position;
				this._transform.sizeDelta = aRect.rect.size;
			}
			this._transform.localScale = aRect.localScale;
			this.SetState(CCursorSelect.State.IDLE);
		}
		if (this._sameParent)
		{
			Debug.Log("Set parent");
			this._transform.SetParent(aRect.parent);
			if (this._onTop)
			{
				this.MoveToTop();
			}
			else
			{
				this.MoveToBottom();
			}
		}
	}

	private void Update()
	{
		// Idle following reads _target each frame, so Select must have set it before this runs.
		// Only anchors and position are followed; size and scale keep what Select or the
		// transition gave them.
		if (this._state == CCursorSelect.State.IDLE)
		{
			if (this._sameParent)
			{
				if (this._transform.anchorMax != this._target.anchorMax)
				{
					this._transform.anchorMax = this._target.anchorMax;
				}
				if (this._transform.anchorMin != this._target.anchorMin)
				{
					this._transform.anchorMin = this._target.anchorMin;
				}
				if (this._transform.anchoredPosition != this._target.anchoredPosition)
				{
					this._transform.anchoredPosition = this._target.anchoredPosition;
				}
			}
			else if (this._transform.position != this._target.position)
			{
				this._transform.position = this._target.position;
			}
		}
		else if (this._state == CCursorSelect.State.SELECTING)
		{
			// With the default 0.3 s, the frame is halfway at 0.15 s. The first frame past 0.3 s
			// writes the exact end values and switches to IDLE.
			if (this._stateTime <= this._transitionTime)
			{
				this._normalizedTime = this._stateTime / this._transitionTime;
				if (this._sameParent)
				{
					this._transform.anchorMax = Vector2.Lerp(this._originAnchorMax, this._anchorMax, this._normalizedTime);
					this._transform.anchorMin = Vector2.Lerp(this._originAnchorMin, this._anchorMin, this._normalizedTime);
					this._transform.anchoredPosition = Vector2.Lerp(this._originAnchoredPosition, this._anchoredPosition, this._normalizedTime);
				}
				else
				{
					this._transform.position = Vector3.Lerp((Vector3)this._originAnchoredPosition + Vector3.forward * this._zPos, (Vector3)this._anchoredPosition + Vector3.forward * this._zPos, this._normalizedTime);
				}
				this._transform.sizeDelta = Vector2.Lerp(this._originSizeDelta, this._sizeDelta, this._normalizedTime);
				this._transform.localScale = Vector3.Lerp(this._originScale, this._scale, this._normalizedTime);
			}
			else
			{
				this._normalizedTime = 1f;
				if (this._sameParent)
				{
					this._transform.anchorMax = this._anchorMax;
					this._transform.anchorMin = this._anchorMin;
					this._transform.anchoredPosition = this._anchoredPosition;
				}
				else
				{
					this._transform.position = (Vector3)this._anchoredPosition + Vector3.forward * this._zPos;
				}
				this._transform.sizeDelta = this._sizeDelta;
				this._transform.localScale = this._scale;
				this.SetState(CCursorSelect.State.IDLE);
			}
		}
		this._stateTime += CTimeKeeper.RealDeltaTime;
	}

	/// <summary>
	/// Only the images found under the object in Awake are recolored. Subclasses that draw in OnGUI
	/// read _color directly.
	/// </summary>
	public void SetColor(Color aColor)
	{
		this._color = aColor;
		for (int i = 0; i < this._images.Length; i++)
		{
			this._images[i].color = aColor;
		}
	}

	public void SetCamera(Camera aCamera)
	{
		this._camera = aCamera;
	}
}
