/*
 * Drives one player's slot on the character-select screen through five states: an empty NOISE slot
 * with animated static and a press-start prompt, a CHOOSING_TRANSITION that shrinks the portrait
 * frame and controller icon back to normal size, CHOOSING where left and right cycle the shared
 * character list and accept locks in, READY_TRANSITION that waits for the ready animation to
 * finish, and READY where skins can be cycled. Inside CHOOSING a second Transit machine plays an
 * IN then OUT swap before input is read again. CCharacterSelect.Inst supplies the character list,
 * availability and palettes, and the chosen character and palette mapping are written into the
 * CPlayerAssign. SetNumber is expected before SetPlayer, and SetPlayer before Update reaches
 * CHOOSING, because both Update and SetCharacter dereference _player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GartaLio.ObmeLio;
using GartaLio.Localization;
using GartaLio.AudioManagement;
using GartaLio.AnimationManagement;

public class CCharacterName : CGUIObject
{
    /// <summary>
    /// Shader float written by CheckAvailable: 0 for an available character, 1 for an unavailable
    /// one.
    /// </summary>
    public const string PARAM_VALUE = "_EffectAmount";
    private const string PLAYER_TEXT = "PLAYER_SHORT_REF";

    [SerializeField]
    private CText _text;
    [SerializeField]
    private GameObject _namePanel;
    [SerializeField]
    private GameObject _pressStartObj;
    [SerializeField]
    private CText _number;
    [SerializeField]
    private MaskableGraphic[] _colorables;
    [SerializeField]
    private Transform _portraitFrame;
    [SerializeField]
    private Image _portrait;
    [SerializeField]
    private Camera _renderCamera;
    [SerializeField]
    private RawImage _renderSprite;
    [SerializeField]
    private CPaletteSwapper _paletteSwapper;
    [SerializeField]
    private Animator _characterAnim;
    [SerializeField]
    private GameObject _readyTransitionObj;
    /// <summary>
    /// Looked up from _readyTransitionObj in Awake; plays the WAITING, READY and DISABLED overlay
    /// animations.
    /// </summary>
    private Animator _readyTransition;
    [SerializeField]
    private Image _noise;
    [SerializeField]
    private Sprite[] _noiseSprites;

    [SerializeField]
    private Image _controller;
    [SerializeField]
    private Image _xBox;
    [SerializeField]
    private Sprite _keyboardSprite;
    [SerializeField]
    private Sprite _joystickSprite;
    [SerializeField]
    private Sprite[] _xBoxSprites;

    [SerializeField]
    private Text _schemeText;

    /// <summary>
    /// Seconds of unscaled time between noise frames; the check in Update is strict and time is
    /// added after it, so at 60 fps with 0.01 a new frame shows every second Update.
    /// </summary>
    [SerializeField]
    private float _noiseFrameDuration = 0.01f;
    /// <summary>
    /// Length of the CHOOSING_TRANSITION shrink, measured on scaled time, and of each half of the
    /// IN/OUT swap, measured on unscaled time.
    /// </summary>
    [SerializeField]
    private float _transitionTime = 0.2f;
    /// <summary>
    /// Scale the portrait frame and controller icon start from on entering CHOOSING_TRANSITION
    /// before easing to 1.
    /// </summary>
    [SerializeField]
    private float _choosingScale = 1.2f;
    /// <summary>
    /// Alpha of the portrait material color while the current character is unavailable.
    /// </summary>
    [SerializeField]
    private float _disabledOpacity = 0.8f;
    [SerializeField]
    private CReskinWithReference _outlineReskiner;

    [SerializeField]
    private Animator[] _animator;

    [SerializeField]
    private CShaker2D _shaker;
    [SerializeField]
    private GartaLio.CVibration _shakeData;
    [SerializeField]
    private GameObject _skinKeys;
    [SerializeField]
    private CInputButtonImage _skinBtnLeft, _skinBtnRight;

    private enum State
    {
        NOISE,
        CHOOSING_TRANSITION,
        CHOOSING,
        READY_TRANSITION,
        READY
    }

    /// <summary>
    /// Sub-state used only while CHOOSING: IN and OUT each last _transitionTime, OUT swaps in the
    /// new card and name on entry, and input is read only in IDLE.
    /// </summary>
    private enum Transit
    {
        IDLE,
        IN,
        OUT
    }

    private State _state;
    /// <summary>
    /// Scaled seconds since the last SetState; reset there and advanced at the end of Update.
    /// </summary>
    private float _stateTime;

    /// <summary>
    /// Noise animation cursor, advanced in Update regardless of _state.
    /// </summary>
    private float _frameTime;
    private int _frameCount;

    private Transit _transitState;
    /// <summary>
    /// Unscaled seconds in the current Transit sub-state, advanced only while CHOOSING.
    /// </summary>
    private float _transitTime;

    /// <summary>
    /// Index into CCharacterSelect.Inst.characterList, not a character id; wraps at both ends when
    /// cycling.
    /// </summary>
    private int _charNum;
    private int _playerNum;

    /// <summary>
    /// Set by SetPlayer so the next Update skips all state handling once, meaning input read in
    /// that frame does not act on the freshly assigned slot; cleared at the end of Update.
    /// </summary>
    private bool _skip;

    private CCharacterData _character;
    private CPlayerAssign _player;

    private Transform _controllerTransform;
    private Transform _portraitTransform;

    private readonly int ANIM_WAITING = Animator.StringToHash("WAITING");
    private readonly int ANIM_SELECTING = Animator.StringToHash("SELECTING");
    private readonly int ANIM_READY = Animator.StringToHash("READY");
    private readonly int ANIM_DISABLED = Animator.StringToHash("DISABLED");

    private readonly int TRIGGER_SELECTED = Animator.StringToHash("Highlighted");
    /// <summary>
    /// Cached by SetPlayer and written back to the assignment by ResetColor.
    /// </summary>
    private Color _playerColor;
    /// <summary>
    /// Current skin index for the character, where -1 means the original palette and 0 up to the
    /// palette count minus one pick a swap.
    /// </summary>
    private int _palette;

    public override void Awake()
    {
        base.Awake();
        // Starts the static on a random frame; the portrait also shows that noise sprite until a
        // character card replaces it.
        _frameCount = Random.Range(0, _noiseSprites.Length);
        _frameTime = 0;
        _portrait.sprite = _noiseSprites[_frameCount];
        _portraitTransform = _portrait.transform;
        _pressStartObj.SetActive(true);
        _controllerTransform = _controller.transform;

        _readyTransition = _readyTransitionObj.GetComponent<Animator>();
        // A per-slot copy of the material, so the color and PARAM_VALUE changes in CheckAvailable
        // affect only this portrait and not the shared asset.
        _portrait.material = Instantiate(_portrait.material);

        // Each slot gets its own copy of the render texture so its camera's output, shown through
        // _renderSprite, is not shared with other slots.
        _renderCamera.targetTexture = Instantiate(_renderCamera.targetTexture);
        _renderSprite.texture = _renderCamera.targetTexture;
    }

    /// <summary>
    /// Switches state, restarts _stateTime and applies that state's entry effects; every state
    /// except READY ends with the skin keys hidden.
    /// </summary>
    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0;
        if (_state == State.NOISE)
        {
            SetTextState(false);
            _noise.gameObject.SetActive(true);

            PlayAnimation(ANIM_WAITING);
            // The overlay object is switched on just for the Play call and off again, leaving its
            // animator set to WAITING while hidden.
            _readyTransitionObj.SetActive(true);
            _readyTransition.Play(ANIM_WAITING);
            _readyTransitionObj.SetActive(false);
        }
        else if (_state == State.CHOOSING_TRANSITION)
        {
            SetTextState(true);
            _portraitTransform.localScale = Vector3.one;
            _readyTransitionObj.SetActive(true);
            _noise.gameObject.SetActive(false);
        }
        else if (_state == State.CHOOSING)
        {
            PlayAnimation(ANIM_SELECTING);
            _noise.gameObject.SetActive(true);
        }
        else if (_state == State.READY_TRANSITION)
        {
            // Entering READY_TRANSITION plays the select sound and the ready animation and asks
            // the screen to refresh, matching the refresh calls made when leaving READY.
            CAudioManager.Inst.PlayFX(CGlobalValues.CharacterSelectSound, false, default(Vector3));
            _readyTransition.Play(ANIM_READY);
            _noise.gameObject.SetActive(false);

            CCharacterSelect.Inst.RefreshCharacters();
        }
        else if (_state == State.READY)
        {
            _characterAnim.SetTrigger(TRIGGER_SELECTED);
            _readyTransitionObj.SetActive(false);
            // Skin-change prompts appear only if the character has at least one alternative
            // palette, drawn with this player's joystick glyphs.
            if (CCharacterSelect.Inst.GetPaletteLength(_character.id) > 0)
            {
                _skinKeys.SetActive(true);
                _skinBtnLeft.ShowImage(_player.joystickNum);
                _skinBtnRight.ShowImage(_player.joystickNum);
            }
        }
        if (_state != State.READY) _skinKeys.SetActive(false);
    }

    /// <summary>
    /// Switches the IN/OUT swap sub-state and restarts _transitTime.
    /// </summary>
    private void SetTransitState(Transit aState)
    {
        _transitState = aState;
        _transitTime = 0;
        if (_transitState == Transit.IDLE)
        {
            _readyTransitionObj.SetActive(true);
            // Back in IDLE, the overlay returns and availability is rechecked for the newly shown
            // character.
            CheckAvailable();
        }
        else if (_transitState == Transit.IN)
        {
            CAudioManager.Inst.PlayFX(CGlobalValues.CharacterSelectMoveSound, false, default(Vector3));
            _readyTransitionObj.SetActive(false);
        }
        else if (_transitState == Transit.OUT)
        {
            // At the swap's midpoint the new character's card and localized name replace the old
            // ones.
            _portrait.sprite = _character.card;
            _text.SetText(CGameStrings.Inst.GetCharacters(_character.name));
        }
    }

    private void Update()
    {
        // Noise frames advance on unscaled time and wrap to frame 0 past the last sprite, so the
        // static keeps moving even when the time scale is zero.
        if (_frameTime > _noiseFrameDuration)
        {
            _frameCount++;
            if (_frameCount >= _noiseSprites.Length)
            {
                _frameCount = 0;
            }
            _noise.sprite = _noiseSprites[_frameCount];
            _frameTime = 0;
        }
        _frameTime += Time.unscaledDeltaTime;

        _shaker.APIUpdate();
        if (!_skip)
        {
            if (_state == State.NOISE)
            {
            }
            else if (_state == State.CHOOSING_TRANSITION)
            {
                if (_stateTime < _transitionTime)
                {
                    // Linear ease from _choosingScale to 1; with 1.2 and 0.2 s, at _stateTime 0.1
                    // the factor is 0.5 and both scales are 1.1.
                    _portraitFrame.localScale = Vector3.Lerp(Vector3.one * _choosingScale, Vector3.one, _stateTime / _transitionTime);
                    _controllerTransform.localScale = Vector3.Lerp(Vector3.one * _choosingScale, Vector3.one, _stateTime / _transitionTime);
                }
                else
                {
                    // Snaps to exactly 1, since the last lerped frame stops short of t = 1, then
                    // moves to CHOOSING.
                    _portraitFrame.localScale = Vector3.one;
                    _controllerTransform.localScale = Vector3.one;
                    SetState(State.CHOOSING);
                    return;
                }
            }
            else if (_state == State.CHOOSING)
            {
                if (_transitState == Transit.IDLE)
                {
                    // Left is checked before right, so if both fire in one frame only left acts;
                    // moving left from index 0 wraps to the last character.
                    if (CGlobalValues.Inst.DirectionFirstPressed(_player, CInputModule.Inst.axisHorizontal, CInputModule.Inst.keyLeft, false))
                    {
                        _charNum--;
                        if (_charNum < 0)
                        {
                            _charNum = CCharacterSelect.Inst.characterList.Count - 1;
                        }
                        // Returning after starting the swap skips the rest of this frame,
                        // including the time accumulation at the end of Update.
                        SetCharacter(_charNum, true);
                        return;
                    }
                    else if (CGlobalValues.Inst.DirectionFirstPressed(_player, CInputModule.Inst.axisHorizontal, CInputModule.Inst.keyRight, true))
                    {
                        // Moving right past the last index wraps to 0.
                        _charNum++;
                        if (_charNum >= CCharacterSelect.Inst.characterList.Count)
                        {
                            _charNum = 0;
                        }
                        SetCharacter(_charNum, true);
                        return;
                    }
                    else if (CCharacterSelect.Inst.GetButtonDown(_player.joystickNum, CInputModule.Inst.acceptButton, CInputModule.Inst.acceptKey))
                    {
                        // An unavailable character only gives the disabled sound and a shake; with
                        // no return here the back check below still runs in the same frame.
                        if (CCharacterSelect.Inst.CharAvailable(_charNum))
                        {
                            SetState(State.READY_TRANSITION);
                            return;
                        }
                        else
                        {
                            CAudioManager.Inst.PlayFX(CGlobalValues.DisabledSound, false, default(Vector3));
                            _shaker.Shake(_shakeData);
                        }
                    }
                    // Back in IDLE hands this slot's player number to the select screen for
                    // removal.
                    if (CCharacterSelect.Inst.GetButtonDown(_player.joystickNum, CGlobalValues.BackButton, CGlobalValues.BackKey))
                    {
                        CCharacterSelect.Inst.RemovePlayer(_playerNum);
                        return;
                    }
                }
                else if (_transitState == Transit.IN)
                {
                    // Input is ignored during IN and OUT; each ends after _transitionTime and
                    // hands over to the next sub-state.
                    if (_transitTime >= _transitionTime)
                    {
                        SetTransitState(Transit.OUT);
                        return;
                    }
                }
                else if (_transitState == Transit.OUT)
                {
                    if (_transitTime >= _transitionTime)
                    {
                        SetTransitState(Transit.IDLE);
                        return;
                    }
                }
                _transitTime += Time.unscaledDeltaTime;
            }
            else if (_state == State.READY_TRANSITION)
            {
                // Layer 0 normalizedTime reaching 1 means the ready clip has played through once,
                // after which the slot becomes READY.
                var stateInfo = _readyTransition.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.normalizedTime >= 1)
                {
                    SetState(State.READY);
                    return;
                }
            }
            else if (_state == State.READY)
            {
                if (CGlobalValues.Inst.Pressed(_player, CGlobalValues.NextSkinButton, CGlobalValues.NextSkinKey))
                {
                    // Next skin wraps past the last palette back to -1; with 3 palettes, index 2
                    // goes to 3, which is not less than 3, so it becomes -1.
                    int palette = _palette + 1;
                    if (CCharacterSelect.Inst.GetPaletteLength(_character.id) <= palette)
                    {
                        palette = -1;
                    }
                    SetPalette(palette);
                    return;
                }
                else if (CGlobalValues.Inst.Pressed(_player, CGlobalValues.PrevSkinButton, CGlobalValues.PrevSkinKey))
                {
                    // Previous skin wraps below -1 to the last palette; with 3 palettes, -1 goes
                    // to 2. With no palettes both directions stay at -1.
                    int palette = _palette - 1;
                    if (palette < -1)
                    {
                        palette = CCharacterSelect.Inst.GetPaletteLength(_character.id) - 1;
                    }
                    SetPalette(palette);
                    return;
                }
                else if (CCharacterSelect.Inst.GetButtonDown(_player.joystickNum, CGlobalValues.BackButton, CGlobalValues.BackKey))
                {
                    // Back from READY returns to the shrink transition and refreshes the screen,
                    // as SetChoosing does.
                    SetState(State.CHOOSING_TRANSITION);
                    CCharacterSelect.Inst.RefreshCharacters();
                    return;
                }
            }
        }
        // Scaled time, unlike the noise and swap timers.
        _stateTime += Time.deltaTime;
        _skip = false;
    }

    /// <summary>
    /// Binds the slot to a player: the starting character comes from GetNextCharacter using the
    /// previous _charNum and the number set by SetNumber, and _player is assigned first because
    /// SetCharacter writes to it.
    /// </summary>
    public void SetPlayer(CPlayerAssign aPlayer)
    {
        _player = aPlayer;
        _charNum = CCharacterSelect.Inst.GetNextCharacter(_charNum, _playerNum);
        SetCharacter(_charNum);
        _playerColor = aPlayer.color;
        SetColor(_playerColor);
        SetState(State.CHOOSING_TRANSITION);
        _skip = true;
        // Keyboard players get the keyboard icon and no badge; joystick players get their
        // controller's sprite plus an indexed badge only when GetXBoxNum is not negative.
        if (_player.isKeyboard)
        {
            _controller.sprite = _keyboardSprite;
            _xBox.gameObject.SetActive(false);
        }
        else
        {
            _controller.sprite = CInputManager.Inst.GetJoystick(aPlayer.joystickNum).GetControllerSprite();
            var xBoxNum = CInputManager.Inst.GetXBoxNum(aPlayer.joystickNum);
            if (xBoxNum >= 0)
            {
                _xBox.sprite = _xBoxSprites[xBoxNum];
                _xBox.gameObject.SetActive(true);
            }
            else
            {
                _xBox.gameObject.SetActive(false);
            }
        }
        // Resizes the icon to the chosen sprite's own dimensions.
        _controller.SetNativeSize();
    }

    public void SetNumber(int aNumber)
    {
        _playerNum = aNumber;
        _number.SetText(CStringConstants.ReplacePlayer(PLAYER_TEXT, aNumber));
    }

    /// <summary>
    /// Shows the character at list index aChar and stores it on the player; with aTransition the
    /// card and name change later in the OUT phase, otherwise at once. The skin is reset to the
    /// original palette every time.
    /// </summary>
    public void SetCharacter(int aChar, bool aTransition = false)
    {
        _charNum = aChar;
        // The list entry is a key into CGlobalValues.Characters.
        _character = CGlobalValues.Characters[CCharacterSelect.Inst.characterList[_charNum]];
        _player.character = _character;
        if (aTransition)
        {
            SetTransitState(Transit.IN);
        }
        else
        {
            _portrait.sprite = _character.card;
            _text.SetText(CGameStrings.Inst.GetCharacters(_character.name));
        }
        _characterAnim.runtimeAnimatorController = null;
        _characterAnim.runtimeAnimatorController = _player.character.controllerUI;
        _outlineReskiner.SetSpriteSheet(_player.character.outline);
        CheckAvailable();
        SetPalette(-1);
    }

    /// <summary>
    /// Maps the skin index to a palette mapping through CCharacterSelect; a negative mapping turns
    /// swapping off, otherwise the original and target palettes are loaded and applied. The player
    /// stores the mapping, not the index.
    /// </summary>
    private void SetPalette(int aPalette)
    {
        _palette = aPalette;
        int mapping = CCharacterSelect.Inst.GetPalette(_character.id, _palette);
        if (mapping < 0)
        {
            _paletteSwapper.SetSwapActive(false);
        }
        else
        {
            _paletteSwapper.SetPalettes(_character.originalPalette, _character.GetPalette(mapping));
            _paletteSwapper.ApplyPalette();
            _paletteSwapper.SetSwapActive(true);
        }
        _player.palette = mapping;
    }

    /// <summary>
    /// Tints the portrait and picks the overlay animation by availability; skipped during
    /// READY_TRANSITION so the ready animation is not replaced.
    /// </summary>
    public void CheckAvailable()
    {
        if (_state != State.READY_TRANSITION)
        {
            // The portrait is turned off while its material changes and restored to its previous
            // active state, so the call never changes its visibility.
            bool wasActive = _portrait.gameObject.activeSelf;
            _portrait.gameObject.SetActive(false);
            if (CCharacterSelect.Inst.CharAvailable(_charNum))
            {
                _portrait.material.color = Color.white;
                _portrait.material.SetFloat(PARAM_VALUE, 0);
                _readyTransition.Play(ANIM_WAITING);
            }
            else
            {
                // Unavailable: white at _disabledOpacity alpha with the effect fully on.
                var color = Color.white;
                color.a = _disabledOpacity;
                _portrait.material.color = color;
                _portrait.material.SetFloat(PARAM_VALUE, 1);
                _readyTransition.Play(ANIM_DISABLED);
            }
            _portrait.gameObject.SetActive(wasActive);
        }
    }

    public void RemoveChar()
    {
        SetState(State.NOISE);
    }

    public void Unselect()
    {
        SetState(State.CHOOSING_TRANSITION);
    }

    /// <summary>
    /// Empties the slot, then shows the name panel with the localized unavailable text instead of
    /// the press-start prompt NOISE just showed.
    /// </summary>
    public void SetUnavailable()
    {
        SetState(State.NOISE);
        _text.SetText(CGameStrings.Inst.GetGeneral("UNAVAILABLE"));
        SetTextState(true);
    }

    private void SetTextState(bool aState)
    {
        if (aState)
        {
            _namePanel.SetActive(true);
            _pressStartObj.SetActive(false);
        }
        else
        {
            _namePanel.SetActive(false);
            _pressStartObj.SetActive(true);
        }
    }

    /// <summary>
    /// Each animator starts at a random point of the clip so they play out of phase.
    /// </summary>
    private void PlayAnimation(int aAnim)
    {
        for (int i = 0; i < _animator.Length; i++)
        {
            _animator[i].Play(aAnim, 0, Random.value);
        }
    }

    public void SetColor(Color aColor)
    {
        for (int i = 0; i < _colorables.Length; i++)
        {
            _colorables[i].color = aColor;
        }
    }

    /// <summary>
    /// Writes the cached color back to the assignment; does nothing before SetPlayer.
    /// </summary>
    public void ResetColor()
    {
        if (_player != null)
        {
            _player.color = _playerColor;
        }
    }

    public int GetCharNum()
    {
        return _charNum;
    }

    /// <summary>
    /// Empty slots match no device; keyboard players match only KEYBOARD_ID and joystick players
    /// their joystick number.
    /// </summary>
    public bool IsDevice(int aDevice)
    {
        if (_state == State.NOISE)
        {
            return false;
        }
        if (_player.isKeyboard)
        {
            return aDevice == CInputModule.KEYBOARD_ID;
        }
        return _player.joystickNum == aDevice;
    }

    public CPlayerAssign GetAssign()
    {
        return _player;
    }

    /// <summary>
    /// Counts the ready transition as ready too.
    /// </summary>
    public bool IsReady()
    {
        return _state == State.READY || _state == State.READY_TRANSITION;
    }

    public int GetJoystick()
    {
        return _player.joystickNum;
    }

    public bool IsEmpty()
    {
        return _state == State.NOISE;
    }

    /// <summary>
    /// Only a READY slot is sent back to choosing; other states are left as they are.
    /// </summary>
    public void SetChoosing()
    {
        if (_state == State.READY)
        {
            SetState(State.CHOOSING_TRANSITION);
            CCharacterSelect.Inst.RefreshCharacters();
        }
    }
}
