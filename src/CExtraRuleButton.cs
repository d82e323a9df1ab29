/*
 * Shows this rule's localized description and name in the variants menu when the button is
 * selected; both serialized strings are keys into the extra-rules string table.
 */
using UnityEngine;

public class CExtraRuleButton : MonoBehaviour 
{
	#region Members
	[SerializeField] string _name = string.Empty;
	[SerializeField] string _description = string.Empty;
	#endregion
	
	#region Private Methods
	#endregion
	
	#region Public Methods
	public void OnSelect()
	{
		CVariantsMenu.Inst.ShowDescription(CGameStrings.Inst.GetExtraRules(_description), CGameStrings.Inst.GetExtraRules(_name));
	}
	#endregion
}
