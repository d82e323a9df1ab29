/*
 * A Unity UI Selectable base that caches its RectTransform in Awake and adds visibility toggles,
 * sibling-order moves and directional action callbacks. Enable, Disable and IsEnabled go through
 * Show, Hide and IsVisible, which act on the GameObject's own active flag, so subclasses can
 * override either layer. The reorder and positioning methods use the cached _transform and need
 * Awake to have run first. Each direction event calls a stored delegate that starts as a no-op.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CSelectableObject : Selectable
{
    public delegate void OnAction();

    protected RectTransform _transform;
    /// <summary>
    /// Lock flags are set only by subclasses; this class just reports them through the Locked
    /// accessors.
    /// </summary>
    protected Boolean _lockRight;
    protected Boolean _lockLeft;
    protected Boolean _lockUp;
    protected Boolean _lockDown;
    /// <summary>
    /// Starting every handler at the no-op lets the direction events call it without a null check;
    /// only right and left have setters here.
    /// </summary>
    private OnAction _onRight = EmptyOnAction;
    private OnAction _onLeft = EmptyOnAction;
    private OnAction _onUp = EmptyOnAction;
    private OnAction _onDown = EmptyOnAction;

    protected override void Awake()
    {
        base.Awake();

        _transform = GetComponent<RectTransform>();
    }

    public virtual void APIInit()
    {
    }

    public virtual void APIUpdate()
    {
    }

    public virtual void Enable()
    {
        Show();
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Disable()
    {
        Hide();
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual Boolean IsEnabled()
    {
        return IsVisible();
    }

    public virtual Boolean IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void MoveToTop()
    {
        _transform.SetAsLastSibling();
    }

    public void MoveToBottom()
    {
        _transform.SetAsFirstSibling();
    }

    public void MoveUp()
    {
        // A higher sibling index draws later, so in front: index 2 becomes 3.
        _transform.SetSiblingIndex(_transform.GetSiblingIndex() + 1);
    }

    public void MoveDown()
    {
        _transform.SetSiblingIndex(_transform.GetSiblingIndex() - 1);
    }

    public void PutOver(RectTransform aTransform)
    {
        _transform.SetParent(aTransform.parent);
        // After reparenting next to the target, index plus one draws this just above it: a target
        // at 1 puts this at 2.
        _transform.SetSiblingIndex(aTransform.GetSiblingIndex() + 1);
    }

    public void PutOver(CGUIObject aObject)
    {
        PutOver(aObject.GetTransform());
    }

    public void PutUnder(RectTransform aTransform)
    {
        // Made the last sibling first, taking the target's index puts this just before it.
        _transform.SetParent(aTransform.parent);
        _transform.SetAsLastSibling();
        _transform.SetSiblingIndex(aTransform.GetSiblingIndex());
    }

    public void PutUnder(CGUIObject aObject)
    {
        PutUnder(aObject.GetTransform());
    }

    public RectTransform GetTransform()
    {
        return _transform;
    }

    public void SetParent(Transform aParent)
    {
        _transform.SetParent(aParent);
    }

    public void SetPos(Vector3 aPos)
    {
        _transform.position = aPos;
    }

    protected static void EmptyOnAction()
    {
    }

    public void SetOnRight(OnAction aOnRight)
    {
        // Passing null here makes OnRightEvent throw, since it invokes the delegate directly.
        _onRight = aOnRight;
    }

    public void SetOnLeft(OnAction aOnLeft)
    {
        _onLeft = aOnLeft;
    }

    public virtual void OnRightEvent()
    {
        _onRight();
    }

    public virtual void OnLeftEvent()
    {
        _onLeft();
    }

    public virtual void OnUpEvent()
    {
        _onUp();
    }

    public virtual void OnDownEvent()
    {
        _onDown();
    }

    public Boolean LockedLeft()
    {
        return _lockLeft;
    }

    public Boolean LockedRight()
    {
        return _lockRight;
    }

    public Boolean LockedUp()
    {
        return _lockUp;
    }

    public Boolean LockedDown()
    {
        return _lockDown;
    }
}
