using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maneja la aparición de ticks al azar.
/// </summary>
public class CRandomAnimation : MonoBehaviour
{
    /// <summary>
    /// Lista de las sombras de cada uno que se van a desplazar.
    /// </summary>
    public List<Transform> _shadows;

    /// <summary>
    /// Lista de todas las curvas de Bezier de todos los que se van a desplazar.
    /// </summary>
    public List<CBezierSpline> _curves;

    /// <summary>
    /// Lista con la duración del desplazamiento de cada uno.
    /// </summary>
    public List<int> _durations;

    /// <summary>
    /// Son true si queremos que avance orientando hacia la dirección de la trayectoria.
    /// </summary>
    public List<bool> _inclines;

    /// <summary>
    /// Tiempo pasado.
    /// </summary>
    private float _time;

    /// <summary>
    /// Tiempo acumulado de espera.
    /// </summary>
    private float _timer;

    /// <summary>
    /// Tiempo de espera al azar.
    /// </summary>
    private float _randomSpawnTime;

    /// <summary>
    /// Fracción mínima del tiempo de espera.
    /// </summary>
    public float _randomMin;

    /// <summary>
    /// Fracción máxima del tiempo de espera.
    /// </summary>
    public float _randomMax;
    
    /// <summary>
    /// Esta a true mientras espera a desplazarse de nuevo.
    /// </summary>
    private bool _waiting;

    private void Start()
    {
        _timer = 0;
        _randomSpawnTime = Random.Range(_randomMin, _randomMax);
    }

    /// <summary>
    /// Este método mueve uno de los que tenemos siguiendo su trayectoria.
    /// </summary>
    /// <returns></returns>
    public IEnumerator MoveObject()
    {
        // _time is shared, so only one run can safely be active at a time; Update makes sure of
        // this with _waiting.
        _time = 0;

        // All four lists are indexed by the same random index, so they must have the same length
        // and order.
        int randomShadow = Random.Range(0, _shadows.Count);
        _shadows[randomShadow].gameObject.SetActive(true);

        while (_time < _durations[randomShadow])
        {
            float tTime = _time / _durations[randomShadow];

            _shadows[randomShadow].position = _curves[randomShadow].GetPoint(tTime);

            if (_inclines[randomShadow] == true)
            {
                Vector3 tDir = _curves[randomShadow].GetDirection(tTime);
                // The object is rotated to follow the curve's tangent, around the z axis.
                _shadows[randomShadow].rotation = Quaternion.Euler(Vector3.forward * Mathf.Atan2(tDir.y, tDir.x) * Mathf.Rad2Deg);
            }

            _time += Time.deltaTime;

            yield return null;
        }
        _shadows[randomShadow].gameObject.SetActive(false);
        // The wait is only scheduled again once the movement has ended, so waits and runs take
        // turns.
        _timer = 0;
        _randomSpawnTime = Random.Range(_randomMin, _randomMax);
        _waiting = false;
        yield return null;
    }

    private void Update()
    {
        if (_waiting == false)
        {
            if (_timer < _randomSpawnTime)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                _waiting = true;
                // Setting _waiting stops Update from starting a second run while this one is
                // playing.
                StartCoroutine("MoveObject");
            }
        }
    }
}
