using UnityEngine;

/// <summary>
/// Maneja la aparición de ticks al azar.
/// </summary>
public class CRandomClamAnimation : MonoBehaviour
{
    /// <summary>
    /// Animador de la carcasa. Solo puede haber una.
    /// </summary>
    public Animator _shell;

    /// <summary>
    /// Animador de la apertura. Solo puede haber una.
    /// </summary>
    public Animator _slot;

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
        }
        else
        {
            // Each cycle the slot gets one of the numbered "Easter" triggers at random, and the
            // shell gets "Animate" in the same frame.
            _slot.SetTrigger("Easter" + CMath.RandInt(1, 9));
            _shell.SetTrigger("Animate");
            // The timer is reset after the triggers are set, so the next wait starts in this
            // frame.
            _timer = 0;
            _randomSpawnTime = Random.Range(_randomMin, _randomMax);
        }
    }
}
