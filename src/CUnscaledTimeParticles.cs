/*
 * Keeps the ParticleSystem on the same object moving while Time.timeScale is below 0.01, stepping
 * it by unscaled frame time in Update; otherwise it plays normally.
 */
using UnityEngine;

public class CUnscaledTimeParticles : MonoBehaviour
{
    ParticleSystem _system;
    bool _playing;

    void Awake()
    {
        _system = GetComponent<ParticleSystem>();
    }

    void Start()
    {
        _playing = _system.playOnAwake;
    }

    public void Play() {
        if (Time.timeScale < 0.01f)
        {
            // With restart true the effect starts fresh, and Update then adds each frame without
            // restarting.
            _system.Simulate(Time.unscaledDeltaTime, true ,true);
            _playing = true;
        }
        else
        {
            _system.Play();
            _playing = true;
        }
    }

    void Update()
    {
        if (_playing) {
            if (Time.timeScale < 0.01f)
            {
                _system.Simulate(Time.unscaledDeltaTime, true, false);

            }
        }
    }
}
