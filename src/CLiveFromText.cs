/*
 * Text that puts the loaded stage's localized name in place of a marker in its authored text each
 * time it is enabled.
 */
using UnityEngine;

public class CLiveFromText : CText
{
	#region Members
	const string STAGE_NAME = "[STAGE_NAME_FIELD]";
	string _originalText = null;
	#endregion
	
	#region Private Methods
	#endregion
	
	#region Public Methods
	public override void Awake()
	{
		base.Awake();
		// The authored text is kept so that each enable starts from the marker, not from the last
		// name put in.
		_originalText = GetText();
	}
	
	void OnEnable()
	{
		string text = _originalText;
		CStage stageData = CGlobalValues.GetLoadedStageInfo();
		if (stageData != null)
		{
			text = text.Replace(STAGE_NAME, CGameStrings.Inst.GetStages(stageData.name));

		}
		// With no stage loaded the marker stays, and only FillText is applied.
		SetText(CStringConstants.FillText(text));
	}
	#endregion
}
