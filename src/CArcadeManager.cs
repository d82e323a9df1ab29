/*
 * Runs the arcade mode on top of the shared game manager. APIInit overwrites the match settings
 * with the arcade mode's values and creates default player assignments when none exist. After the
 * base init it takes one life per player from the shared pool and makes wave completion the only
 * end condition, with ArcadeEndRound as the per-round check. Waves start whenever the state enters
 * START_ROUND and are updated while starting or playing. ArcadeEndRound waits
 * WaitTimeAfterRoundEnd after either the waves finishing or every player being out, then records
 * progress or a loss and ends the game.
 */
using UnityEngine;

public class CArcadeManager : CGameManager{
	
	/// <summary>
	/// Lazily caches the base Inst cast to this type; if Inst is not a CArcadeManager the cast
	/// gives null, so the property returns null and tries again on the next access.
	/// </summary>
	public static CArcadeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Inst as CArcadeManager;
			}
			return _instance;
		}
	}

	static private CArcadeManager _instance;
    /// <summary>
    /// Particle prefab pulled from CFX_SpawnSystem and played where a HUD life icon is hidden.
    /// </summary>
    [SerializeField]
    private GameObject _parLife;

    /// <summary>
    /// Lives left for the HUD: defaultLives minus one per player after init, then one less on each
    /// KillPlayer.
    /// </summary>
    private int _currentLives;
    /// <summary>
    /// Pool of revives handed out by HasExtraLife; it starts equal to _currentLives but KillPlayer
    /// never lowers it.
    /// </summary>
    private int _availableLives;

    private bool _win;

    /// <summary>
    /// Stays true from init until the first KillPlayer and decides whether the NO_DEATHS challenge
    /// is cleared.
    /// </summary>
    private bool _noDeath;
	
	public override void APIInit()
    {
		// Existing match data is reused, but every arcade-related field below is overwritten with
		// the arcade mode's defaults.
		MatchData lMatch = CGlobalValues.Inst.GetMatchData ();
		CMode arcadeMode = CGlobalValues.ArcadeMode;
		if(lMatch == null)
        {
			lMatch = new MatchData ();
		}
		lMatch.lives = arcadeMode.defaultLives;
		_currentLives = arcadeMode.defaultLives;		
		lMatch.useLives = arcadeMode.useLives;

		lMatch.useTime = arcadeMode.useTime;
		lMatch.time = arcadeMode.defaultTime;

		lMatch.wins = arcadeMode.defaultWins;

		lMatch.suddenDeath = arcadeMode.suddenDeath;

		lMatch.timeActivatedSuddenDeath = arcadeMode.timeActivatedSuddenDeath;
		lMatch.timeToSuddenDeath = arcadeMode.timeToSuddenDeath;

        lMatch.special = arcadeMode.special;

        // All players share one team, so each player's colour comes from teamColors by player
        // index.
        lMatch.team = MatchData.TeamType.TEAM;
        lMatch.numberOfTeams = 1;
        CGlobalValues.GetTeamColors(out lMatch.teamColors);

		CGlobalValues.Inst.SetMatchData (lMatch);
        
       
        CGlobalValues.ArcadeModeOn = true;

        CPlayerAssign[] lPlayerAssigns = CGlobalValues.Inst.GetPlayersAssign();

        // Only when no assignments exist: player i gets joystick i, team 0 and teamColors[i], so
        // teamColors needs at least _amountOfPlayers entries; extra rules are reset only on this
        // path.
        if (lPlayerAssigns == null)
        {
            lPlayerAssigns = new CPlayerAssign[_amountOfPlayers];
            for (int i = 0; i < lPlayerAssigns.Length; i++)
            {
                CPlayerAssign lPlayerAssignment = new CPlayerAssign();
                lPlayerAssignment.character = CGlobalValues.GetCharacter(i);
                lPlayerAssignment.joystickNum = i;
                lPlayerAssignment.team = 0;
                lPlayerAssignment.color = lMatch.teamColors[i];
                lPlayerAssignment.scheme = CControllerScheme.DefaultController;
                lPlayerAssigns[i] = lPlayerAssignment;
            }
            CGlobalValues.Inst.SetPlayers(lPlayerAssigns);
            lMatch.extraRules = CGlobalValues.DefaultExtraRules.Copy();
        }
      
		
		base.APIInit ();

		// Each player's starting life comes out of the pool: defaultLives 5 with 2 players leaves
		// 3 on the HUD and 3 extra lives to hand out.
		_currentLives -= _amountOfPlayers;
        _availableLives = _currentLives;
		
		CGameCanvas.Inst.ShowLives (_currentLives);
		
		// End / EndRound Conditions

		
		_showCountdown = false;
		
		// The base end conditions are cleared so the only way to end is CWavesManager reporting
		// IsDone.
		_endCondition.Clear ();
		_endCondition.Add (ArcadeEndCondition);
		
		_endRoundFunction = ArcadeEndRound;

        _noDeath = true;
	}

	protected override void SetState(State aState)
	{
		base.SetState(aState);
		// Runs after the base state change, so a new wave starts each time the state becomes
		// START_ROUND.
		if(_state == State.START_ROUND)
		{
			CWavesManager.Inst.StartWave();
		}
	}
	
	public override void APIUpdate()
	{
		base.APIUpdate ();
		// Waves advance only in PLAYING or START_ROUND.
		if(_state == State.PLAYING ||
		   _state == State.START_ROUND)
		{
			CWavesManager.Inst.APIUpdate();
		}
	}

	private bool ArcadeEndCondition()
	{
		return (CWavesManager.Inst.IsDone ());
	}

	/// <summary>
	/// True only when every player is dead, none is waiting to revive, and no extra lives remain;
	/// any living or reviving player returns false at once.
	/// </summary>
	private bool PlayersLose()
	{
		for(int i =0; i< _amountOfPlayers; i++)
		{
			CPlayer lPlayer = _players[i];
			if(!lPlayer.IsDead())
			{
				return false;
			}
			if(lPlayer.WillRevive())
			{
				return false;
			}
        }
		return _availableLives == 0;
	}

	/// <summary>
	/// EndRoundCondition is checked before PlayersLose, so when the waves finish as the last player
	/// dies the run counts as a win; either path adds frame time to _subTimer until
	/// WaitTimeAfterRoundEnd, then returns true once.
	/// </summary>
	private bool ArcadeEndRound()
	{
		if(EndRoundCondition())
		{
			if(_subTimer >= CGlobalValues.WaitTimeAfterRoundEnd)
			{
                CProgress.Inst.PassedArcade(CGlobalValues.currentArcadeLevel);
                // showStage points at the level after the one just passed.
                CGlobalValues.showStage = CGlobalValues.currentArcadeLevel + 1;
				CGlobalValues.arcadeTime = CProgress.Inst.ClearedTimeTrial(CGlobalValues.currentArcadeLevel, GetRoundTime());
				CGlobalValues.arcadeChallenge = false;
                // The challenge is looked up only for a non-negative level index; a NO_DEATHS
                // challenge is cleared only if KillPlayer never ran this run.
                if (CGlobalValues.currentArcadeLevel >= 0)
                {
                    CProgress.Challenge lChallenge= CGlobalValues.ArcadeChallenges[CGlobalValues.currentArcadeLevel];
                    if (lChallenge == CProgress.Challenge.NO_DEATHS)
                    {
                        if (_noDeath)
                        {
                            CProgress.Inst.ClearedChallenge(CGlobalValues.currentArcadeLevel, true);
                            CGlobalValues.arcadeChallenge = true;
                        }
                    }
                }
                Victory();
				
				
				
				SetState (State.END_GAME);
				CGameCanvas.Inst.ShowVictory (0);
                return true;
			}
			else
			{
				_subTimer += Time.deltaTime;
			}
		}
        else if (PlayersLose())
        {
            if (_subTimer >= CGlobalValues.WaitTimeAfterRoundEnd)
            {
                // The loss path records no progress and leaves _win false, so GetPlace reports 2.
                GameOver();
                SetState(State.END_GAME);
                CGameCanvas.Inst.ShowVictory(0);
                return true;
            }
            else
            {
                _subTimer += Time.deltaTime;
            }
        }
		return false;
	}

	/// <summary>
	/// Hides the HUD's last life icon and plays the life particle at its x and y with z 0; does
	/// nothing when GetLastLife returns null.
	/// </summary>
	public void RemoveLifeCounter()
    {

        GameObject lLastlife = CGameCanvas.Inst.GetLastLife();
        if (lLastlife != null)
        {
            Transform lTr = lLastlife.transform;
            Transform lParLife = CFX_SpawnSystem.GetNextObject(_parLife).transform;
            lParLife.position = new Vector3(lTr.position.x, lTr.position.y, 0);
            lParLife.GetComponent<ParticleSystem>().Play();
            lLastlife.SetActive(false);
        }
    }

	/// <summary>
	/// Lowers the HUD count and clears the no-death flag before the base handling runs.
	/// </summary>
	public override void KillPlayer (CPlayer aPlayer)
	{
		_currentLives--;
        _noDeath = false;
		
        base.KillPlayer(aPlayer);
	}

	public int GetArcadeLives()
	{
		return _currentLives;
	}
   
	private void Victory()
	{
		_win = true;
        SetVictory(0, true);
		CMatchDataCollection.Save ();
	}

	private void GameOver()
	{
		_win = false;
	}

	public bool Win()
	{
		return _win;
	}

	/// <summary>
	/// Each true result uses up one extra life; once the pool reaches 0 it keeps returning false.
	/// </summary>
	public bool HasExtraLife()
	{
		if(_availableLives > 0)
		{
			_availableLives--;
			return true;
		}
		return false;
	}

    /// <summary>
    /// Draws the spawn limits as two cyan lines: where the viewport centre and top-right rays meet
    /// the z plane of this object gives the half extents. With centre (0,0), corner (10,6),
    /// SpawnDistanceTop 1 and SpawnDistanceBottom 2, the lines run from x -10 to 10 at y 5 and y
    /// -4.
    /// </summary>
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        Camera mainCamera = Camera.main;
        if (mainCamera != null)
        {
            Vector3 lCenter;

            Plane lPlane = new Plane(Vector3.forward, transform.position);
            Ray lRay = mainCamera.ViewportPointToRay(Vector2.one * 0.5f);
            float distance;
            if (lPlane.Raycast(lRay, out distance))
            {
                lCenter = lRay.GetPoint(distance);
            }
            else
            {
                // When a ray misses the plane, the centre falls back to the origin and the corner
                // to Vector3.one.
                lCenter = Vector3.zero;
            }



            lRay = mainCamera.ViewportPointToRay(Vector2.one);
            Vector3 lPosTopRight = Vector3.one;
            if (lPlane.Raycast(lRay, out distance))
            {
                lPosTopRight = lRay.GetPoint(distance);
            }

            Vector3 lExtents = lPosTopRight - lCenter;


            Vector3 lTopLineLeft = lCenter - new Vector3(lExtents.x, 0);
            lTopLineLeft += new Vector3(0, (lExtents.y - CGlobalValues.SpawnDistanceTop));
            Vector3 lTopLineRight = lCenter + new Vector3(lExtents.x, 0);
            lTopLineRight += new Vector3(0, (lExtents.y - CGlobalValues.SpawnDistanceTop));


            Vector3 lBottomLineLeft = lCenter - new Vector3(lExtents.x, 0);
            lBottomLineLeft -= new Vector3(0, (lExtents.y - CGlobalValues.SpawnDistanceBottom));
            Vector3 lBottomLineRight = lCenter + new Vector3(lExtents.x, 0);
            lBottomLineRight -= new Vector3(0, (lExtents.y - CGlobalValues.SpawnDistanceBottom));


            Debug.DrawLine(lTopLineLeft, lTopLineRight, Color.cyan);
            Debug.DrawLine(lBottomLineLeft, lBottomLineRight, Color.cyan);
        }
    }

    /// <summary>
    /// Also clears the wave pools along with the base purge.
    /// </summary>
    public override void Purge()
    {
        base.Purge();
        CWavesManager.Inst.PurgePools();
    }

    /// <summary>
    /// Every player gets the same place: 1 after a win, 2 otherwise, whatever aPlayer is.
    /// </summary>
    protected override int GetPlace(int aPlayer)
    {
        return _win?(1):(2);
    }
}
