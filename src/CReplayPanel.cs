/*
 * Shows a logo first, then plays a random replay until it finishes or a player presses accept, and
 * then hands over to the score transition. Show always resets the panel to the logo.
 */
using UnityEngine;

public class CReplayPanel : CMenu
{
    [SerializeField]
    private CDisplayReplay _replay;
    [SerializeField]
    private CGUIObject _logo;
    [SerializeField]
    private GameObject _replayContainer;

    [ReadOnly]
    [SerializeField]
    private State _state;
    private float _stateTime;
    
    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0f;

        if (_state == State.SHOW_LOGO)
        {
            _replayContainer.SetActive(false);
            _logo.Show();
        }
        else if (_state == State.SHOW_REPLAY)
        {
            _logo.Hide();
            _replayContainer.SetActive(true);

            _replay.Play(
                CGameManager.Inst.GetRandomReplay(), 
                CGlobalValues.ReplayFramerate,
                2
            );
        }
    }
    public override void APIUpdate()
    {
        if (_state == State.SHOW_LOGO)
        {

        }
        else if (_state == State.SHOW_REPLAY)
        {
            _replay.APIUpdate();

            // Go to next screen
            if (_replay.IsDone() || CGameManager.Inst.PlayerPressedAccept())
            {
                // Returning here skips base.APIUpdate and the timer for this frame, because the
                // panel is handing over to the score screen.
                CGameCanvas.Inst.ShowScoreTransition();
                return;
            }
        }

        base.APIUpdate();
        _stateTime += CTimeKeeper.RealDeltaTime;
    }
    public override void Show()
    {
        base.Show();
        _replay.Stop();
        SetState(State.SHOW_LOGO);
    }
    /// <summary>
    /// Only this call moves the panel from the logo to the replay. Show on its own leaves it on the
    /// logo.
    /// </summary>
    public void ProcessingIsDone()
    {

        SetState(State.SHOW_REPLAY);
    }

    private enum State
    {
        SHOW_LOGO,
        SHOW_REPLAY,
    }
}
