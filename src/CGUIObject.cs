/*
 * A UI element base class that caches its RectTransform in Awake and, on each APIUpdate call,
 * moves itself by a stored velocity scaled by frame time. Enabling and showing both switch the
 * GameObject's active flag, and IsEnabled and IsVisible both read activeSelf. The sibling helpers
 * change the element's order under its parent, which sets draw order. Position can be set in world
 * space or anchored space. Awake must run before any member that uses the cached transform.
 */
using UnityEngine;

public class CGUIObject : MonoBehaviour {
    protected RectTransform _transform;
    /// <summary>
    /// Velocity in world units per second. It starts at zero, so APIUpdate leaves the object where
    /// it is until a SetVel call.
    /// </summary>
    Vector3 _vel = Vector3.zero;

    public CGUIObject() { }

    public virtual void Awake () {
        _transform = GetComponent<RectTransform>();
    }
        
    public virtual void APIInit() {}
    public virtual void APIUpdate() { Translate(); }

    protected virtual void Translate() {
        // Adds velocity times frame time. For example, a velocity of (100, 0, 0) at 0.02 s per
        // frame moves the object 2 units right per call.
        _transform.position += _vel * Time.deltaTime;
    }

    public virtual void Enable() { Show(); }
    public virtual void Show() {gameObject.SetActive(true);}
    public virtual void Disable() { Hide(); }
    public virtual void Hide() {gameObject.SetActive(false);}

    public virtual bool IsEnabled() {return IsVisible();}
    public virtual bool IsVisible() {return gameObject.activeSelf;}

    public void MoveToTop() { _transform.SetAsLastSibling(); }
    public void MoveToBottom() { _transform.SetAsFirstSibling(); }

    /// <summary>
    /// Raising the index by one places the element after the next sibling, so it draws above that
    /// sibling.
    /// </summary>
    public void MoveUp() { _transform.SetSiblingIndex(_transform.GetSiblingIndex() + 1); }
    public void MoveDown() { _transform.SetSiblingIndex(_transform.GetSiblingIndex() - 1); }

    public void PutOver(RectTransform aTransform) {
        _transform.SetParent(aTransform.parent);
        // After reparenting to the target's parent, the element takes the slot right after the
        // target, so it draws just above it.
        _transform.SetSiblingIndex(aTransform.GetSiblingIndex() + 1);
    }
    public void PutOver(CGUIObject aObject) { PutOver(aObject.GetTransform()); }

    public void PutUnder(RectTransform aTransform) {
        // Made the last sibling first, taking the target's index puts this just before it.
        _transform.SetParent(aTransform.parent);
        _transform.SetAsLastSibling();
        _transform.SetSiblingIndex(aTransform.GetSiblingIndex());
    }
    public void PutUnder(CGUIObject aObject) { PutUnder(aObject.GetTransform()); }

    public RectTransform GetTransform() { return _transform; }

    public virtual void SetParent(Transform aParent) {
        _transform.SetParent(aParent);
        // Keeps local x and y but zeroes local z after reparenting. For example, (5, 3, 12)
        // becomes (5, 3, 0).
        _transform.localPosition = Vector3.Scale(_transform.localPosition, new Vector3(1, 1, 0));
    }

    public Vector3 GetScale() { return _transform.localScale; }
    public void SetScale(Vector3 aScale) { _transform.localScale = aScale; }

    public void SetPos(Vector3 aPos) { _transform.position = aPos; }
    public void SetPos(float aX = 0, float aY = 0, float aZ  = 0) { _transform.position = new Vector3(aX, aY, aZ); }
    public Vector3 GetPos() { return _transform.position; }
    /// <summary>
    /// Adds only the x difference. For example, moving from x 4 to a target of 10 adds (6, 0, 0),
    /// so y and z stay as they were.
    /// </summary>
    public void SetPosX(float aX) { _transform.position = _transform.position + Vector3.right * (aX - _transform.position.x); }
    public float GetPosX() { return _transform.position.x; }
    public void SetPosY(float aY) { _transform.position = _transform.position + Vector3.up    * (aY - _transform.position.y); }
    public float GetPosY() { return _transform.position.y; }
    public void SetPosZ(float aZ) { _transform.position = _transform.position + Vector3.forward * (aZ - _transform.position.z); }
    public float GetPosZ() { return _transform.position.z; }

    public void SetVel(Vector3 aVel) { _vel = aVel; }
    public void SetVel(float aX, float aY, float aZ) { _vel = new Vector3(aX, aY, aZ); }
    /// <summary>
    /// Changing one component takes effect at the next Translate.
    /// </summary>
    public void SetVelX(float aX) { _vel.x = aX; } 
    public void SetVelY(float aY) { _vel.y = aY; }
    public void SetVelZ(float aZ) { _vel.z = aZ; }
    public virtual Vector3 GetVel() { return _vel; }
    public virtual float GetVelX() { return _vel.x; }
    public virtual float GetVelY() { return _vel.y; }
    public virtual float GetVelZ() { return _vel.z; }

    public void SetAnchoredPos(Vector2 aPos) { _transform.anchoredPosition = aPos; }
    public void SetAnchoredPos(float aX = 0, float aY = 0) { _transform.anchoredPosition = new Vector2(aX, aY); }
    public Vector2 GetAnchoredPos() { return _transform.anchoredPosition; }
    /// <summary>
    /// Uses the same difference approach in anchored space, so only the anchored x changes and y
    /// stays.
    /// </summary>
    public void SetAnchoredPosX(float aX) { _transform.anchoredPosition = _transform.anchoredPosition + Vector2.right * (aX - _transform.anchoredPosition.x); }
    public float GetAnchoredPosX() { return _transform.anchoredPosition.x; }
    public void SetAnchoredPosY(float aY) { _transform.anchoredPosition = _transform.anchoredPosition + Vector2.up * (aY - _transform.anchoredPosition.y); }
    public float GetAnchoredPosY() { return _transform.anchoredPosition.y; }
}
