/*
 * Static math and random helpers for Unity vectors, angles, rounding, interpolation and weighted
 * picks. The methods are independent, except that the place-rounding helpers build on Power and
 * Round and the list pickers build on RandInt.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public static class CMath
{
    public static float INFINITY = Mathf.Infinity;

    public static string ZeroFill(this int aValue, int aPlaces)
    {
        // Pads with leading zeros only, and a value longer than aPlaces is kept whole: 7 with 3
        // places gives 007, and 12345 gives 12345.
        return aValue.ToString().PadLeft(aPlaces, '0');
    }

    public static Vector3 Reflect(Vector3 aIncidenceVector, Vector3 aPlaneNormal, float aBounceCoeficient = 1)
    {
        Vector3 bounceAngles = Vector3.Cross(aIncidenceVector, aPlaneNormal).normalized * aBounceCoeficient * (Vector3.Angle(aIncidenceVector, aPlaneNormal) - 90);
        Vector3 normal = aPlaneNormal.normalized;
        Vector3 dir = Quaternion.Euler(bounceAngles) * aIncidenceVector;
        Vector3 reflection = (-2 * Vector3.Dot(dir, normal)) * normal + dir;
        return reflection;
    }

    public static float ClampDeg(float aDeg)
    {
        // C# remainder keeps the dividend's sign, so -30 stays -30 and the next step lifts it to
        // 330; 720 gives 0.
        aDeg = aDeg % 360f;

        if (aDeg < 0) aDeg += 360f;

        return aDeg;
    }

    public static float ClampRad(float aRad)
    {
        aRad = aRad % (2* Mathf.PI);

        if (aRad < 0) aRad += 2 * Mathf.PI;

        return aRad;
    }

    public static int Sign(float aValue)
    {
        if (aValue > 0) return 1;
        if (aValue < 0) return -1;
        return 0;
    }

    // returns the distance from a point to the line of a ray
    public static float DistFromVector2Ray(Vector3 aVector, Ray aRay)
    {
        // Unity keeps Ray.direction at unit length, so the cross product's magnitude is the
        // point's perpendicular distance to the infinite line.
        return Vector3.Cross(aRay.direction, aVector - aRay.origin).magnitude;
    }

    /// <summary>
    /// Arguments interleave: x and y of the first point, x and y of the second, then z of each.
    /// </summary>
    public static float Dist(float aX, float aY, float aX2, float aY2, float aZ, float aZ2)
    {
        return Mathf.Sqrt((aX2 - aX) * (aX2 - aX) + (aY2 - aY) * (aY2 - aY) + (aZ2 - aZ) * (aZ2 - aZ));
    }

    public static float Dist(Vector3 aPos1, Vector3 aPos2)
    {
        return Mathf.Sqrt((aPos2.x - aPos1.x) * (aPos2.x - aPos1.x) + (aPos2.y - aPos1.y) * (aPos2.y - aPos1.y) + (aPos2.z - aPos1.z) * (aPos2.z - aPos1.z));
    }

    /// <summary>
    /// Skips the square root, for comparing distances cheaply.
    /// </summary>
    public static float SquareDist(Vector3 aPos1, Vector3 aPos2)
    {
        return (aPos2.x - aPos1.x) * (aPos2.x - aPos1.x) + (aPos2.y - aPos1.y) * (aPos2.y - aPos1.y) + (aPos2.z - aPos1.z) * (aPos2.z - aPos1.z);
    }

    public static Vector3 ClosestFromPointToSegment(Vector3 aPoint, Vector3 aBeginning, Vector3 aEnd)
    {
        Vector3 segment = aEnd - aBeginning;
        Vector3 toPoint = aPoint - aBeginning;

        // This is the dot product with the unscaled segment, and dividing by the squared length
        // later turns it into a 0 to 1 fraction. For 0,0,0 to 10,0,0 and point 4,3,0 it is 40 over
        // 100, giving 4,0,0.
        float projection = Vector3.Dot(toPoint, segment);

        // This also catches a zero-length segment, so no division by zero follows.
        if (projection <= 0f)
            return aBeginning;

        float segmentSquareLength = Vector3.Dot(segment, segment);

        if (segmentSquareLength <= projection)
            return aEnd;

        return aBeginning + (projection / segmentSquareLength) * segment;
    }

    public enum Dir
    {
        UP,
        RIGHT,
        DOWN,
        LEFT
    }

    /// <summary>
    /// Uses repeated multiplication for aPower of 0 or more: 10 and 3 gives 10, then 100, then
    /// 1000.
    /// </summary>
    public static float Power(float aVal, int aPower) {
        if (aPower == 0) return 1;

        float val = aVal;

        for (int i = 0; i < aPower - 1; i++)
        {
            val *= aVal;
        }

        return val;
    }

    /// <summary>
    /// Halves round up toward positive, so 2.5 gives 3 and -2.5 gives -2, unlike Mathf.Round, which
    /// rounds halves to even.
    /// </summary>
    public static float Round(float aVal)
    {
        float floor = Mathf.Floor(aVal);

        if (aVal - floor < 0.5f) return floor;

        return Mathf.Ceil(aVal);
    }

    public static float FloorPlaces(float aVal, int aPlaces) {
        // Scales, floors, then scales back: 3.14159 with 2 places takes the floor of 314.159,
        // giving 3.14.
        return Mathf.Floor(aVal * Power(10, aPlaces))/Power(10,aPlaces);
    }

    public static float CeilPlaces(float aVal, int aPlaces) {
        return Mathf.Ceil(aVal * Power(10, aPlaces)) / Power(10, aPlaces);
    }

    public static float RoundPlaces(float aVal, int aPlaces)
    {
        return Round(aVal * Power(10, aPlaces)) / Power(10, aPlaces);
    }

    public static float RoundAngle(float aVal, int aDegrees = 90)
    {
        // Uses Mathf.Round, so an exact half step goes to the even multiple: 45 with 90 gives 0,
        // while RoundAngles uses Round and gives 90.
        return Mathf.Round(aVal / aDegrees) * aDegrees;
    }

    public static Vector3 RoundAngles(Vector3 aVec, float aDegrees = 90)
    {
        Vector3 vec = Vector3.zero;

        vec.x = Round(aVec.x / aDegrees) * aDegrees;
        vec.y = Round(aVec.y / aDegrees) * aDegrees;
        vec.z = Round(aVec.z / aDegrees) * aDegrees;

        return vec;
    }

    public static bool PointInCube(Vector3 aPoint, Vector3 aCenter, Vector3 aSize) {
        // Bounds are strict, so a point lying on a face counts as outside.
        return (aPoint.x > aCenter.x - aSize.x * 0.5f && aPoint.x < aCenter.x + aSize.x * 0.5f &&
            aPoint.y > aCenter.y - aSize.y * 0.5f && aPoint.y < aCenter.y + aSize.y * 0.5f &&
            aPoint.z > aCenter.z - aSize.z * 0.5f && aPoint.z < aCenter.z + aSize.z * 0.5f);
    }

    public static int RandInt(int aMin, int aMax)
    {
        // Random.Range with ints excludes its upper bound, and the +1 makes aMax reachable.
        return UnityEngine.Random.Range(aMin, aMax + 1);
    }

    public static T RandInList<T>(T[] aList)
    {
        return aList[RandInt(0, aList.Length - 1)];
    }

    public static int WeightedRandom(List<float> aList) {
       float weights = 0;

        for (int i = 0; i < aList.Count; i++) {
            weights += aList[i];
        }

        // Picks a spot along the running total. Weights 1 and 3 with a roll of 0.5 give 2, which
        // first falls below the running total at 4, returning index 1.
        float selection = UnityEngine.Random.value * weights;

        float cur = 0;

        for (int i = 0; i < aList.Count; i++)
        {
            cur += aList[i];

            if(selection < cur) {
                //Index selection
                return i;
            }
        }

        // Reached with an empty list or all-zero weights, which log and return 0.
        Debug.Log("This shouldn't happen.");
        Debug.Log("Value: " + selection +" Cur: " + cur);

        return 0;
    }

    public static int WeightedRandom(float[] aList)
    {
        float weights = 0;

        for (int i = 0; i < aList.Length; i++)
        {
            weights += aList[i];
        }

        float selection = UnityEngine.Random.value * weights;

        float cur = 0;

        for (int i = 0; i < aList.Length; i++)
        {
            cur += aList[i];

            if (selection < cur)
            {
                //Index selection
                return i;
            }
        }

        Debug.Log("This shouldn't happen.");
        Debug.Log("Value: " + selection + " Cur: " + cur);

        return 0;
    }

    public static float Mean(params float[] aNumbers) {
        float sum = 0;

        for (int i = 0; i < aNumbers.Length; i++)
        {
            sum += aNumbers[i];
        }

        // An empty call divides 0 by 0 and gives NaN.
        return sum / aNumbers.Length;
    }

    public static bool LayerInMask(int aLayer, LayerMask aMask)
    {
        // Tests the layer's bit: layer 8 checks 1 << 8, value 256.
        return (aMask.value & (1 << aLayer)) != 0;
    }

    public static void Shuffle<T>(ref T[] aList)
    {
        for (int i = 0; i < aList.Length; i++)
        {
            // Each slot swaps with a random index anywhere in the array, which may be itself.
            int index = RandInt(0, aList.Length - 1);
            T value = aList[index];
            aList[index] = aList[i];
            aList[i] = value;
        }
    }

    public static float Lerp(float aFrom, float aTo, float aTime)
    {
        // aTime is not clamped, so values outside 0 to 1 extrapolate.
        return (1 - aTime) * aFrom + aTime * aTo;
    }

    public static float Lerp(float aFrom, float aTo, float aTime, AnimationCurve aCurve)
    {
        // The curve remaps aTime before the straight interpolation.
        return Lerp(aFrom, aTo, aCurve.Evaluate(aTime));
    }

    public static Vector2 Vector2Lerp(Vector2 aFrom, Vector2 aTo, float aTime)
    {
        return (1 - aTime) * aFrom + aTime * aTo;
    }

    public static Vector2 Vector2Lerp(Vector2 aFrom, Vector2 aTo, float aTime, AnimationCurve aCurve)
    {
        float curvedTime = aCurve.Evaluate(aTime);

        return Vector2Lerp(aFrom, aTo, curvedTime);
    }

    public static Vector3 Vector3Lerp(Vector3 aFrom, Vector3 aTo, float aTime)
    {
        return aTime * aTo + (1 - aTime) * aFrom;
    }

    public static Vector3 Vector3Lerp(Vector3 aFrom, Vector3 aTo, float aTime, AnimationCurve aCurve)
    {
        return Vector3Lerp(aFrom, aTo, aCurve.Evaluate(aTime));
    }

    public static float EasingQuartBell(float aStr, float aPeak, float aTime)
    {
        // aPeak must lie strictly between 0 and 1. Each side maps its span to 0 to 1 at the peak,
        // so aPeak 0.5 and aTime 0.75 feed 0.5.
        if (aTime <= aPeak)
        {
            return EaseInQuart(aStr, aTime / aPeak);
        }
        else
        {
            return EaseInQuart(aStr, (1 - aTime) / (1 - aPeak));
        }
    }

    public static float EaseInQuart(float aStr, float aTime)
    {
        // Gives aStr minus 1 at aTime 1 and 0 at aTime 0; aStr 3 at aTime 0.5 gives 2 times
        // 0.0625, so 0.125.
        return (aStr-1) * aTime * aTime * aTime * aTime;
    }
}
