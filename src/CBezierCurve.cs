/*
 * Stores four local-space control points and returns world-space points, velocities and unit
 * directions on the curve by evaluating the static Bezier functions and applying the object's
 * transform.
 */
using UnityEngine;

public class CBezierCurve : MonoBehaviour 
{
    public Vector3[] points;

    public void Reset()
    {
        points = new Vector3[]
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }

    public Vector3 GetPoint(float t)
    {
        return transform.TransformPoint(CBezier.GetPoint(points[0], points[1], points[2], points[3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        // Transforming the derivative as a point adds the object's position, so it is subtracted
        // back, leaving only rotation and scale applied.
        return transform.TransformPoint(CBezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }
}
