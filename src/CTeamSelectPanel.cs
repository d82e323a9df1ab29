/*
 * Lets each connected player choose one of two teams and then starts a team match. Show resets the
 * player manager, spawns a player for each assignment at its spawn point, colours the team labels
 * and wires each ready target to OnReady with the player index and team. OnReady records the
 * choice, empties that player's target on the other side and switches between WAITING and
 * COUNTDOWN depending on whether everyone has a team and both teams have members. When the
 * countdown animation finishes, APIUpdate copies team colours and teams to the global players and
 * loads a stage. Holding back returns to the previous menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTeamSelectPanel : CMenu 
{
    enum State{ WAITING, COUNTDOWN, DONE }

	[SerializeField]
	private Transform _playersParent;
	[SerializeField]
	private CSpawnPoint[] _spawnPoints;
	[SerializeField]
	private GameObject _playerPrefab;
	[SerializeField]
	private Text _team1Text;
	[SerializeField]
	private Text _team2Text;
	[SerializeField]
	private Animator _countDown;
	[SerializeField]
	private CReadyTarget[] _targets1;
	[SerializeField]
	private CReadyTarget[] _targets2;
	[SerializeField]
	private CFlagTeamPainter[] _teamFlags;


    private readonly int ANIM_COUNTDOWN = Animator.StringToHash("COUNTDOWN");
    [SerializeField]
    private bool _useRandomStage = true;

	/// <summary>
	/// One entry per player index: 0 or 1 for the chosen team, -1 while unassigned.
	/// </summary>
	private int[] _teams;
	private Color[] _teamColors;
	private CButtonHoldMonitor _buttonHold;

    [SerializeField, ReadOnly]
    private State _state;
    private float _stateTime;


	public override void Show()
	{
        base.Show();

        if(CPlayersManager.Inst == null)
            new CPlayersManager();

        CPlayersManager.Inst.SetTransform(_playersParent);
        CPlayersManager.Inst.Flush();

		Color tColor0 = CGlobalValues.Inst.GetMatchData().teamColors[0];
		Color tColor1 = CGlobalValues.Inst.GetMatchData().teamColors[1];
		_teamColors = new Color[2];
		_teamColors[0] = tColor0;
		_teamColors[1] = tColor1;
		_team1Text.color = tColor0;
		_team2Text.color = tColor1;

		// The loop runs over _targets1 and uses the same index on _targets2, so _targets2 needs at
		// least as many entries.
		for (int i = 0; i < _targets1.Length; i++) 
		{
			CReadyTarget tTarget = _targets1[i];
			tTarget.SetColor(tColor0);
			// A fresh local per pass, so each lambda captures its own player index rather than the
			// shared loop counter, which would read its final value.
			int tPlayer = i;
			tTarget.SetOnReady( () => OnReady(tPlayer, 0) );

			tTarget = _targets2[i];
			tTarget.SetColor(tColor1);
			tTarget.SetOnReady( () => OnReady(tPlayer, 1) );
		}

		CPlayerAssign[] tPlayersAssign = CGlobalValues.Inst.GetPlayersAssign();
		CPlayer[] tPlayers = new CPlayer[tPlayersAssign.Length];
        _teams = new int[tPlayersAssign.Length];
        int[] tJoysticks = new int[tPlayersAssign.Length];
		GameObject tPlayerPrefab = Resources.Load<GameObject>("pref_player");
        for (int i = 0; i < tPlayersAssign.Length; i++) 
		{
			CPlayerAssign tPlayerAssign = tPlayersAssign[i];
			CPlayer tPlayer = Instantiate(tPlayerPrefab).GetComponent<CPlayer>();
			tPlayers[i] = tPlayer;
			tPlayer.transform.SetParent(_playersParent);
			// Player numbers shown are 1-based.
			tPlayer.SetNumber(tPlayerAssign, i + 1, true);
			tPlayer.APIInit();
			// _spawnPoints needs an entry for every assigned player.
			Vector3 tPos = _spawnPoints[i].GetPos();
			tPlayer.SetPos(tPos);
            // Everyone starts unassigned, so the countdown cannot start until each player has
            // chosen.
            _teams[i] = -1;
            tJoysticks[i] = tPlayerAssign.joystickNum;

            tPlayer.IndicatorOff();
			tPlayer.TintBorder(Color.black);
		}
        CPlayersManager.Inst.SetPlayers(tPlayers);


		_buttonHold = GetComponent<CButtonHoldMonitor>();
		CGlobalValues.ConfigureButtonHoldMonitor(_buttonHold);

        SetState(State.WAITING);

        for(int i = 0; i < _teamFlags.Length; i++)
        {
            if(i <= 1)
                _teamFlags[i].PaintFlag(tPlayers[0].GetColor());
            else
                _teamFlags[i].PaintFlag(tPlayers[1].GetColor());
        }

	}

	private void ReadyParticles(ParticleSystem aSystem, Color aColor)
	{
		aSystem.Stop();
		aSystem.time = 0f;

		CParticleTinter tTinter = aSystem.GetComponent<CParticleTinter>();
		tTinter.TintParticle(aColor);		
	}

	private void SetState(State aState)
	{
		_state = aState;
		switch(_state)
		{
	        case State.WAITING : 		
	        	_countDown.gameObject.SetActive(false);
	        	break;
	        case State.COUNTDOWN:
	        	_countDown.gameObject.SetActive(true);
	        	_countDown.Play(ANIM_COUNTDOWN);
	        	break;
	        case State.DONE:
	        	break;
		}
	}

	public override void APIUpdate()
	{
		base.APIUpdate();
		// The hold check runs every frame in every state, including during the countdown.
		_buttonHold.APIUpdate();
		if(_buttonHold.isDown)
		{
			_manager.ShowPreviousMenu();
		}


		switch(_state)
		{
	        case State.WAITING : 		
	        	UpdatePlayers();
	        	break;
	        case State.COUNTDOWN:
	        	UpdatePlayers();
	        	AnimatorStateInfo tAnimState = _countDown.GetCurrentAnimatorStateInfo(0);
	        	// normalizedTime reaches 1 after one full play of the countdown state; the state
	        	// then moves to DONE, which does nothing here, so the stage loads once.
	        	if(tAnimState.normalizedTime >= 1f)
	        	{
	        		for(int i = 0; i < CPlayersManager.Inst.GetNumberOfPlayers(); i++)
	        		{
	        			// Every player has a team by now: COUNTDOWN is entered only when the team
	        			// counts add up to the player count, and an entry never returns to -1.
	        			int tTeam = _teams[i];
	        			Color tColor = CGlobalValues.Inst.GetMatchData().teamColors[tTeam];
                        CGlobalValues.Inst.GetPlayer(i).color = tColor;
                        CGlobalValues.Inst.SetPlayerTeam(i, tTeam);
	        		}
	        		if(_useRandomStage)
                        CGlobalValues.Inst.LoadStage(CGlobalValues.RandomStage);
                    else
                        CGlobalValues.Inst.LoadStage();
	        		SetState(State.DONE);
	        	}
	        	break;
		}
	}

	private void OnReady(int aPlayer, int aTeam)
	{
		// Choosing the team already held changes nothing.
		if(_teams[aPlayer] != aTeam)
		{
			_teams[aPlayer] = aTeam;
			// The target on the other side is emptied so that a player shows as ready for one team
			// only.
			if(aTeam == 0)
				_targets2[aPlayer].Empty();
			else if(aTeam == 1)
				_targets1[aPlayer].Empty();
			// Counts members per team; with 3 players and teams [0, 1, -1] the counts are 1 and 1,
			// summing to 2, so WAITING continues until the third player picks.
			int[] tTeams = new int[2]{ 0, 0 };
			for (int i = 0; i < _teams.Length; i++) 
			{
				int tTeam = _teams[i];
				if(tTeam >= 0)
				{
					tTeams[tTeam] ++;
				}
			}
			switch(_state)
			{
		        case State.WAITING : 		
		        	if(tTeams[0] > 0 && tTeams[1] > 0 && tTeams[0] + tTeams[1] == CPlayersManager.Inst.GetNumberOfPlayers())
		        		SetState(State.COUNTDOWN);
		        	break;
		        case State.COUNTDOWN:
		        	// A switch can empty a team: 2 players at [0, 1] where player 1 moves to team
		        	// 0 gives counts 2 and 0, which cancels the countdown.
		        	if (tTeams[0] == 0 || tTeams[1] == 0 || tTeams[0] + tTeams[1] != CPlayersManager.Inst.GetNumberOfPlayers()) 
		        		SetState(State.WAITING);
		        	break;
			}
		}
	}

	private void UpdatePlayers()
	{
		CPlayersManager.Inst.APIUpdate();
	}

}
