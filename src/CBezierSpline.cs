using UnityEngine;

/// <summary>
/// Chain of cubic Bezier curves sharing end points: points holds 3 × curves + 1 local control
/// points, and t from 0 to 1 runs over the whole chain, each curve taking an equal share.
/// </summary>
public class CBezierSpline : MonoBehaviour
{
    public Vector3[] points;

    public int CurveCount
    {
        get { return (points.Length - 1) / 3; }
    }

    public Vector3 GetPoint(float t)
    {
        int i = CurveIndex(ref t);
        return transform.TransformPoint(CBezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i = CurveIndex(ref t);
        // As in CBezierCurve, subtracting the origin keeps rotation and scale without translation.
        return transform.TransformPoint(CBezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Index of the first control point of the curve that t falls on, and t made local to that
    /// curve; t is clamped to 0–1, so 1 and above give the end of the last curve.
    /// </summary>
    int CurveIndex(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * CurveCount;
        int i = (int)t;
        t -= i;
        return i * 3;
    }
}
