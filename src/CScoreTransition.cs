/*
 * Animates how a round's points reach the score columns at the top of the screen, then waits for a
 * player to continue. Restart builds one score base, score entry and counter list for each team. A
 * caller then picks a mode with one of the StartSequence methods before calling Show. In the
 * regular modes, points fall in as stacked counters, taking one team at a time in sequence mode;
 * Graffiti matches instead draw one progress line per team. Each path ends in MID_WAIT, which
 * after a pause enters the stored _waitState: WAIT for the next round or WIN for the victory
 * screen.
 */
using System;
using UnityEngine;
using Vectrosity;
using Object=UnityEngine.Object;
using System.Collections.Generic;

// This is the code that makes points drop on the screen
// when a player wins points
public class CScoreTransition : CMenu
{
    /// <summary>
    /// One of these prefabs is picked at random for every new counter.
    /// </summary>
    [SerializeField]
    private GameObject[] _scoreCounterPrefabs;
    // Reference to the counters on top of the screen
    [SerializeField]
    private CScoreBase[] _bases;
    // The text to show a draw
    [SerializeField]
    private CMenu _drawText;

    // Continue buttons
    [SerializeField]
    private CMenu _endRoundMenu;
    [SerializeField]
    private CMenu _endGameMenu;

    // Sound!
    [SerializeField]
    private AudioClip _transitionMusic;
    [SerializeField]
    private AudioClip _endTransitionMusic;

    // Graffiti Battle
    [SerializeField]
    private GameObject _graphTransition;
    [SerializeField]
    private GameObject _scoreTransition;
    [SerializeField]
    private float _graphTransitionTime = 3f;
    [SerializeField]
    private VectorObject2D[] _graphLines;
    [SerializeField]
    private Vector2 _graphSize;
    /// <summary>
    /// Seconds that each graph segment takes to draw. Entering the Graffiti state replaces this
    /// with _graphTransitionTime divided by the sample count.
    /// </summary>
    private float _graphStepTime = 0.1f;
    // The state
    [SerializeField]
    [ReadOnly]
    private State _state;
    /// <summary>
    /// Seconds spent in the current state. SetState resets it, and APIUpdate adds to it at the end
    /// of each frame that does not return early.
    /// </summary>
    private float _stateTime;
    // Score points to show. List of the players in each team
    private List<List<CScoreCounter>> _scoreCounters;
    // Score Counters
    private List<int> _scores;
    /// <summary>
    /// The counter that is falling right now. It is null when a draw or a full column gives no new
    /// counter, and APIUpdate then waits _dropTime instead of waiting for a landing.
    /// </summary>
    private CScoreCounter _curCounter;
    /// <summary>
    /// The top counter of a column before the newest one was added; it is switched off once the
    /// newest one lands.
    /// </summary>
    private CScoreCounter _prevCounter;

    // How much time it takes for the points to drop in
    [SerializeField]
    private float _dropTime = 1f;
    [SerializeField]
    private float _minDropTime = 0.01f;
    /// <summary>
    /// The most counters stacked in one column. Past this, the top counter shows the running total
    /// instead.
    /// </summary>
    [SerializeField]
    private int _maxCounters = 5;
    [SerializeField]
    private float _waitTimeAfterTransition = 1f;
    [SerializeField]
    private float _musicTransitionVolume = 0.3f;

    // The player whose points have been another is dropped
    private int _player;
    // Current player to show points of
    private int _currentPlayer;
    /// <summary>
    /// Index of the team that won the match, or -1 while the match goes on. It decides between WIN
    /// and WAIT after the drop.
    /// </summary>
    private int _winner;
    // Should these points be dropped one by one?
    private bool _useSequence;
    /// <summary>
    /// Only Wait sets this. If it is true when WAIT is accepted, a sudden death round is started
    /// before StartRound.
    /// </summary>
    private bool _suddenDeath;
    // What state is waited after the percentages are dropped
    private State _waitState;

    /// <summary>
    /// Source of the transition music from sequence mode, kept so MID_WAIT can stop it and play the
    /// end clip once.
    /// </summary>
    private CAudioSource _transitionFX;

    // Graffiti-specific
    private int _lineIndex;
    /// <summary>
    /// Scaled graph points indexed by [sample, team], filled when the Graffiti state starts.
    /// </summary>
    private Vector2[,] _graphScores;
    // Colors
    private Color[] _color;

    public override void APIInit()
    {
        base.APIInit();
        // Both lists must exist before Restart, because its Clear call loops over them.
        _scoreCounters = new List<List<CScoreCounter>>();
        _scores = new List<int>();

        Restart();
        Hide();
    }
    // Call to prepare for a new match
    public void Restart()
    {
        // Clear destroys counters from an earlier match and empties both lists. That way the Add
        // calls below put team i at the same index i in _scores, _scoreCounters, _bases and
        // _color.
        Clear();

        _color = new Color[CGameManager.Inst.GetNumberOfTeams()];

        // Create the player list
        string prefix;
        // In single mode each team is one player, so base i takes player i's color and portrait,
        // and a label made of the short player word followed by i + 1.
        if (CGameManager.Inst.TeamTypeIs(MatchData.TeamType.SINGLE))
        {
            prefix = CGameStrings.Inst.GetGeneral("PLAYER_SHORT");
            for (int i = 0; i < CGameManager.Inst.GetNumberOfTeams(); i++)
            {
                _scores.Add(0);
                _scoreCounters.Add(new List<CScoreCounter>());

                // Setup the base
                CScoreBase scoreBase = _bases[i];
                CPlayer player = CGameManager.Inst.GetPlayer(i);
                scoreBase.SetColor(player.GetColor());
                scoreBase.SetText(prefix + " " + (i + 1).ToString());

                // Set portraits
                scoreBase.ClearPortraits();
                scoreBase.AddPortrait(player.GetCharacter().portrait);

                _color[i] = player.GetColor();
            }
        }
        else if (CGameManager.Inst.TeamTypeIs(MatchData.TeamType.TEAM))
        {
            // In team mode the base uses the team color and gets one portrait for each member of
            // the team.
            prefix = CGameStrings.Inst.GetGeneral("TEAM_SHORT");
            for (int i = 0; i < CGameManager.Inst.GetNumberOfTeams(); i++)
            {
                _scores.Add(0);
                _scoreCounters.Add(new List<CScoreCounter>());

                // Setup the base
                CScoreBase scoreBase = _bases[i];
                scoreBase.SetColor(CGameManager.Inst.GetTeamColor(i));
                scoreBase.SetText(prefix + " " + (i + 1).ToString());

                // Set portraits
                List<CPlayer> players = CGameManager.Inst.GetPlayersInTeam(i);
                scoreBase.ClearPortraits();
                for (int j = 0; j < players.Count; j++)
                {
                    scoreBase.AddPortrait(players[j].GetCharacter().portrait);
                }

                // Color
                _color[i] = CGameManager.Inst.GetTeamColor(i);
            }
        }

        // Graffiti matches turn the graph objects on. Other matches turn the graph off and the
        // score display on.
        if (CGlobalValues.Inst.GetMatchData().special == MatchData.Special.Graffiti)
        {
            _graphTransition.SetActive(true);
        }
        else
        {
            _graphTransition.SetActive(false);
            _scoreTransition.SetActive(true);
        }

        // Turn on correct objects
        for (int i = 0; i < CGameManager.Inst.GetNumberOfTeams(); i++)
        {
            // Only the first bases, one per team, stay active. With two teams, bases 2 and up are
            // hidden.
            _bases[i].gameObject.SetActive(true);
        }
        for (int i = CGameManager.Inst.GetNumberOfTeams(); i < _bases.Length; i++)
        {
            _bases[i].gameObject.SetActive(false);
        }

        // -1 means there is no match winner until StartWinSequence or the sequence mode sets one.
        _winner = -1;

        _endRoundMenu.Hide();
        _endGameMenu.Hide();
    }

    public void Clear()
    {
        // Counter GameObjects are destroyed before the lists are emptied; otherwise they would
        // stay in the scene with no reference left here.
        for (int i = 0; i < _scoreCounters.Count; i++)
        {
            List<CScoreCounter> list = _scoreCounters[i];
            for (int j = 0; j < list.Count; j++)
            {
                Object.Destroy(list[j].gameObject);
            }
        }
        for (int i = 0; i < _graphLines.Length; i++)
        {
            _graphLines[i].ClearMesh();
        }
        _scoreCounters.Clear();
        _scores.Clear();
    }

    // Change stated
    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0f;

        // When points drop...
        if (_state == State.TRANSITIONING)
        {
            // Cleared on every new drop, so a sudden death flag from an earlier wait does not
            // carry over.
            _suddenDeath = false;

            // Check if draw
            if (_player != -1 || _useSequence)
            {
                // Outside sequence mode, a _player of -1 means a draw, and only the draw text is
                // shown. In sequence mode, a point always goes to _currentPlayer.
                _drawText.Hide();

                int player = _player;
                if (_useSequence)
                {
                    player = _currentPlayer;
                }
                // _scores counts the points already shown, one for each entry into this state.
                // GetNext compares it against the game's score.
                _scores[player]++;

                // Reuse the last counter when the column is full
                if (_scoreCounters[player].Count >= _maxCounters)
                {
                    // With the default _maxCounters of 5, a sixth point reuses the fifth counter,
                    // shows 6 on it and replays its land animation.
                    CScoreCounter counter = _scoreCounters[player][_scoreCounters[player].Count - 1];
                    counter.SetText((_scores[player]).ToString());
                    counter.PlayLandAnim();
                    // Make counter permanent
                    _curCounter = null;
                }
                // Add new counter
                else
                {
                    AddCounter(player);
                }
            }
            else
            {
                _drawText.Show();
            }
        }
        else if (_state == State.PERCENTAGE_TRANSITION)
        {
            // Each active line starts with two points at the origin. Index 0 stays fixed, and
            // index 1 is the head that APIUpdate moves toward the first sample.
            int players = CGameManager.Inst.GetNumberOfTeams();
            _lineIndex = 0;
            _drawText.Hide();
            for (int i = 0; i < players; i++)
            {
                _graphLines[i].gameObject.SetActive(true);
                
                VectorObject2D line = _graphLines[i];
                line.vectorLine.points2 = new List<Vector2>();
                line.vectorLine.points2.Add(Vector2.zero);
                line.vectorLine.points2.Add(Vector2.zero);

                
                line.color = _color[i];
                line.vectorLine.color = _color[i];

                line.vectorLine.Draw();
            }
            for (int i = players; i < _graphLines.Length; i++)
            {
                _graphLines[i].gameObject.SetActive(false);
            }

            // The progress table is read as [sample, team]. APIUpdate needs its first dimension to
            // be at least GraffitiSampleAmount and its second to be at least the team count.
            int[,] data = CGameManager.Inst.GetGraffitiProgress();

            // Data
            _graphScores = new Vector2[data.GetLength(0), data.GetLength(1)];
            int max = 0;
            // Get the max
            for (int x = 0; x < data.GetLength(0); x++)
            {
                for (int y = 0; y < data.GetLength(1); y++)
                {
                    int value = data[x,y];
                    if (value > max)
                        max = value;

                    // Sample x becomes the point (x, value) before scaling.
                    _graphScores[x,y] = Vector2.right * x + Vector2.up * value;
                }
            }
            // Normalize number
            Vector2 scale = Vector2.one;
            // If every value is 0, max stays 0; dividing by at least 1 keeps the zeros at zero.
            scale.y = _graphSize.y / Mathf.Max(max, 1);
            // For example, a _graphSize of (400, 200), a max of 50 and 20 samples give a scale of
            // (20, 4), so sample 5 with value 25 lands at (100, 100). The largest value reaches
            // _graphSize.y.
            scale.x = _graphSize.x / CGlobalValues.GraffitiSampleAmount;
            for (int x = 0; x < data.GetLength(0); x++)
            {
                for (int y = 0; y < data.GetLength(1); y++)
                {
                    _graphScores[x,y] = Vector2.Scale(_graphScores[x,y], scale);
                }
            }

            // With the default 3 seconds and 20 samples, each segment takes 0.15 seconds.
            _graphStepTime = _graphTransitionTime / CGlobalValues.GraffitiSampleAmount;
        }
        // Wait and fade
        else if (_state == State.MID_WAIT)
        {
            // Only the sequence-mode StartSequence sets _transitionFX, so the end clip follows
            // only that music. Clearing the field stops the clip from playing twice.
            if (_transitionFX != null)
            {
                _transitionFX.Stop();
                _transitionFX = null;

                // End transition
                CAudioManager.Inst.PlayFX(_endTransitionMusic, false, Vector3.zero);
            }
        }
        // Allow to continue
        else if (_state == State.WAIT)
        {
            _endRoundMenu.Show();
        }
        // Allow to continue
        else if (_state == State.WAIT_WIN)
        {
            _endRoundMenu.Show();
        }
        // Show victory screen
        else if (_state == State.WIN)
        {
            // The round menu is swapped for the end-game menu, and the canvas receives the winner
            // index.
            _endRoundMenu.Hide();
            _endGameMenu.Show();
            CGameCanvas.Inst.ShowVictory(_winner);
        }
    }

    // Operate one frame
    public override void APIUpdate()
    {
        if (_state == State.IDLE)
        {

        }
        else if (_state == State.TRANSITIONING)
        {
            // Update counter positions
            for (int i = 0; i < _scoreCounters.Count; i++)
            {
                // Every counter in every column gets its update this frame, not only the falling
                // one.
                for (int j = 0; j < _scoreCounters[i].Count; j++)
                {
                    _scoreCounters[i][j].APIUpdate();
                }
            }
            // When done dropping, fade in and load
            if ((_curCounter == null && _stateTime > _dropTime)
                || (_curCounter != null && !_curCounter.IsFalling()))
            {
                // The landed counter gets its number only now, because AddCounter left it blank
                // while it was falling.
                UpdateCounterText();

                if (_useSequence)
                {
                    // In sequence mode, teams take turns. GetNext finds the next team still
                    // behind, and re-entering TRANSITIONING adds that team's next point. Once no
                    // team is behind, a match winner leads to WIN, a draw leads to a sudden death
                    // wait, and anything else leads to a plain wait.
                    GetNext();
                    if (_currentPlayer != -1)
                    {
                        SetState(State.TRANSITIONING);
                    }
                    // Wait, then go to endgame
                    else if (_winner != -1)
                    {
                        _waitState = State.WIN;
                        SetState(State.MID_WAIT);
                    }
                    // Go to next round
                    else if (_player == -1)
                    {
                        Wait(true, true);
                    }
                    else
                    {
                        Wait();
                    }
                }
                // Go to next round
                else if (_winner != -1)
                {
                    _waitState = State.WIN;
                    SetState(State.MID_WAIT);
                }
                else
                {
                    _waitState = State.WAIT;
                    SetState(State.MID_WAIT);
                }
                // Returning skips the timer update, so the new state starts at zero.
                return;
            }
        }
        else if (_state == State.PERCENTAGE_TRANSITION)
        {
            if (_lineIndex < CGlobalValues.GraffitiSampleAmount)
            {
                // The share of the current segment drawn so far. With 0.15 seconds per segment,
                // 0.075 seconds in gives 0.5, and the head sits halfway between the previous point
                // and its target.
                float percentageDone = _stateTime / _graphStepTime;
                // Not done, move lerped line
                if (percentageDone < 1f)
                {
                    for (int lineIndex = 0; lineIndex < CGameManager.Inst.GetNumberOfTeams(); lineIndex++)
                    {
                        VectorObject2D graffitiLine = _graphLines[lineIndex];
                        // Only the head at _lineIndex + 1 moves; the earlier points are fixed.
                        graffitiLine.vectorLine.points2[_lineIndex + 1] = Vector2.Lerp(
                            graffitiLine.vectorLine.points2[_lineIndex],
                            _graphScores[_lineIndex, lineIndex],
                            percentageDone);
                        graffitiLine.vectorLine.Draw();
                    }
                }
                // Done, add new vector (to avoid triggering the List.add )
                else
                {
                    for (int lineIndex = 0; lineIndex < CGameManager.Inst.GetNumberOfTeams(); lineIndex++)
                    {
                        VectorObject2D graffitiLine = _graphLines[lineIndex];
                        Vector2 graphPoint = _graphScores[_lineIndex, lineIndex];
                        // The head snaps to its target, and a copy is appended to become the head
                        // of the next segment, so each line grows by one point per sample.
                        graffitiLine.vectorLine.points2[_lineIndex + 1] = graphPoint;
                        graffitiLine.vectorLine.points2.Add(graphPoint);
                        graffitiLine.vectorLine.Draw();
                    }
                    // Move to next index
                    _lineIndex++;
                    // Restart timer
                    _stateTime = 0f;
                }
            }
            else
            {
                // Go to win
                if (_winner != -1)
                {
                    _waitState = State.WIN;
                    SetState(State.MID_WAIT);
                }
                // Go to wait
                else
                {
                    // Without a match winner, the draw text is shown before waiting, whatever the
                    // lines show.
                    _drawText.Show();
                    _waitState = State.WAIT;
                    SetState(State.MID_WAIT);
                }
            }
        }
        // Wait for player to press acept
        else if (_state == State.WAIT)
        {
            if (CGameInput.AcceptIsDown())
            {
                // A sudden death round is set up before the usual StartRound call. The menu and
                // this screen are then disabled without any state change.
                if (_suddenDeath)
                {
                    CGameManager.Inst.StartSuddenDeathRound();
                }

                CGameManager.Inst.StartRound();

                _endRoundMenu.Disable();
                Disable();
            }
        }
        // Wait for player to press accept for win
        else if (_state == State.WAIT_WIN)
        {
            if (CGameInput.AcceptIsDown())
            {
                SetState(State.WIN);
            }
        }
        // Wait
        else if (_state == State.MID_WAIT)
        {
            // After _waitTimeAfterTransition seconds, the state picked by whoever entered MID_WAIT
            // takes over. Returning keeps this frame's time off the new state.
            if (_stateTime >= _waitTimeAfterTransition)
            {
                SetState(_waitState);
                return;
            }
        }

        _stateTime += CTimeKeeper.RealDeltaTime;
    }
    // Add a counter
    private void AddCounter(int aPlayer)
    {
        List<CScoreCounter> list = _scoreCounters[aPlayer];

        _curCounter = Object.Instantiate(CMath.RandInList(_scoreCounterPrefabs)).GetComponent<CScoreCounter>();
        
        // Set the previous one for deactivation
        if (list.Count > 0)
        {
            // The column's old top counter is kept so UpdateCounterText can turn it off once the
            // new one lands.
            _prevCounter = list[list.Count - 1];
        }
        // Add it to the list
        list.Add(_curCounter);

        // Counter drop positions
        float yDrop = CGameCanvas.Inst.GetRectTransform().sizeDelta.y * 2f;
        // The counter starts inside its team's base at twice the canvas height, so it falls in
        // from above the screen.
        _curCounter.SetParent(_bases[aPlayer].GetTransform());
        _curCounter.SetAnchoredPosition(Vector2.zero);
        _curCounter.SetPosY(yDrop);
        // yStop sums the heights of the counters already in the column, stacking the new one on
        // top. The new counter, which is last in the list, is left out.
        float yStop = 0f;
        for (int i = 0; i < list.Count - 1; i++)
        {
            yStop += list[i].GetHeight();
        }
        // Drop faster the more counters there are
        float dropTime = _dropTime / list.Count;
        // With _dropTime at 1, the third counter falls in about 0.33 seconds. No counter falls
        // faster than _minDropTime.
        if (dropTime < _minDropTime)
            dropTime = _minDropTime;
        _curCounter.Drop(dropTime, yStop);
        _curCounter.SetScale(Vector3.one);
        // Set text for later appearance
        _curCounter.SetText(string.Empty);
    }
    // Update the counter's text
    private void UpdateCounterText()
    {
        // Runs only when a counter actually fell. Below _maxCounters a column holds one counter
        // per shown point, so its count equals the score; for example, the third counter shows 3.
        // From the second counter on, the counter beneath is turned off.
        if (_curCounter != null)
        {
            if (_useSequence || _player != -1)
            {
                List<CScoreCounter> list;
                if (_useSequence)
                {
                    list = _scoreCounters[_currentPlayer];
                }
                else
                {
                    list = _scoreCounters[_player];
                }
                _curCounter.SetText(list.Count.ToString());
                if (list.Count > 1)
                {
                    _prevCounter.TurnOff();
                }
            }
        }
    }
    // Setup the display data
    public void StartSequence(int aPlayer)
    {
        // Single-point mode: aPlayer is the team that scored, or -1 for a draw. Sequence mode is
        // turned off so that TRANSITIONING uses _player.
        _player = aPlayer;
        _useSequence = false;
    }
    public void StartWinSequence(int aPlayer, int aWinner)
    {
        _useSequence = false;
        StartSequence(aPlayer);
        // Setting the match winner here makes the drop end in WIN instead of WAIT.
        _winner = aWinner;
    }
    public void StartSequence(int aWinner, bool aDraw)
    {
        // The transition clip's source is kept for MID_WAIT, and the music source is turned down
        // to _musicTransitionVolume.
        _transitionFX = CAudioManager.Inst.PlayFX(
            _transitionMusic, true, Vector3.zero);
        CAudioManager.Inst.GetMusicSource().SetVolume(_musicTransitionVolume);

        _useSequence = true;
        _winner = aWinner;
        // Here _player only flags a draw: -1 for a draw, 0 otherwise.
        if (aDraw)
            _player = -1;
        else
            _player = 0;
        // Starting from -1 makes GetNext check team 0 first.
        _currentPlayer = -1;
        GetNext();
    }

    public override void Show()
    {
        base.Show();
        // Show graffiti
        if (!_useSequence)
        {
            // Outside sequence mode, Graffiti matches draw the graph and other matches drop one
            // counter.
            if (CGlobalValues.Inst.GetMatchData().special == MatchData.Special.Graffiti)
            {
                SetState(State.PERCENTAGE_TRANSITION);
            }
            else
            {
                SetState(State.TRANSITIONING);
            }
        }
        else if (_currentPlayer == -1)
        {
            // In sequence mode with no team behind on points, nothing drops, and the screen goes
            // straight to a draw wait that sets sudden death.
            Wait(true, true);
        }
        else if (CGlobalValues.Inst.GetMatchData().special == MatchData.Special.Graffiti)
        {
            SetState(State.PERCENTAGE_TRANSITION);
        }
        else
        {
            SetState(State.TRANSITIONING);
        }
    }

    // Wait until the player presses a button
    private void Wait(bool aDraw = false, bool aSuddenDeath = false)
    {
        if (aDraw)
        {
            _drawText.Show();
        }
        _suddenDeath = aSuddenDeath;
        _waitState = State.WAIT;
        SetState(State.MID_WAIT);
    }

    // Get the next player in the sequence
    private void GetNext()
    {
        // Searches round robin from the team after _currentPlayer, wrapping to 0 and checking each
        // team at most once; with three teams and _currentPlayer at 1, it tries 2, then 0, then 1.
        // A team qualifies when the game's score is above the points shown so far. If none
        // qualifies, _currentPlayer becomes -1.
        bool found = false;
        for (int i = 0; !found && i < CGameManager.Inst.GetNumberOfTeams(); i++)
        {
            _currentPlayer++;
            // go to start
            if (_currentPlayer >= CGameManager.Inst.GetNumberOfTeams())
            {
                _currentPlayer = 0;
            }
            // check for points still to show
            if (CGameManager.Inst.GetScore(_currentPlayer) > _scores[_currentPlayer])
            {
                found = true;
            }
        }
        // All players done
        if (!found)
        {
            _currentPlayer = -1;
        }
    }
    
    // Points animation state
    private enum State
    {
        IDLE,
        TRANSITIONING,
        PERCENTAGE_TRANSITION,
        MID_WAIT,
        WAIT,
        WAIT_WIN,
        WIN,
    }
}
