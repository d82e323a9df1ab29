/*
 * Each time the object is enabled, activates one random drop and moves it along its matching curve
 * for its duration. It also spins the drop around z at its rotation rate in degrees per second.
 * The four lists are read at the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRandomDrop : MonoBehaviour
{
    public List<Transform> _drops;
    public List<CBezierSpline> _curves;
    public List<float> _durations;
    public List<float> _rotations;

    private float _time;
    private bool _waiting;
    
    private void OnEnable()
    {
        StartCoroutine("DropRandomObject");
    }

    public IEnumerator DropRandomObject()
    {
        _time = 0;

        int randomObject = Random.Range(0, _drops.Count);
        Debug.Log("Random object: " + randomObject);
        _drops[randomObject].gameObject.SetActive(true);

        while (_time < _durations[randomObject])
        {
            // The fraction of the duration elapsed picks the curve point. With duration 2 and
            // _time 0.5, the point is 0.25 along the curve.
            float tTime = _time / _durations[randomObject];

            _drops[randomObject].position = _curves[randomObject].GetPoint(tTime);
            _drops[randomObject].Rotate(0.0f, 0.0f, _rotations[randomObject] * Time.deltaTime);
            _time += Time.deltaTime;

            yield return null;
        }
        yield return null;
    }
}
