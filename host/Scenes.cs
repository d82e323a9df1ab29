using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The scenes of the build, made in code with the components and serialized fields the game reads
/// (the engine's scene files are not part of the project).
/// </summary>
public static partial class Scenes
{
	public const int BOOT = 0;
	public const int MAIN_MENU = 1;
	public const int PODIUM = 2;
	public const int GAME = 3;
	public const int INPUT_CONFIG = 4;

	public static void RegisterAll()
	{
		Engine.RegisterScene(BOOT, BuildBoot);
		Engine.RegisterScene(MAIN_MENU, () => SceneController("MainMenu"));
		Engine.RegisterScene(INPUT_CONFIG, () => SceneController("InputConfig"));
		RegisterInputScenes();
		RegisterDataScenes();
		RegisterMenuScenes();
		RegisterPlayersScenes();
		RegisterMatchScenes();
		RegisterArcadeScenes();
		RegisterResultsScenes();
	}

	// Each area of the game adds its scenes and its persistent managers in a file of its own.
	static partial void RegisterInputScenes();
	static partial void RegisterDataScenes();
	static partial void AddInputManagers(GameObject aManagers);
	static partial void AddDataManagers(GameObject aManagers);
	static partial void RegisterMenuScenes();
	static partial void RegisterPlayersScenes();
	static partial void RegisterMatchScenes();
	static partial void RegisterArcadeScenes();
	static partial void RegisterResultsScenes();

	/// <summary>
	/// An object under a parent (none for a root), with the given components.
	/// </summary>
	public static GameObject Node(string aName, Transform aParent, params System.Type[] aComponents)
	{
		GameObject node = new GameObject(aName, aComponents);
		if (aParent != null)
			node.transform.SetParent(aParent, false);
		return node;
	}

	/// <summary>
	/// A UI object: its transform is a RectTransform.
	/// </summary>
	public static GameObject UI(string aName, Transform aParent, params System.Type[] aComponents)
	{
		GameObject node = Node(aName, aParent, typeof(RectTransform));
		foreach (System.Type type in aComponents)
			node.AddComponent(type);
		return node;
	}

	public static UnityEngine.UI.Text Label(string aName, Transform aParent, string aText = "")
	{
		UnityEngine.UI.Text text = UI(aName, aParent).AddComponent<UnityEngine.UI.Text>();
		text.text = aText;
		return text;
	}

	/// <summary>
	/// The scene's main camera (orthographic, looking along +z from z = -10).
	/// </summary>
	public static Camera MainCamera(Transform aParent = null)
	{
		GameObject node = Node("Main Camera", aParent, typeof(Camera));
		node.tag = "MainCamera";
		node.transform.position = new Vector3(0, 0, -10);
		return node.GetComponent<Camera>();
	}

	/// <summary>
	/// The root canvas the input module looks up by its tag.
	/// </summary>
	public static Canvas MainCanvas(Camera aCamera, Transform aParent = null)
	{
		GameObject node = UI("Canvas", aParent, typeof(Canvas));
		node.tag = CInputModule.MAIN_CANVAS_TAG;
		Canvas canvas = node.GetComponent<Canvas>();
		canvas.worldCamera = aCamera;
		return canvas;
	}

	/// <summary>
	/// The UI event system with the game's input module (keys and pads; no mouse here).
	/// </summary>
	public static CInputModule AddEventSystem(Transform aParent = null)
	{
		GameObject node = Node("EventSystem", aParent, typeof(UnityEngine.EventSystems.EventSystem));
		return node.AddComponent<CInputModule>().Set("_mouseSupport", false);
	}

	/// <summary>
	/// Every scene needs a CScene: CGame updates the current one without a null check.
	/// </summary>
	static CScene SceneController(string aName)
	{
		return new GameObject(aName).AddComponent<CScene>();
	}

	/// <summary>
	/// The persistent managers and the logo sequence.
	/// </summary>
	static void BuildBoot()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<CDontDestroy>();
		managers.AddComponent<CGame>();
		managers.AddComponent<CInputManager>();
		managers.AddComponent<CTimeKeeper>();
		managers.AddComponent<CGlobalValues>()
			.Set("_gameData", Resources.Load<CGameData>("data/CGameData"))
			.Set("_uiData", Resources.Load<CUIData>("data/CUIData"))
			.Set("_stageList", Resources.Load<CStageList>("data/CStageList"))
			.Set("_modesList", Resources.Load<CModesList>("data/CModesList"))
			.Set("_charactersList", Resources.Load<CCharactersList>("data/CCharactersList"))
			.Set("_stageValues", Resources.Load<CStageValues>("data/CStageValues"))
			.Set("_cameraShakeData", Resources.Load<CCameraShakeData>("data/CCameraShakeData"))
			.Set("_unlockables", Resources.Load<CUnlockables>("data/CUnlockables"))
			.tips = Resources.Load<CTips>("data/CTips");
		AddInputManagers(managers);
		// The platform starts before the first language load, whose option defaults ask its language.
		AddDataManagers(managers);
		managers.AddComponent<CGameStrings>();

		AudioMixer mixer = new AudioMixer();
		mixer.name = "MasterMixer";
		GameObject audio = new GameObject("AudioManager");
		audio.transform.SetParent(managers.transform);
		audio.AddComponent<CAudioManager>()
			.Set("_masterMixer", mixer)
			.Set("_musicGroup", new AudioMixerGroup { audioMixer = mixer })
			.Set("_SFXGroup", new AudioMixerGroup { audioMixer = mixer })
			.Set("_volumeCurve", AnimationCurve.Linear(0, 0, 1, 1))
			.Set("_preloadAmount", 8);

		SceneController("Boot");
		GameObject logos = new GameObject("Logos");
		CLogoTransition[] transitions = new CLogoTransition[2];
		for (int i = 0; i < transitions.Length; i++)
		{
			GameObject logo = new GameObject("Logo" + i);
			logo.transform.SetParent(logos.transform);
			Renderer quad = new GameObject("Quad").AddComponent<MeshRenderer>();
			quad.transform.SetParent(logo.transform);
			transitions[i] = logo.AddComponent<CSpriteTransitionLogo>()
				.Set("_fadeTime", 0.5f)
				.Set("_idleTime", 1f)
				.Set("_transitionTime", 0.5f)
				.Set("_transitionTextures", new[] { new Texture2D(1, 1) })
				.Set("_transitionObj", quad);
		}
		logos.AddComponent<CGameLogoScene>()
			.Set("_mainScene", MAIN_MENU)
			.Set("_configScene", INPUT_CONFIG)
			.Set("_transitions", transitions);
	}
}
