/*
 * After a random wait between _randomMin and _randomMax seconds, fires "Animate" on one randomly
 * chosen animator, then resets the timer and draws a new wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRandomAnimator : MonoBehaviour
{
    public List<Animator> _animators;

    private float _timer;
    private float _randomSpawnTime;
    public float _randomMin;
    public float _randomMax;

    private void Start()
    {
        _timer = 0;
        _randomSpawnTime = Random.Range(_randomMin, _randomMax);
    }

    private void Update()
    {
        if (_timer < _randomSpawnTime)
        {
            _timer += Time.deltaTime;
        } else
        {
            _timer = 0;
            _randomSpawnTime = Random.Range(_randomMin, _randomMax);
            // The integer Range excludes its maximum, so the index runs from 0 to Count - 1.
            _animators[Random.Range(0, _animators.Count)].SetTrigger("Animate");
        }
    }
}
