/*
 * Menu for switching extra match rules on and off, grouped into categories. APIInit builds a
 * category widget for each RuleCategory and a toggle for each of its rules. The values themselves
 * live in the current match data, and toggles re-read them through SetToggleState. SetExtraRule
 * writes one value and, when enabling, switches off the rules GetExceptions returns for it. Rules
 * can also be reset, saved to or loaded from numbered slots, or randomised, and leaving with back
 * stores them for the current mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GartaLio;

public class CVariantsMenu : CMenu 
{
    /// <summary>
    /// Chance that SetRandomRules switches any one rule on.
    /// </summary>
    private const float RANDOM_PROB = 0.1f;

    [System.Serializable]
    public class RuleCategory{
        public string name;
        public CExtraRules.Rules[] rules;
    }

    [SerializeField]
    private RectTransform _extraRulesPanel;
    [SerializeField]
    private RuleCategory[] _rules;
    [SerializeField]
    private GameObject _categoryPref;
    [SerializeField]
    private GameObject _extraRuleToggePrefab;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private CScrollViewController _scrollViewController;
    public CTyper _typer;

    private bool _toggleChanged;

    private CExtraRulesToggle[] _toggles;

    public static CVariantsMenu Inst{ get; private set; }

    public override void Awake()
    {
        // A second instance destroys its own GameObject before base.Awake, so Inst keeps pointing
        // at the first.
        if(Inst != null && Inst != this)
        {
            Destroy(gameObject);
            return;
        }
        Inst = this;
        base.Awake();
    }

    public override void APIInit()
    {
        base.APIInit();

        List<CExtraRulesToggle> tToggles = new List<CExtraRulesToggle>();

        // Replaced below by the flat list, whose length is the total number of rules rather than
        // the number of categories.
        _toggles = new CExtraRulesToggle[_rules.Length];

        _extraRulesPanel.sizeDelta = Vector2.zero;
        for(int i = 0; i < _rules.Length; i++)
        {
            CToggleCategory tCategory = Instantiate(_categoryPref).GetComponent<CToggleCategory>();
            tCategory.SetParent(_extraRulesPanel);
            tCategory.SetScale(Vector3.one);

            RuleCategory tRuleCategory = _rules[i];
            for(int j = 0; j < tRuleCategory.rules.Length; j++)
            {
                CExtraRulesToggle tToggle = Instantiate(_extraRuleToggePrefab).GetComponent<CExtraRulesToggle>();
                tToggle.SetRule(tRuleCategory.rules[j]);
                tToggle.APIInit();
				tToggle.SetParent(tCategory.GetContentPanel());
                tToggle.SetScale(Vector3.one);
                tToggles.Add(tToggle);
                // Set inside the inner loop, so a category with no rules keeps the prefab's title.
                tCategory.GetTitle().text = CGameStrings.Inst.GetGeneral(tRuleCategory.name);
                
            }
        }
        // Layout is fixed only after all categories and toggles are parented.
        _extraRulesPanel.GetComponent<CInLineLayout>().Fix();
        _toggles = tToggles.ToArray();

        _scrollViewController.Init();
    }

    public override void Show()
    {
        base.Show();
        UpdateToggles();
        _scrollViewController.ScrollTo(1f);
    }

    public void SetExtraRule(CExtraRules.Rules aRule, bool aValue, bool aUpdate = true)
    {
        CGlobalValues.Inst.GetMatchData().extraRules.rules.Set(aRule, aValue);
        
        // Disabling clears only that rule; aUpdate false lets batch callers skip the refresh and
        // refresh once at the end.
        if(aValue)
        {

            CExtraRules.Rules[] tExceptions = CGlobalValues.GetExceptions(aRule);
            foreach(CExtraRules.Rules tRule in tExceptions)
            {
                // The rule itself is skipped in case its exception list contains it, which would
                // switch it straight back off.
                if(tRule != aRule)
                {
                    CGlobalValues.Inst.GetMatchData().extraRules.rules.Set(tRule, false);
                }
            }
            if(aUpdate)
                UpdateToggles();
        }
    }

    private void UpdateToggles()
    {
        for(int i = 0; i < _toggles.Length; i++)
        {
            _toggles[i].SetToggleState();
        }
    }

    public void ShowDescription(string aDescription, string aName)
    {
        _title.text = aName;
        _typer.SetText(aDescription);
    }

	public override void APIUpdate()
	{
		base.APIUpdate();
		if(CGlobalValues.Inst.PlayerBackPressed())
		{
			_manager.ShowPreviousMenu();
			// Stores the result of Copy() of the current rules under the current mode and saves to
			// disk.
			CGameSaveData.Inst.SetRules(CGlobalValues.currentMode, CGlobalValues.Inst.GetMatchData().extraRules.Copy());
			CGameSaveData.Save();
		}
	}

    public void ResetRules()
    {
        CGlobalValues.Inst.GetMatchData().extraRules = new CExtraRules();
        UpdateToggles();   
    }

    public void SaveRules(int aIndex)
    {
        CGameSaveData.Inst.SetExtraRuleSet(CGlobalValues.Inst.GetMatchData().extraRules, aIndex);
        CGameSaveData.Save();
    }

    public void LoadRules(int aIndex)
    {
        CExtraRules tRules = CGameSaveData.Inst.GetExtraRuleSet(aIndex);
        // An empty slot leaves the current rules as they are.
        if(tRules != null)
        {
            CGlobalValues.Inst.GetMatchData().extraRules = tRules.Copy();
            UpdateToggles();
        }
    }

    public void SetRandomRules()
    {
        // Drawing a random remaining index each pass visits every rule exactly once in random
        // order; order matters because a rule enabled later switches off its exceptions that were
        // enabled earlier.
        CExtraRules.Rules[] tRules = CEnumUtils.GetValues<CExtraRules.Rules>();
        List<int> tIndexes = new List<int>();
        for (int i = 0; i < tRules.Length; i++) 
        {
            tIndexes.Add(i);
        }

        // Snapshot of the values before randomising, used below to refresh only toggles whose
        // value changed.
        Dictionary<CExtraRules.Rules, bool> tDictionary = new Dictionary<CExtraRules.Rules, bool>();
        for (int i = 0; i < tRules.Length; i++) 
        {
            tDictionary.Add(tRules[i], CGlobalValues.Inst.GetMatchData().extraRules.rules.Get(tRules[i]));
        }

        bool tAssignOne = true;
        for (int i = 0; i < tRules.Length; i++) 
        {
            int tIndex = Random.Range(0, tIndexes.Count);
            bool tRandomValue = Random.value < RANDOM_PROB;
            SetExtraRule(tRules[tIndexes[tIndex]], tRandomValue, false);
            if(tRandomValue)
                tAssignOne = false;
            tIndexes.RemoveAt(tIndex);
        }

        // If no roll succeeded, one random rule is forced on, so at least one rule is always
        // enabled afterwards.
        if(tAssignOne)
            SetExtraRule(tRules[Random.Range(0, tRules.Length)], true, false);

        for (int i = 0; i < _toggles.Length; i++) 
        {
            CExtraRulesToggle tToggle = _toggles[i];
            CExtraRules.Rules tRule = tToggle.GetRule();
            // Compares each toggle's rule with the snapshot and refreshes it only on a change.
            if(tDictionary[tRule] != CGlobalValues.Inst.GetMatchData().extraRules.rules.Get(tRule))
                _toggles[i].SetToggleState();
        }
    }
}
