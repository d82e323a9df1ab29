/*
 * Floating text that appears at a player's shield position on the game canvas, rises at a set
 * speed and fades out. Configure must be called before SetDamage, because showing the text reads
 * the stored camera, speed and player. SetDamage colours the text, places it and starts it rising.
 * APIUpdate then lowers its alpha over the time to live and hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDamageText : CText{
    enum State
    {
        HIDDEN,
        SHOWN
    }

    State _state;
    float _stateTime;

    float _timeToLive = 1.0f;
    Camera _camera;

    float _speed;

    CPlayer _player;

    void Start()
    {
        SetState(State.HIDDEN);
    }

    public void Configure(Camera aCam, float aTime, float aSpeed, CPlayer aPlayer)
    {
        _camera = aCam;
        _timeToLive = aTime;
        _speed = aSpeed;
        _player = aPlayer;
    }

    public void SetDamage(string aText, Color aColor)
    {
        SetColor(aColor);
        SetText(aText);
        SetState(State.SHOWN);
    }

    void Position()
    {
        Vector3 point = _player.GetShieldPos();
        Vector2 viewport = _camera.WorldToViewportPoint(point);

        // Converts the 0..1 viewport point into an offset from the canvas centre, which suits the
        // centre anchors set in SetParent; e.g. on an 800-wide canvas a viewport x of 0.75 gives
        // 600 - 400 = 200.
        Vector2 canvasPos = new Vector2(
            viewport.x * CGameCanvas.Inst.GetRectTransform().sizeDelta.x - CGameCanvas.Inst.GetRectTransform().sizeDelta.x * 0.5f,
            viewport.y * CGameCanvas.Inst.GetRectTransform().sizeDelta.y - CGameCanvas.Inst.GetRectTransform().sizeDelta.y * 0.5f);
        _transform.anchoredPosition = canvasPos;
    }

    public override void SetParent(Transform aParent)
    {
        base.SetParent(aParent);

        this.SetScale(Vector3.one);
        // Centre anchors make anchoredPosition measure from the canvas middle, which Position's
        // conversion assumes.
        _transform.anchorMax = Vector2.one * 0.5f;
        _transform.anchorMin = Vector2.one * 0.5f;
    }

    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0.0f;

        if (_state == State.HIDDEN)
        {
            this.Hide();
            this.SetVel(Vector3.zero);
        }
        else if (_state == State.SHOWN)
        {
            this.Position();
            this.SetVelY(_speed);
            this.Show();
        }
    }

    public override void APIUpdate()
    {
        if (_state == State.HIDDEN)
        {
        }
        else if (_state == State.SHOWN)
        {
            if (_stateTime < _timeToLive)
            {
                // Alpha falls linearly from 1 to 0; with a time to live of 1, alpha is 0.75 at
                // 0.25 seconds.
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1.0f - _stateTime / _timeToLive);
            }
            else
            {
                text.color = Color.clear;
                SetState(State.HIDDEN);
                // Returning skips the base movement update for this frame and keeps the state time
                // at the zero that SetState just set.
                return;
            }
        }
        base.APIUpdate();
        // Time advances after the alpha is applied, so the first shown frame is fully opaque.
        _stateTime += Time.deltaTime;
    }
}
