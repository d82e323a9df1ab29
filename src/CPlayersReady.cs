using UnityEngine;

// What happens when the players have selected a sumo
public class CPlayersReady : CMenu
{
    // Characters to spawn in
    [SerializeField]
    private Transform _playersParent;
    // Where they spawn
    [SerializeField]
    private CSpawnPoint[] _spawnPoints;

    [SerializeField]
    private GameObject _playerPrefab;
    // Particles to spawn when players are ready
    [SerializeField]
    private GameObject _readyParticlesPref;
    [SerializeField]
    private CSpawnPoint[] _particleSpawns;

    // Colliders that will trigger a ready
    [SerializeField]
    private Collider2D[] _readyColliders;

    // A countdown that goes when the players are getting ready
    [SerializeField]
    private Animator _countDown;

    // "Hold A To Get Ready" dispaly
    [SerializeField]
    private CControlsSign[] _controlsSigns;
    [SerializeField]
    private CReadyTarget[] _targets;
    [SerializeField]
    private CAsignRandomFlags _flags;
    [SerializeField]
    private CFlagTeamPainter[] _teamFlags;

    // Has the player on this index already presed B to get ready
    private bool[] _readyPlayers;

    // Check if "B" has been down
    private CButtonHoldMonitor _buttonHold;
    // Particles of the players
    private ParticleSystem[] _readyParticles;

    // The current countdown
    [ReadOnly]
    [SerializeField]
    private State _state;
    // How long it has been in this state
    private float _stateTime;
    // Load a random stage instead of the selected one
    [SerializeField]
    private bool _useRandomStage = true;
    

    // Animams
    private readonly int ANIM_COUNTDOWN = Animator.StringToHash("COUNTDOWN");

    // Setup particles
    public override void Awake()
    {
        base.Awake();
        // One particle system per possible player slot, indexed the same as _particleSpawns, so
        // _particleSpawns needs at least MaxPlayers entries.
        _readyParticles = new ParticleSystem[CGlobalValues.MaxPlayers];

        for (int i = 0; i < CGlobalValues.MaxPlayers; i++)
        {
            // Instantiate particles
            GameObject part = 
                Object.Instantiate(_readyParticlesPref);
            part.transform.position = _particleSpawns[i].GetPos();

            _readyParticles[i] = part.GetComponent<ParticleSystem>();
        }
    }

    // This happens everytime these scene setups are entered
    public override void Show()
    {
        base.Show();
        // The players manager is created lazily here; the instance made by the constructor is then
        // reached through Inst.
        if (CPlayersManager.Inst == null)
            new CPlayersManager();
        CPlayersManager.Inst.SetTransform(_playersParent);
        // Flush before adding the new characters so players from an earlier visit to this screen
        // are not kept.
        CPlayersManager.Inst.Flush();

        // Get the player data
        CPlayerAssign[] assign = CGlobalValues.Inst.GetPlayersAssign();

        // Setup characters
        CPlayer[] chars = new CPlayer[assign.Length];
        // Reallocated on every Show so its length always matches the current player count, which
        // AllReady relies on.
        _readyPlayers = new bool[assign.Length];
        int[] joyNums = new int[assign.Length];

        // The player prefab is loaded from Resources by name, so a renamed or moved "pref_player"
        // asset makes the instantiation below fail.
        var prefab = Resources.Load<GameObject>("pref_player");

        for (int i = 0; i < assign.Length; i++)
        {
            CPlayerAssign asn = assign[i];
            CPlayer player = Object.Instantiate(prefab)
                .GetComponent<CPlayer>();
            chars[i] = player;
            player.transform.SetParent(_playersParent);

            // Player numbers are 1-based while the array index is 0-based.
            player.SetNumber(asn, i + 1, true);
            player.APIInit();
            // _spawnPoints, _controlsSigns and _targets must each have at least as many entries as
            // there are assigned players.
            player.SetPos(_spawnPoints[i].GetPos());

            _readyPlayers[i] = false;

            joyNums[i] = asn.joystickNum;

            player.IndicatorOff();
            player.TintBorder(Color.black); // Nothing should be black, so this is easy to debug

            CControlsSign controlsSign = _controlsSigns[i];
            controlsSign.gameObject.SetActive(true);
            controlsSign.SetSprites(player);

            _targets[i].SetColor(asn.color);
        }

        // Unused slots hide their sign and reset their target, so leftovers from a larger earlier
        // lobby do not show.
        for (int i = assign.Length; i < _controlsSigns.Length; i++)
        {
            _controlsSigns[i].gameObject.SetActive(false);
            _targets[i].SetStart();
        }
        CPlayersManager.Inst.SetPlayers(chars);

        _buttonHold = GetComponent<CButtonHoldMonitor>();
        // The hold monitor is configured on every Show, before any update reads it.
        CGlobalValues.ConfigureButtonHoldMonitor(_buttonHold);
        SetState(State.WAITING);

        // Make sure they don't have particles
        for (int i = 0; i < _readyParticles.Length; i++)
        {
            ParticleSystem ps = _readyParticles[i];
            ps.Stop();
            // Rewinding the systems as well as stopping them means a later Play starts from the
            // beginning.
            ps.time = 0f;
        }

        _flags.SpawnFlags(chars);
    }
    /// <summary>
    /// Switching state always resets _stateTime, even when the new state equals the old one.
    /// </summary>
    private void SetState(State aState)
    {
        _state = aState;
        _stateTime = 0f;

        if (_state == State.WAITING)
        {
            _countDown.gameObject.SetActive(false);
        }
        else if (_state == State.COUNTDOWN)
        {
            _countDown.gameObject.SetActive(true);
            _countDown.Play(ANIM_COUNTDOWN);
        }
        else if (_state == State.DONE)
        {
            // Turn off particles
            for (int i = 0; i < _readyParticles.Length; i++)
            {
                _readyParticles[i].Stop();
            }
        }
    }

    // Operate one freame
    public override void APIUpdate()
    {
        base.APIUpdate();

        _buttonHold.APIUpdate();
        // Go back to select
        if (_buttonHold.isDown)
        {
            CAudioManager.Inst.StopAllFX();
            // Going back ends the frame, so the countdown neither starts nor loads the stage.
            _manager.ShowPreviousMenu();
            return;
        }

        // First, wait until all players go to and stay on their platforms.
        // If one leaves, go back to waiting
        if (_state == State.WAITING)
        {
            UpdatePlayers();

            if (AllReady())
            {
                SetState(State.COUNTDOWN);
                // Returning here skips the _stateTime increment, so COUNTDOWN starts counting from
                // zero next frame.
                return;
            }
        }
        // From there, play a countdown. If someone leaves, come back to waiting.
        else if (_state == State.COUNTDOWN)
        {
            // The animator state is read before WAITING can be set, so a countdown that is
            // cancelled and has already finished in the same frame still loads the stage.
            AnimatorStateInfo stateInfo = _countDown.GetCurrentAnimatorStateInfo(0);

            UpdatePlayers();

            if (!AllReady())
            {
                SetState(State.WAITING);
            }

            // Change states when done
            if (stateInfo.normalizedTime >= 1f)
            {
                CAudioManager.Inst.StopAllFX();

                if (_useRandomStage)
                {
                    CGlobalValues.Inst.LoadStage(CGlobalValues.RandomStage);
                }
                else
                {
                    CGlobalValues.Inst.LoadStage();
                }

                // DONE has no update branch, so the lobby stays idle until the stage load takes
                // over.
                SetState(State.DONE); // Just so it doesn't play a show animation again.
                return;
            }
        }

        _stateTime += CTimeKeeper.RealDeltaTime;
    }
    // Playe particles when they are ready
    private void UpdatePlayers()
    {
        CPlayersManager.Inst.APIUpdate();
        // Player index i, reader collider i and particle i must all refer to the same slot.
        for (int i = 0; i < CPlayersManager.Inst.GetNumberOfPlayers(); i++)
        {
            CPlayer player = CPlayersManager.Inst.GetPlayer(i);

            // Play particles when they are on the platforms
            if (player.GetCollider().IsTouching(_readyColliders[i]))
            {
                if (!_readyPlayers[i])
                {
                    _readyParticles[i].Play();
                    _readyPlayers[i] = true;
                }
            }
            // Stop them when they leave
            else
            {
                if (_readyPlayers[i])
                {
                    _readyParticles[i].Stop();
                    _readyPlayers[i] = false;
                }
            }
        }
    }
    // Check if all the players are ready
    private bool AllReady()
    {
        int count = 0;
        // Readiness comes from the targets, not from _readyPlayers; only the array length is taken
        // from it. If there are no players, the count is 0 == 0 and AllReady is true.
        for (int i = 0; i < _readyPlayers.Length; i++)
        {
            if (_targets[i].IsReady())
            {
                count++;
            }
        }
        return (count == _readyPlayers.Length);
    }

    // Lobby state
    private enum State
    {
        WAITING,
        COUNTDOWN,
        DONE,
    }
}
