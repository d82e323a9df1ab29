/*
 * Shakes a transform around a stored origin with random position and rotation offsets, optionally
 * driving a chromatic aberration effect on the same object. Shake loads intensity, decay and delay
 * into a vibration record and enters SHAKING; each APIUpdate takes the strongest intensity
 * requested that frame, from the decaying shake or a constant shake, applies it, and after the
 * delay lowers the decaying intensity until it reaches zero and the transform is restored. APIInit
 * must follow Awake and precede updates, since it captures the origin and SetState touches the
 * effect component.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using GartaLio;

public class CCameraShake : MonoBehaviour 
{
    enum State { STILL, SHAKING };
    State _state;

    Quaternion _originRotation;
    Vector3 _originPosition;
    Transform _transform;
    Vector3 _translation;
    [SerializeField]
    float _aberrationFactor = 10;
   
    CVibration _curve;
    float _vibrationIntensity;
    bool _constantState = false;
    float _constantIntensity = 0;

    bool _enableChromaticAberration = false;
    VignetteAndChromaticAberration _chromatic;

    void Awake()
    {
        _transform = transform;
        _curve = new CVibration();

        _chromatic = GetComponent<VignetteAndChromaticAberration>();
    }

    public void APIInit()
    {
        _originRotation = _transform.rotation;
        _originPosition = _transform.position;
        SetState(State.STILL);
    }

    void SetState(State aState)
    {
        _state = aState;
        // Every state change clears the aberration first, so it only shows during frames that
        // apply vibration.
        _chromatic.chromaticAberration = 0;
        switch (_state)
        {
            case State.STILL:
                {
                    _transform.rotation = _originRotation;
                    _transform.position = _originPosition;
                    _translation = Vector3.zero;
                    _curve.active = false;
                    if(_enableChromaticAberration)
                    {
                        _enableChromaticAberration = false;
                    }
                    break;
                }
            case State.SHAKING:
                {
                    _curve.time = 0;
                    break;
                }
            default: break;
        }

    }

    public void APIUpdate()
    {
        _vibrationIntensity = 0;
        // Subtracting last frame's shake offset recovers the unshaken position, so movement made
        // by other code between updates shifts the origin instead of being undone.
        _originPosition = _transform.position - _translation;

        if( _constantState)
        {
            // Constant shake runs in either state, and Stop does not end it.
            Vibrate(_constantIntensity);
        }

        switch (_state)
        {
            case State.STILL:
                {
                    break;
                }
            case State.SHAKING:
                {
                    if (_curve.intensity > 0)
                    {
                        Vibrate(_curve.intensity);

                        // Time is reset on entering SHAKING; with delay 0.5 and decay 2, intensity
                        // holds for half a second, then drops 2 per second.
                        if (_curve.time> _curve.delay)
                        {
                            _curve.intensity -= _curve.decay * Time.deltaTime;
                        }
                    }
                    else
                    {
                        // Returning skips the offset and timer bookkeeping, which SetState has
                        // already reset.
                        SetState(State.STILL);
                        return;
                    }
                    break;
                }
            default: break;
        }

        if(_vibrationIntensity > 0)
        {
            ApplyVibration();
        }

        _translation = _transform.position - _originPosition;
        _curve.time += Time.deltaTime;
    }

    public void Vibrate(float aIntensity)
    {
        // Keeping only the maximum means several requests in one frame don't add up; since the
        // value is reset to zero each update, non-positive intensities have no effect.
        if(aIntensity > _vibrationIntensity)
        { _vibrationIntensity = aIntensity; }
    }

    void ApplyVibration()
    {
        // Intensity is read as degrees for rotation and divided by ten for position: intensity 10
        // moves up to 1 unit and shifts each raw quaternion component by up to about 0.035.
        float rotationIntensity = _vibrationIntensity * Mathf.Deg2Rad;
        float positionIntensity = _vibrationIntensity/10;

        _transform.position = _originPosition + Random.insideUnitSphere * positionIntensity;
        _transform.rotation = new Quaternion(
            _originRotation.x + Random.Range(-rotationIntensity, rotationIntensity) * .2f,
            _originRotation.y + Random.Range(-rotationIntensity, rotationIntensity) * .2f,
            _originRotation.z + Random.Range(-rotationIntensity, rotationIntensity) * .2f,
            _originRotation.w + Random.Range(-rotationIntensity, rotationIntensity) * .2f);

        if(_enableChromaticAberration)
        {
            _chromatic.chromaticAberration = (positionIntensity *_aberrationFactor);
        }
    }

    public void Shake()
    {
        SetState(State.SHAKING);
    }

    public void Shake(float aIntensity, float aDecay, float aDelay = 0, bool aAberration = false)
    {
        // A running shake is replaced only by a stronger one, which also restarts its delay; a
        // fresh shake first captures the current transform as origin. The aberration flag is
        // overwritten by every call.
        if(_state == State.SHAKING)
        {
            if(_curve.intensity < aIntensity)
            {
                _curve.intensity = aIntensity;
                _curve.decay = aDecay;
                _curve.delay = aDelay;
                SetState(State.SHAKING);
            }
        }
        else
        {
            _curve.intensity = aIntensity;
            _curve.decay = aDecay;
            _curve.delay = aDelay;
            
            _originPosition = _transform.position;
            _originRotation = _transform.rotation;

            SetState(State.SHAKING);
        }
        _curve.active = true;
        _enableChromaticAberration = aAberration;
    }

    public void Shake(CVibration aData, bool aAberration = false)
    {
        Shake(aData.intensity, aData.decay, aData.delay, aAberration);
    }

    public void Stop()
    {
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
    }
}
