/*
 * Menu controller that, on start, plays looping music, unpauses the time keeper, runs APIInit and
 * shows a randomly chosen character on an optional image. SetPlayers builds player assignments and
 * match data from the first mode, stores both in CGlobalValues, then opens the ready or team
 * panel. ShowControllers and ShowIfKeyboard turn controller icons on and off, swapping the last
 * slot for a keyboard icon when the toggle is on; ShowIfKeyboard depends on the count that
 * ShowControllers saves. Update quits on select or Escape and calls APIUpdate every frame.
 */
using UnityEngine;
using GartaLio.ObmeLio;
using UnityEngine.UI;

public class CDemoMenu : CGameMenuManager {

  [SerializeField]
  private AudioClip _music;

  [SerializeField]
  private MatchData.TeamType _teamMode;

  [SerializeField]
  private Toggle _keyboardToggle;

  [SerializeField]
  private CMenu _mainMenu;

  [SerializeField]
  private CPlayersReady _ready;

  [SerializeField]
  private CTeamSelectPanel _teamSelect;

  [SerializeField]
  private GameObject[] _controllers;

  [SerializeField]
  private GameObject _keyboard;

  [SerializeField]
  private Image _characterImage;

  /// <summary>
  /// Count last passed to ShowControllers; it stays 0 until then, which makes ShowIfKeyboard do
  /// nothing.
  /// </summary>
  private int _amount;

  protected override void Start()
  {
    base.Start();
    
    CAudioManager.Inst.PlayMusic(_music, true, new Vector3());      
    
    CTimeKeeper.pause = false;

    APIInit();

    if (_characterImage != null)
    {
      // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
      // picked.
      CCharacterData chr = CGlobalValues.Characters[CGlobalValues.CharactersOrder[
        Random.Range(0, CGlobalValues.CharactersOrder.Length)]];
      Animator animator = _characterImage.GetComponent<Animator>();
      animator.runtimeAnimatorController = null;
      animator.runtimeAnimatorController = chr.controllerUI;
      _characterImage.sprite = chr.outline[0];
      _characterImage.GetComponentInChildren<CReskinWithReference>().SetSpriteSheet(chr.outline);
      _characterImage.SetNativeSize();
    }
  }

  public void SetPlayers(int aPlayers)
  {
    CPlayerAssign[] playerAssigns = new CPlayerAssign[aPlayers];
    // Player i gets joystick i, colour option i and the i-th character in order, so aPlayers must
    // not exceed any of those arrays.
    for (int i = 0; i < aPlayers; i++)
    {
      CPlayerAssign player = new CPlayerAssign{
        joystickNum = i,
        color = CGlobalValues.OptionalColors[CGameOptions.Inst.colors[i]],
        character = CGlobalValues.Characters[CGlobalValues.CharactersOrder[i]]
      };
      playerAssigns[i] = player;
    }

    CMode mode = CGlobalValues.Modes[CGlobalValues.ModesOrder[0]];
    CExtraRules extra = new CExtraRules();
    // Team is set to SINGLE here, so the SINGLE branches below decide the teams and the panel that
    // is shown.
    MatchData data = new MatchData {
      team = MatchData.TeamType.SINGLE,
      useLives = mode.useLives,
      useTime = mode.useTime,
      lives = mode.defaultLives,
      time = mode.defaultTime,
      wins = mode.defaultWins,
      timeActivatedSuddenDeath = mode.timeActivatedSuddenDeath,
      timeToSuddenDeath = mode.timeToSuddenDeath,
      suddenDeath = mode.suddenDeath,
      extraRules = extra
    };
    CGlobalValues.GetTeamColors(out data.teamColors);

    if (data.team == MatchData.TeamType.SINGLE)
    {
      // Each player is its own team; with 3 players there are 3 teams, numbered 0, 1 and 2.
      data.numberOfTeams = aPlayers;
      for (int i = 0; i < data.numberOfTeams; i++)
      {
        playerAssigns[i].team = i;
      }
    }
    else if (data.team == MatchData.TeamType.TEAM)
    {
      data.numberOfTeams = 2;
      for (int i = 0; i < data.numberOfTeams; i++)
      {
        playerAssigns[i].team = i % data.numberOfTeams;
      }
    }
    CGlobalValues.Inst.SetMatchData(data);

    if (_keyboardToggle.isOn)
    {
      CPlayerAssign keyControl = playerAssigns[playerAssigns.Length - 1];
      keyControl.isKeyboard = true;
      keyControl.joystickNum = CInputModule.KEYBOARD_ID;
    }

    CGlobalValues.Inst.SetPlayers(playerAssigns);

    if (data.team == MatchData.TeamType.SINGLE)
      ShowMenu(_ready);
    else if (data.team == MatchData.TeamType.TEAM)
      ShowMenu(_teamSelect);
  }

  void Update()
  {
    // A non-negative result is treated as a joystick pressing select.
    if(CInputControl.GetJoystickDown(CJoystick.Axis.SELECT) >= 0)
    {
      Application.Quit();
    }

    if (Input.GetKeyDown(KeyCode.Escape))
    {
      Application.Quit();
    }
    APIUpdate();
  }

  public void ShowMainMenu()
  {
    ShowMenu(_mainMenu);
  }

  public void ShowControllers(int aAmount)
  {
    _amount = aAmount;
    // With the keyboard on, the last requested slot shows the keyboard icon instead; for aAmount
    // 3, controllers 0 and 1 are shown and 2 is hidden. aAmount must be between 1 and the array
    // length.
    if (_keyboardToggle.isOn)
    {
      for (int i = 0; i < aAmount - 1; i++)
      {
        _controllers[i].SetActive(true);
      }
      _controllers[aAmount - 1].SetActive(false);
      _keyboard.SetActive(true);
    }
    else
    {
      for (int i = 0; i < aAmount; i++)
      {
        _controllers[i].SetActive(true);
      }
      _keyboard.SetActive(false);
    }


    // Hides every slot past the requested count so that icons from an earlier, larger count do not
    // stay visible.
    for (int i = aAmount; i < _controllers.Length; i++)
    {
      _controllers[i].SetActive(false);
    }
  }

  public void ShowIfKeyboard()
  {
    // Without a saved count there is no last slot to swap.
    if (_amount > 0)
    {
      if (_keyboardToggle.isOn)
      {
        _controllers[_amount - 1].SetActive(false);
        _keyboard.SetActive(true);
      }
      else
      {
        _controllers[_amount - 1].SetActive(true);
        _keyboard.SetActive(false);
      }
    }
  }

  public void Quit()
  {
    CGame.Quit();
  }
}
