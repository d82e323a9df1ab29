using UnityEngine;

/// <summary>
/// Saved data and the platform: the integration manager, which adds the achievements and the
/// platform's manager, and loads the saved achievements at its start.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The statistics scene (a separate debug scene, outside the stage list).
	/// </summary>
	public const int STATS = 12;

	static partial void RegisterDataScenes()
	{
		Engine.RegisterScene(STATS, () => new GameObject("Stats").AddComponent<CShowMatchData>());
	}

	static partial void AddDataManagers(GameObject aManagers)
	{
		aManagers.AddComponent<CGameIntegration>();
	}
}
