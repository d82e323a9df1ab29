/*
 * Shows a random gameplay tip while a match loads. Show enters ENTER, which picks an arcade or
 * versus tip depending on the match's special mode, puts its localized text and an instance of its
 * image in the panel, and plays the enter animation. Outside code calls StartWaiting to reach
 * WAIT, where an accept press, or one latched during ENTER, switches to LEAVE and plays the leave
 * animation. Finish then lets the game canvas continue and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maneja la transición de la pantalla de los consejos durante la carga de una partida.
/// </summary>
public class CControlsPanel : CGUIObject
{
    enum State
    {
        ENTER,
        WAIT,
        LEAVE
    }

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private string _enterAnimation;
    [SerializeField]
    private string _leaveAnimation;

    [SerializeField]
    private Text _tipText;

    [SerializeField]
    private Transform _imageLocation;

    private State _state;
    private float _stateTime;

    private int _enterAnimHash;
    private int _leaveAnimHash;

    private GameObject _image;
    private bool _accept;

    public override void Awake()
    {
        _enterAnimHash = Animator.StringToHash(_enterAnimation);
        _leaveAnimHash = Animator.StringToHash(_leaveAnimation);

        base.Awake();
    }
    /// <summary>
    /// Each state change resets _stateTime. ENTER also clears the latched accept and destroys the
    /// previous tip image, so repeated Show calls never leave more than one image in place.
    /// </summary>
    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0.0f;

        if (_state == State.ENTER)
        {
            _accept = false;

            if (_image != null)
            {
                GameObject.Destroy(_image);
            }

            CTips.Tip tTip;
            if (CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade)
            {
                tTip = CGlobalValues.Inst.tips.GetRandomArcade();
            } else
            {
                tTip = CGlobalValues.Inst.tips.GetRandomVersus();
            }
            _tipText.text = CGameStrings.Inst.GetTips(tTip.text);
            _image = GameObject.Instantiate(tTip.image);
            // Zero-to-one anchors with a zero position and size stretch the image to fill
            // _imageLocation exactly. The scale is reset because reparenting keeps world scale by
            // default.
            RectTransform tRect = _image.GetComponent<RectTransform>();
            tRect.SetParent(_imageLocation);
            tRect.localScale = Vector3.one;
            tRect.anchorMin = Vector2.zero;
            tRect.anchorMax = Vector2.one;
            tRect.anchoredPosition = Vector2.zero;
            tRect.sizeDelta = Vector2.zero;

            _animator.Play(_enterAnimHash);
        }
        else if (_state == State.WAIT)
        {

        }
        else if (_state == State.LEAVE)
        {
            _animator.Play(_leaveAnimHash);
        }
    }
    public override void APIUpdate()
    {
        base.APIUpdate();

        if (_state == State.ENTER)
        {
            // Captura el input para que no sea detectado por el personaje.
            if (CGameInput.AcceptIsDown())
            {
                // A press is only recorded here, so accepting during the enter animation takes
                // effect as soon as WAIT begins.
                _accept = true;
            }
        }
        else if (_state == State.WAIT)
        {
            if (_accept || CGameInput.AcceptIsDown())
            {
                SetState(State.LEAVE);
                // Returning skips the time step, so LEAVE starts at zero.
                return;
            }
        }
        else if (_state == State.LEAVE)
        {

        }
        _stateTime += CTimeKeeper.RealDeltaTime;
    }

    public void StartWaiting()
    {
        SetState(State.WAIT);
    }

    public void Finish()
    {
        CGameCanvas.Inst.SetContinue(true);
        Hide();
    }

    public override void Show()
    {
        base.Show();
        SetState(State.ENTER);
    }
}
