/*
 * Serves as the single in-game UI canvas. The score transition, pause, round countdown, sudden
 * death, replay and waves panels are registered with the base menu manager and opened through
 * ShowMenu. The HUD, help, controls and victory panels, the timer and the life icons are toggled
 * directly. Update runs the manager's own update, then updates each directly handled panel only
 * while it is visible, feeding the timer from the game manager.
 */
using UnityEngine;

public class CGameCanvas : CMenuManager {
	[SerializeField] private CHudPanel					_hud;
	[SerializeField] private CScoreTransition			_scoreTransition;
	[SerializeField] private CPausePanel				_pause;
	[SerializeField] private CStartRoundCountdown		_startRound;
	[SerializeField] private CSuddenDeathPanel			_suddenDeath;
	[SerializeField] private CHelpPanel					_helpPanel;
	[SerializeField] private CControlsPanel				_controlsPanel;
	[SerializeField] private CVictoryPanel				_victoryPanel;
	[SerializeField] private GameObject					_timerContainer;
	[SerializeField] private CTimer						_timer;
	[SerializeField] private Transform					_hudTransform;
	[SerializeField] private CReplayPanel				_replayPanel;
	[SerializeField] private CWavesPanel				_wavesPanel;
	[SerializeField] private GameObject[]				_livesPanel;
	private bool	_continue;
	public static CGameCanvas Inst { get { return _inst; } }
	private RectTransform _transform;
	private static CGameCanvas _inst;

	private void Awake() {
		if( _inst != null && _inst != this ) {
			// A duplicate canvas destroys its parent object, not just itself, and skips
			// registration.
			Destroy( transform.parent.gameObject );
			return;
		}
		_inst = this;
		_transform = GetComponent<RectTransform>();
		SetMenues( _scoreTransition, _pause, _startRound, _suddenDeath, _replayPanel, _wavesPanel );
		_victoryPanel.Hide();
		_controlsPanel.Hide();
	}

	private void Start() {
		// The parent object is what CGlobalValues receives, the same object a duplicate destroys.
		CGlobalValues.Inst.SetGameCanvas( transform.parent.gameObject );
	}
	public override void APIInit() {
		base.APIInit();
		_hud.APIInit();
		_scoreTransition.APIInit();
		_victoryPanel.Hide();
		// Init ends with the manager disabled until a Show call.
		Disable();
	}
	public void Restart() {
		_scoreTransition.Restart();
		_hud.Restart();
	}
	public void Clear() {
		_scoreTransition.Clear();
	}
	public void Replay() {
		Restart();
		CGameManager.Inst.RestartScene();
	}

	private void Update() {
		APIUpdate();

		if( _hud.IsVisible() ) {
			_hud.APIUpdate();
		}
		if( _helpPanel.IsVisible() ) {
			_helpPanel.APIUpdate();
		}
		if( _controlsPanel.IsVisible() ) {
			_controlsPanel.APIUpdate();
		}
		if( _victoryPanel.IsVisible() ) {
			_victoryPanel.APIUpdate();
		}
		if( _timer.IsVisible() ) {
			_timer.SetTime( CGameManager.Inst.DisplayTime() );
		}
		if( _suddenDeath.IsVisible() ) {
			_suddenDeath.APIUpdate();
		}
		if( _wavesPanel.IsVisible() ) {
			_wavesPanel.APIUpdate();
		}
	}

	public void StartScoreTransition( int aPlayer ) {
		// With replays on and recorded, the replay panel opens and starts replay processing while
		// the score sequence is only prepared; otherwise the score transition is shown at once.
		// The other two start methods follow the same rule.
		if( CGlobalValues.ReplaysActivated && !CGameManager.Inst.IsReplaysEmpty() ) {
			ShowReplayPanel();
		}
		_scoreTransition.StartSequence( aPlayer );
		if( !CGlobalValues.ReplaysActivated || CGameManager.Inst.IsReplaysEmpty() ) {
			ShowMenu( _scoreTransition );
		}
	}
	public void StartWinTransition( int aPlayer, int aWinner ) {
		if( CGlobalValues.ReplaysActivated && !CGameManager.Inst.IsReplaysEmpty() ) {
			ShowReplayPanel();
		}
		_scoreTransition.StartWinSequence( aPlayer, aWinner );
		if( !CGlobalValues.ReplaysActivated || CGameManager.Inst.IsReplaysEmpty() ) {
			ShowMenu( _scoreTransition );
		}
	}
	public void StartScoreTransition( int aWinner, bool aDraw ) {
		if( CGlobalValues.ReplaysActivated && !CGameManager.Inst.IsReplaysEmpty() ) {
			ShowReplayPanel();
		}
		_scoreTransition.StartSequence( aWinner, aDraw );
		if( !CGlobalValues.ReplaysActivated || CGameManager.Inst.IsReplaysEmpty() ) {
			ShowMenu( _scoreTransition );
		}
	}

	public void ShowScoreTransition() {
		ShowMenu( _scoreTransition );
	}
	public void ShowPause() {
		ShowMenu( _pause );
	}
	public void HidePause() {
		// Pause is hidden by disabling the whole manager rather than only the pause panel.
		Disable();
	}
	public void ShowStartRound() {
		ShowMenu( _startRound );
	}
	public void ShowGoImage() {
		_startRound.ShowGoImage();
	}
	public void ShowSuddenDeath() {
		ShowMenu( _suddenDeath );
	}
	public void FadeSuddenDeath() {
		_suddenDeath.Fade();
	}
	public void ShowHelp() {
		_helpPanel.Show();
	}
	public void ShowControls() {
		// _continue is cleared while controls are shown and set by HideControls; callers poll it
		// through Continue.
		_continue = false;
		_controlsPanel.Show();
	}
	public void ShowReel() {
		_continue = false;
		ShowControls();
	}
	public void HideControls() {
		_controlsPanel.Hide();
		_continue = true;
	}
	public void SetContinue( bool aBool ) {
		_continue = aBool;
	}
	public bool Continue() {
		return _continue;
	}

	public void ShowVictory( int aPlayer ) {
		_victoryPanel.Show();
		_victoryPanel.SetPlayer();
		CGameManager.Inst.TurnLights( false );
	}
	public void ShowTimer() {
		_timerContainer.SetActive( true );
	}
	public void HideTimer() {
		_timerContainer.SetActive( false );
	}
	public void HideHUD() {
		_hud.Hide();
	}
	public void ShowHUD() {
		_hud.Show();
	}

	public Transform GetHudTransform() {
		return _hudTransform;
	}

	public void ShowReplayPanel() {
		CGameManager.Inst.StartProcessingReplays();
		ShowMenu( _replayPanel );
	}

	public RectTransform GetRectTransform() {
		return _transform;
	}

	public void SetPausePlayer( int aPlayer ) {
		_pause.SetPlayer( aPlayer );
	}

	public CWavesPanel GetWavesPanel() {
		return _wavesPanel;
	}
	public GameObject GetLife( int aLife ) {
		return _livesPanel[aLife];
	}
	public GameObject GetLastLife() {
		// Relies on the active icons forming a prefix, as ShowLives sets them: with five icons
		// after ShowLives(3), icon 2 is returned, and with none active, null.
		if( !_livesPanel[0].activeSelf ) return null;
		for( int i = 1; i < _livesPanel.Length; i++ ) {
			if( !_livesPanel[i].activeSelf ) return _livesPanel[i-1];
		}
		return _livesPanel[_livesPanel.Length - 1];
	}
	public void ShowLives( int aNum ) {
		for( int i = 0; i < aNum; i++ ) {
			_livesPanel[i].SetActive( true );
		}
		for( int i = aNum; i < _livesPanel.Length; i++ ) {
			_livesPanel[i].SetActive( false );
		}
	}
	public int GetLivesLength() {
		return _livesPanel.Length;
	}

	public void StartReplays() {
		// Tells the replay panel that processing started by ShowReplayPanel is done.
		_replayPanel.ProcessingIsDone();
	}
}
