using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Controller of a stage scene, one per stage: it spawns the assigned players, updates them, the
/// items and the stage objects, and runs the match in rounds. A round ends when one of the end
/// conditions holds (one team left standing with lives, or the time is up); its winner scores a
/// point and the first team to the match's wins takes the match. A draw leads to a sudden-death
/// round unless the mode has none. Also keeps the borders, the rules of the match, the events the
/// HUD listens to, pause, the kill replays, the graffiti grid and the hill score.
/// </summary>
public class CGameManager : CScene
{
	protected enum State
	{
		/// <summary>
		/// The tips panel shows while the stage starts; the first round begins when it is gone.
		/// </summary>
		INTRO,
		START_ROUND,
		PLAYING,
		/// <summary>
		/// The score screen of a finished round; it starts the next round.
		/// </summary>
		END_ROUND,
		END_GAME,
		PAUSE
	}

	/// <summary>
	/// DisplayTime's value when the round has no countdown.
	/// </summary>
	private const float NO_TIME = float.MaxValue;
	private const float MOON_GRAVITY = 0.5f;
	private const float SLOW_SCALE = 0.75f;
	private const float SLOMO_SCALE = 0.5f;
	private const float FAST_SCALE = 1.25f;
	private const float TURBO_SCALE = 1.5f;

	#region SERIALIZED
	/// <summary>
	/// Only a default for a stage started without player assignments; APIInit sets the real count.
	/// </summary>
	[SerializeField]
	protected int _amountOfPlayers = 4;
	[SerializeField]
	private CSpawnPoint[] _spawnPoints;
	[SerializeField]
	private Camera _mainCamera;
	[SerializeField]
	private Camera _secondaryCamera;
	[SerializeField]
	private CBezierSpline _reelSpline;
	[SerializeField]
	private GameObject[] _lights;
	[SerializeField]
	private AudioClip _music;

	/// <summary>
	/// How far past the screen edges a player may go before dying.
	/// </summary>
	[Header("Borders")]
	[SerializeField]
	private Vector2 _borderMargin = new Vector2(1f, 1f);

	[Header("Die particles")]
	[SerializeField]
	private GameObject _dieParticles;
	[SerializeField]
	private float _dieParticlesSideAngle;
	[SerializeField]
	private float _dieParticlesCornerAngle;
	[SerializeField]
	private Vector2 _dieDistanceFromBorderSide;
	[SerializeField]
	private Vector2 _dieDistanceFromBorderCorner;

	[Header("Items")]
	[SerializeField]
	private float _itemRespawnTime = 5f;
	[SerializeField]
	private GameObject _itemRespawnParticles;

	[Header("Graffiti")]
	[SerializeField]
	private float _graffitiCellSize = 0.25f;
	/// <summary>
	/// Optional: shows the painted grid as a mesh with one texture pixel per cell.
	/// </summary>
	[SerializeField]
	private MeshRenderer _graffitiRenderer;

	[Header("Replays")]
	[SerializeField]
	private int _replayWidth = 320;
	[SerializeField]
	private int _replayHeight = 180;
	#endregion

	public CExtraRules extraRules;

	protected State _state;
	protected List<Func<bool>> _endCondition = new List<Func<bool>>();
	/// <summary>
	/// Runs every PLAYING frame; returns true on the frame it ends the round.
	/// </summary>
	protected Func<bool> _endRoundFunction;
	/// <summary>
	/// Time the end condition has held, counted by the end-round function.
	/// </summary>
	protected float _subTimer;
	protected CPlayer[] _players;
	protected bool _showCountdown = true;

	private static CGameManager _inst;

	private float _stateTime;
	private State _stateBeforePause;

	private int _round;
	private float _roundTime;
	private float _matchTime;
	/// <summary>
	/// Rounds won per team.
	/// </summary>
	private int[] _scores;
	/// <summary>
	/// This round's score per team: kills in timed rounds, painted cells in graffiti, seconds
	/// alone on the hill in king of the hill.
	/// </summary>
	private float[] _roundScores;
	private int[] _places;
	private int _winnerTeam = -1;

	private bool _suddenDeathRound;
	private bool _suddenDeathNext;
	private bool _suddenDeathActive;
	private bool _crumbling;
	private int _countdownSecond;

	private Action<float>[] _damageEvents;
	private Action[] _deathEvents;
	private Action<int, int> _compDeathEvent;
	private Action<int> _countdownEvent;

	private CManager _stageObjects;
	private CManager _itemManager;
	private List<CItemToken> _fixedItems;
	private CGlassWall[] _glassWalls;
	private CSpecialItemSpawner[] _spawners;
	private CHill _hill;
	private float[] _spawnPointUse;
	private List<GameObject> _purge = new List<GameObject>();
	private Transform _playerParticles;
	private CPlayerHUD[] _playerHUDs = new CPlayerHUD[0];

	private float _cameraLeft, _cameraRight, _cameraTop, _cameraBottom;

	private int[,] _grid;
	private Vector2 _gridOrigin;
	private Texture2D _graffitiTexture;
	private List<int[]> _graffitiSamples = new List<int[]>();
	private float _sampleTimer;

	private Moments.Recorder _recorder;
	private List<Replay> _replays = new List<Replay>();
	private List<Replay> _pendingReplays = new List<Replay>();
	private List<float> _pendingReplayTimes = new List<float>();

	public static CGameManager Inst { get { return _inst; } }

	private MatchData Match { get { return CGlobalValues.Inst.GetMatchData(); } }

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
		_inst = this;
		_playerParticles = new GameObject("PlayerParticles").transform;
		_playerParticles.SetParent(transform, false);
	}

	private void OnDestroy()
	{
		if (_inst == this)
		{
			_inst = null;
		}
	}

	/// <summary>
	/// Editor aid: the rectangle a player must stay inside.
	/// </summary>
	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(new Vector3((GetBorderLeft() + GetBorderRight()) * 0.5f, (GetBorderBottom() + GetBorderTop()) * 0.5f),
			new Vector3(GetBorderRight() - GetBorderLeft(), GetBorderTop() - GetBorderBottom()));
	}
	#endregion

	#region FLOW
	/// <summary>
	/// The rules are copied before the players are made, since a player reads them while it is set
	/// up. In free-for-all each player is a team of its own.
	/// </summary>
	public override void APIInit()
	{
		base.APIInit();

		MatchData lMatch = Match;
		extraRules = lMatch.extraRules != null ? lMatch.extraRules.Copy() : new CExtraRules();
		ApplyTimeScale();

		CPlayerAssign[] lAssigns = CGlobalValues.Inst.GetPlayersAssign();
		_amountOfPlayers = lAssigns.Length;
		if (TeamTypeIs(MatchData.TeamType.SINGLE))
		{
			for (int i = 0; i < lAssigns.Length; i++)
			{
				lAssigns[i].team = i;
			}
		}

		int lSlots = Mathf.Max(CGlobalValues.MaxPlayers, _amountOfPlayers);
		_damageEvents = new Action<float>[lSlots];
		_deathEvents = new Action[lSlots];
		_compDeathEvent = null;
		_countdownEvent = null;

		CCamera.Inst.APIInit();
		UpdateCameraBorders();

		CreatePlayers(lAssigns);
		CollectStage();

		_endCondition = new List<Func<bool>>();
		_endCondition.Add(LastTeamStanding);
		_endCondition.Add(TimeIsUp);
		_endRoundFunction = EndRound;

		_scores = new int[GetNumberOfTeams()];
		_roundScores = new float[GetNumberOfTeams()];
		_round = 0;
		_matchTime = 0;
		_winnerTeam = -1;
		_places = null;
		CMatchDataCollection.StartMatch(_amountOfPlayers);

		if (GetSpecial() == MatchData.Special.Graffiti)
		{
			CreateGraffitiGrid();
		}

		if (CGlobalValues.ReplaysActivated)
		{
			_recorder = CCamera.Inst.GetRecorder();
			_recorder.Setup(true, _replayWidth, _replayHeight, CGlobalValues.ReplayFramerate, CGlobalValues.ReplayTime, 0,
				ForQuality(CGlobalValues.ReplayQuality));
		}

		if (CPodium.Inst != null)
		{
			CPodium.Inst.gameObject.SetActive(false);
		}
		// The players menus hide the game canvas; a match shows it again.
		Transform lCanvas = CGameCanvas.Inst.transform.parent != null ? CGameCanvas.Inst.transform.parent : CGameCanvas.Inst.transform;
		lCanvas.gameObject.SetActive(true);
		CGameCanvas.Inst.APIInit();
		CGameCanvas.Inst.ShowHUD();
		InitPlayerHUDs();

		if (_music != null)
		{
			CAudioManager.Inst.PlayMusic(_music);
		}

		SetState(State.INTRO);
	}

	public override void APIUpdate()
	{
		// A restart reloads the stage, and until the new manager registers itself this destroyed
		// one may still be the current scene.
		if (this == null)
		{
			return;
		}
		base.APIUpdate();

		CCamera.Inst.APIUpdate();
		UpdateCameraBorders();
		for (int i = 0; i < _playerHUDs.Length && i < _amountOfPlayers; i++)
		{
			_playerHUDs[i].APIUpdate();
		}

		if (_state == State.INTRO)
		{
			if (CGameCanvas.Inst.Continue())
			{
				CGameCanvas.Inst.ShowHelp();
				StartRound();
				return;
			}
		}
		else if (_state == State.START_ROUND)
		{
			UpdateObjects();
			if (_stateTime >= CGlobalValues.WaitTimeBeforeRound)
			{
				if (_showCountdown)
				{
					CGameCanvas.Inst.ShowGoImage();
				}
				SetState(State.PLAYING);
				return;
			}
		}
		else if (_state == State.PLAYING)
		{
			if (PausePressed())
			{
				return;
			}
			_roundTime += Time.deltaTime;
			_matchTime += Time.deltaTime;

			UpdateObjects();
			KillPlayersOutside();
			UpdateHill();
			UpdateGraffiti();
			UpdateSuddenDeath();
			UpdateCountdown();
			UpdateReplays();

			if (_endRoundFunction())
			{
				return;
			}
		}

		_stateTime += Time.deltaTime;
	}

	/// <summary>
	/// The game canvas's panel of each player in play follows that player, its damage tinted from
	/// green to red as the HUD's damage texts are; the other slots are hidden.
	/// </summary>
	private void InitPlayerHUDs()
	{
		_playerHUDs = CGameCanvas.Inst.GetComponentsInChildren<CPlayerHUD>(true);
		for (int i = 0; i < _playerHUDs.Length; i++)
		{
			if (i < _amountOfPlayers)
			{
				_playerHUDs[i].SetPlayer(i, Color.green, Color.red);
				_playerHUDs[i].APIInit();
				_playerHUDs[i].Show();
			}
			else
			{
				_playerHUDs[i].Hide();
			}
		}
	}

	/// <summary>
	/// The recorder only runs while the round is being played.
	/// </summary>
	protected virtual void SetState(State aState)
	{
		_state = aState;
		_stateTime = 0;
		_subTimer = 0;

		if (_state == State.INTRO)
		{
			CGameCanvas.Inst.HideTimer();
			CGameCanvas.Inst.ShowControls();
		}
		else if (_state == State.START_ROUND)
		{
			if (_showCountdown)
			{
				CGameCanvas.Inst.ShowStartRound();
			}
			if (DisplayTime() != NO_TIME)
			{
				CGameCanvas.Inst.ShowTimer();
			}
			else
			{
				CGameCanvas.Inst.HideTimer();
			}
		}
		else if (_state == State.PLAYING)
		{
			if (_suddenDeathRound)
			{
				StartSuddenDeath();
			}
		}

		if (_recorder != null)
		{
			if (_state == State.PLAYING)
			{
				_recorder.Record();
			}
			else
			{
				_recorder.Pause();
			}
		}
	}

	/// <summary>
	/// Puts every player back on its spawn point with full lives and the stage, items and music
	/// back to normal. The round's scores, replays and paint start empty.
	/// </summary>
	public void StartRound()
	{
		_round++;
		_roundTime = 0;
		_suddenDeathRound = _suddenDeathNext;
		_suddenDeathNext = false;
		_countdownSecond = int.MaxValue;
		_suddenDeathActive = false;
		_crumbling = false;
		Array.Clear(_roundScores, 0, _roundScores.Length);
		_replays.Clear();
		_pendingReplays.Clear();
		_pendingReplayTimes.Clear();
		ClearGraffiti();

		for (int i = 0; i < _players.Length; i++)
		{
			CPlayer lPlayer = _players[i];
			lPlayer.SetLives(GetLives());
			lPlayer.Restart();
			lPlayer.SetPos(_spawnPoints[i % _spawnPoints.Length].GetPos());
		}
		for (int i = 0; i < _glassWalls.Length; i++)
		{
			_glassWalls[i].Restart();
		}
		for (int i = 0; i < _fixedItems.Count; i++)
		{
			_fixedItems[i].Init(false);
			RespawnItem(_fixedItems[i], false, true);
		}
		for (int i = 0; i < _spawners.Length; i++)
		{
			_spawners[i].Respawn();
		}

		if (CSuddenDeathAnimator.Inst != null)
		{
			CSuddenDeathAnimator.Inst.ReturnToNormalState();
		}
		CCamera.Inst.StopConstantShake();
		CAudioSource lMusic = CAudioManager.Inst.GetMusicSource();
		CAudioManager.Inst.SetPitch(lMusic, 1f, CGlobalValues.PitchTransitionTime);
		lMusic.SetVolume(1f);

		SetState(State.START_ROUND);
	}

	/// <summary>
	/// The next round is fought with one life each; the mode's sudden death (crumbling, damage or
	/// both) starts with it.
	/// </summary>
	public void StartSuddenDeathRound()
	{
		_suddenDeathNext = true;
	}

	public bool IsInPlay()
	{
		return _state == State.PLAYING;
	}

	public int GetRound()
	{
		return _round;
	}

	/// <summary>
	/// Time played in the current round.
	/// </summary>
	public float GetRoundTime()
	{
		return _roundTime;
	}

	/// <summary>
	/// The countdown on the HUD timer: the round's time left in timed modes, the time left before
	/// sudden death where the mode starts it by time, or the time before the stage crumbles in a
	/// sudden-death round. NO_TIME (float.MaxValue) when the round has no countdown. The mode
	/// gives its time in minutes.
	/// </summary>
	public float DisplayTime()
	{
		MatchData lMatch = Match;
		if (lMatch == null)
		{
			return NO_TIME;
		}
		if (_suddenDeathRound)
		{
			return Crumbles() ? Mathf.Max(0f, CGlobalValues.SuddenDeathTime - _roundTime) : NO_TIME;
		}
		if (lMatch.useTime)
		{
			return Mathf.Max(0f, lMatch.time * 60f - _roundTime);
		}
		if (lMatch.timeActivatedSuddenDeath && lMatch.suddenDeath != MatchData.SuddenDeathType.NONE)
		{
			return Mathf.Max(0f, lMatch.timeToSuddenDeath - _roundTime);
		}
		return NO_TIME;
	}

	protected bool EndRoundCondition()
	{
		for (int i = 0; i < _endCondition.Count; i++)
		{
			if (_endCondition[i]())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With lives, the round ends when at most one team has a player alive or about to revive.
	/// </summary>
	private bool LastTeamStanding()
	{
		int lTeam;
		return UseLives() && TeamsStanding(out lTeam) <= 1;
	}

	private bool TimeIsUp()
	{
		return !_suddenDeathRound && Match.useTime && DisplayTime() <= 0f;
	}

	/// <summary>
	/// Once the end condition has held for WaitTimeAfterRoundEnd, the round's winner scores. The
	/// first to the match's wins (in graffiti, the winner of a round) takes the match; a draw shows
	/// the score screen with a sudden-death round next, or a plain new round when the mode has no
	/// sudden death.
	/// </summary>
	private bool EndRound()
	{
		if (!EndRoundCondition())
		{
			return false;
		}
		if (_subTimer < CGlobalValues.WaitTimeAfterRoundEnd)
		{
			_subTimer += Time.deltaTime;
			return false;
		}

		if (_grid != null)
		{
			TakeGraffitiSample();
		}
		int lWinner = RoundWinner();

		if (lWinner < 0)
		{
			SetState(State.END_ROUND);
			if (Match.suddenDeath != MatchData.SuddenDeathType.NONE)
			{
				CGameCanvas.Inst.StartScoreTransition(-1, true);
			}
			else
			{
				CGameCanvas.Inst.StartScoreTransition(-1);
			}
			return true;
		}

		_scores[lWinner]++;
		if (_scores[lWinner] >= Match.wins || GetSpecial() == MatchData.Special.Graffiti)
		{
			SetVictory(lWinner, true);
			SetState(State.END_GAME);
			CGameCanvas.Inst.StartWinTransition(lWinner, lWinner);
		}
		else
		{
			SetState(State.END_ROUND);
			CGameCanvas.Inst.StartScoreTransition(lWinner);
		}
		return true;
	}

	/// <summary>
	/// The team left standing, or, when several stand as the time runs out, the one with the most
	/// lives left. Without lives, the best round score. -1 on a draw.
	/// </summary>
	private int RoundWinner()
	{
		if (UseLives())
		{
			int lTeam;
			int lStanding = TeamsStanding(out lTeam);
			if (lStanding <= 1)
			{
				return lTeam;
			}
			float[] lLives = new float[GetNumberOfTeams()];
			for (int i = 0; i < _players.Length; i++)
			{
				CPlayer lPlayer = _players[i];
				if (!lPlayer.IsDead() || lPlayer.WillRevive())
				{
					lLives[lPlayer.GetTeam()] += lPlayer.GetLives();
				}
			}
			return BestTeam(lLives);
		}
		return BestTeam(_roundScores);
	}

	private int TeamsStanding(out int aTeam)
	{
		aTeam = -1;
		bool[] lStanding = new bool[GetNumberOfTeams()];
		for (int i = 0; i < _players.Length; i++)
		{
			CPlayer lPlayer = _players[i];
			if (!lPlayer.IsDead() || lPlayer.WillRevive())
			{
				lStanding[lPlayer.GetTeam()] = true;
			}
		}
		int lCount = 0;
		for (int t = 0; t < lStanding.Length; t++)
		{
			if (lStanding[t])
			{
				aTeam = t;
				lCount++;
			}
		}
		return lCount;
	}

	/// <summary>
	/// The team with the highest value, or -1 when the highest is shared.
	/// </summary>
	private static int BestTeam(float[] aValues)
	{
		int lBest = -1;
		bool lTied = false;
		for (int t = 0; t < aValues.Length; t++)
		{
			if (lBest < 0 || aValues[t] > aValues[lBest])
			{
				lBest = t;
				lTied = false;
			}
			else if (aValues[t] == aValues[lBest])
			{
				lTied = true;
			}
		}
		return lTied ? -1 : lBest;
	}

	/// <summary>
	/// Records the match's outcome: with aWin, aTeam won it; otherwise nobody did.
	/// </summary>
	protected void SetVictory(int aTeam, bool aWin)
	{
		_winnerTeam = aWin ? aTeam : -1;
	}

	/// <summary>
	/// The whole stage is loaded again for a rematch with the same settings.
	/// </summary>
	public void RestartScene()
	{
		LeaveMatch();
		CStage lStage = CGlobalValues.GetLoadedStageInfo();
		if (lStage != null)
		{
			CGlobalValues.Inst.LoadStage(lStage);
		}
		else
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
	}

	public void BackToMainMenu()
	{
		LeaveMatch();
		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.MAIN);
	}

	private void LeaveMatch()
	{
		CTimeKeeper.pause = false;
		CTimeKeeper.timeScale = 1f;
		if (CInputModule.Inst != null)
		{
			CInputModule.Inst.UnsetSingleController();
		}
		Purge();
	}

	/// <summary>
	/// Destroys what the items left behind (trails, crash particles) that outlives them.
	/// </summary>
	public virtual void Purge()
	{
		for (int i = 0; i < _purge.Count; i++)
		{
			if (_purge[i] != null)
			{
				Destroy(_purge[i]);
			}
		}
		_purge.Clear();
	}

	public void AddObjectToPurge(GameObject aObject)
	{
		if (!_purge.Contains(aObject))
		{
			_purge.Add(aObject);
		}
	}

	public void RemoveObjectFromPurge(GameObject aObject)
	{
		_purge.Remove(aObject);
	}

	public void TurnLights(bool aOn)
	{
		for (int i = 0; i < _lights.Length; i++)
		{
			_lights[i].SetActive(aOn);
		}
	}
	#endregion

	#region PAUSE
	/// <summary>
	/// Pauses a round in play; only the pad of aPlayer (an index) drives the pause menu. The NoPause
	/// rule blocks the players' pause button, not this call.
	/// </summary>
	public void Pause(int aPlayer)
	{
		if (_state != State.PLAYING)
		{
			return;
		}
		_stateBeforePause = _state;
		SetPaused(true);
		CGameCanvas.Inst.SetPausePlayer(aPlayer);
		CGameCanvas.Inst.ShowPause();
		if (CInputModule.Inst != null)
		{
			CInputModule.Inst.SetSingleController(_players[aPlayer].GetJoystick());
		}
	}

	public void UnPause()
	{
		if (_state != State.PAUSE)
		{
			return;
		}
		SetPaused(false);
		CGameCanvas.Inst.HidePause();
		if (CInputModule.Inst != null)
		{
			CInputModule.Inst.UnsetSingleController();
		}
	}

	/// <summary>
	/// Switches to PAUSE and back without SetState, so the round's state is not entered again.
	/// </summary>
	private void SetPaused(bool aPaused)
	{
		_state = aPaused ? State.PAUSE : _stateBeforePause;
		CTimeKeeper.pause = aPaused;
		if (_recorder != null)
		{
			if (aPaused)
			{
				_recorder.Pause();
			}
			else
			{
				_recorder.Record();
			}
		}
	}

	private bool PausePressed()
	{
		if (GetRule(CExtraRules.Rules.NoPause))
		{
			return false;
		}
		for (int i = 0; i < _players.Length; i++)
		{
			if (CGameInput.PauseFirstPress(_players[i].GetJoystick()))
			{
				Pause(i);
				return true;
			}
		}
		return false;
	}
	#endregion

	#region PLAYERS
	private void CreatePlayers(CPlayerAssign[] aAssigns)
	{
		GameObject lPrefab = Resources.Load<GameObject>(CGameConstants.PLAYER_PREFAB);
		bool lGraffiti = GetSpecial() == MatchData.Special.Graffiti;
		_players = new CPlayer[aAssigns.Length];
		for (int i = 0; i < aAssigns.Length; i++)
		{
			CPlayer lPlayer = Instantiate(lPrefab).GetComponent<CPlayer>();
			_players[i] = lPlayer;
			lPlayer.transform.SetParent(transform);
			// Player numbers count from 1.
			lPlayer.SetNumber(aAssigns[i], i + 1);
			lPlayer.SetGraffitiActive(lGraffiti);
			lPlayer.APIInit();
			lPlayer.SetPos(_spawnPoints[i % _spawnPoints.Length].GetPos());
		}

		_spawnPointUse = new float[_spawnPoints.Length];
		for (int i = 0; i < _spawnPointUse.Length; i++)
		{
			_spawnPointUse[i] = float.NegativeInfinity;
		}
	}

	/// <summary>
	/// Kills the player and credits the death: a kill to a recent attacker, a suicide when the
	/// attacker is the player, a fall otherwise. In timed rounds a kill scores a point for the
	/// killer's team and a fall or suicide costs the player's team one.
	/// </summary>
	public virtual void KillPlayer(CPlayer aPlayer)
	{
		if (aPlayer.IsDead())
		{
			return;
		}
		int lKilled = aPlayer.GetNumber() - 1;
		CPlayer lAttacker = aPlayer.GetAttacker();
		int lKiller = lAttacker != null ? lAttacker.GetNumber() - 1 : -1;

		aPlayer.Kill();

		if (lAttacker == null)
		{
			CMatchDataCollection.RegisterFall(lKilled);
		}
		else if (lAttacker == aPlayer)
		{
			CMatchDataCollection.RegisterSuicide(lKilled);
		}
		else
		{
			CMatchDataCollection.RegisterKill(lKiller);
		}

		if (!UseLives() && GetSpecial() == MatchData.Special.None && _state == State.PLAYING)
		{
			if (lAttacker != null && lAttacker != aPlayer)
			{
				_roundScores[lAttacker.GetTeam()]++;
			}
			else
			{
				_roundScores[aPlayer.GetTeam()]--;
			}
		}

		if (_compDeathEvent != null)
		{
			_compDeathEvent(lKiller, lKilled);
		}

		if (_recorder != null)
		{
			Replay lReplay = new Replay();
			lReplay.type = Replay.Type.KILL;
			lReplay.owner = lKiller;
			_pendingReplays.Add(lReplay);
			_pendingReplayTimes.Add(_roundTime + CGlobalValues.RecordTimeAfterEvent);
		}
	}

	/// <summary>
	/// Players are not killed by the screen edges themselves; whoever leaves the borders dies here.
	/// </summary>
	private void KillPlayersOutside()
	{
		for (int i = 0; i < _players.Length; i++)
		{
			CPlayer lPlayer = _players[i];
			if (!lPlayer.IsDead())
			{
				Vector3 lPos = lPlayer.GetCenter();
				if (lPos.x < GetBorderLeft() || lPos.x > GetBorderRight() || lPos.y < GetBorderBottom() || lPos.y > GetBorderTop())
				{
					KillPlayer(lPlayer);
				}
			}
		}
	}

	public CPlayer GetPlayer(int aPlayer)
	{
		return _players[aPlayer];
	}

	public int GetAmountOfPlayers()
	{
		return _amountOfPlayers;
	}

	public int GetPlayersLength()
	{
		return _players.Length;
	}

	public int PlayersAlive()
	{
		int lAlive = 0;
		for (int i = 0; i < _players.Length; i++)
		{
			if (!_players[i].IsDead())
			{
				lAlive++;
			}
		}
		return lAlive;
	}

	/// <summary>
	/// A random spawn point not used in the last RespawnPointCooldown seconds; when all were, the
	/// one used longest ago.
	/// </summary>
	public Vector3 GetRandomSpawnPoint()
	{
		float lNow = Time.time;
		List<int> lFree = new List<int>();
		int lOldest = 0;
		for (int i = 0; i < _spawnPoints.Length; i++)
		{
			if (lNow - _spawnPointUse[i] >= CGlobalValues.RespawnPointCooldown)
			{
				lFree.Add(i);
			}
			if (_spawnPointUse[i] < _spawnPointUse[lOldest])
			{
				lOldest = i;
			}
		}
		int lIndex = lFree.Count > 0 ? lFree[Random.Range(0, lFree.Count)] : lOldest;
		_spawnPointUse[lIndex] = lNow;
		return _spawnPoints[lIndex].GetPos();
	}

	public Transform GetPlayerParticlesTransform()
	{
		return _playerParticles;
	}

	public bool PlayerPressedAccept()
	{
		for (int i = 0; i < _players.Length; i++)
		{
			if (CGameInput.AcceptFirstPress(_players[i].GetJoystick()))
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region TEAMS AND SCORES
	public bool TeamTypeIs(MatchData.TeamType aType)
	{
		return Match.team == aType;
	}

	/// <summary>
	/// In free-for-all every player is a team.
	/// </summary>
	public int GetNumberOfTeams()
	{
		return TeamTypeIs(MatchData.TeamType.SINGLE) ? _amountOfPlayers : Match.numberOfTeams;
	}

	public Color GetTeamColor(int aTeam)
	{
		return Match.teamColors[aTeam];
	}

	public List<CPlayer> GetPlayersInTeam(int aTeam)
	{
		List<CPlayer> lPlayers = new List<CPlayer>();
		for (int i = 0; i < _players.Length; i++)
		{
			if (_players[i].GetTeam() == aTeam)
			{
				lPlayers.Add(_players[i]);
			}
		}
		return lPlayers;
	}

	/// <summary>
	/// Rounds won by the team.
	/// </summary>
	public int GetScore(int aTeam)
	{
		return _scores[aTeam];
	}

	/// <summary>
	/// The place of player aPlayer (an index): the winning team is first, the others follow by
	/// rounds won, and tied teams share a place.
	/// </summary>
	protected virtual int GetPlace(int aPlayer)
	{
		int lTeam = _players[aPlayer].GetTeam();
		if (lTeam == _winnerTeam)
		{
			return 1;
		}
		int lPlace = 1;
		for (int t = 0; t < _scores.Length; t++)
		{
			if (t != lTeam && (t == _winnerTeam || _scores[t] > _scores[lTeam]))
			{
				lPlace++;
			}
		}
		return lPlace;
	}

	/// <summary>
	/// Ranks the players; GetPlayerPlace reads the ranking from then on.
	/// </summary>
	public void OrderPlayers()
	{
		_places = new int[_players.Length];
		for (int i = 0; i < _players.Length; i++)
		{
			_places[i] = GetPlace(i);
		}
	}

	/// <summary>
	/// 1 is first.
	/// </summary>
	public int GetPlayerPlace(int aPlayer)
	{
		return _places != null ? _places[aPlayer] : GetPlace(aPlayer);
	}

	/// <summary>
	/// Adds the finished match to the statistics (its mode, time, each team's place, each player's
	/// character and team), then unlocks what is due and leaves it in CGlobalValues.currentUnlock
	/// for the results screen.
	/// </summary>
	public void SetLastMatchData()
	{
		int lTeams = GetNumberOfTeams();
		int[] lPlaces = new int[lTeams];
		for (int t = 0; t < lTeams; t++)
		{
			lPlaces[t] = lTeams;
		}
		int[] lCharacters = new int[_players.Length];
		int[] lPlayerTeams = new int[_players.Length];
		for (int i = 0; i < _players.Length; i++)
		{
			int lTeam = _players[i].GetTeam();
			lPlayerTeams[i] = lTeam;
			lPlaces[lTeam] = GetPlayerPlace(i);
			lCharacters[i] = Array.IndexOf(CGlobalValues.Characters, _players[i].GetCharacter());
		}
		CMatchDataCollection.RegisterMatch(CGlobalValues.currentMode, GetSpecial() == MatchData.Special.Arcade, _matchTime,
			lPlaces, lCharacters, lPlayerTeams);

		UnlockItems();
	}

	/// <summary>
	/// Every item whose condition is now met unlocks. Every RandomUnlockFreq matches one more
	/// unlocks: the first locked one of unlockFirst, or a random one once those are all unlocked.
	/// </summary>
	private void UnlockItems()
	{
		CUnlockables lUnlockables = CGlobalValues.Unlockables;
		List<CUnlockables.Item> lItems = new List<CUnlockables.Item>();

		List<int> lNew = lUnlockables.GetNewUnlockedItems();
		for (int i = 0; i < lNew.Count; i++)
		{
			CProgress.Inst.UnlockItem(lNew[i]);
			lItems.Add(lUnlockables.unlockables[lNew[i]]);
		}

		int lFreq = CGlobalValues.RandomUnlockFreq;
		if (lFreq > 0 && CMatchDataCollection.Inst.numberOfMatches % lFreq == 0)
		{
			CUnlockables.Item lItem = null;
			if (!lUnlockables.AllFirstUnlocked())
			{
				for (int i = 0; i < lUnlockables.unlockFirst.Length && lItem == null; i++)
				{
					int lId = lUnlockables.unlockFirst[i];
					if (!lUnlockables.IsUnlocked(lId))
					{
						CProgress.Inst.UnlockItem(lId);
						lItem = lUnlockables.unlockables[lId];
					}
				}
			}
			else
			{
				lItem = lUnlockables.GetRandomUnlock();
			}
			if (lItem != null)
			{
				lItems.Add(lItem);
			}
		}

		CGlobalValues.currentUnlock = lItems.ToArray();
	}
	#endregion

	#region RULES
	/// <summary>
	/// False for every rule until the match has copied its rules.
	/// </summary>
	public bool GetRule(CExtraRules.Rules aRule)
	{
		return extraRules != null && extraRules.rules.Get(aRule);
	}

	public MatchData.Special GetSpecial()
	{
		return Match.special;
	}

	/// <summary>
	/// A sudden-death round is fought with lives whatever the mode.
	/// </summary>
	public bool UseLives()
	{
		return Match.useLives || _suddenDeathRound;
	}

	public int GetLives()
	{
		return _suddenDeathRound ? 1 : Match.lives;
	}

	public float GetGravity()
	{
		return CGlobalValues.Gravity * (GetRule(CExtraRules.Rules.MoonGravity) ? MOON_GRAVITY : 1f);
	}

	/// <summary>
	/// Graffiti has its own respawn time; the respawn-time rules halve or double it.
	/// </summary>
	public float GetRespawnTime()
	{
		float lTime = GetSpecial() == MatchData.Special.Graffiti ? CGlobalValues.GraffitiRespawnTime : CGlobalValues.RespawnTime;
		if (GetRule(CExtraRules.Rules.HalfRespawnTime))
		{
			lTime *= 0.5f;
		}
		else if (GetRule(CExtraRules.Rules.DoubleRespawnTime))
		{
			lTime *= 2f;
		}
		return lTime;
	}

	public float GetItemRespawnTime()
	{
		return _itemRespawnTime;
	}

	private void ApplyTimeScale()
	{
		float lScale = 1f;
		if (GetRule(CExtraRules.Rules.Slow))
		{
			lScale = SLOW_SCALE;
		}
		else if (GetRule(CExtraRules.Rules.SloMo))
		{
			lScale = SLOMO_SCALE;
		}
		else if (GetRule(CExtraRules.Rules.Fast))
		{
			lScale = FAST_SCALE;
		}
		else if (GetRule(CExtraRules.Rules.Turbo))
		{
			lScale = TURBO_SCALE;
		}
		CTimeKeeper.timeScale = lScale;
	}
	#endregion

	#region SUDDEN DEATH
	private bool Crumbles()
	{
		MatchData.SuddenDeathType lType = Match.suddenDeath;
		return lType == MatchData.SuddenDeathType.CRUMBLING || lType == MatchData.SuddenDeathType.CRUMBLING_DAMAGE;
	}

	/// <summary>
	/// A sudden-death round starts crumbling when its countdown ends; a round of a mode that starts
	/// sudden death by time gets it, crumbling included, when its countdown ends.
	/// </summary>
	private void UpdateSuddenDeath()
	{
		MatchData lMatch = Match;
		if (lMatch.suddenDeath == MatchData.SuddenDeathType.NONE)
		{
			return;
		}
		if (_suddenDeathRound)
		{
			if (!_crumbling && Crumbles() && DisplayTime() <= 0f)
			{
				StartCrumbling();
			}
		}
		else if (lMatch.timeActivatedSuddenDeath && !lMatch.useTime && !_suddenDeathActive && DisplayTime() <= 0f)
		{
			StartSuddenDeath();
			if (Crumbles())
			{
				StartCrumbling();
			}
		}
	}

	/// <summary>
	/// The banner shows and the music speeds up; with damage, every standing player is at full
	/// damage.
	/// </summary>
	private void StartSuddenDeath()
	{
		_suddenDeathActive = true;
		CGameCanvas.Inst.ShowSuddenDeath();
		CGameCanvas.Inst.FadeSuddenDeath();
		CAudioManager.Inst.SetPitch(CAudioManager.Inst.GetMusicSource(), CGlobalValues.SuddenDeathMusicPitch, CGlobalValues.PitchTransitionTime);

		MatchData.SuddenDeathType lType = Match.suddenDeath;
		if (lType == MatchData.SuddenDeathType.DAMAGE || lType == MatchData.SuddenDeathType.CRUMBLING_DAMAGE)
		{
			for (int i = 0; i < _players.Length; i++)
			{
				if (!_players[i].IsDead())
				{
					_players[i].FullDamage();
				}
			}
		}
	}

	/// <summary>
	/// The stage's own animator (CSuddenDeathAnimator) crumbles it as DisplayTime runs out; here the
	/// camera shakes once and then keeps shaking.
	/// </summary>
	private void StartCrumbling()
	{
		_crumbling = true;
		CCamera.Inst.Shake(CGlobalValues.SuddenDeathShake);
		CCamera.Inst.StartConstantShake(CGlobalValues.CrumblingLoopShake);
	}

	/// <summary>
	/// The last whole seconds of a countdown, as many as there are countdown sounds, are announced
	/// with their sound and the countdown event.
	/// </summary>
	private void UpdateCountdown()
	{
		float lTime = DisplayTime();
		if (lTime == NO_TIME)
		{
			return;
		}
		int lSecond = Mathf.CeilToInt(lTime);
		AudioClip[] lClips = CGlobalValues.AudioCountdown;
		if (lSecond < _countdownSecond && lSecond >= 1 && lClips != null && lSecond <= lClips.Length)
		{
			if (_countdownEvent != null)
			{
				_countdownEvent(lSecond);
			}
			CAudioManager.Inst.PlayFX(lClips[lClips.Length - lSecond]);
		}
		_countdownSecond = lSecond;
	}
	#endregion

	#region EVENTS
	public void RegisterDamageEvent(int aPlayer, Action<float> aEvent)
	{
		_damageEvents[aPlayer] += aEvent;
	}

	public void DamageEvent(int aPlayer, float aForce)
	{
		if (_damageEvents[aPlayer] != null)
		{
			_damageEvents[aPlayer](aForce);
		}
	}

	public void RegisterDeathEvent(int aPlayer, Action aEvent)
	{
		_deathEvents[aPlayer] += aEvent;
	}

	public void DeathEvent(int aPlayer)
	{
		if (_deathEvents[aPlayer] != null)
		{
			_deathEvents[aPlayer]();
		}
	}

	/// <summary>
	/// Called with killer and killed player indices on every death; the killer is -1 when nobody
	/// gets the credit.
	/// </summary>
	public void RegisterCompDeathEvent(Action<int, int> aEvent)
	{
		_compDeathEvent += aEvent;
	}

	public void RegisterOnCountdownEvent(Action<int> aEvent)
	{
		_countdownEvent += aEvent;
	}
	#endregion

	#region STAGE
	/// <summary>
	/// Collects what the stage holds: moving objects to update, the items lying on it (each
	/// respawns where it lay), glass walls, special item spawners and the hill.
	/// </summary>
	private void CollectStage()
	{
		_stageObjects = new CManager();
		_stageObjects.AddObjects(FindObjectsOfType<CMovingPlatform2D>());
		_stageObjects.AddObjects(FindObjectsOfType<CCameraOnRails>());
		_stageObjects.AddObjects(FindObjectsOfType<CPortal>());
		_stageObjects.APIInit();

		_itemManager = new CManager();
		_itemManager.destroyWhenDead = false;
		_fixedItems = new List<CItemToken>();
		CThrownItem[] lItems = FindObjectsOfType<CThrownItem>();
		for (int i = 0; i < lItems.Length; i++)
		{
			CThrownItem lItem = lItems[i];
			_itemManager.AddObject(lItem);
			CItemToken lToken = new CItemToken();
			lToken.position = lItem.GetPos();
			lToken.rotation = lItem.GetRotation();
			lToken.item = lItem;
			lToken.onDead = OnItemDead;
			_fixedItems.Add(lToken);
		}
		_itemManager.APIInit();

		_glassWalls = FindObjectsOfType<CGlassWall>();
		_spawners = FindObjectsOfType<CSpecialItemSpawner>();
		for (int i = 0; i < _spawners.Length; i++)
		{
			_spawners[i].ApiInit();
		}
		_hill = FindObjectOfType<CHill>();
	}

	private void UpdateObjects()
	{
		// Dead players are inactive but still updated: their update brings them back.
		for (int i = 0; i < _players.Length; i++)
		{
			_players[i].APIUpdate();
		}
		_itemManager.APIUpdate();
		for (int i = 0; i < _fixedItems.Count; i++)
		{
			_fixedItems[i].Update();
		}
		for (int i = 0; i < _spawners.Length; i++)
		{
			_spawners[i].ApiUpdate();
		}
		_stageObjects.APIUpdate();
	}

	private void OnItemDead(CItemToken aToken, bool aDead)
	{
		if (!aDead)
		{
			RespawnItem(aToken, true, true);
		}
	}

	/// <summary>
	/// Puts the token's item back at its spot, with the respawn effect when aEffect. With
	/// aRevive the item is also revived here; without it the caller revives it.
	/// </summary>
	public void RespawnItem(CItemToken aToken, bool aEffect, bool aRevive)
	{
		CThrownItem lItem = aToken.item;
		if (lItem == null)
		{
			return;
		}
		lItem.SetPos(aToken.position);
		lItem.SetRotation(aToken.rotation);
		if (aEffect && _itemRespawnParticles != null)
		{
			CFX_SpawnSystem.GetNextObject(_itemRespawnParticles, aToken.position);
		}
		if (aRevive)
		{
			_itemManager.Revive(lItem);
			lItem.Revive();
		}
	}

	/// <summary>
	/// While exactly one team has players standing on the hill, that team's round score grows by
	/// the time it holds it.
	/// </summary>
	private void UpdateHill()
	{
		if (_hill == null || GetSpecial() != MatchData.Special.KingOfTheHill)
		{
			return;
		}
		bool[] lOnHill = _hill.GetPlayers();
		if (lOnHill == null)
		{
			return;
		}
		int lTeam = -1;
		for (int i = 0; i < _players.Length && i < lOnHill.Length; i++)
		{
			if (lOnHill[i] && !_players[i].IsDead())
			{
				int lPlayerTeam = _players[i].GetTeam();
				if (lTeam >= 0 && lTeam != lPlayerTeam)
				{
					return;
				}
				lTeam = lPlayerTeam;
			}
		}
		if (lTeam >= 0)
		{
			_roundScores[lTeam] += Time.deltaTime;
		}
	}
	#endregion

	#region BORDERS AND CAMERA
	/// <summary>
	/// The screen edges on the z = 0 plane the match is played on.
	/// </summary>
	private void UpdateCameraBorders()
	{
		Vector3 lMin = CCamera.Inst.ScreenToWorld(Vector2.zero, Vector3.zero);
		Vector3 lMax = CCamera.Inst.ScreenToWorld(Vector2.one, Vector3.zero);
		_cameraLeft = lMin.x;
		_cameraBottom = lMin.y;
		_cameraRight = lMax.x;
		_cameraTop = lMax.y;
	}

	public float GetCameraBorderLeft() { return _cameraLeft; }
	public float GetCameraBorderRight() { return _cameraRight; }
	public float GetCameraBorderTop() { return _cameraTop; }
	public float GetCameraBorderBot() { return _cameraBottom; }

	public float GetBorderLeft() { return _cameraLeft - _borderMargin.x; }
	public float GetBorderRight() { return _cameraRight + _borderMargin.x; }
	public float GetBorderTop() { return _cameraTop + _borderMargin.y; }
	public float GetBorderBottom() { return _cameraBottom - _borderMargin.y; }

	public Camera GetMainCamera()
	{
		if (_mainCamera == null)
		{
			_mainCamera = Camera.main;
		}
		return _mainCamera;
	}

	public Camera GetSecondaryCamera()
	{
		return _secondaryCamera;
	}

	public CBezierSpline GetReelSpline()
	{
		return _reelSpline;
	}

	public GameObject GetDieParticles() { return _dieParticles; }
	public float GetDieParticlesSideAngle() { return _dieParticlesSideAngle; }
	public float GetDieParticlesCornerAngle() { return _dieParticlesCornerAngle; }
	public Vector2 GetDieDistanceFromBorderSide() { return _dieDistanceFromBorderSide; }
	public Vector2 GetDieDistanceFromBorderCorner() { return _dieDistanceFromBorderCorner; }
	#endregion

	#region GRAFFITI
	/// <summary>
	/// Cells of _graffitiCellSize cover the screen as the match starts; each holds the team that
	/// painted it last (-1 for none).
	/// </summary>
	private void CreateGraffitiGrid()
	{
		_gridOrigin = new Vector2(_cameraLeft, _cameraBottom);
		int lWidth = Mathf.Max(1, Mathf.CeilToInt((_cameraRight - _cameraLeft) / _graffitiCellSize));
		int lHeight = Mathf.Max(1, Mathf.CeilToInt((_cameraTop - _cameraBottom) / _graffitiCellSize));
		_grid = new int[lWidth, lHeight];

		if (_graffitiRenderer != null)
		{
			CMeshGrid lMesh = new CMeshGrid(lWidth, lHeight, _graffitiCellSize, _graffitiCellSize);
			lMesh.Generate();
			_graffitiRenderer.GetComponent<MeshFilter>().mesh = lMesh.GetMesh();
			_graffitiRenderer.transform.position = new Vector3(_gridOrigin.x, _gridOrigin.y, _graffitiRenderer.transform.position.z);
			_graffitiTexture = new Texture2D(lWidth, lHeight);
			_graffitiTexture.filterMode = FilterMode.Point;
			_graffitiRenderer.material.mainTexture = _graffitiTexture;
		}
		ClearGraffiti();
	}

	private void ClearGraffiti()
	{
		_graffitiSamples.Clear();
		_sampleTimer = 0;
		if (_grid == null)
		{
			return;
		}
		for (int x = 0; x < _grid.GetLength(0); x++)
		{
			for (int y = 0; y < _grid.GetLength(1); y++)
			{
				_grid[x, y] = -1;
				if (_graffitiTexture != null)
				{
					_graffitiTexture.SetPixel(x, y, Color.clear);
				}
			}
		}
		if (_graffitiTexture != null)
		{
			_graffitiTexture.Apply();
		}
	}

	/// <summary>
	/// The cell column of a world x, kept inside the grid.
	/// </summary>
	public int GetGridX(float aX)
	{
		return _grid == null ? 0 : Mathf.Clamp(Mathf.FloorToInt((aX - _gridOrigin.x) / _graffitiCellSize), 0, _grid.GetLength(0) - 1);
	}

	public int GetGridY(float aY)
	{
		return _grid == null ? 0 : Mathf.Clamp(Mathf.FloorToInt((aY - _gridOrigin.y) / _graffitiCellSize), 0, _grid.GetLength(1) - 1);
	}

	/// <summary>
	/// Paints the cells from (aX1, aY1) to (aX2, aY2) for aPlayer's team while a round is played;
	/// a cell taken from another team moves from its count to this team's.
	/// </summary>
	public void SetGraffitiRect(int aX1, int aY1, int aX2, int aY2, CPlayer aPlayer)
	{
		if (_grid == null || _state != State.PLAYING || aPlayer == null)
		{
			return;
		}
		int lTeam = aPlayer.GetTeam();
		Color lColor = TeamTypeIs(MatchData.TeamType.TEAM) ? GetTeamColor(lTeam) : aPlayer.GetColor();
		for (int x = Mathf.Min(aX1, aX2); x <= Mathf.Max(aX1, aX2); x++)
		{
			for (int y = Mathf.Min(aY1, aY2); y <= Mathf.Max(aY1, aY2); y++)
			{
				int lOld = _grid[x, y];
				if (lOld != lTeam)
				{
					if (lOld >= 0)
					{
						_roundScores[lOld]--;
					}
					_roundScores[lTeam]++;
					_grid[x, y] = lTeam;
					if (_graffitiTexture != null)
					{
						_graffitiTexture.SetPixel(x, y, lColor);
					}
				}
			}
		}
		if (_graffitiTexture != null)
		{
			_graffitiTexture.Apply();
		}
	}

	/// <summary>
	/// Samples the painted cells per team GraffitiSampleAmount times over a timed round.
	/// </summary>
	private void UpdateGraffiti()
	{
		if (_grid == null)
		{
			return;
		}
		float lInterval = Match.time * 60f / CGlobalValues.GraffitiSampleAmount;
		_sampleTimer += Time.deltaTime;
		if (lInterval <= 0f || _sampleTimer >= lInterval)
		{
			_sampleTimer -= Mathf.Max(lInterval, 0f);
			TakeGraffitiSample();
		}
	}

	private void TakeGraffitiSample()
	{
		int[] lSample = new int[_roundScores.Length];
		for (int t = 0; t < lSample.Length; t++)
		{
			lSample[t] = (int)_roundScores[t];
		}
		_graffitiSamples.Add(lSample);
	}

	/// <summary>
	/// The round's painted cells, indexed [sample, team]: exactly GraffitiSampleAmount samples
	/// spread over the round, the last one the final count, and a column for every team.
	/// </summary>
	public int[,] GetGraffitiProgress()
	{
		int lAmount = CGlobalValues.GraffitiSampleAmount;
		int[,] lData = new int[lAmount, GetNumberOfTeams()];
		int lCount = _graffitiSamples.Count;
		if (lCount == 0)
		{
			return lData;
		}
		for (int s = 0; s < lAmount; s++)
		{
			int[] lSample = _graffitiSamples[Mathf.Max(0, (s + 1) * lCount / lAmount - 1)];
			for (int t = 0; t < lSample.Length; t++)
			{
				lData[s, t] = lSample[t];
			}
		}
		return lData;
	}
	#endregion

	#region REPLAYS
	/// <summary>
	/// The kills of the round waiting for their frames count too, as they are taken when
	/// processing starts.
	/// </summary>
	public bool IsReplaysEmpty()
	{
		return _replays.Count == 0 && _pendingReplays.Count == 0;
	}

	/// <summary>
	/// A kill's replay takes the recorder's frames RecordTimeAfterEvent seconds after the kill, so
	/// it ends a little after it.
	/// </summary>
	private void UpdateReplays()
	{
		for (int i = _pendingReplays.Count - 1; i >= 0; i--)
		{
			if (_roundTime >= _pendingReplayTimes[i])
			{
				TakeReplay(i);
			}
		}
	}

	private void TakeReplay(int aPending)
	{
		Replay lReplay = _pendingReplays[aPending];
		_pendingReplays.RemoveAt(aPending);
		_pendingReplayTimes.RemoveAt(aPending);
		lReplay.queue = _recorder.TakeFrames();
		if (lReplay.queue.Count > 0)
		{
			_replays.Add(lReplay);
		}
	}

	/// <summary>
	/// Turns the recorded frames of the round's replays into textures, ReplayProcessFrameSkipping
	/// frames per game frame, then tells the canvas the replays are ready.
	/// </summary>
	public void StartProcessingReplays()
	{
		for (int i = _pendingReplays.Count - 1; i >= 0; i--)
		{
			TakeReplay(i);
		}
		StartCoroutine(ProcessReplays());
	}

	private IEnumerator ProcessReplays()
	{
		int lStep = Mathf.Max(1, ForQuality(CGlobalValues.ReplayProcessFrameSkipping));
		int lDone = 0;
		for (int r = 0; r < _replays.Count; r++)
		{
			Replay lReplay = _replays[r];
			if (lReplay.sequence != null)
			{
				continue;
			}
			Texture2D[] lSequence = new Texture2D[lReplay.queue.Count];
			for (int f = 0; f < lSequence.Length; f++)
			{
				lSequence[f] = _recorder.ReadFrame(lReplay.queue.Dequeue());
				if (++lDone % lStep == 0)
				{
					yield return null;
				}
			}
			lReplay.sequence = lSequence;
		}
		CGameCanvas.Inst.StartReplays();
	}

	/// <summary>
	/// A random processed replay of the last round, or null.
	/// </summary>
	public Replay GetRandomReplay()
	{
		List<Replay> lReady = _replays.FindAll(lReplay => lReplay.sequence != null && lReplay.sequence.Length > 0);
		return lReady.Count > 0 ? lReady[Random.Range(0, lReady.Count)] : null;
	}

	/// <summary>
	/// The entry for the current quality level; the last one past the list's end.
	/// </summary>
	private static int ForQuality(int[] aValues)
	{
		return aValues[Mathf.Min(QualitySettings.GetQualityLevel(), aValues.Length - 1)];
	}
	#endregion
}
