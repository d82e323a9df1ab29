/*
 * Builds a horizontal strip of stage panels and lets a player scroll through it and pick one.
 * APIInit sizes the strip and creates one panel per stage. In arcade mode these are the arcade
 * stages, locked beyond the cleared count, with an optional locked coming-soon panel at the end;
 * otherwise a random-stage panel comes first, followed by the regular stages. Show chooses the
 * starting panel from CGlobalValues.showStage and refreshes arcade lock and challenge marks.
 * SelectPanel sets a target offset and enters SELECTING, in which APIUpdate slides the strip there
 * over _selectionTime before returning to IDLE, where direction, accept and back input are read.
 */
using UnityEngine;
using UnityEngine.UI;

public class CStageSelect : CMenu {

    /// <summary>
    /// In IDLE the menu reads input; in SELECTING the strip is animating toward the new panel and
    /// no input is read until it lands.
    /// </summary>
    private enum State{ IDLE, SELECTING }

    private const string TEXT_COMING_SOON = "COMING_SOON";

    [SerializeField]
    private GameObject _stagePanel;
    [SerializeField]
    private RectTransform _stagesRect;
    [SerializeField]
    private Sprite _randomThumbnail;
    [SerializeField]
    private float _stageSize = 300f;
    [SerializeField]
    private float _selectionTime = 0.3f;
    [SerializeField]
    private bool _comingSoon = false;

    [SerializeField]
    private UnityEngine.Events.UnityEvent _onPlayersReady;
    [SerializeField]
    private UnityEngine.Events.UnityEvent _onTeams;
    [SerializeField]
    private CMenu _arcadePrevious;

	/// <summary>
	/// Panels are stored in display order; outside arcade mode index 0 is the random panel, so
	/// panel i shows StagesOrder[i - 1].
	/// </summary>
	private CStagePanel[] _stages;
    private int _selection;
    /// <summary>
    /// Both offsets are measured from the strip's left edge; setting the anchored x to _halfWidth
    /// minus an offset puts that point of the strip at the anchor.
    /// </summary>
    private float _originalPosition;
    private float _position;
    private float _halfWidth;
    private float _spacing;
    private State _state;
    /// <summary>
    /// Seconds since the last SetState; SetState zeroes it and the end of APIUpdate advances it.
    /// </summary>
    private float _stateTime;


	public override void APIInit()
	{
        base.APIInit();
        // Array size is N + 1 in arcade mode with coming soon, N in arcade mode without it, and N
        // + 1 otherwise to make room for the random panel.
        if(CGlobalValues.ArcadeModeOn)
        {
            if(_comingSoon)
            {
                _stages = new CStagePanel[CGlobalValues.ArcadeStagesOrder.Length + 1];
            }
            else
            {
                _stages = new CStagePanel[CGlobalValues.ArcadeStagesOrder.Length];
            }
        }
        else
        {
            _stages = new CStagePanel[CGlobalValues.StagesOrder.Length + 1];
        }
        _spacing = _stagesRect.GetComponent<HorizontalLayoutGroup>().spacing;
        // Width covers every panel plus the gaps between them; for 5 panels of 300 with spacing 20
        // this is 1500 + 80 = 1580, so _halfWidth is 790.
        _stagesRect.sizeDelta = new Vector2(_stageSize * _stages.Length + _spacing * (_stages.Length - 1), _stagesRect.sizeDelta.y);
        _halfWidth = _stagesRect.sizeDelta.x / 2;

        CStagePanel tPanel;
        if(!CGlobalValues.ArcadeModeOn)
        {
            tPanel = Instantiate(_stagePanel).GetComponent<CStagePanel>();
            tPanel.SetName(CGameStrings.Inst.GetGeneral("RANDOM"));
            tPanel.SetImage(_randomThumbnail);
            tPanel.SetParent(_stagesRect);
            tPanel.SetScale(Vector3.one);
            _stages[0] = tPanel;
            tPanel.APIInit();
            tPanel.HideLock();
            tPanel.SetChallenges(false, false, false, 0, CProgress.Challenge.NO_DEATHS);
        }
        // Counts only real stage panels: one fewer than the array when a random slot or a
        // coming-soon slot takes the extra entry.
        int tTotal = (CGlobalValues.ArcadeModeOn && !_comingSoon) ? _stages.Length : _stages.Length - 1;
        for (int i = 0; i < tTotal; i++)
        {
            tPanel = Instantiate(_stagePanel).GetComponent<CStagePanel>();
            CStage tStage;
            if(CGlobalValues.ArcadeModeOn)
            {
                tStage = CGlobalValues.ArcadeStages[CGlobalValues.ArcadeStagesOrder[i]];
                tPanel.SetImage(tStage.thumbnail);
                // The first uncleared stage stays open; with 2 stages cleared, stages 0 to 2 are
                // unlocked and stage 3 onwards is locked.
                if(i > CProgress.Inst.clearedArcadeStages)
                    tPanel.Lock();
                else
                    tPanel.HideLock();
                _stages[i] = tPanel;
                // The first flag is true only for stages strictly below the cleared count, so the
                // open but uncleared stage is not marked done.
                tPanel.SetChallenges((CProgress.Inst.clearedArcadeStages > i), CProgress.Inst.clearedTimeTrials[i], CProgress.Inst.clearedChallenges[i], CGlobalValues.ArcadeTimeLimits[i], CGlobalValues.ArcadeChallenges[i]);
            }
            else
            {
                tStage = CGlobalValues.Stages[CGlobalValues.StagesOrder[i]];
                tPanel.SetImage(tStage.thumbnail);
                tPanel.HideLock();
                // Shifted by one because slot 0 holds the random panel.
                _stages[i+1] = tPanel;
                tPanel.SetChallenges(false, false, false, 0, CProgress.Challenge.NO_DEATHS);
            }
            
            
            tPanel.SetName(CGameStrings.Inst.GetStages(tStage.name));
            tPanel.SetParent(_stagesRect);
            tPanel.SetScale(Vector3.one);
            tPanel.APIInit();
        }

        if(_comingSoon && CGlobalValues.ArcadeModeOn)
        {
            tPanel = Instantiate(_stagePanel).GetComponent<CStagePanel>();
            tPanel.Lock();
            tPanel.SetName(CGameStrings.Inst.GetStages(TEXT_COMING_SOON));
            tPanel.SetImage(_randomThumbnail);
            tPanel.SetParent(_stagesRect);
            tPanel.SetScale(Vector3.one);
            tPanel.APIInit();
            tPanel.SetChallenges(false, false, false, 0, CProgress.Challenge.NO_DEATHS);
            // Placed in the last slot, which is how the accept check recognises and rejects it.
            _stages[_stages.Length - 1] = tPanel;
        }


        _selection = 0;
        // Starts on the first panel; with size 300 the offset is 0.5 * 300 = 150.
        _position = (_selection + 0.5f) * _stageSize;
        _stagesRect.anchoredPosition = Vector2.right * (_halfWidth - _position);
	}

    public override void Show()
    {
        base.Show();
        // An out-of-range showStage is clamped here to the last panel or to 0, because SelectPanel
        // itself would wrap a too-large index round to 0.
        if(CGlobalValues.showStage >= 0 && CGlobalValues.showStage < _stages.Length)
            SelectPanel(CGlobalValues.showStage);
        else if(CGlobalValues.showStage >= _stages.Length)
            SelectPanel(_stages.Length - 1);
        else
            SelectPanel(0);
        
        if(CGlobalValues.ArcadeModeOn && _stages != null && _stages.Length > 0)
        {
            // The coming-soon panel is skipped because it has no progress or challenge entries.
            int tTotal = _comingSoon ? _stages.Length - 1 : _stages.Length;
            for (int i = 0; i < tTotal; i++)
            {
                CStagePanel tPanel = _stages[i]; 
                tPanel.SetChallenges((CProgress.Inst.clearedArcadeStages > i), CProgress.Inst.clearedTimeTrials[i], CProgress.Inst.clearedChallenges[i], CGlobalValues.ArcadeTimeLimits[i], CGlobalValues.ArcadeChallenges[i]);
                // While unlockLastStage is set, the lock state is left alone so that SetState can
                // play the unlock once the strip settles on the newly reached stage.
                if(!CGlobalValues.unlockLastStage)
                {
                    if(i > CProgress.Inst.clearedArcadeStages)
                        tPanel.Lock();
                    else
                        tPanel.HideLock();
                }
            }
        }
    }

    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0f;
        switch(_state)
        {
            case State.IDLE:
                // Runs when the strip comes to rest; if it rests on the stage just reached,
                // meaning the index equals the cleared count, the panel is unlocked and the flag
                // cleared so this happens only once.
                if(CGlobalValues.unlockLastStage && _selection == CProgress.Inst.clearedArcadeStages)
                {
                    _stages[_selection].Unlock();
                    CGlobalValues.unlockLastStage = false;
                }
                break;
            case State.SELECTING:
                break;
        }
    }

	public override void APIUpdate()
	{
        base.APIUpdate();
        switch(_state)
        {
            case State.IDLE:
                // Each handled direction returns at once, so one move is taken per frame and the
                // panel updates and timer step are skipped for that frame.
                if(CGlobalValues.Inst.PlayerDirectionPressed(CInputModule.Inst.axisHorizontal, CInputModule.Inst.keyRight, true))
                {
                    SelectNext();
                    return;
                }
                if(CGlobalValues.Inst.PlayerDirectionPressed(CInputModule.Inst.axisHorizontal, CInputModule.Inst.keyLeft, false))
                {
                    SelectPrevious();
                    return;
                }
                if(CGlobalValues.Inst.PlayerPressed(CInputModule.Inst.acceptButton, CInputModule.Inst.acceptKey))
                {
                    if(CGlobalValues.ArcadeModeOn)
                    {
                        // Locked stages and the coming-soon panel only shake and play the disabled
                        // sound; selection and stage stay unchanged.
                        if(_selection > CProgress.Inst.clearedArcadeStages || (_comingSoon && _selection == _stages.Length - 1))
                        {
                            _stages[_selection].Shake();
                            CAudioManager.Inst.PlayFX(CGlobalValues.DisabledSound);
                            return;
                        }
                    }

                    CStage tStage;
                    if(CGlobalValues.ArcadeModeOn)
                    {
                        tStage = CGlobalValues.ArcadeStages[CGlobalValues.ArcadeStagesOrder[_selection]];
                        CGlobalValues.currentArcadeLevel = _selection;
                    } 
                    else
                    {
                        // Analytics receives -1 for the random panel, otherwise the index into
                        // StagesOrder.
                        CAnalytics.SendStage(_selection - 1);
                        if(_selection != 0)
                            tStage = CGlobalValues.Stages[CGlobalValues.StagesOrder[_selection - 1]];
                        else
                            tStage = new CStage(){ stage = -1, name = "RANDOM"};
                    }


                    _stages[_selection].HideLock();
                    
                    CGlobalValues.Inst.SetStage(tStage);
                    MatchData tData = CGlobalValues.Inst.GetMatchData();
                    // Arcade mode always goes to the players-ready step; otherwise the team type
                    // decides, and any type other than SINGLE or TEAM invokes neither event.
                    if(CGlobalValues.ArcadeModeOn || tData.team == MatchData.TeamType.SINGLE)
                        _onPlayersReady.Invoke();
                    else if(tData.team == MatchData.TeamType.TEAM)
                        _onTeams.Invoke();
                }
                if(CGlobalValues.Inst.PlayerBackPressed())
                {
                    // Arcade mode returns to a fixed menu instead of the menu history.
                    if(CGlobalValues.ArcadeModeOn)
                        _manager.ShowMenu(_arcadePrevious);
                    else
                        _manager.ShowPreviousMenu();
                    return;
                }
                break;
            case State.SELECTING:
                // Linear slide over _selectionTime: with 0.3 s, at 0.15 s the strip is halfway
                // between the start and the target offsets.
                if(_stateTime <= _selectionTime)
                {
                    _stagesRect.anchoredPosition = Vector2.right * Mathf.Lerp(_halfWidth - _originalPosition, _halfWidth - _position, _stateTime/_selectionTime);
                }
                else
                {
                    // Snaps to the exact target because the last interpolated frame can stop
                    // short, then highlights the panel and goes back to IDLE.
                    _stagesRect.anchoredPosition = Vector2.right * (_halfWidth - _position);
                    _stages[_selection].Select();
                    SetState(State.IDLE);
                    return;
                }
                break;
        }

        for (int i = 0; i < _stages.Length; i++)
        {
            _stages[i].APIUpdate();
        }

        _stateTime+=Time.deltaTime;
	}

    public void SelectPanel(int aPanel)
    {
        // The old panel is deselected before the index changes. Out-of-range input wraps: -1
        // becomes the last panel and Length becomes 0, so next and previous cycle round.
        _stages[_selection].Deselect();
        if(aPanel < 0)
            _selection = _stages.Length - 1;
        else if(aPanel >= _stages.Length)
            _selection = 0;
        else
            _selection = aPanel;
        // Centre of panel n measured from the strip's left edge, including the gaps; with size 300
        // and spacing 20, panel 1 gives 1.5*320-10 = 470.
        _position = (_selection + 0.5f) * (_stageSize + _spacing) - _spacing * 0.5f;
        // The start offset is read from where the strip is now, so a selection made mid-slide
        // continues smoothly from its current point.
        _originalPosition = _halfWidth - _stagesRect.anchoredPosition.x;
        SetState(State.SELECTING);
    }

    public void SelectNext() 
    {
        SelectPanel(_selection + 1);
    }

    public void SelectPrevious() 
    {
        SelectPanel(_selection - 1);
    }

}
