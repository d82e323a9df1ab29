/*
 * Places active child RectTransforms one after another in a row or column anchored to a chosen
 * corner, edge or centre, then resizes itself to fit them. Fix gives every active child the same
 * anchors and pivot, steps a start point by each child's size plus spacing, and records each
 * child's size and position. Update runs Fix again when the child count changes or when an active
 * child's position or size differs from what was recorded, so layout edits made elsewhere are
 * overwritten on the next frame. Several alignments also overwrite the _horizontal setting.
 */
using UnityEngine;

public class CInLineLayout : MonoBehaviour
{
    [SerializeField]
    private RectOffset _padding;
    [SerializeField]
    private TextAnchor _alignment;
    [SerializeField]
    private bool _horizontal;
    [SerializeField]
    private float _spacing;
    [SerializeField]
    private bool _forceExpandWidth = true;
    [SerializeField]
    private bool _forceExpandHeight = true;
    private int _childCount;
    /// <summary>
    /// Snapshot from the last Fix, indexed by child index and compared against in Update.
    /// </summary>
    private Vector2[] _sizes;
    private Vector2[] _positions;
    private RectTransform _transformCache;
    private RectTransform _transform
    {
        get
        {
            if(_transformCache == null)
            {
                _transformCache = GetComponent<RectTransform>();
            }
            return _transformCache;
        }
    }

    public float spacing
    {
        get
        {
            return _spacing;
        }
    }

    public RectOffset padding
    {
        get
        {
            return _padding;
        }
    }

    void Awake()
    {
        _transformCache = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        // The count is taken before Fix so that Update does not refit straight away.
        _childCount = _transform.childCount;
        Fix();
    }

    void Update()
    {
        if(_transform.childCount != _childCount)
        {
            Fix();
            _childCount = _transform.childCount;
        }
        else
        {
            // The count is unchanged, so child indices still match the arrays Fix built; a child
            // that has become active differs from its recorded zero size, which triggers a refit.
            for (int i = 0; i < _transform.childCount; i++)
            {
                RectTransform child = _transform.GetChild(i) as RectTransform;
                if (child.gameObject.activeSelf)
                {
                    if (child.anchoredPosition != _positions[i] || child.sizeDelta != _sizes[i])
                    {
                        Fix();
                        return;
                    }
                }
            }
        }
    }

    public void Fix()
    {
        Vector2 anchorsMax = Vector2.zero;
        Vector2 anchorsMin = Vector2.zero;
        Vector2 pivot = Vector2.zero;
        // Unit step along the layout axis; its sign decides whether children go right or up, or
        // left or down.
        Vector2 direction = Vector2.one;
        Vector2 start = Vector2.zero;

        if (_horizontal)
        {
            direction = Vector2.right;
        }
        else
        {
            direction = Vector2.up;
        }

        if(_alignment == TextAnchor.UpperRight)
        {
            anchorsMax = Vector2.one;
            anchorsMin = Vector2.one;
            pivot = Vector2.one;
            direction *= -1;
            // Anchored at the top-right corner, going left or down, inset by the right and top
            // padding.
            start = -Vector2.right * _padding.right - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerRight)
        {
            anchorsMax = Vector2.right;
            anchorsMin = Vector2.right;
            pivot = Vector2.right;

            // Only a row is flipped here; a column grows upward from the bottom-right.
            if (_horizontal)
            {
                direction *= -1;
            }

            start = -Vector2.right * _padding.right + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleRight)
        {
            // Forces a row that grows leftward from the middle of the right edge.
            _horizontal = true;
            direction = -Vector2.right;
            anchorsMax = Vector2.up * 0.5f + Vector2.right;
            anchorsMin = Vector2.up * 0.5f + Vector2.right;
            pivot = Vector2.up * 0.5f + Vector2.right;
            start = -Vector2.right * _padding.right;
        }
        else if (_alignment == TextAnchor.UpperLeft)
        {
            anchorsMax = Vector2.up;
            anchorsMin = Vector2.up;
            pivot = Vector2.up;
            if (!_horizontal)
            {
                // A column is flipped here so that it grows downward from the top-left.
                direction *= -1;
            }
            start = Vector2.right * _padding.left - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerLeft)
        {
            // Keeps the zero anchors and pivot, growing right or up from the bottom-left corner.
            start = Vector2.right * _padding.left + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleLeft)
        {
            _horizontal = true;
            direction = Vector2.right;
            anchorsMax = Vector2.up * 0.5f;
            anchorsMin = Vector2.up * 0.5f;
            pivot = Vector2.up * 0.5f;
            start = Vector2.right * _padding.left;
        }
        else if (_alignment == TextAnchor.UpperCenter)
        {
            _horizontal = false;
            direction = -Vector2.up;
            anchorsMax = Vector2.right * 0.5f + Vector2.up;
            anchorsMin = Vector2.right * 0.5f + Vector2.up;
            pivot = Vector2.right * 0.5f + Vector2.up;
            start = -Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerCenter)
        {
            _horizontal = false;
            direction = Vector2.up;
            anchorsMax = Vector2.right * 0.5f;
            anchorsMin = Vector2.right * 0.5f;
            pivot = Vector2.right * 0.5f;
            start = Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleCenter)
        {
            // Anchored like MiddleRight, but with a centred pivot, so each child's position is its
            // centre and the stepping below uses half sizes.
            _horizontal = true;
            direction = -Vector2.right;
            anchorsMax = Vector2.up * 0.5f + Vector2.right;
            anchorsMin = Vector2.up * 0.5f + Vector2.right;
            pivot = Vector2.one * 0.5f;
            start = -Vector2.right * _padding.right;
        }

        _sizes = new Vector2[_transform.childCount];
        _positions = new Vector2[_transform.childCount];
        int activeCount = 0;

        for (int i = 0; i < _transform.childCount; i++)
        {
            RectTransform child = _transform.GetChild(i) as RectTransform;
            if (child.gameObject.activeSelf)
            {
                activeCount++;
                child.anchorMax = anchorsMax;
                child.anchorMin = anchorsMin;
                child.pivot = pivot;

                if(_alignment == TextAnchor.MiddleCenter)
                {
                    // Example with padding 0 and spacing 10: a child 40 wide is placed at -20 and
                    // start moves to -50; a following child 60 wide goes to -80, and start ends at
                    // -120.
                    start += Vector2.Scale(child.sizeDelta, direction * 0.5f);
                }

                child.anchoredPosition = start;

                if (_alignment == TextAnchor.MiddleCenter)
                {
                    start += Vector2.Scale(child.sizeDelta, direction * 0.5f) + direction * _spacing;
                }
                else
                {
                    // Steps from the child's own position by its full size plus spacing, e.g.
                    // width 40 at 10 with spacing 5 puts the next child at 55.
                    start = child.anchoredPosition + Vector2.Scale(child.sizeDelta, direction) + direction * _spacing;
                }
            }

            // An inactive child is recorded with no size, so only active children count toward the
            // fitted size below.
            _sizes[i] = child.gameObject.activeSelf ? child.sizeDelta : Vector2.zero;
            // Recorded for inactive children too, so every index is filled.
            _positions[i] = child.anchoredPosition;
        }

        Vector2 fittedSize = Vector2.zero;

        // Along the layout axis the sizes add up; across it the largest child wins.
        if (_horizontal)
        {
            for (int i = 0; i < _sizes.Length; i++ )
            {
                Vector2 size = _sizes[i];
                if(size.y > fittedSize.y)
                {
                    fittedSize.y = size.y;
                }
                fittedSize.x += size.x;
            }
            // Spacing is added between active neighbours only, e.g. 3 children of 50 with 10 spacing
            // give 170; with no active children it subtracts one spacing.
            fittedSize.x += _spacing * (activeCount - 1);
        }
        else
        {
            for (int i = 0; i < _sizes.Length; i++)
            {
                Vector2 size = _sizes[i];
                if (size.x > fittedSize.x)
                {
                    fittedSize.x = size.x;
                }
                fittedSize.y += size.y;
            }
            fittedSize.y += _spacing * (activeCount - 1);
        }

        if (!_forceExpandHeight)
        {
            // With expansion off, this axis keeps the layout's own current size, e.g. a row with
            // _forceExpandHeight false only fits its width.
            fittedSize.y = _transform.sizeDelta.y;
        }
        if (!_forceExpandWidth)
        {
            fittedSize.x = _transform.sizeDelta.x;
        }

        _transform.sizeDelta = fittedSize;
    }
}
