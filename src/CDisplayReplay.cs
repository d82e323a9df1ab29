using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Se encarga de reproducir una secuencia de imágenes, de manera enteramente visual.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class CDisplayReplay : CGUIObject
{
    enum State
    {
        PAUSE,
        PLAY
    }

    /// <summary>
    /// Reproducción en cámara lenta al final.
    /// </summary>
    [SerializeField]
    private float _slomoFactor = 5.0f;

    // Variables.
    /// <summary>
    /// Secuencia de imágenes a reproducir.
    /// </summary>
    private Replay _replay;
    /// <summary>
    /// Imagen de la UI en la que se reproduce la secuencia.
    /// </summary>
    private RawImage _image;

    private float _period;
    private int _cursor;
    private bool _done;
    private int _loops;
    private int _maxLoops;
    private float _slomoTime;
    private float _peak;

    private float _frameLength;

    /// <summary>
    /// Estado en el que se encuentra.
    /// </summary>
    private State _state;
    private float _frameTime;

    /// <summary>
    /// Referencia de la imagen en la que se reproduce.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _image = GetComponent<RawImage>();
    }

    private void Update()
    {
        APIUpdate();
    }

    private void SetState(State aState)
    {
        _state = aState;

        if (_state == State.PAUSE)
        {
            
        }
        else if (_state == State.PLAY)
        {
            // _peak is the point of the replay, from 0 to 1, where the event happens; frames near
            // it last the longest.
            _slomoTime = CGlobalValues.ReplayTime - CGlobalValues.RecordTimeAfterEvent;
            _peak = _slomoTime / CGlobalValues.ReplayTime;
            _frameTime = 0.0f;
            _cursor = 0;
            _done = false;
            _loops = 0;
            _frameLength = GetFrameLength(_cursor);
        }
    }

    /// <summary>
    /// Avanza a la siguiente imagen un determinado tiempo.
    /// </summary>
    public override void APIUpdate()
    {
        if (_state == State.PAUSE)
        {
            
        } else if (_state == State.PLAY)
        {
            if (_replay == null)
            {
                _done = true;
                SetState(State.PAUSE);
                return;
            }

            if (_frameTime >= _frameLength)
            {
                _cursor++;
                // The next frame's length is worked out before _cursor wraps, so it is taken at the
                // wrapped position: on the wrap, the first frame's.
                _frameLength = GetFrameLength(_cursor % _replay.sequence.Length);
                if (_cursor >= _replay.sequence.Length)
                {
                    _cursor = 0;
                    _loops++;
                    // When _done is set, playback keeps looping until something calls Pause or
                    // Stop.
                    if (_loops >= _maxLoops)
                    {
                        _done = true;                        
                    }
                }
                _image.texture = _replay.sequence[_cursor];
                _frameTime = 0.0f;
            }

            // Playback uses unscaled time, so it still advances while the game is paused or
            // slowed.
            _frameTime += Time.unscaledDeltaTime;
        }

        base.APIUpdate();
    }

    private float GetFrameLength(int aFrame)
    {
        if (_replay == null)
        {
            return _period;
        }
        // The frame period is multiplied by 1 plus the bell curve times _slomoFactor. At the peak,
        // if the curve reaches 1, a frame at 30 fps lasts 0.033 × 6 ≈ 0.2 s.
        return _period * (1.0f + CMath.EasingQuartBell(4.0f, _peak, (float)aFrame / (float)_replay.sequence.Length) * _slomoFactor);
    }

    /// <summary>
    /// Asigna la secuencia de imágenes que se va a reproducir.
    /// </summary>
    /// <param name="aReplay">Secuencia de imágenes a reproducir.</param>
    public void SetReplay(Replay aReplay)
    {
        _replay = aReplay;
    }


    /// <summary>
    /// Asigna los frames por segundo a la que se reproducen las imágenes.
    /// </summary>
    /// <param name="aFramerate">Frames por segundo a la que se reproducen las imágenes.</param>
    public void SetFramerate(int aFramerate)
    {
        // aFramerate has to be positive; with zero, _period is infinite.
        _period = 1.0f / aFramerate;
    }

    /// <summary>
    /// Comienza la reproducción desde el primer frame.
    /// </summary>
    public void Play()
    {
        SetState(State.PLAY);
    }
    public void Play(Replay aReplay, int aFramerate, int aLoops = 1)
    {
        SetReplay(aReplay);
        SetFramerate(aFramerate);
        _maxLoops = aLoops;
        Play();
    }

    /// <summary>
    /// Pausa la reproducción.
    /// </summary>
    public void Pause()
    {
        SetState(State.PAUSE);
    }

    /// <summary>
    /// Detiene la reproducción y el ciclo vuelve a empezar por el primer frame.
    /// </summary>
    public void Stop()
    {
        _cursor = 0;
        if (_replay != null)
        {
            _image.texture = _replay.sequence[_cursor];
        }
        Pause();
    }

    public bool IsDone()
    {
        return _done;
    }
}
