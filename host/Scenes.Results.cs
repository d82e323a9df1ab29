using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The results: the podium scene (build index PODIUM), loaded beside a stage, and the winners' 3D
/// faces. The podium stands far off the stages; its camera draws into tex_PodiumCamera, which the
/// victory panel shows. Everything hangs under the podium, so a second copy removes itself whole.
/// </summary>
public static partial class Scenes
{
	static readonly Vector3 PODIUM_ORIGIN = new Vector3(1000f, 0f, 0f);

	/// <summary>
	/// The characters' face3d names in data/CCharactersList (registered before the list is read).
	/// </summary>
	static readonly string[] FACES = { "merla", "nova", "volt", "hex", "echo" };

	static partial void RegisterResultsScenes()
	{
		foreach (string face in FACES)
			Engine.RegisterPrefab("pref_face3d_" + face, () => Node("Face3D", null, typeof(MeshRenderer)));
		Engine.RegisterScene(PODIUM, BuildPodium);
	}

	static void BuildPodium()
	{
		Transform podium = Node("Podium", null).transform;
		podium.position = PODIUM_ORIGIN;
		GameObject camera = Node("PodiumCamera", podium, typeof(Camera), typeof(CGameObject));
		Transform icons = Node("ArcadeIcons", podium).transform;
		podium.gameObject.AddComponent<CPodium>()
			.Set("_camera", camera.GetComponent<CGameObject>())
			.Set("_closeCameraPos", PODIUM_ORIGIN + new Vector3(0f, 1f, -6f))
			.Set("_farCameraPos", PODIUM_ORIGIN + new Vector3(0f, 2f, -12f))
			.Set("_freeForAllPodium", Places("FreeForAll", podium))
			.Set("_teamsPodium", Places("Teams", podium))
			.Set("_arcadePodium", Places("Arcade", podium))
			.Set("_timeTrialIcon", Node("TimeTrial", icons, typeof(Animator)).GetComponent<Animator>())
			.Set("_challengeIcon", Node("Challenge", icons, typeof(Animator)).GetComponent<Animator>())
			.Set("_onePlayerFaces", Points("Faces1", podium, 1, new Vector3(0f, 4f, 2f), 0f))
			.Set("_twoPlayerFaces", Points("Faces2", podium, 2, new Vector3(0f, 4f, 2f), 3f))
			.Set("_threePlayerFaces", Points("Faces3", podium, 3, new Vector3(0f, 4f, 2f), 3f))
			.Set("_fourPlayerFaces", Points("Faces4", podium, 4, new Vector3(0f, 4f, 2f), 3f));
	}

	/// <summary>
	/// A button of the victory panel's menus; the next one down sits 100 below.
	/// </summary>
	static Button ResultsButton(string aName, Transform aMenu, string aText, float aY, UnityAction aAction)
	{
		Button button = UI(aName, aMenu, typeof(Image), typeof(Button)).GetComponent<Button>();
		button.transform.localPosition = new Vector3(0f, aY, 0f);
		GameText("Text", button.transform, aText);
		button.onClick.AddListener(aAction);
		return button;
	}

	/// <summary>
	/// The victory panel's view of the podium: the texture its camera draws into.
	/// </summary>
	static RawImage PodiumImage(Transform aPanel)
	{
		RawImage image = UI("Podium", aPanel, typeof(RawImage)).GetComponent<RawImage>();
		image.texture = Resources.Load<RenderTexture>(CGameConstants.PODIUM_TEXTURE);
		return image;
	}

	/// <summary>
	/// The monitor the cards hang from; its screen loops the last round's replays.
	/// </summary>
	static Transform ResultsMonitor(Transform aPanel)
	{
		GameObject monitor = UI("Monitor", aPanel);
		UI("Screen", monitor.transform, typeof(RawImage)).AddComponent<CShowReplay>();
		return monitor.transform;
	}

	/// <summary>
	/// A panel with one text from the language tables.
	/// </summary>
	static GameObject ResultsText(string aName, Transform aParent, string aText)
	{
		GameObject panel = UI(aName, aParent);
		GameText("Text", panel.transform, aText);
		return panel;
	}

	/// <summary>
	/// Four steps, first place highest in the middle; each holds four spots, for tied players.
	/// </summary>
	static CPlaces Places(string aName, Transform aPodium)
	{
		Transform places = Node(aName, aPodium).transform;
		float[] x = { 0f, -3f, 3f, 6f };
		float[] y = { 1.5f, 1f, 0.5f, 0f };
		string[] fields = { "_firstPlacePositions", "_secondPlacePositions", "_thirdPlacePositions", "_fourthPlacePositions" };
		CPlaces component = places.gameObject.AddComponent<CPlaces>();
		for (int i = 0; i < fields.Length; i++)
			component.Set(fields[i], Points("Place" + (i + 1), places, 4, new Vector3(x[i], y[i], 0f), 0.7f));
		return component;
	}

	/// <summary>
	/// aCount spawn points aStep apart, centred on aCentre (local to the podium).
	/// </summary>
	static CSpawnPoint[] Points(string aName, Transform aParent, int aCount, Vector3 aCentre, float aStep)
	{
		CSpawnPoint[] points = new CSpawnPoint[aCount];
		for (int i = 0; i < aCount; i++)
		{
			points[i] = Node(aName + "_" + i, aParent, typeof(CSpawnPoint)).GetComponent<CSpawnPoint>();
			points[i].transform.position = PODIUM_ORIGIN + aCentre + Vector3.right * (i - (aCount - 1) * 0.5f) * aStep;
		}
		return points;
	}
}
