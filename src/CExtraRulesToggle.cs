/*
 * Toggle for one extra match rule in the variants menu, with a label, an icon and animator states.
 * Awake caches the toggle, the animator and the animation hashes. APIInit then fills the localized
 * name, description and icon from the rule's data, so SetRule must run before APIInit for these to
 * match the new rule. SetToggleState reads the current on/off value from the match data, and
 * OnChangeValue writes the toggle's value back through the variants menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CExtraRulesToggle : CGUIObject 
{
	#region Members
	[SerializeField] CExtraRules.Rules _rule = 0;
	[SerializeField] Text _label = null;
	[SerializeField] Image _icon = null;
	[SerializeField] string _idleAnim = string.Empty;
	[SerializeField] string _selectedAnim = string.Empty;
	[SerializeField] string _activeAnim = string.Empty;
	
	private Toggle _toggle = null;
	private string _name = string.Empty;
	private string _description = string.Empty;
	private Animator _animator = null;
	private int _idleHash;
	private int _selectedHash;
	private int _activeHash;
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		_toggle = GetComponent<Toggle>();
		_animator = GetComponent<Animator>();
		// Animator parameters are addressed by hash, so the serialized names must match parameters
		// in the controller.
		_idleHash = Animator.StringToHash(_idleAnim);
		_selectedHash = Animator.StringToHash(_selectedAnim);
		_activeHash = Animator.StringToHash(_activeAnim);
		_animator.SetTrigger(_idleHash);
	}

	public override void APIInit()
	{
		base.APIInit();
		CExtraRuleDescription data = CGlobalValues.GetRuleData(_rule);
		_name = CGameStrings.Inst.GetExtraRules(data.name);
		_label.text = _name;
		_description = CGameStrings.Inst.GetExtraRules(data.description);
		_icon.sprite = data.icon;
	}
	public void SetToggleState()
	{
		_toggle.isOn = CGlobalValues.Inst.GetMatchData().extraRules.rules.Get(_rule);
	}

	public void SetRule(CExtraRules.Rules aRule)
	{
		_rule = aRule;
	}

	public CExtraRules.Rules GetRule()
	{
		return _rule;
	}

	public void OnSelect()
	{
		CVariantsMenu.Inst.ShowDescription(_description, _name);
		// Selected is a bool held until OnDeselect clears it, while idle and active are one-shot
		// triggers.
		_animator.SetBool(_selectedHash, true);
	}

	public void OnChangeValue()
	{
		CVariantsMenu.Inst.SetExtraRule(_rule, _toggle.isOn, true);
		_animator.SetTrigger(_activeHash);
	}

	public void OnDeselect()
	{
		_animator.SetTrigger(_idleHash);
		_animator.SetBool(_selectedHash, false);
	}
	#endregion
}
