using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The menus: the main-menu scene (title, main menu, options, colours, credits, phone controllers and
/// the last match's standings) and the demo build's menu scene. Texts in brackets are language keys,
/// filled by CGameText.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The demo build's first scene (a build of its own, so an index past the stages).
	/// </summary>
	public const int DEMO = 11;

	const string MENU_ITEM = "ui/pref_menu_item";
	const string COLOR_ELEMENT = "ui/pref_color_element";
	const string MENU_CURSOR = "ui/pref_menu_cursor";

	static partial void RegisterMenuScenes()
	{
		Engine.RegisterScene(MAIN_MENU, BuildMainMenu);
		Engine.RegisterScene(DEMO, BuildDemo);
		Engine.RegisterPrefab(MENU_ITEM, () => Label("Item", null).gameObject);
		Engine.RegisterPrefab(COLOR_ELEMENT, () =>
		{
			GameObject element = UI("Color", null, typeof(Image), typeof(Button));
			GameObject overlay = UI("Taken", element.transform, typeof(Image));
			element.AddComponent<CColorElement>().Set("_overlay", overlay);
			return element;
		});
		Engine.RegisterPrefab(MENU_CURSOR, () =>
		{
			GameObject cursor = UI("Cursor", null, typeof(Image), typeof(CCustomCrossSelect));
			cursor.SetActive(false);
			return cursor;
		});
	}

	/// <summary>
	/// A text from the general language table (or a text with [KEY] parts).
	/// </summary>
	static Text Localized(string aName, Transform aParent, string aText)
	{
		Text text = Label(aName, aParent, aText);
		text.gameObject.AddComponent<CGameText>();
		return text;
	}

	static Button MenuButton(string aKey, Transform aParent, UnityAction aOnClick)
	{
		Button button = UI(aKey, aParent, typeof(Image), typeof(Button)).GetComponent<Button>();
		Localized("Text", button.transform, "[" + aKey + "]");
		if (aOnClick != null)
			button.onClick.AddListener(aOnClick);
		return button;
	}

	/// <summary>
	/// Links the selectables as a column: up and down move between them and wrap at the ends.
	/// </summary>
	static void Column(params Selectable[] aItems)
	{
		for (int i = 0; i < aItems.Length; i++)
		{
			aItems[i].navigation = new Navigation
			{
				mode = Navigation.Mode.Explicit,
				selectOnUp = aItems[(i + aItems.Length - 1) % aItems.Length],
				selectOnDown = aItems[(i + 1) % aItems.Length]
			};
		}
	}

	/// <summary>
	/// A menu panel; all but the manager's default menu start hidden.
	/// </summary>
	static T Panel<T>(string aName, Transform aParent, bool aShown) where T : Component
	{
		GameObject panel = UI(aName, aParent, typeof(T));
		panel.SetActive(aShown);
		return panel.GetComponent<T>();
	}

	static Canvas MenuCanvas()
	{
		Canvas canvas = MainCanvas(MainCamera());
		AddEventSystem().Set("_cursorPrefab", Resources.Load<GameObject>(MENU_CURSOR));
		return canvas;
	}

	/// <summary>
	/// An animated character (a random one of the order) with its outline.
	/// </summary>
	static GameObject MenuCharacter(Transform aParent)
	{
		GameObject character = UI("Character", aParent, typeof(Image), typeof(Animator));
		UI("Outline", character.transform, typeof(Image), typeof(CReskinWithReference));
		return character;
	}

	static void BuildMainMenu()
	{
		SceneController("MainMenu");
		Canvas canvas = MenuCanvas();
		CMainUiManager manager = canvas.gameObject.AddComponent<CMainUiManager>();
		Transform root = canvas.transform;

		CMainMenu main = UI("MainMenu", root).AddComponent<CMainMenu>();
		manager._mainMenuPanel = main;
		manager._optionsPanel = BuildOptions(root);
		manager._creditsPanel = Panel<CCreditsMenu>("Credits", root, false);
		manager._colorsMenu = BuildColors(root);
		manager._udpControllerMenu = BuildPhones(root);
		manager.Set("_defaultMenu", main);

		// The credits: a scrolled column of texts.
		ScrollRect scroll = UI("Scroll", manager._creditsPanel.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
		scroll.content = UI("Content", scroll.transform, typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
		Localized("Title", scroll.content, "[CREDITS]");
		manager._creditsPanel.Set("_scrollRect", scroll);

		// The title: it slides from the splash position to the menu position.
		GameObject title = UI("Title", root, typeof(Image), typeof(Animator));
		GameObject menuTitle = UI("MenuTitlePos", root);
		menuTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
		Label("Version", root).gameObject.AddComponent<CVersionText>();

		GameObject splash = UI("Splash", main.transform);
		GameObject pressStart = Localized("PressStart", splash.transform, "[PRESS_START]").gameObject;

		GameObject menu = UI("Menu", main.transform);
		Button versus = MenuButton("VERSUS", menu.transform, manager.GoToCharacterSelect);
		Column(versus,
			MenuButton("ARCADE", menu.transform, manager.GoToArcade),
			MenuButton("OPTIONS", menu.transform, () => manager.ShowMenu(manager._optionsPanel)),
			MenuButton("COLORS", menu.transform, () => manager.ShowMenu(manager._colorsMenu)),
			MenuButton("CREDITS", menu.transform, () => manager.ShowMenu(manager._creditsPanel)),
			MenuButton("CONTROLLERS", menu.transform, () => manager.ShowMenu(manager._udpControllerMenu)),
			MenuButton("EXIT", menu.transform, manager.Exit));

		// The last match's standings: a row per place with the portraits of its players.
		CScreenContent content = UI("LastMatch", menu.transform).AddComponent<CScreenContent>();
		CLastMatchData last = UI("Standings", content.transform).AddComponent<CLastMatchData>();
		Localized("Title", last.transform, "[LAST_MATCH]");
		CMatchDataTeam[] rows = new CMatchDataTeam[4];
		for (int i = 0; i < rows.Length; i++)
		{
			GameObject row = UI("Place" + (i + 1), last.transform);
			Image[] portraits = new Image[4];
			for (int j = 0; j < portraits.Length; j++)
				portraits[j] = UI("Portrait" + j, row.transform, typeof(Image)).GetComponent<Image>();
			rows[i] = row.AddComponent<CMatchDataTeam>().Set("_portraits", portraits).Set("_place", Label("Place", row.transform));
		}
		last.Set("_data", rows);
		content.Set("_lastMatch", last).Set("_empty", UI("NoMatches", content.transform));

		main.Set("_defaultSelected", versus)
			.Set("_splashTitle", title.GetComponent<RectTransform>())
			.Set("_menuTitle", menuTitle.GetComponent<RectTransform>())
			.Set("_pressStartButton", pressStart)
			.Set("_pressStartDelay", 1f)
			.Set("_initialWait", 1f)
			.Set("_menu", menu)
			.Set("_splashMenu", splash)
			.Set("_screenContent", content)
			.Set("_characterAnimator", MenuCharacter(main.transform).GetComponent<Animator>())
			.Set("_fxCheat", Resources.Load<AudioClip>("sfx_cheat"))
			.Set("_fxSplash", Resources.Load<AudioClip>("sfx_splash"));
	}

	/// <summary>
	/// An option of type T with its horizontal list (a row of items that slides).
	/// </summary>
	static T ListOption<T>(string aKey, Transform aParent, UnityAction aOnChange, string aPrefabField = "_itemPrefab") where T : CGUIObject
	{
		GameObject option = UI(aKey, aParent);
		Localized("Name", option.transform, "[" + aKey + "]");
		CHorizontalScrollList list = option.AddComponent<CHorizontalScrollList>();
		GameObject row = UI("Row", option.transform, typeof(GridLayoutGroup));
		row.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
		list.Set("_scrollRect", row.GetComponent<RectTransform>()).Set("_transitionTime", 0.2f);
		((UnityEvent)Engine.Get(list, "_onValueChange")).AddListener(aOnChange);
		// The list and the option share the object; the list comes first, so it is ready (its Awake
		// has run) when the option fills it.
		return option.AddComponent<T>().Set(aPrefabField, Resources.Load<GameObject>(MENU_ITEM));
	}

	static Slider OptionSlider(string aKey, Transform aParent, UnityAction aOnChange)
	{
		Slider slider = UI(aKey, aParent, typeof(Slider)).GetComponent<Slider>();
		Localized("Name", slider.transform, "[" + aKey + "]");
		slider.onValueChanged.AddListener(v => aOnChange());
		return slider;
	}

	static Toggle OptionToggle(string aKey, Transform aParent, UnityAction aOnChange)
	{
		Toggle toggle = UI(aKey, aParent, typeof(Toggle)).GetComponent<Toggle>();
		Localized("Name", toggle.transform, "[" + aKey + "]");
		toggle.onValueChanged.AddListener(v => aOnChange());
		return toggle;
	}

	static COptionsMenu BuildOptions(Transform aRoot)
	{
		COptionsMenu options = Panel<COptionsMenu>("Options", aRoot, true);
		Transform panel = options.transform;
		Localized("Title", panel, "[OPTIONS]");
		Slider master = OptionSlider("MASTER_VOLUME", panel, options.SetMasterVolume);
		Slider music = OptionSlider("MUSIC_VOLUME", panel, options.SetMusicVolume);
		Slider fx = OptionSlider("FX_VOLUME", panel, options.SetFXVolume);
		Toggle fullscreen = OptionToggle("FULLSCREEN", panel, options.SetFullscreen);
		CResolutionOption resolution = ListOption<CResolutionOption>("RESOLUTION", panel, options.SetResolution);
		CQualityOption quality = ListOption<CQualityOption>("QUALITY", panel, options.SetQualityLevel);
		Slider shake = OptionSlider("SCREEN_SHAKE", panel, options.SetScreenShake);
		Toggle aberration = OptionToggle("CHROMATIC_ABERRATION", panel, options.SetChromaticAberration);
		CLanguageOption language = ListOption<CLanguageOption>("LANGUAGE", panel, options.SetLanguage, "_languagePrefab");
		Button defaults = MenuButton("DEFAULTS", panel, options.SetDefaults);
		Button erase = MenuButton("ERASE_PROGRESS", panel, null);
		erase.onClick.AddListener(() => options.ConfirmEraseProgress(erase));
		Column(master, music, fx, fullscreen, resolution.GetComponentInChildren<Selectable>(),
			quality.GetComponentInChildren<Selectable>(), shake, aberration, language.GetComponentInChildren<Selectable>(),
			defaults, erase, MenuButton("BACK", panel, options.SaveAndBack));

		// The confirmation: No is selected first; left and right move between the answers.
		GameObject popup = UI("Confirm", panel);
		Button yes = MenuButton("YES", popup.transform, null);
		Button no = MenuButton("NO", popup.transform, null);
		CConfirmPopup confirm = popup.AddComponent<CConfirmPopup>()
			.Set("_defaultSelected", no)
			.Set("_message", Label("Message", popup.transform));
		yes.onClick.AddListener(() => confirm.OnAction(true));
		no.onClick.AddListener(() => confirm.OnAction(false));
		yes.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = no };
		no.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = yes };
		popup.SetActive(false);
		options.gameObject.SetActive(false);

		return options.Set("_defaultSelected", master)
			.Set("_masterVolume", master).Set("_musicVolume", music).Set("_fxVolume", fx)
			.Set("_fullscreen", fullscreen).Set("_screenShake", shake).Set("_chromaticAberration", aberration)
			.Set("_language", language).Set("_resolution", resolution).Set("_quality", quality)
			.Set("_fxSample", Resources.Load<AudioClip>("sfx_ui_select"))
			.Set("_popup", confirm);
	}

	/// <summary>
	/// A button per player slot; each opens its own grid of the colours.
	/// </summary>
	static CColorsMenu BuildColors(Transform aRoot)
	{
		CColorsMenu colors = Panel<CColorsMenu>("Colors", aRoot, false);
		Localized("Title", colors.transform, "[COLORS]");
		CColorButton[] buttons = new CColorButton[4];
		Selectable[] slots = new Selectable[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			CColorButton slot = UI("Slot" + i, colors.transform).AddComponent<CColorButton>();
			Button button = MenuButton("PLAYER", slot.transform, slot.ShowOptions);
			button.name = "Player" + (i + 1);
			Label("Number", button.transform, (i + 1).ToString());
			GameObject picker = UI("Picker", slot.transform);
			ScrollRect scroll = UI("Scroll", picker.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
			GridLayoutGroup grid = UI("Grid", scroll.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
			grid.constraintCount = 4;
			scroll.content = grid.GetComponent<RectTransform>();
			picker.SetActive(false);
			buttons[i] = slot.Set("_button", button).Set("_colorsMenu", picker).Set("_colorContainer", grid.transform)
				.Set("_colorGrid", grid).Set("_colorScroll", scroll).Set("_colorImage", button.GetComponent<Image>())
				.Set("_colorElement", Resources.Load<GameObject>(COLOR_ELEMENT));
			slots[i] = button;
		}
		Column(slots);
		return colors.Set("_buttons", buttons).Set("_defaultSelected", slots[0]);
	}

	/// <summary>
	/// A slot per phone controller, showing whether a phone is connected there.
	/// </summary>
	static CUdpControllerMenu BuildPhones(Transform aRoot)
	{
		CUdpControllerMenu phones = Panel<CUdpControllerMenu>("PhoneControllers", aRoot, false);
		Localized("Title", phones.transform, "[CONTROLLERS]");
		CUdpControllerUIElement[] slots = new CUdpControllerUIElement[UDPController.CReceiver.Inst.GetMaxControllers()];
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject slot = UI("Phone" + i, phones.transform);
			slots[i] = slot.AddComponent<CUdpControllerUIElement>()
				.Set("_connectedObj", Localized("Connected", slot.transform, (i + 1) + " [CONNECTED]").gameObject)
				.Set("_disconnectedObj", Localized("Disconnected", slot.transform, (i + 1) + " [DISCONNECTED]").gameObject);
		}
		return phones.Set("_controllersUI", slots);
	}

	/// <summary>
	/// Hides its object at its start, after the objects under it have woken (a scene object saved
	/// hidden would never wake).
	/// </summary>
	public class HiddenAtStart : MonoBehaviour
	{
		void Start()
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The demo: choose 2 to 4 players (the keyboard may take the last slot), then the ready room.
	/// </summary>
	static void BuildDemo()
	{
		SceneController("Demo");
		Canvas canvas = MenuCanvas();
		// The ready room's fighters use the match's canvas (its HUD); hidden once awake, a match shows it.
		GameCanvas(new GameObject("GameCanvas").transform, canvas.worldCamera).transform.parent.gameObject.AddComponent<HiddenAtStart>();
		CDemoMenu demo = canvas.gameObject.AddComponent<CDemoMenu>();
		Transform root = canvas.transform;

		CMenu menu = Panel<CMenu>("DemoMenu", root, true);
		GameObject[] controllers = new GameObject[4];
		for (int i = 0; i < controllers.Length; i++)
			controllers[i] = UI("Controller" + i, menu.transform, typeof(Image));
		GameObject keyboard = Localized("Keyboard", menu.transform, "[KEYBOARD]").gameObject;

		Selectable[] items = new Selectable[5];
		for (int i = 0; i < 3; i++)
		{
			int players = i + 2;
			Button button = MenuButton("PLAYERS", menu.transform, () => demo.SetPlayers(players));
			button.name = "Players" + players;
			button.GetComponentInChildren<Text>().text = players + " [PLAYERS]";
			// Selecting a count shows its controllers (an event trigger of the scene).
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.Select };
			entry.callback.AddListener(d => demo.ShowControllers(players));
			button.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
			items[i] = button;
		}
		Toggle useKeyboard = OptionToggle("KEYBOARD", menu.transform, demo.ShowIfKeyboard);
		items[3] = useKeyboard;
		items[4] = MenuButton("EXIT", menu.transform, demo.Quit);
		Column(items);
		menu.Set("_defaultSelected", items[0]);

		CPlayersReady ready = ReadyRoom(root);

		demo.Set("_menues", new CMenu[] { menu, ready })
			.Set("_defaultMenu", menu)
			.Set("_music", Resources.Load<AudioClip>("mus_menu"))
			.Set("_teamMode", MatchData.TeamType.SINGLE)
			.Set("_keyboardToggle", useKeyboard)
			.Set("_mainMenu", menu)
			.Set("_ready", ready)
			.Set("_controllers", controllers)
			.Set("_keyboard", keyboard)
			.Set("_characterImage", MenuCharacter(menu.transform).GetComponent<Image>());
	}
}
