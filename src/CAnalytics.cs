using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Events sent to the analytics service.
/// </summary>
public static class CAnalytics
{
	const string STAGE_EVENT = "stage_selected";
	const string STAGE_KEY = "stage";

	/// <summary>
	/// aStage is the picked stage's index in the stage list; -1 is the random pick.
	/// </summary>
	public static void SendStage(int aStage)
	{
		Analytics.CustomEvent(STAGE_EVENT, new Dictionary<string, object> { { STAGE_KEY, aStage } });
	}
}
