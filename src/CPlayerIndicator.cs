/*
 * World-space marker showing a player's number and portrait. It stays solid for a set time,
 * blinks, then deactivates its own GameObject. SetPlayer fills in the text, portrait and renderer
 * colours, and Restart shows the marker again. Update moves through ON, BLINKING_ON, BLINKING_OFF
 * and GONE using elapsed time and a blink count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPlayerIndicator : MonoBehaviour {
    enum State
    {
        ON,
        BLINKING_ON,
        BLINKING_OFF,
        GONE
    }

    [SerializeField] GameObject _mesh;
    [SerializeField] TextMesh _text;
    [SerializeField] GameObject _portrait;
    [SerializeField] float _timeToLive = 1.0f;
    [SerializeField] float _blinkTime = 0.3f;
    [SerializeField] float _blinkLegth;
    [SerializeField] Renderer[] _renderers;

    SpriteRenderer _portraitSprite;

    State _state;
    float _stateTime;
    int _blinks;
    int _maxBlinks;

    void Awake()
    {
        // Sets the number of blink switches once, in Awake. Length 1.5 and blink time 0.3 give 5.
        // Each entry into either blinking state counts one, and the limit is only checked while
        // off. The marker therefore goes on(1), off(2), on(3), off(4), on(5), off(6), and then
        // disappears.
        _maxBlinks = (int)(_blinkLegth / _blinkTime);
        _portraitSprite = _portrait.GetComponent<SpriteRenderer>();
    }

    public void Restart()
    {
        SetState(State.ON);
    }

    public void SetPlayer(int aNumber, Color aColor, Sprite aPortrait)
    {
        _text.text = aNumber.ToString();
        _portraitSprite.sprite = aPortrait;

        for (int i = 0; i < _renderers.Length; i++)
        {
            // Reading .material gives each renderer its own material instance, so the colour
            // change does not reach other objects sharing the material.
            _renderers[i].material.color = aColor;
        }
    }

    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0.0f;

        if (_state == State.ON)
        {
            _blinks = 0;
            _mesh.SetActive(true);
            // Reactivates the object, because GONE disables it and Update stops running.
            gameObject.SetActive(true);
        }
        else if (_state == State.BLINKING_ON)
        {
            _blinks++;
            _mesh.SetActive(true);
        }
        else if (_state == State.BLINKING_OFF)
        {
            _blinks++;
            _mesh.SetActive(false);
        }
        else if (_state == State.GONE)
        {
            // Once the object is inactive Update no longer runs, so only Restart brings the marker
            // back.
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (_state == State.ON)
        {
            if (_stateTime >= _timeToLive)
            {
                SetState(State.BLINKING_ON);
                return;
            }
        }
        else if (_state == State.BLINKING_ON)
        {
            if (_stateTime >= _blinkTime)
            {
                SetState(State.BLINKING_OFF);
                return;
            }
        }
        else if (_state == State.BLINKING_OFF)
        {
            if (_blinks >= _maxBlinks)
            {
                SetState(State.GONE);
                return;
            }
            else if (_stateTime >= _blinkTime)
            {
                SetState(State.BLINKING_ON);
                return;
            }
        }
        else if (_state == State.GONE)
        {
        }
        _stateTime += Time.deltaTime;
    }
}
