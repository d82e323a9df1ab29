/*
 * Runs the end-of-match screen. SetPlayer orders the players, saves match data, rebuilds one
 * victory card per player, and picks menu, music and default button by arcade mode and win. It
 * then enters FALLING. APIUpdate then steps a state machine: FALLING slides the monitor down into
 * place along a curve, IDLE waits, CAMERA_PAN pans the podium camera and fires _onPan, and WAITING
 * shows the info panel. When unlocks are pending, _onPan starts ShowUnlocks, and the
 * _preventAutoSelect flag leaves choosing the default button to that coroutine instead of WAITING.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CVictoryPanel : CMenu
{
    private enum State
    {
        FALLING,
        IDLE,
        CAMERA_PAN,
        WAITING
    }
    #region INSPECTOR
    [SerializeField]
    Selectable _arcadeDefaultSelected = null;
    [SerializeField]
    Selectable _normalDefaultSelected = null;
    [SerializeField]
    CText _text = null;
    [SerializeField]
    RawImage _image = null;
    [SerializeField]
    GameObject _victoryCardPrefab = null;
    [SerializeField]
    Transform _victoryCardsParent = null;
    [SerializeField]
    Transform _monitor = null;
    [SerializeField]
    AnimationCurve _fallCurve = null;
    [SerializeField]
    float _dropTime = .3f;
    [SerializeField]
    float _waitTime = 3;
    [SerializeField]
    Color[] _placeColors = null;
    [SerializeField]
    AudioClip _victoryMusic = null;
    [SerializeField]
    AudioClip _arcadeVictoryMusic = null;
    [SerializeField]
    AudioClip _defeatMusic = null;
    [SerializeField]
    GameObject _info = null;
    [SerializeField]
    GameObject _matchData = null;
    [SerializeField]
    GameObject _menu = null;
    [SerializeField]
    GameObject _arcadeMenu = null;
    [SerializeField]
    GameObject _arcadeNextButton = null;
    [SerializeField]
    Selectable _arcadeRestartButton = null;
    /// <summary>
    /// "Pressed" plays the unlocked character's victory pose; the slide hashes move the unlock
    /// panels in and out.
    /// </summary>
    readonly int TRIGGER_VICTORY = Animator.StringToHash("Pressed");
    readonly int TRIGGER_TRANSITION_IN = Animator.StringToHash("SlideIn");
    readonly int TRIGGER_TRANSITION_OUT = Animator.StringToHash("SlideOut");


    [Header("Unlockable")]
    [SerializeField]
    GameObject _unlockedCamera = null;
    [SerializeField]
    GameObject _unlockedPalettePanel = null;
    [SerializeField]
    Animator _unlockedAnimator = null;
    [SerializeField]
    CPaletteSwapper _unlockedPaletteSwapper = null;
    [SerializeField]
    CReskinWithReference _unlockOutlineReskiner = null;
    [SerializeField]
    Animator _unlockedPaletteAnimator = null;
    [SerializeField]
    GameObject _unlockedCharacterPanel = null;
    [SerializeField]
    Animator _unlockedCharacterAnimator = null;

    [SerializeField]
    GameObject[] _toDisplayOnlyOnArcade = null;
    #endregion
    #region PRIVATES
    State _state;
    float _stateTime;
    Vector3 _originPosition;
    Vector3 _targetPosition;

    int _curUnlockInd;
    /// <summary>
    /// When true, WAITING does not select the default button; ShowUnlocks selects it once the
    /// unlocks are done.
    /// </summary>
    bool _preventAutoSelect;

    /// <summary>
    /// Created once and cleared on every FALLING entry, so an unlock listener from an earlier
    /// showing cannot fire again.
    /// </summary>
    UnityEngine.Events.UnityEvent _onPan;
    #endregion
    #region OVERRIDES

    public void SetPlayer()
    {
        CAudioManager.Inst.GetMusicSource().SetVolume(1);

        // Players must be ordered before the cards are built, because the card loop reads each
        // player's place.
        CGameManager.Inst.OrderPlayers();

        CGameManager.Inst.SetLastMatchData();
        CMatchDataCollection.Save();

        //Clear all victory cards
        for (int i = 0; i < _victoryCardsParent.childCount; i++)
        {
            Destroy(_victoryCardsParent.GetChild(i).gameObject);
        }

        //Create new ones using info from GameManager
        for (int i = 0; i < CGameManager.Inst.GetPlayersLength(); i++)
        {
            CVictoryCard card = Instantiate(_victoryCardPrefab).GetComponent<CVictoryCard>();
            card.SetParent(_victoryCardsParent);
            card.SetPlayer(CGameManager.Inst.GetPlayer(i));
            card.SetScale(Vector3.one);
            int place = CGameManager.Inst.GetPlayerPlace(i);
            // Places start at 1, so first place uses _placeColors[0]; each place must lie between
            // 1 and the array length.
            card.SetPlace(place, _placeColors[place - 1]);
        }

        bool arcadeMenu = CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade;
        _menu.SetActive(!arcadeMenu);
        _arcadeMenu.SetActive(arcadeMenu);

        if (arcadeMenu)
        {
            // In arcade mode the game manager is taken to be a CArcadeManager. Winning shows the
            // Next button and defaults to it; losing defaults to Restart.
            bool winCondition = (CGameManager.Inst as CArcadeManager).Win();
            _arcadeNextButton.SetActive(winCondition);
            if (winCondition)
            {
                CAudioManager.Inst.PlayMusic(_arcadeVictoryMusic);
                _defaultSelected = _arcadeDefaultSelected;
            }
            else
            {
                CAudioManager.Inst.PlayMusic(_defeatMusic);
                _defaultSelected = _arcadeRestartButton;
            }
        }
        else
        {
            CAudioManager.Inst.PlayMusic(_victoryMusic);
            _defaultSelected = _normalDefaultSelected;
        }
        // The podium is set up before the monitor starts falling, so it has the ordered players
        // when the camera pans later.
        CPodium.Inst.SetPlayers();
        SetState(State.FALLING);
    }
    public override void APIInit()
    {
        base.APIInit();
    }
    #endregion

    #region
    void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0;

        if (_state == State.FALLING)
        {
            // The monitor's placed position becomes the target, and it is lifted one screen height
            // above. With a screen height of 1080 it starts 1080 units higher.
            _targetPosition = _monitor.position;
            _monitor.position = _targetPosition + Vector3.up * Screen.height;
            _originPosition = _monitor.position;

            _info.SetActive(false);
            // Match data is toggled only in arcade mode, where it shows only on a win; in other
            // modes it keeps its current state.
            if(CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade)
            {
                _matchData.SetActive((CGameManager.Inst as CArcadeManager).Win());
            }
            _unlockedCharacterPanel.SetActive(false);
            _unlockedPalettePanel.SetActive(false);

            _preventAutoSelect = false;
            if (_onPan == null)
            {
                _onPan = new UnityEngine.Events.UnityEvent();
            }
            else
            {
                _onPan.RemoveAllListeners();
            }
            // Any pending unlock turns on the unlock camera, holds back auto-selection, and queues
            // ShowUnlocks to start when the pan begins.
            if (CGlobalValues.currentUnlock != null && CGlobalValues.currentUnlock.Length > 0)
            {
                _preventAutoSelect = true;
                
                _unlockedCamera.SetActive(true);

                _onPan.AddListener(() => StartCoroutine(ShowUnlocks()));
             }
            else
            {
                _unlockedCamera.SetActive(false);
            }
            bool arcade = CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade;
            for(int i = 0; i < _toDisplayOnlyOnArcade.Length;i++)
            {
                _toDisplayOnlyOnArcade[i].SetActive(arcade);
            }
        }
        else if (_state == State.IDLE)
        {

        }
        else if (_state == State.CAMERA_PAN)
        {
            CPodium.Inst.PanCamera();
            // Listeners run right after the pan starts, so the unlock sequence plays alongside the
            // pan.
            _onPan.Invoke();
        }
        else if (_state == State.WAITING)
        {
            _info.SetActive(true);
            if (!_preventAutoSelect)
            {
                _defaultSelected.Select();
            }
        }
    }

    /// <summary>
    /// Shows each entry of CGlobalValues.currentUnlock in order. A palette unlock shows the
    /// character in the new palette for three unscaled seconds, then slides out. A character unlock
    /// waits until the player presses accept. A one-second pause follows each entry. The last entry
    /// is handled after the loop and stays on screen; a final palette does not wait at all. Finally
    /// the default button is selected.
    /// </summary>
    IEnumerator ShowUnlocks()
    {

        _unlockedPalettePanel.SetActive(true);
        for (int i = 0;i < CGlobalValues.currentUnlock.Length-1;i++)
        {
            _unlockedCharacterPanel.SetActive(false);
            _unlockedPalettePanel.SetActive(false);
            var tItem = CGlobalValues.currentUnlock[i];
            

            if (tItem.type == CUnlockables.Type.Palette)
            {
                _unlockedPalettePanel.SetActive(true);
                // Palette entries look up the character through the character field and the
                // palette through index.
                var tChar = CGlobalValues.Characters[tItem.character];
                // Clearing the controller before assigning it resets the animator even when the
                // same controller is set again. The one-frame yield lets it take effect before
                // palette and triggers are applied.
                _unlockedAnimator.runtimeAnimatorController = null;
                _unlockedAnimator.runtimeAnimatorController = tChar.controllerUI;
                yield return null;

                _unlockedPaletteSwapper.SetPalettes(tChar.originalPalette, tChar.palettes[tItem.index]);
                _unlockedPaletteSwapper.ApplyPalette();
                _unlockedPaletteSwapper.SetSwapActive(true);
                _unlockOutlineReskiner.SetSpriteSheet(tChar.outline);
                _unlockedPaletteAnimator.SetTrigger(TRIGGER_TRANSITION_IN);

                _unlockedAnimator.SetTrigger(TRIGGER_VICTORY);
                yield return new WaitForSecondsUnscaled(3);


                _unlockedPaletteAnimator.SetTrigger(TRIGGER_TRANSITION_OUT);
            }
            else if (tItem.type == CUnlockables.Type.Character)
            {
                _unlockedCharacterPanel.SetActive(true);
                // For character entries, index is the character itself.
                var tChar = CGlobalValues.Characters[tItem.index];
                _unlockedAnimator.runtimeAnimatorController = null;
                _unlockedAnimator.runtimeAnimatorController = tChar.controllerUI;
                yield return null;

                _unlockedPaletteSwapper.SetSwapActive(false);
                _unlockOutlineReskiner.SetSpriteSheet(tChar.outline);
                _unlockedCharacterAnimator.SetTrigger(TRIGGER_TRANSITION_IN);
                // Clearing the selection means the accept press that dismisses the panel has no
                // selected button to activate.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

                _preventAutoSelect = true;
                _unlockedAnimator.SetTrigger(TRIGGER_VICTORY);

                // Polled once per frame until accept is pressed.
                while (!(CGlobalValues.Inst.PlayerPressed(CInputModule.Inst.acceptButton, CInputModule.Inst.acceptKey)))
                    yield return null;


                _unlockedCharacterAnimator.SetTrigger(TRIGGER_TRANSITION_OUT);
            }

            yield return new WaitForSecondsUnscaled(1);
        }
        _unlockedCharacterPanel.SetActive(false);
        _unlockedPalettePanel.SetActive(false);
        var item = CGlobalValues.currentUnlock[CGlobalValues.currentUnlock.Length - 1];

        if (item.type == CUnlockables.Type.Palette)
        {
            _unlockedPalettePanel.SetActive(true);
            var tChar = CGlobalValues.Characters[item.character];
            _unlockedAnimator.runtimeAnimatorController = null;
            _unlockedAnimator.runtimeAnimatorController = tChar.controllerUI;
            yield return null;

            _unlockedPaletteSwapper.SetPalettes(tChar.originalPalette, tChar.palettes[item.index]);
            _unlockedPaletteSwapper.ApplyPalette();
            _unlockedPaletteSwapper.SetSwapActive(true);
            _unlockOutlineReskiner.SetSpriteSheet(tChar.outline);
            _unlockedPaletteAnimator.SetTrigger(TRIGGER_TRANSITION_IN);


           
        }
        else if (item.type == CUnlockables.Type.Character)
        {
            _unlockedCharacterPanel.SetActive(true);
            var tChar = CGlobalValues.Characters[item.index];
            _unlockedAnimator.runtimeAnimatorController = null;
            _unlockedAnimator.runtimeAnimatorController = tChar.controllerUI;
            yield return null;

            _unlockedPaletteSwapper.SetSwapActive(false);
            _unlockOutlineReskiner.SetSpriteSheet(tChar.outline);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            _preventAutoSelect = true;
            _unlockedCharacterAnimator.SetTrigger(TRIGGER_TRANSITION_IN);
            _unlockedAnimator.SetTrigger(TRIGGER_VICTORY);

            while (!(CGlobalValues.Inst.PlayerPressed(CInputModule.Inst.acceptButton, CInputModule.Inst.acceptKey)))
                yield return null;


            _unlockedCharacterAnimator.SetTrigger(TRIGGER_TRANSITION_OUT);
        }
        // Waits one frame, then makes the selection that WAITING skipped because
        // _preventAutoSelect was set.
        yield return null;
        _defaultSelected.Select();
    }
    #endregion

    #region APIUPDATE
    public override void APIUpdate()
    {

        base.APIUpdate();
        // The podium is updated every frame, in every state.
        CPodium.Inst.APIUpdate();


        if(_state == State.IDLE)
        {
            if(_stateTime >= _waitTime)
            {
                SetState(State.CAMERA_PAN);
                return;
            }
        }
        else if(_state == State.FALLING)
        {
            if (_stateTime < _dropTime)
            {
                // The curve is sampled at normalized time, e.g. _dropTime 0.3 and stateTime 0.15
                // evaluate the curve at 0.5.
                _monitor.position = CMath.Vector3Lerp(_originPosition, _targetPosition, _fallCurve.Evaluate(_stateTime / _dropTime));
            }
            else
            {
                // Snaps to the exact target so no partial step is left at the end of the drop.
                _monitor.position = _targetPosition;

                SetState(State.IDLE);
                return;
            }
        }
        else if (_state == State.CAMERA_PAN)
        {
            // Stays in CAMERA_PAN until the podium reports the pan has finished.
            if (!CPodium.Inst.IsPaning())
            {
                SetState(State.WAITING);
                return;
            }
        }
        else if(_state == State.WAITING)
        {
            
        }

        // Uses unscaled time; transitions return early, so every state starts its timer at zero.
        _stateTime += CTimeKeeper.RealDeltaTime;
    }

    public override void Show()
    {
        // Only activates the object; the state machine starts from SetPlayer.
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        base.Hide();

        // Clears the UI selection so no button on the hidden panel stays selected.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    public void Replay()
    {
        // The panel is hidden and the canvas reset before the scene restarts.
        Hide();
        CGameCanvas.Inst.Restart();
        CGameManager.Inst.RestartScene();
    }

    public void GoToMainMenu()
    {
        Hide();
        CGameCanvas.Inst.Restart();
        CGameManager.Inst.BackToMainMenu();
    }

    public void Next()
    {   
        // Purges the game manager in every mode, but only arcade mode then loads stage select,
        // with the arcade flag set.
        CGameManager.Inst.Purge();

        if(CGameManager.Inst.GetSpecial() == MatchData.Special.Arcade)
        {
            CGlobalValues.ArcadeModeOn = true;
            CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.STAGE_SELECT, true);
        }
    }
    #endregion
}
