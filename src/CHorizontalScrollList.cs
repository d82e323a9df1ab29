/*
 * A carousel that lays its items side by side in a GridLayoutGroup inside _scrollRect and slides
 * that strip so the chosen item comes to the centre. Left and right events step value, which wraps
 * at both ends, raises _onValueChange when it actually changes, and starts a timed move. APIUpdate
 * then interpolates the strip's position over _transitionTime using CTimeKeeper.RealDeltaTime.
 * Awake finds or adds the layout group, and Start centres the anchors and loads the serialized
 * content. GoToItem ignores indices at or above _length, which stays 0 until SetContent has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime;
using UnityEngine.Events;

public class CHorizontalScrollList : CSelectableObject {

    private enum State
    {
        IDLE,
        MOVING
    }

    [SerializeField]
    private RectTransform _scrollRect;
    [SerializeField]
    private float _transitionTime;
    [SerializeField]
    private RectTransform[] _content;
    [SerializeField]
    private UnityEvent _onValueChange;

    private State _state;
    private float _stateTime;
    private GridLayoutGroup _layoutGroup;
    private float _itemWidth;
    private float _target;
    private float _origin;
    private int _value;
    public int value
    {
        get
        {
            return _value;
        }
        set
        {
            int newValue = value;
            // Wraps at both ends: with 4 items, 4 becomes 0 and -1 becomes 3.
            if (newValue >= _length)
            {
                newValue = 0;
            }
            else if(newValue < 0)
            {
                newValue = _length - 1;
            }
            bool changed = newValue != _value;
            _value = newValue;
            if(changed)
            {
                _onValueChange.Invoke();
            }

            // Runs even when the value is unchanged, which restarts the move from the current
            // position.
            GoToItem(_value);
        }
    }

    private int _length;

    private CSelectableObject.OnAction _onChange = CSelectableObject.EmptyOnAction;

    protected override void Awake()
    {
        base.Awake();
        GetLayout();
    }

    protected override void Start()
    {
        base.Start();

        _lockLeft = true;
        _lockRight = true;

        // Centres the horizontal anchors while keeping the vertical ones, so anchoredPosition.x is
        // measured from the parent's horizontal centre.
        _scrollRect.anchorMin = Vector2.right * 0.5f + Vector2.up * _scrollRect.anchorMin.y;
        _scrollRect.anchorMax = Vector2.right * 0.5f + Vector2.up * _scrollRect.anchorMax.y;
        if(_content != null && _content.Length > 0)
        {
            SetContent(_content);
        }
    }

    private void GetLayout()
    {
        _layoutGroup = _scrollRect.GetComponent<GridLayoutGroup>();
        if(_layoutGroup == null)
        {
            _layoutGroup = _scrollRect.gameObject.AddComponent<GridLayoutGroup>();
        }
    }

	public void SetContent(RectTransform[] aContent) {

        if (aContent.Length > 0)
        {
            // Each cell takes the strip's current size, and the strip then becomes (itemWidth +
            // spacing) × count wide, e.g. 200, 10 and 3 items give 630.
            _itemWidth = _scrollRect.rect.width;
            _layoutGroup.cellSize = _scrollRect.rect.size;
            _scrollRect.sizeDelta = (Vector2.right * (_itemWidth + _layoutGroup.spacing.x) * aContent.Length) + Vector2.up * _scrollRect.sizeDelta.y;
            foreach (RectTransform item in aContent)
            {
                item.SetParent(_scrollRect);
                // Zeroes local z so the reparented items lie in the UI plane.
                item.localPosition = Vector3.Scale(item.localPosition, new Vector3(1, 1, 0));
                item.localScale = Vector3.one;
            }
            MoveToPos(GetItemPos(0));
            // An empty array is ignored, leaving the previous content and length in place.
            _length = aContent.Length;
        }
	}

    public float GetItemPos(int aItem)
    {
        // Centre of item aItem measured from the strip's left edge, e.g. padding 0, width 200,
        // spacing 10 puts item 1 at 315.
        return _layoutGroup.padding.left + (_itemWidth + _layoutGroup.spacing.x) * (aItem + 0.5f);
    }

    public void MoveToPos(float aPos)
    {
        // Offsets the strip by half its width minus aPos, e.g. a 630 wide strip with aPos 315 gets
        // x = 0.
        _scrollRect.anchoredPosition = Vector2.right * (_scrollRect.sizeDelta.x * 0.5f - aPos);
    }

    public float GetPos()
    {
        // Inverse of MoveToPos: recovers the position currently shown.
        return _scrollRect.sizeDelta.x * 0.5f - _scrollRect.anchoredPosition.x;
    }
	
	public void GoToItem(int aItem){
        if(aItem < _length)
        {
            _target = GetItemPos(aItem);
            // The origin is read from where the strip is now, so a new move that starts mid-slide
            // continues smoothly.
            _origin = GetPos();
            SetState(State.MOVING);
        }
    }

    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0;

        switch (_state)
        {
            case State.IDLE:
                break;
            case State.MOVING:
                break;
            default:
                break;
        }
    }

	public override void APIUpdate () {
        base.APIUpdate();
        switch (_state)
        {
            case State.IDLE:
                break;
            case State.MOVING:
                if (_stateTime < _transitionTime)
                {
                    // Progress is _stateTime / _transitionTime, e.g. 0.3 s into 0.5 s gives 60 %
                    // of the way.
                    MoveToPos(Mathf.Lerp(_origin, _target, _stateTime / _transitionTime));
                }
                else
                {
                    // Snaps exactly to the target and returns before time is added; a transition
                    // time of 0 snaps on the first update.
                    MoveToPos(_target);
                    SetState(State.IDLE);
					return;
                }
                break;
            default:
                break;
        }
        // Time is advanced after positioning, so the first moving frame is drawn at the origin.
        _stateTime += CTimeKeeper.RealDeltaTime;
	}

    public override void OnRightEvent()
    {
        value++;
        base.OnRightEvent();
        // Called on every step even when the value did not change, e.g. with a single item.
        _onChange();
    }

    public override void OnLeftEvent()
    {
        value--;
        base.OnLeftEvent();
        _onChange();
    }

    public void SetOnChange(CSelectableObject.OnAction aCallback)
    {
        // Replaces the previous callback; only one is kept.
        _onChange = aCallback;
    }
}
