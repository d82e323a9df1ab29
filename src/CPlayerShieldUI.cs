/*
 * Slider that follows a player's shield position on the game canvas and shows the shield cooldown,
 * then hides once the cooldown reaches 1. SetPlayer and APIInit must run before ShowBar, because
 * every update in the shown state reads the player and the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPlayerShieldUI : CGUIObject {
    enum State
    {
        HIDDEN,
        SHOWN
    }

    Slider _slider;

    CPlayer _player;

    Camera _camera;

    State _state;

    public override void Awake()
    {
        base.Awake();
        _slider = GetComponent<Slider>();
    }

    public override void APIInit()
    {
        base.APIInit();
        // Camera.main is read only here, so a later change of main camera is not followed.
        _camera = Camera.main;
    }

    void SetState(State aState)
    {
        _state = aState;

        if (_state == State.HIDDEN)
        {
            Hide();
        }
        else if (_state == State.SHOWN)
        {
            // Starts empty so no old fill shows before the first update.
            _slider.value = 0.0f;
            Show();
        }
    }

    public override void APIUpdate()
    {
        base.APIUpdate();

        if (_state == State.HIDDEN)
        {

        }
        else if (_state == State.SHOWN)
        {
            Vector2 viewport = _camera.WorldToViewportPoint(_player.GetShieldPos());

            // Uses the same viewport to centred canvas conversion as the damage text, relying on
            // the centre anchors set in SetParent.
            _transform.anchoredPosition = new Vector2(
                viewport.x * CGameCanvas.Inst.GetRectTransform().sizeDelta.x - CGameCanvas.Inst.GetRectTransform().sizeDelta.x * 0.5f,
                viewport.y * CGameCanvas.Inst.GetRectTransform().sizeDelta.y - CGameCanvas.Inst.GetRectTransform().sizeDelta.y * 0.5f);

            float cooldown = _player.GetShieldCooldown();
            // Values below 1 fill the bar; 1 or more hides it, so a cooldown already at 1 hides
            // the bar on its first update.
            if (cooldown < 1.0f)
            {
                _slider.value = cooldown;
            }
            else
            {
                SetState(State.HIDDEN);
                return;
            }
        }
    }

    public void SetPlayer(CPlayer aPlayer)
    {
        _player = aPlayer;
    }

    public void ShowBar()
    {
        SetState(State.SHOWN);
    }

    public override void SetParent(Transform aParent)
    {
        base.SetParent(aParent);

        this.SetScale(Vector3.one);
        _transform.anchorMax = Vector2.one * 0.5f;
        _transform.anchorMin = Vector2.one * 0.5f;
    }
}
