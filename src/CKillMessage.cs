/*
 * Kill notification banner that slides sideways from where it is sent to the horizontal centre of
 * the camera view, pulses in scale, then slides off past the right edge. SetKill or SetText fill
 * its content. Send places it, stores the camera and starts ENTERING. APIUpdate then runs
 * ENTERING, WAITING and LEAVING on elapsed time, sets the done flag and hides. The dead flag is
 * only stored and returned here for the owner to act on.
 */
using UnityEngine;
using UnityEngine.UI;

public class CKillMessage : CGUIObject{
    enum State
    {
        OFF,
        ENTERING,
        WAITING,
        LEAVING
    }

    [SerializeField] float _transitionTime = 0.5f;
    [SerializeField] float _waitTime = 0.1f;
    [SerializeField] GameObject _backgroundKill;
    [SerializeField] GameObject _backgroundText;
    [SerializeField] AnimationCurve _effectCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    [SerializeField] Image _portraitLeft;
    [SerializeField] Image _portraitRight;
    [SerializeField] Image _killIcon;
    [SerializeField] Text _text;
    [SerializeField] float _sizeChangeCoef = 1.5f;
    [SerializeField] float _sizeChangeTime = 0.1f;

    Camera _camera;                  // the camera required to calculate viewport-to-world
    bool _dead;
    Vector3 _fromPoint;                  // where to start moving from
    Vector3 _toPoint;
    Vector3 _originalPosition;
    bool _done;

    State _state;
    float _stateTime;
    Vector3 _sizeBig;

    public void SetKill(Sprite aLeft, Sprite aRight, Sprite aKill)
    {
        // A missing left portrait is made transparent instead of showing as a blank white image.
        if (aLeft == null)
        {
            _portraitLeft.color = Color.clear;
        }
        else
        {
            _portraitLeft.color = Color.white;
        }
        _portraitRight.color = Color.white;
        _killIcon.color = Color.white;
        _text.gameObject.SetActive(false);
        _backgroundText.SetActive(false);
        _backgroundKill.SetActive(true);
        _portraitLeft.sprite = aLeft;
        _portraitRight.sprite = aRight;
        _killIcon.sprite = aKill;

        // Hides the banner and clears the done flag so a reused banner starts fresh; it only
        // appears after Send.
        SetState(State.OFF);
        _done = false;
    }

    public void SetText(string aText)
    {
        _backgroundText.SetActive(true);
        _backgroundKill.SetActive(false);
        _text.gameObject.SetActive(true);
        _portraitLeft.color = Color.clear;
        _portraitRight.color = Color.clear;
        _killIcon.color = Color.clear;

        _text.text = aText;
    }

    public void Send(Vector2 aPosition, Camera aCam)
    {
        _transform.position = aPosition;
        _originalPosition = _transform.position;
        SetScale(Vector3.one);
        // The camera has to be stored before entering, because the ENTERING setup reads it.
        _camera = aCam;
        SetState(State.ENTERING);
    }

    public void SetDead(bool aDead)
    {
        _dead = aDead;
    }

    public bool IsDead()
    {
        return _dead;
    }

    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0.0f;

        if (_state == State.OFF)
        {
            Hide();
        }
        else if (_state == State.ENTERING)
        {
            Show();

            Vector3 rightEdge = _camera.ViewportToWorldPoint(Vector3.right);
            Vector3 leftEdge = _camera.ViewportToWorldPoint(Vector3.zero);
            // The target x is the midpoint of the left and right view edges, at the banner's
            // starting height; edges at -10 and 10 give 0.
            _toPoint = Vector3.right * (rightEdge.x + leftEdge.x) * 0.5f + Vector3.up * _originalPosition.y;
            _fromPoint = _transform.position;
        }
        else if (_state == State.WAITING)
        {
            _sizeBig = Vector3.one * _sizeChangeCoef;
        }
        else if (_state == State.LEAVING)
        {
            Vector3 rightEdge = _camera.ViewportToWorldPoint(Vector3.right);
            // The exit target is the right view edge plus the banner width from sizeDelta, so the
            // banner ends up past the view.
            _toPoint = Vector3.right * (rightEdge.x + _transform.sizeDelta.x) + Vector3.up * _originalPosition.y;
            _fromPoint = _transform.position;
        }
    }

    public override void APIUpdate()
    {
        if (_state == State.ENTERING)
        {
            if (_stateTime < _transitionTime)
            {
                // Only x is animated, eased by the curve; y stays at the height the banner was
                // sent at.
                _transform.position = Vector3.up * _originalPosition.y + Vector3.right * CMath.Lerp(_fromPoint.x, _toPoint.x, _stateTime / _transitionTime, _effectCurve);
            }
            else
            {
                _transform.position = Vector3.up * _toPoint.y + Vector3.right * _toPoint.x;
                SetState(State.WAITING);
                return;
            }
        }
        else if (_state == State.WAITING)
        {
            // Scale grows from 1 to the big size over the first _sizeChangeTime, holds, then
            // shrinks back during the last _sizeChangeTime of _waitTime. With the serialized
            // defaults (wait 0.1, change 0.1) the hold and shrink bands are empty, so the banner
            // grows to 1.5 and then snaps back to 1.
            if (_stateTime < _sizeChangeTime)
            {
                SetScale(Vector3.Lerp(Vector3.one, _sizeBig, _stateTime / _sizeChangeTime));
            }
            else if (_stateTime < _waitTime - _sizeChangeTime)
            {
                SetScale(_sizeBig);
            }
            else if (_stateTime < _waitTime)
            {
                float coef = _waitTime - _sizeChangeTime;
                // E.g. with wait 1 and change 0.2, a time of 0.9 gives (0.9 - 0.8) / 0.2 = 0.5,
                // halfway back to normal size.
                coef = (_stateTime - coef) / (_sizeChangeTime);
                SetScale(Vector3.Lerp(_sizeBig, Vector3.one, coef));
            }
            else
            {
                SetScale(Vector3.one);
                SetState(State.LEAVING);
                return;
            }
        }
        else if (_state == State.LEAVING)
        {
            if (_stateTime < _transitionTime)
            {
                _transform.position = Vector3.up * _originalPosition.y + Vector3.right * CMath.Lerp(_fromPoint.x, _toPoint.x, _stateTime / _transitionTime, _effectCurve);
            }
            else
            {
                _transform.position = Vector3.up * _toPoint.y + Vector3.right * _toPoint.x;
                // Done is set before returning to OFF, so IsDone stays true until SetKill clears
                // it.
                _done = true;
                SetState(State.OFF);
                return;
            }
        }

        // Time advances before the base update; the early returns above leave a new state's first
        // frame at zero.
        _stateTime += Time.deltaTime;        
        base.APIUpdate();
    }

    public bool IsDone()
    {
        return _done;
    }

    public void PutOnTop()
    {
        _transform.SetAsLastSibling();
    }
}
