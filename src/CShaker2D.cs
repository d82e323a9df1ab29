/*
 * Shakes a transform around a stored origin with random offsets and rotation about z, either as a
 * fading shake or a constant one. APIInit must run after Awake to capture the origin, and
 * APIUpdate must be called each frame to advance the shake. A fading shake keeps its intensity for
 * the delay, then loses decay per second and puts the transform back at the origin when it reaches
 * zero. While shaking, any outside movement since the last update is added to the origin, so the
 * shake follows the object.
 */
using System;
using UnityEngine;
using GartaLio;

public class CShaker2D : MonoBehaviour
{
    #region MEMBERS
    /// <summary>
    /// When true, time comes from CTimeKeeper.RealDeltaTime and Vibrate still runs while
    /// CTimeKeeper.pause is set.
    /// </summary>
    public bool workOnPause;
    #endregion //MEMBERS
    Transform _transform;

    Quaternion _originRotation;
    Vector3 _originPosition;

    /// <summary>
    /// Position at the end of the previous update, compared with the current position to find
    /// outside movement.
    /// </summary>
    Vector3 _lastPos;

    enum State
    {
        STILL,
        SHAKING
    }
    State _state;

    public bool shakeX = true;
    public bool shakeY = true;
    public bool shakeRotation = true;

    // Constant shake
    bool _constantState;
    /// <summary>
    /// Used on every update while _constantState is set, in either state.
    /// </summary>
    float _constantIntensity;

    CVibration _vibration;

    /*============================================================================================
                                                INIT
    ============================================================================================*/
    #region INIT
    #region UNITY
    void Awake()
    {
        _transform = transform;

        _vibration = new CVibration();
    }
    #endregion //UNITY
    /*==========================================================================================*/
    #region METHODS
    public void APIInit()
    {
        _originRotation = _transform.rotation;
        _originPosition = _transform.position;

        SetState(State.STILL);
    }

    #endregion //METHODS
    #endregion //INIT
    /*============================================================================================
                                                UPDATE
    ============================================================================================*/
    #region UPDATE
    private void SetState(State aState)
    {
        _state = aState;
        switch(_state)
        {
            // STILL
            case State.STILL:
                _transform.rotation = _originRotation;
                _transform.position = _originPosition;
                _vibration.active = false;
                break;

            // SHAKING
            case State.SHAKING:
                _vibration.active = true;
                // The timer restarts so the delay counts from this call.
                _vibration.time = 0;
                break;
        }
    }
    //------------
    public void APIUpdate()
    {
        float dt;

        if (workOnPause)
        {
            dt = CTimeKeeper.RealDeltaTime;
        }
        else
        {
            dt = Time.deltaTime;
        }

        // What moved the transform since the last update, taken before the constant shake moves it.
        Vector3 lMoved = _transform.position - _lastPos;
        if (_constantState)
        {
            // The constant shake goes first, and a running fading shake then overwrites position
            // and rotation in the same update.
            Vibrate(_constantIntensity);
        }

        switch (_state)
        {
            // STILL
            case State.STILL:
                break;

            // SHAKING
            case State.SHAKING:

                // CORRECTION
                _originPosition += lMoved;


                if (_vibration.intensity > 0)
                {
                    Vibrate(_vibration.intensity);

                    if(_vibration.time > _vibration.delay)
                    {
                        // For example, intensity 5, decay 10 and delay 0.1 hold for about 0.1 s,
                        // then fall to zero about 0.5 s later.
                        _vibration.intensity -= _vibration.decay * dt;
                    }
                }
                else
                {
                    // Puts the transform back at the origin and skips the rest of the update.
                    SetState(State.STILL);
                    return;
                }
                break;
        }

        _lastPos = _transform.position;
        _vibration.time += dt;
    }

    public void Vibrate(float aIntensity)
    {
        if(workOnPause || !CTimeKeeper.pause )
        {
            Vector3 displacement;


            if (shakeX && shakeY)
            {
                // When both axes shake, the offset is a random point inside the unit circle; one
                // axis alone gives values from -1 to 1.
                displacement = UnityEngine.Random.insideUnitCircle;
            }
            else if (shakeX)
            {
                displacement = Vector3.right * UnityEngine.Random.Range(-1f, 1f);
            }
            else if (shakeY)
            {
                displacement = Vector3.up * UnityEngine.Random.Range(-1f, 1f);
            }
            else
            {
                displacement = Vector3.zero;
            }

            // The offset is a tenth of the intensity, so intensity 5 moves up to 0.5 units, while
            // rotation reaches up to plus or minus 5 degrees.
            float translateIntensity = aIntensity / 10;
            _transform.position = _originPosition + displacement * translateIntensity;
            
            if(shakeRotation)
            {
                float rotIntensity = aIntensity;
                _transform.rotation = _originRotation * Quaternion.Euler(Vector3.forward * UnityEngine.Random.Range(-rotIntensity, rotIntensity));
            }
        }
    }
    #endregion //UPDATE
    /*============================================================================================
                                                GET/SET
    ============================================================================================*/
    #region GET_SET
    public void Shake()
    {
        // Restarts with the last stored intensity, decay and delay and keeps the current origin.
        SetState(State.SHAKING);
    }
    public void Shake(float aIntensity, float aDecay, float aDelay = 0)
    {
        // IF ALREADY SHAKING AND NEW INTENSITY IS LOGER 
        // THAN CURRENT ONE -> RENEW VALUES, SAME ORIGIN
        if (_state == State.SHAKING)
        {
            // An equal or weaker request changes only the active flag.
            if(_vibration.intensity < aIntensity)
            {
                _vibration.intensity = aIntensity;
                _vibration.decay = aDecay;
                _vibration.delay = aDelay;

                SetState(State.SHAKING);
            }
        }
        else
        {
            _vibration.intensity = aIntensity;
            _vibration.decay = aDecay;
            _vibration.delay = aDelay;

            // The current pose becomes the rest pose the shake returns to.
            _originPosition = _transform.position;
            _originRotation = _transform.rotation;

            SetState(State.SHAKING);
        }
        _vibration.active = true;
    }
    public void Shake(GartaLio.CVibration aData)
    {
        Shake(aData.intensity, aData.decay, aData.delay);
    }
    
    public void Stop()
    {
        // Ends any fading shake at once; a constant shake keeps running if one was started.
        _transform.position = _originPosition;
        _transform.rotation = _originRotation;

        SetState(State.STILL);
    }

    public void StartConstantShake(float aIntensity)
    {
        _constantIntensity = aIntensity;
        _constantState = true;
    }

    public void StopConstantShake()
    {
        _constantState = false;
        // While still, no fading shake will put the transform back, so it goes back here.
        if (_state == State.STILL)
        {
            SetState(State.STILL);
        }
    }
    #endregion //GET_SET
    /*============================================================================================
                                                MISC
    ============================================================================================*/
    #region MISC
    #endregion //MISC
    /*============================================================================================
                                                MESSAGES
    ============================================================================================*/
    #region MESSAGES
    #endregion //MESSAGES
}
