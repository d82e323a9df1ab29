using UnityEngine;

/// <summary>
/// Saved data and the platform: the integration manager, which adds the achievements and the
/// platform's manager, and loads the saved achievements at its start.
/// </summary>
public static partial class Scenes
{
	static partial void AddDataManagers(GameObject aManagers)
	{
		aManagers.AddComponent<CIntegration>();
	}
}
