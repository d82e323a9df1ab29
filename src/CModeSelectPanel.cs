/*
 * Builds and runs the match setup screen. Start fills one scroll list with game modes, in
 * ModesOrder order, and another with every team type. Moving through the mode list calls
 * ShowOptions, which shows the lives, wins and time selectors that mode allows and resets them to
 * its defaults. StartMatch copies the chosen mode and selector values into the shared MatchData
 * and fires _onForward. UpdateMode rebuilds the extra-rule icons for the selected mode one frame
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GartaLio;

public class CModeSelectPanel : CMenu {

	#region INSPECTOR

	[SerializeField]
	private GameObject _gameModePrefab;
	[SerializeField]
	private CHorizontalScrollList _gameModeScroll, _teamModeScroll;

	[SerializeField]
	[Header("Options")]
	private GameObject _timeObj, _livesObj, _winsObj;

	[SerializeField]
	private UnityEvent _onForward;

	[SerializeField]
	private Animator _gameModeIcon;

	[SerializeField]
	private RectTransform _extraRulesContainer;
	[SerializeField]
	private GameObject _extrRulePrefab;
	#endregion

	#region STORED

	/// <summary>
	/// All team types in enum order. Index i matches entry i of the team scroll.
	/// </summary>
	private MatchData.TeamType[] _teamModesList;
	private CRangeSelect _timeSelect,_livesSelect, _winsSelect;
	#endregion
	#region EVENTS
	public override void Awake() {
		base.Awake();
		_teamModesList = GartaLio.CEnumUtils.GetValues<MatchData.TeamType>();
		_timeSelect = _timeObj.GetComponentInChildren<CRangeSelect>();
		_livesSelect = _livesObj.GetComponentInChildren<CRangeSelect>();
		_winsSelect = _winsObj.GetComponentInChildren<CRangeSelect>();
		// Option rows stay hidden until ShowOptions decides which ones the mode allows.
		_timeObj.SetActive(false);
		_livesObj.SetActive(false);
		_winsObj.SetActive(false);
	}

    private void Start() {
        RectTransform[] recList = new RectTransform[CGlobalValues.ModesOrder.Length];
        // Scroll position i corresponds to ModesOrder[i]. Every lookup below converts the scroll
        // value through ModesOrder.
        for (int i = 0; i < recList.Length; i++) {
            GameObject go = Instantiate(_gameModePrefab);
            CText text = go.GetComponentInChildren<CText>();
			text.SetText(CGameStrings.Inst.GetGeneral(CGlobalValues.Modes[CGlobalValues.ModesOrder[i]].modeName));
            recList[i] = go.GetComponent<RectTransform>();
        }
        _gameModeScroll.SetContent(recList);
        _gameModeScroll.SetOnChange(ShowOptions);

		RectTransform[] teamList = new RectTransform[_teamModesList.Length];
		for(int i = 0; i < teamList.Length; i++) {
			GameObject go = Instantiate(_gameModePrefab);
			CText text = go.GetComponentInChildren<CText>();
			text.SetText(CGameStrings.Inst.GetGeneral(CStringConstants.TEAM_MODES[_teamModesList[i]]));
			teamList[i] = go.GetComponent<RectTransform>();
		}
		_teamModeScroll.SetContent(teamList);

		ShowOptions();
	}

	public override void APIUpdate() {
		base.APIUpdate();
		_gameModeScroll.APIUpdate();
		_teamModeScroll.APIUpdate();
		if(CGlobalValues.Inst.PlayerPressed(CGlobalValues.BackButton, CGlobalValues.BackKey)){
			_manager.ShowPreviousMenu();
		}
	}

	public override void Show() {
		base.Show();
		UpdateMode();
    }
	#endregion
	public void StartMatch() {
		CGlobalValues.currentMode = CGlobalValues.ModesOrder[_gameModeScroll.value];
		CMode currentMode = CGlobalValues.Modes[CGlobalValues.currentMode];
		MatchData matchData = CGlobalValues.Inst.GetMatchData();
		matchData.useLives = currentMode.useLives;
		matchData.useTime = currentMode.useTime;
		matchData.lives = _livesSelect.value;
		matchData.time = _timeSelect.value;
		matchData.wins = _winsSelect.value;
		matchData.suddenDeath = currentMode.suddenDeath;
		matchData.timeActivatedSuddenDeath = currentMode.timeActivatedSuddenDeath;
		matchData.timeToSuddenDeath = currentMode.timeToSuddenDeath;
		matchData.team = _teamModesList[_teamModeScroll.value];
		matchData.special = currentMode.special;
		// In single mode, each assigned player becomes their own team, numbered by player index.
		// In team mode there are exactly two teams. Other team types leave numberOfTeams as it
		// was.
		if(matchData.team == MatchData.TeamType.SINGLE) {
			matchData.numberOfTeams = CGlobalValues.Inst.GetPlayersAssign().Length;
			for(int i = 0; i < matchData.numberOfTeams; ++i) {
				CGlobalValues.Inst.GetPlayer(i).team = i;
			}
		} else if(matchData.team == MatchData.TeamType.TEAM) {
			matchData.numberOfTeams = 2;
		}
		_onForward.Invoke();
	}

	private void ShowOptions() {
		CMode mode = CGlobalValues.Modes[CGlobalValues.ModesOrder[_gameModeScroll.value]];
		
		_livesObj.SetActive(mode.editLives);
		// Selector values reset to the mode's defaults on every mode change, so edits made under
		// another mode are lost.
		_livesSelect.value = mode.defaultLives;
		_winsObj.SetActive(mode.editWins);
		_winsSelect.value = mode.defaultWins;
		_timeObj.SetActive(mode.editTime);
		_timeSelect.value = mode.defaultTime;

		// The icon object is disabled while its controller is swapped and re-enabled afterwards,
		// so the animator restarts on the new controller.
		_gameModeIcon.gameObject.SetActive(false);
		_gameModeIcon.runtimeAnimatorController = mode.icon;
		_gameModeIcon.gameObject.SetActive(true);
	}

	private void FillExtraRules() {
		CGlobalValues.Inst.GetMatchData().extraRules = CGameSaveData.Inst.GetRules(CGlobalValues.ModesOrder[_gameModeScroll.value]).Copy();
		Vector2 iconSize = Vector2.zero;
		for (int i = 0; i < CGlobalValues.extrarulesData.Count; i++) {
			CExtraRuleDescription ruleData = CGlobalValues.extrarulesData[i];
			// Only enabled rules get an icon. iconSize keeps the size of the last icon created, so
			// all icons are assumed to be the same size.
			if (CGlobalValues.Inst.GetMatchData().extraRules.rules.Get(ruleData.rule)) {
				Image img = Instantiate(_extrRulePrefab).GetComponent<Image>();
				img.sprite = ruleData.icon;
				img.transform.SetParent(_extraRulesContainer);
				img.transform.localScale = Vector3.one;
				img.SetNativeSize();
				iconSize = img.rectTransform.rect.size;
			}
		}
		CInLineLayout layout = _extraRulesContainer.GetComponent<CInLineLayout>();
		// The width is n icons plus n-1 gaps plus padding. For example, 3 icons 32 wide with
		// spacing 4 and padding 2 and 2 give 3*36 - 4 + 4 = 108. With no icons, the width is
		// padding minus spacing and the height is 0.
		_extraRulesContainer.sizeDelta = new Vector2((iconSize.x + layout.spacing) * _extraRulesContainer.childCount - layout.spacing + layout.padding.left + layout.padding.right, iconSize.y);
	}

	public void UpdateMode() {
		// Old icons are only destroyed at the end of the frame. Filling on the next frame keeps
		// them out of the childCount used in the width calculation.
		for (int i = 0; i < _extraRulesContainer.childCount; i++) {
			Destroy(_extraRulesContainer.GetChild(i).gameObject);
		}
		
		CGlobalValues.currentMode = CGlobalValues.ModesOrder[_gameModeScroll.value];
		StartCoroutine(CGame.ExecuteNextFrame(FillExtraRules));
	}
}
