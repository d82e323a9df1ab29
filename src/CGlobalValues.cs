using UnityEngine;
using System.Collections.Generic;
using GartaLio;
using GartaLio.ObmeLio;

/// <summary>
/// Persistent singleton of the boot scene. It is the one reader of the data assets (game, UI,
/// stages, modes, characters, stage values, camera shake, unlockables, tips) and keeps the session
/// state shared between scenes: the match set-up, the menu asked for, menu and stage loading, and
/// the per-player input helpers.
/// </summary>
public class CGlobalValues : MonoBehaviour
{
	#region SERIALIZED
	[SerializeField]
	private CGameData _gameData;
	[SerializeField]
	private CUIData _uiData;
	[SerializeField]
	private CStageList _stageList;
	[SerializeField]
	private CModesList _modesList;
	[SerializeField]
	private CCharactersList _charactersList;
	[SerializeField]
	private CStageValues _stageValues;
	[SerializeField]
	private CCameraShakeData _cameraShakeData;
	[SerializeField]
	private CUnlockables _unlockables;
	[SerializeField]
	private bool _replaysActivated = true;

	public CTips tips;
	#endregion

	#region SESSION STATE
	/// <summary>
	/// Set when the game starts with the input argument: the input-config scene replaces the logos.
	/// </summary>
	public static bool loadConfigMode;
	public static bool ArcadeModeOn;
	public static bool GameStarted;
	public static int currentMode;
	public static int currentArcadeLevel;
	public static int showStage = -1;
	public static bool unlockLastStage;
	public static bool arcadeTime;
	public static bool arcadeChallenge;
	public static CUnlockables.Item[] currentUnlock;
	#endregion

	private static CGlobalValues _inst;
	private static bool _sceneRequested;

	private CPlayerAssign[] _players;
	private MatchData _matchData;
	private CStage _stage;
	private CStage _loadedStage;
	private int _loadedStageScene = -1;
	private CMainUiManager.Menu _menu = CMainUiManager.Menu.MAIN;
	private CPlayersScene _playersMenuContainer;
	private GameObject _gameCanvas;

	public static CGlobalValues Inst { get { return _inst; } }

	private void Awake()
	{
		if (_inst != null && _inst != this)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;
		DontDestroyOnLoad(gameObject);

		_gameData.Init();
		_unlockables.CacheData();
	}

	#region DATA
	public static int MaxPlayers { get { return _inst._stageValues._maxPlayers; } }
	public static float Gravity { get { return _inst._stageValues._gravity; } }
	public static float WaitTimeAfterRoundEnd { get { return _inst._stageValues._waitTimeAfterRoundEnd; } }
	public static float ItemIdleAngularSpeed { get { return _inst._stageValues._itemIdleAngularSpeed; } }
	public static GameObject[] SpecialItems { get { return _inst._stageValues.specialItems; } }
	public static float IntersticialWaveTime { get { return _inst._stageValues._intersticialWaveTime; } }
	public static float SuddenDeathTime { get { return _inst._stageValues._suddenDeathTime; } }
	public static float WaitTimeBeforeRound { get { return _inst._stageValues._waitTimeBeforeRound; } }
	public static float SuddenDeathMusicPitch { get { return _inst._stageValues._suddenDeathMusicPitch; } }
	public static float PitchTransitionTime { get { return _inst._stageValues._pitchTransitionTime; } }
	public static AudioClip[] AudioCountdown { get { return _inst._stageValues._audioCountdown; } }

	public static string Version { get { return _inst._gameData.version; } }
	public static Color[] OptionalColors { get { return _inst._gameData.availableColors; } }
	public static LayerMask PlayersLayer { get { return _inst._gameData.playersLayer; } }
	public static CExtraRules DefaultExtraRules { get { return _inst._gameData.defaultExtraRules; } }
	public static List<CExtraRuleDescription> extrarulesData { get { return _inst._gameData.rules; } }
	public static float GlassBreakThreshold { get { return _inst._gameData.glassBreakThreshold; } }
	public static bool ReplaysActivated { get { return _inst._replaysActivated; } }
	public static float ReplayTime { get { return _inst._gameData.replayTime; } }
	public static float RecordTimeAfterEvent { get { return _inst._gameData.recordTimeAfterEvent; } }
	public static float SaveAttackerTime { get { return _inst._gameData.saveAttackerTime; } }
	public static float KnockbackDeviation { get { return _inst._gameData.knockbackDeviation; } }
	public static float PreRespawnTime { get { return _inst._gameData.preRespawnTime; } }
	public static int GraffitiSampleAmount { get { return _inst._gameData.graffitiSampleAmount; } }
	public static float ItemTimeLimit { get { return _inst._gameData.itemTimeLimit; } }
	public static GameObject EnemyRespawnPortal { get { return _inst._gameData.enemyRespawnPortal; } }
	public static float EnemyRespawnTime { get { return _inst._gameData.enemyRespawnTime; } }
	public static float SpawnDistanceTop { get { return _inst._gameData.spawnDistanceTop; } }
	public static float SpawnDistanceBottom { get { return _inst._gameData.spawnDistanceBottom; } }
	public static float RespawnTime { get { return _inst._gameData.respawnTime; } }
	public static float RespawnPointCooldown { get { return _inst._gameData.respawnPointCooldown; } }
	public static float GraffitiRespawnTime { get { return _inst._gameData.graffitiRespawnTime; } }
	public static int[] ReplayQuality { get { return _inst._gameData.replayQuality; } }
	public static int[] ReplayProcessFrameSkipping { get { return _inst._gameData.replayProcessFrameSkipping; } }
	public static int RandomUnlockFreq { get { return _inst._gameData.randomUnlockFreq; } }

	/// <summary>
	/// The frame rate of replays for the current quality level (the last entry past the list's end).
	/// </summary>
	public static int ReplayFramerate
	{
		get
		{
			int[] lRates = _inst._gameData.replayFramerate;
			return lRates[Mathf.Min(QualitySettings.GetQualityLevel(), lRates.Length - 1)];
		}
	}

	public static CVibration PlayerHitShake { get { return _inst._cameraShakeData._playerHitShake; } }
	public static CVibration PlayerDieShake { get { return _inst._cameraShakeData._playerDieShake; } }
	public static CVibration ItemMaxShake { get { return _inst._cameraShakeData._itemMaxShake; } }
	public static CVibration GlassBreakShake { get { return _inst._cameraShakeData._glassBreakShake; } }
	public static CVibration ItemExplosionShake { get { return _inst._cameraShakeData._itemExplosionShake; } }
	public static CVibration SuddenDeathShake { get { return _inst._cameraShakeData._suddenDeathShake; } }
	public static float CrumblingLoopShake { get { return _inst._cameraShakeData._crumblingLoopShake; } }

	public static AudioClip MenuMusic { get { return _inst._uiData.menuMusic; } }
	public static AudioClip CharacterSelectMusic { get { return _inst._uiData.characterSelectMusic; } }
	public static AudioClip CharacterSelectSound { get { return _inst._uiData.characterSelectSelectSound; } }
	public static AudioClip CharacterSelectMoveSound { get { return _inst._uiData.characterSelectMoveSound; } }
	public static AudioClip DisabledSound { get { return _inst._uiData.disabledSound; } }
	public static AudioClip[] BackSound { get { return _inst._uiData.backSound; } }
	public static Material UITransitionMaterial { get { return _inst._uiData.transitionMaterial; } }
	public static Texture2D[] UITransitionTextures { get { return _inst._uiData.transitionTextures; } }
	public static float MenuHalfTransitionTime { get { return _inst._uiData.halfTransitionTime; } }
	public static KeyCode[] BackKey { get { return _inst._uiData.backKey; } }
	public static CJoystick.Axis[] BackButton { get { return _inst._uiData.backButton; } }
	public static KeyCode[] NextSkinKey { get { return _inst._uiData.nextSkinKey; } }
	public static CJoystick.Axis[] NextSkinButton { get { return _inst._uiData.nextSkinButton; } }
	public static KeyCode[] PrevSkinKey { get { return _inst._uiData.prevSkinKey; } }
	public static CJoystick.Axis[] PrevSkinButton { get { return _inst._uiData.prevSkinButton; } }

	public static CCharacterData[] Characters { get { return _inst._charactersList.characters; } }
	public static int[] CharactersOrder { get { return _inst._charactersList.order; } }
	public static CMode[] Modes { get { return _inst._modesList.modes; } }
	public static int[] ModesOrder { get { return _inst._modesList.order; } }
	public static CStage[] Stages { get { return _inst._stageList.stages; } }
	public static int[] StagesOrder { get { return _inst._stageList.order; } }
	public static CStage[] ArcadeStages { get { return _inst._stageList.arcadeStages; } }
	public static int[] ArcadeStagesOrder { get { return _inst._stageList.arcadeOrder; } }
	public static float[] ArcadeTimeLimits { get { return _inst._stageList.arcadeTimeLimits; } }
	public static CProgress.Challenge[] ArcadeChallenges { get { return _inst._stageList.arcadeChallenges; } }
	public static CUnlockables Unlockables { get { return _inst._unlockables; } }

	/// <summary>
	/// The arcade entry of the modes list; it is not in the versus order.
	/// </summary>
	public static CMode ArcadeMode
	{
		get
		{
			CMode[] lModes = Modes;
			for (int i = 0; i < lModes.Length; i++)
			{
				if (lModes[i].special == MatchData.Special.Arcade)
					return lModes[i];
			}
			return null;
		}
	}

	/// <summary>
	/// Player aPlayer gets the character at that place of the character order.
	/// </summary>
	public static CCharacterData GetCharacter(int aPlayer)
	{
		int[] lOrder = CharactersOrder;
		return Characters[lOrder[aPlayer % lOrder.Length]];
	}

	public static void GetTeamColors(out Color[] aColors)
	{
		aColors = _inst._gameData.teamColors.ToArray();
	}

	/// <summary>
	/// Null when the key has no sprite of its own; callers then use the default key sprite.
	/// </summary>
	public static Sprite GetKeySprite(KeyCode aKey)
	{
		Sprite lSprite;
		return _inst._gameData.keySprites.TryGetValue(aKey, out lSprite) ? lSprite : null;
	}

	public static Sprite GetDefaultKeySprite()
	{
		return _inst._gameData.defaultKeyboardSprite;
	}

	public static CExtraRules.Rules[] GetExceptions(CExtraRules.Rules aRule)
	{
		return _inst._gameData.exclusiveRules.GetExceptions(aRule);
	}

	public static CExtraRuleDescription GetRuleData(CExtraRules.Rules aRule)
	{
		return _inst._gameData.rules.Find(lRule => lRule.rule == aRule);
	}

	public static void ConfigureButtonHoldMonitor(CButtonHoldMonitor aMonitor)
	{
		aMonitor.SetButton(BackButton, BackKey);
		aMonitor.SetTime(_inst._uiData.backHoldTime, _inst._uiData.backHoldDelay);
	}
	#endregion

	#region MATCH SET-UP
	public void SetPlayers(CPlayerAssign[] aPlayers)
	{
		_players = aPlayers;
	}

	/// <summary>
	/// Null until players were assigned.
	/// </summary>
	public CPlayerAssign[] GetPlayersAssign()
	{
		return _players;
	}

	public CPlayerAssign GetPlayer(int aPlayer)
	{
		return _players[aPlayer];
	}

	public void SetPlayerTeam(int aPlayer, int aTeam)
	{
		_players[aPlayer].team = aTeam;
	}

	/// <summary>
	/// Kept by reference: the menus fill the same object after setting it.
	/// </summary>
	public void SetMatchData(MatchData aData)
	{
		_matchData = aData;
	}

	public MatchData GetMatchData()
	{
		return _matchData;
	}

	public void SetStage(CStage aStage)
	{
		_stage = aStage;
	}

	/// <summary>
	/// The stage that is loaded now, or null.
	/// </summary>
	public static CStage GetLoadedStageInfo()
	{
		return _inst._loadedStage;
	}

	/// <summary>
	/// A random versus stage.
	/// </summary>
	public static CStage RandomStage
	{
		get
		{
			CStage[] lStages = Stages;
			return lStages[Random.Range(0, lStages.Length)];
		}
	}
	#endregion

	#region MENUS AND SCENES
	public CMainUiManager.Menu GetMenu()
	{
		return _menu;
	}

	public void SetMenu(CMainUiManager.Menu aMenu)
	{
		_menu = aMenu;
	}

	/// <summary>
	/// Opens a menu: the players menus (character and stage select) in the players scene, the others
	/// in the main-menu scene. Coming back from a match (aFromMatch) the players scene is still
	/// loaded, so it is shown again instead of loaded.
	/// </summary>
	public void LoadMenu(CMainUiManager.Menu aMenu, bool aFromMatch = false)
	{
		_menu = aMenu;
		bool lPlayersMenu = aMenu == CMainUiManager.Menu.CHARACTER_SELECT || aMenu == CMainUiManager.Menu.STAGE_SELECT;
		if (lPlayersMenu && aFromMatch && _playersMenuContainer != null)
		{
			if (aMenu == CMainUiManager.Menu.STAGE_SELECT)
				_playersMenuContainer.GoToStageSelect();
			else
				_playersMenuContainer.GoToPlayerSelect();
			return;
		}

		_sceneRequested = true;
		CSceneTransitions.LoadSceneAsync(lPlayersMenu ? _stageList.gameScene : _stageList.mainMenuScene);
	}

	/// <summary>
	/// Loads the chosen stage (a random versus stage for the RANDOM entry) on top of the players
	/// scene, which is hidden meanwhile. The persistent podium comes in beside the first stage.
	/// </summary>
	public void LoadStage(CStage aStage = null)
	{
		CStage lStage = aStage ?? _stage;
		if (lStage == null || lStage.stage < 0)
			lStage = RandomStage;

		RemoveRemainingStages();
		_loadedStage = lStage;
		_loadedStageScene = lStage.stage;
		if (_playersMenuContainer != null)
			_playersMenuContainer.gameObject.SetActive(false);
		if (CPodium.Inst == null)
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_stageList.podiumScene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		CSceneTransitions.LoadSceneAdditiveAsync(lStage.stage);
	}

	/// <summary>
	/// Unloads a stage left loaded under the menus.
	/// </summary>
	public void RemoveRemainingStages()
	{
		if (_loadedStageScene >= 0)
		{
			CSceneTransitions.UnloadScene(_loadedStageScene);
			_loadedStageScene = -1;
			_loadedStage = null;
		}
	}

	/// <summary>
	/// Called by a menu scene once it has started: true when it was loaded through LoadMenu.
	/// </summary>
	public static bool SceneLoaded()
	{
		bool lRequested = _sceneRequested;
		_sceneRequested = false;
		return lRequested;
	}

	public void SetPlayersMenuContainer(CPlayersScene aContainer)
	{
		_playersMenuContainer = aContainer;
	}

	public void SetGameCanvas(GameObject aCanvas)
	{
		_gameCanvas = aCanvas;
	}

	public static void HideGameCanvas()
	{
		if (_inst._gameCanvas != null)
			_inst._gameCanvas.SetActive(false);
	}

	/// <summary>
	/// Plays the clip as music unless it is already the one playing.
	/// </summary>
	public static void PlayMenuMusic(AudioClip aClip)
	{
		CAudioSource lMusic = CAudioManager.Inst.GetMusicSource();
		if (lMusic.GetClip() != aClip || lMusic.IsDead())
			CAudioManager.Inst.PlayMusic(aClip);
	}

	public static void PlayBackSound()
	{
		CAudioManager.Inst.PlayRandomFX(BackSound);
	}

	/// <summary>
	/// Saves the game options (display, language, colours) beside the audio options.
	/// </summary>
	public static void SaveData()
	{
		CGameOptions.Save();
	}
	#endregion

	#region PLAYER INPUT
	/// <summary>
	/// Back on any device.
	/// </summary>
	public bool BackPressed()
	{
		return AnyKeyDown(BackKey) || AnyJoystickDown(BackButton);
	}

	/// <summary>
	/// A first press of one of the buttons or keys by an assigned player; by any device while no
	/// player is assigned.
	/// </summary>
	public bool PlayerPressed(CJoystick.Axis[] aButtons, KeyCode[] aKeys)
	{
		if (_players == null || _players.Length == 0)
			return AnyKeyDown(aKeys) || AnyJoystickDown(aButtons);

		for (int i = 0; i < _players.Length; i++)
		{
			if (Pressed(_players[i], aButtons, aKeys))
				return true;
		}
		return false;
	}

	public bool PlayerBackPressed()
	{
		return PlayerPressed(BackButton, BackKey);
	}

	/// <summary>
	/// A first press on that player's device: the keys on the keyboard, the buttons on a pad.
	/// </summary>
	public bool Pressed(CPlayerAssign aPlayer, CJoystick.Axis[] aButtons, KeyCode[] aKeys)
	{
		if (aPlayer == null)
			return false;
		if (aPlayer.isKeyboard)
			return AnyKeyDown(aKeys);

		for (int i = 0; i < aButtons.Length; i++)
		{
			if (CInputControl.GetButtonDown(aPlayer.joystickNum, aButtons[i]))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The first frame that player pushes one of the axes past the threshold to that side, or
	/// presses one of the keys.
	/// </summary>
	public bool DirectionFirstPressed(CPlayerAssign aPlayer, CJoystick.Axis[] aAxes, KeyCode[] aKeys, bool aPositive)
	{
		if (aPlayer == null)
			return false;
		if (aPlayer.isKeyboard)
			return AnyKeyDown(aKeys);

		for (int i = 0; i < aAxes.Length; i++)
		{
			bool lDown = aPositive
				? CInputControl.GetAxisPositiveDown(aPlayer.joystickNum, aAxes[i], CGameConstants.INPUT_AXIS_THRESHOLD)
				: CInputControl.GetAxisNegativeDown(aPlayer.joystickNum, aAxes[i], CGameConstants.INPUT_AXIS_THRESHOLD);
			if (lDown)
				return true;
		}
		return false;
	}

	public bool PlayerDirectionPressed(CJoystick.Axis[] aAxes, KeyCode[] aKeys, bool aPositive)
	{
		if (_players == null)
			return false;

		for (int i = 0; i < _players.Length; i++)
		{
			if (DirectionFirstPressed(_players[i], aAxes, aKeys, aPositive))
				return true;
		}
		return false;
	}

	private static bool AnyKeyDown(KeyCode[] aKeys)
	{
		for (int i = 0; i < aKeys.Length; i++)
		{
			if (Input.GetKeyDown(aKeys[i]))
				return true;
		}
		return false;
	}

	private static bool AnyJoystickDown(CJoystick.Axis[] aButtons)
	{
		for (int i = 0; i < aButtons.Length; i++)
		{
			if (CInputControl.GetJoystickDown(aButtons[i]) >= 0)
				return true;
		}
		return false;
	}
	#endregion
}
