/*
 * Builds the players scene in code and registers the prefab builders its menus load.
 * RegisterPlayersScenes ties scene GAME to BuildPlayers and maps each path constant to a function
 * that builds that prefab. The mode select, variants and stage select later load those prefabs
 * through the same constants. BuildPlayers makes the camera, the event system and a canvas under
 * one container, then builds six menus through the Players* helpers. It shows only the character
 * select, hands the menu array to CPlayersMenu and links each menu's forward events to ShowMenu
 * calls. Each helper builds a UI subtree and fills a component's fields through chained Set calls,
 * which name each field by string.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLio;

/// <summary>
/// The players scene (build index GAME): the character select with its four slots, the mode select,
/// the variants, the stage select and the two rooms the stage select leads to, all menus of one
/// CPlayersMenu on the main canvas; the match's canvas sits in a holder of its own.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Each builder below loads these paths with Resources.Load, so a path must match the one
	/// RegisterPlayersScenes registers under the same constant.
	/// </summary>
	const string PLAYERS_MODE_ITEM = "players/pref_mode_item";
	const string PLAYERS_RULE_ICON = "players/pref_rule_icon";
	const string PLAYERS_RULE_CATEGORY = "players/pref_rule_category";
	const string PLAYERS_RULE_TOGGLE = "players/pref_rule_toggle";
	const string PLAYERS_STAGE_PANEL = "players/pref_stage_panel";
	/// <summary>
	/// Index of the stage select in the menus of CPlayersMenu.
	/// </summary>
	const int PLAYERS_STAGE_SELECT = 3;

	/// <summary>
	/// Registers scene GAME and the five prefab builders; each lambda or method returns an
	/// unparented root, since UI gets a null parent.
	/// </summary>
	static partial void RegisterPlayersScenes()
	{
		Engine.RegisterScene(GAME, BuildPlayers);
		// The mode item is a bare UI root whose child "Name" label carries the CText that shows
		// the mode's name.
		Engine.RegisterPrefab(PLAYERS_MODE_ITEM, () =>
		{
			GameObject item = UI("ModeItem", null);
			Label("Name", item.transform).gameObject.AddComponent<CText>();
			return item;
		});
		Engine.RegisterPrefab(PLAYERS_RULE_ICON, () => UI("RuleIcon", null, typeof(Image)));
		Engine.RegisterPrefab(PLAYERS_RULE_CATEGORY, PlayersRuleCategory);
		Engine.RegisterPrefab(PLAYERS_RULE_TOGGLE, PlayersRuleToggle);
		Engine.RegisterPrefab(PLAYERS_STAGE_PANEL, PlayersStagePanel);
	}

	static void BuildPlayers()
	{
		Camera camera = MainCamera();
		AddEventSystem();
		// The scene's container: hidden while a stage is played over it.
		GameObject container = new GameObject("PlayersScene");
		// The canvas hangs under the container, so hiding the container hides every menu with it.
		Canvas canvas = MainCanvas(camera, container.transform);
		CPlayersMenu manager = canvas.gameObject.AddComponent<CPlayersMenu>();
		Transform root = canvas.transform;

		CCharacterSelect characters = PlayersCharacterSelect(root);
		CModeSelectPanel modes = PlayersModeSelect(root);
		CVariantsMenu variants = PlayersVariants(root);
		CStageSelect stages = PlayersStageSelect(root);
		CPlayersReady ready = ReadyRoom(root);
		CTeamSelectPanel teams = TeamRoom(root);

		// The order is part of the contract: stages must stay at index 3 to match
		// PLAYERS_STAGE_SELECT. The loop starts at 1, so only index 0, the character select, stays
		// active; this agrees with _defaultMenu.
		CMenu[] menus = { characters, modes, variants, stages, ready, teams };
		for (int i = 1; i < menus.Length; i++)
			menus[i].gameObject.SetActive(false);
		// Each Set call names a serialized field as a string and returns the component, so the
		// calls chain; a misspelled name here is not caught at compile time.
		manager.Set("_menues", menus).Set("_defaultMenu", characters).Set("_stageSelect", PLAYERS_STAGE_SELECT);

		// The inspector links between the menus.
		PlayersLink(characters, "_onForward", () => manager.ShowMenu(modes));
		// The arcade path goes straight from characters to stages and skips the mode select.
		PlayersLink(characters, "_arcadeForward", () => manager.ShowMenu(stages));
		PlayersLink(modes, "_onForward", () => manager.ShowMenu(stages));
		// The Variants button is a child of the mode select, so it shows and hides with that menu.
		// It sits at y -120, above Start at y -200.
		PlayersButton("Variants", modes.transform, new Vector3(0, -120)).onClick.AddListener(() => manager.ShowMenu(variants));
		PlayersLink(stages, "_onPlayersReady", () => manager.ShowMenu(ready));
		PlayersLink(stages, "_onTeams", () => manager.ShowMenu(teams));
		// In arcade, going back from the stage select returns to the character select rather than
		// the mode select.
		stages.Set("_arcadePrevious", characters);

		// The match's canvas waits under the menus (the players scene hides it once it has started);
		// the ready rooms' fighters use its HUD.
		GameCanvas(new GameObject("GameCanvas").transform, camera);
		// CPlayersScene sits on the container and drives the menus through manager.
		container.AddComponent<CPlayersScene>().Set("_menu", manager);

	}

	/// <summary>
	/// Engine.Get fetches the named field, and the cast expects a UnityEvent; a field of any other
	/// type makes the cast throw an InvalidCastException.
	/// </summary>
	static void PlayersLink(Component aOwner, string aEvent, UnityAction aCall)
	{
		((UnityEvent)Engine.Get(aOwner, aEvent)).AddListener(aCall);
	}

	static Button PlayersButton(string aName, Transform aParent, Vector3 aPosition)
	{
		// The button gets an Image next to it, so it has a graphic; the caller's position is local
		// to aParent.
		GameObject node = UI(aName, aParent, typeof(Image), typeof(Button));
		node.transform.localPosition = aPosition;
		return node.GetComponent<Button>();
	}

	/// <summary>
	/// Runs aCall when the object is selected, as an EventTrigger set in the inspector does.
	/// </summary>
	static void PlayersOnSelect(GameObject aObject, UnityAction aCall)
	{
		// A Select entry fires when the event system moves selection onto the object, for example
		// by keys or pads.
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.Select };
		// The lambda drops the BaseEventData, so aCall takes no arguments.
		entry.callback.AddListener(aData => aCall());
		// Every call adds a new EventTrigger, so calling this twice on one object runs both
		// callbacks.
		aObject.AddComponent<EventTrigger>().triggers.Add(entry);
	}

	static CText PlayersText(string aName, Transform aParent)
	{
		return Label(aName, aParent).gameObject.AddComponent<CText>();
	}

	static Image PlayersImage(string aName, Transform aParent)
	{
		return UI(aName, aParent, typeof(Image)).GetComponent<Image>();
	}

	static Sprite[] PlayersSprites(int aCount)
	{
		// Returns aCount separate Sprite objects; a count of 0 gives an empty array.
		Sprite[] sprites = new Sprite[aCount];
		for (int i = 0; i < aCount; i++)
			sprites[i] = new Sprite();
		return sprites;
	}

	// ------------------------------------------------------------------ character select

	static CCharacterSelect PlayersCharacterSelect(Transform aCanvas)
	{
		// CButtonHoldMonitor sits on the same node as CCharacterSelect.
		GameObject node = UI("CharacterSelect", aCanvas, typeof(CButtonHoldMonitor));
		CGUIObject readyBanner = UI("ReadyBanner", node.transform).AddComponent<CGUIObject>();
		CCharacterName[] names = new CCharacterName[4];
		// The slots are indexed 0 to 3, and the index sets each slot's name and its x position.
		for (int i = 0; i < names.Length; i++)
			names[i] = PlayersSlot(i, node.transform);
		return node.AddComponent<CCharacterSelect>()
			.Set("_readyPanel", readyBanner)
			.Set("_names", names)
			.Set("_subtitle", Label("Subtitle", node.transform))
			.Set("_arcadeSubtitle", "[ARCADE] - [CHARACTER_SELECT]")
			.Set("_versusSubtitle", "[VERSUS] - [CHARACTER_SELECT]")
			.Set("_joinFX", Resources.Load<AudioClip>("sfx_player_join"))
			.Set("_leaveFX", Resources.Load<AudioClip>("sfx_player_leave"));
	}

	/// <summary>
	/// One player slot: the card and name, the character drawn by its own render camera with its
	/// palette and outline, the noise, the device icon and the skin keys.
	/// </summary>
	static CCharacterName PlayersSlot(int aIndex, Transform aParent)
	{
		// aIndex 0 gives "Player1", and so on up to "Player4".
		GameObject slot = UI("Player" + (aIndex + 1), aParent, typeof(Animator));
		// Worked through: x = -450 + 300 * aIndex gives -450, -150, 150 and 450, so the slots are
		// 300 apart and centred on 0.
		slot.transform.localPosition = new Vector3(-450 + 300 * aIndex, 0, 0);
		Transform t = slot.transform;
		GameObject namePanel = UI("NamePanel", t);
		CText name = PlayersText("Name", namePanel.transform);
		GameObject pressStart = UI("PressStart", t, typeof(Image));
		GameObject frame = UI("Frame", t, typeof(CShaker2D));
		Image border = frame.AddComponent<Image>();
		Image portrait = PlayersImage("Portrait", frame.transform);
		// Each slot builds its own Material, so changing one portrait's material leaves the other
		// slots untouched.
		portrait.material = new Material(Shader.Find("UI/Default"));
		GameObject readyTransition = UI("ReadyTransition", frame.transform, typeof(Animator));

		// Each slot has its own camera and its own RenderTexture; the character and its outline
		// are children of this camera.
		Camera render = Node("RenderCamera", t, typeof(Camera)).GetComponent<Camera>();
		render.targetTexture = new RenderTexture();
		GameObject character = Node("Character", render.transform, typeof(SpriteRenderer), typeof(Animator), typeof(CPaletteSwapper));
		// The outline is a child of the character, so it follows the character's transform.
		GameObject outline = Node("Outline", character.transform, typeof(SpriteRenderer), typeof(CReskinWithReference));

		Image controller = PlayersImage("Controller", t);
		GameObject skinKeys = UI("SkinKeys", t);
		// All four slots read entry [0] of the skin button and key arrays, so every slot shows the
		// same prev and next bindings. _colorables holds only the frame's border.
		return slot.AddComponent<CCharacterName>()
			.Set("_text", name)
			.Set("_namePanel", namePanel)
			.Set("_pressStartObj", pressStart)
			.Set("_number", PlayersText("Number", t))
			.Set("_colorables", new MaskableGraphic[] { border })
			.Set("_portraitFrame", frame.transform)
			.Set("_portrait", portrait)
			.Set("_renderCamera", render)
			.Set("_renderSprite", UI("Render", frame.transform, typeof(RawImage)).GetComponent<RawImage>())
			.Set("_paletteSwapper", character.GetComponent<CPaletteSwapper>())
			.Set("_characterAnim", character.GetComponent<Animator>())
			.Set("_readyTransitionObj", readyTransition)
			.Set("_noise", PlayersImage("Noise", frame.transform))
			.Set("_noiseSprites", PlayersSprites(3))
			.Set("_controller", controller)
			.Set("_xBox", PlayersImage("XBox", controller.transform))
			.Set("_keyboardSprite", new Sprite())
			.Set("_xBoxSprites", PlayersSprites(4))
			.Set("_outlineReskiner", outline.GetComponent<CReskinWithReference>())
			.Set("_animator", new[] { slot.GetComponent<Animator>() })
			.Set("_shaker", frame.GetComponent<CShaker2D>())
			.Set("_shakeData", new CVibration { intensity = 10, decay = 40 })
			.Set("_skinKeys", skinKeys)
			.Set("_skinBtnLeft", PlayersKeyImage("Prev", skinKeys.transform, CGlobalValues.PrevSkinButton[0], CGlobalValues.PrevSkinKey[0]))
			.Set("_skinBtnRight", PlayersKeyImage("Next", skinKeys.transform, CGlobalValues.NextSkinButton[0], CGlobalValues.NextSkinKey[0]));
	}

	/// <summary>
	/// Builds one input hint: CInputButtonImage gets both a pad axis and a keyboard key, with a
	/// "Key" label under the image.
	/// </summary>
	static CInputButtonImage PlayersKeyImage(string aName, Transform aParent, GartaLio.ObmeLio.CJoystick.Axis aButton, KeyCode aKey)
	{
		GameObject node = UI(aName, aParent, typeof(Image));
		return node.AddComponent<CInputButtonImage>()
			.Set("_button", aButton)
			.Set("_key", aKey)
			.Set("_image", node.GetComponent<Image>())
			.Set("_text", Label("Key", node.transform));
	}

	// ------------------------------------------------------------------ mode select

	static CModeSelectPanel PlayersModeSelect(Transform aCanvas)
	{
		GameObject node = UI("ModeSelect", aCanvas);
		Transform t = node.transform;
		// The game-mode row sits at y 200 and the team-mode row at y 120.
		CHorizontalScrollList modes = PlayersScroll("GameMode", t, 200);
		Button start = PlayersButton("Start", t, new Vector3(0, -200));
		GameObject rules = UI("ExtraRules", t, typeof(CInLineLayout));
		// Sets the rule icons' layout to horizontal.
		rules.GetComponent<CInLineLayout>().Set("_horizontal", true);
		// The game-mode scroll is the menu's default selection.
		CModeSelectPanel panel = node.AddComponent<CModeSelectPanel>()
			.Set("_gameModePrefab", Resources.Load<GameObject>(PLAYERS_MODE_ITEM))
			.Set("_gameModeScroll", modes)
			.Set("_teamModeScroll", PlayersScroll("TeamMode", t, 120))
			.Set("_livesObj", PlayersRange("Lives", t, 40))
			.Set("_timeObj", PlayersRange("Time", t, 40))
			.Set("_winsObj", PlayersRange("Wins", t, -40))
			.Set("_gameModeIcon", UI("ModeIcon", t, typeof(Animator)).GetComponent<Animator>())
			.Set("_extraRulesContainer", rules.transform)
			.Set("_extrRulePrefab", Resources.Load<GameObject>(PLAYERS_RULE_ICON))
			.Set("_defaultSelected", modes);
		// Start calls StartMatch directly rather than going through the manager's links.
		start.onClick.AddListener(panel.StartMatch);
		// Any change in the game-mode scroll calls UpdateMode on the panel.
		PlayersLink(modes, "_onValueChange", panel.UpdateMode);
		return panel;
	}

	/// <summary>
	/// The row gets a GridLayoutGroup with a 300 by 60 size; scrolling between entries takes 0.2.
	/// </summary>
	static CHorizontalScrollList PlayersScroll(string aName, Transform aParent, float aY)
	{
		GameObject node = UI(aName, aParent);
		node.transform.localPosition = new Vector3(0, aY);
		GameObject row = UI("Row", node.transform, typeof(GridLayoutGroup));
		((RectTransform)row.transform).sizeDelta = new Vector2(300, 60);
		return node.AddComponent<CHorizontalScrollList>().Set("_scrollRect", row.transform).Set("_transitionTime", 0.2f);
	}

	/// <summary>
	/// An option row (lives, time or wins) holding its number picker.
	/// </summary>
	static GameObject PlayersRange(string aName, Transform aParent, float aY)
	{
		// Builds a row at local y aY; Lives and Time both pass 40.
		GameObject node = UI(aName, aParent);
		node.transform.localPosition = new Vector3(0, aY);
		Text value = Label("Value", node.transform);
		// CRangeSelect sits on the value label itself and writes into that same Text. It is set to
		// allow values from 1 through 9.
		CRangeSelect range = value.gameObject.AddComponent<CRangeSelect>().Set("_text", value);
		range.minValue = 1;
		range.maxValue = 9;
		return node;
	}

	// ------------------------------------------------------------------ variants

	static CVariantsMenu PlayersVariants(Transform aCanvas)
	{
		// CTyper sits on the description label, and its animator is a separate "Presenter" node.
		GameObject node = UI("Variants", aCanvas);
		Transform t = node.transform;
		Text description = Label("Description", t);
		CTyper typer = description.gameObject.AddComponent<CTyper>();
		typer._animator = UI("Presenter", t, typeof(Animator)).GetComponent<Animator>();

		// The view node serves as its own viewport, and "Content" with CInLineLayout is what
		// scrolls.
		GameObject view = UI("Rules", t, typeof(ScrollRect), typeof(CScrollViewController));
		view.transform.localPosition = new Vector3(0, -200);
		GameObject content = UI("Content", view.transform, typeof(CInLineLayout));
		ScrollRect scroll = view.GetComponent<ScrollRect>();
		scroll.content = (RectTransform)content.transform;
		scroll.viewport = (RectTransform)view.transform;

		// There are four categories with 5, 7, 5 and 9 rules, 26 toggles in all.
		CVariantsMenu menu = node.AddComponent<CVariantsMenu>()
			.Set("_extraRulesPanel", content.transform)
			.Set("_rules", new[]
			{
				PlayersRules("RULES_WORLD", CExtraRules.Rules.MoonGravity, CExtraRules.Rules.Slow, CExtraRules.Rules.SloMo, CExtraRules.Rules.Fast, CExtraRules.Rules.Turbo),
				PlayersRules("RULES_COMBAT", CExtraRules.Rules.FriendlyFire, CExtraRules.Rules.Reckless, CExtraRules.Rules.OppositeLaunch, CExtraRules.Rules.MeleeMode, CExtraRules.Rules.OneHitKill, CExtraRules.Rules.Recoil, CExtraRules.Rules.Berserk),
				PlayersRules("RULES_ITEMS", CExtraRules.Rules.HalfThrowSpeed, CExtraRules.Rules.DoubleThrowSpeed, CExtraRules.Rules.ItemTimeLimit, CExtraRules.Rules.ItemLimitExplode, CExtraRules.Rules.AutoChargeItem),
				PlayersRules("RULES_PLAYERS", CExtraRules.Rules.JelloShields, CExtraRules.Rules.HalfRespawnTime, CExtraRules.Rules.DoubleRespawnTime, CExtraRules.Rules.HalfShieldTime, CExtraRules.Rules.DoubleShieldTime, CExtraRules.Rules.PlayerSpriteOff, CExtraRules.Rules.PlayerInvisible, CExtraRules.Rules.NoPause, CExtraRules.Rules.HeavyBlood),
			})
			.Set("_categoryPref", Resources.Load<GameObject>(PLAYERS_RULE_CATEGORY))
			.Set("_extraRuleToggePrefab", Resources.Load<GameObject>(PLAYERS_RULE_TOGGLE))
			.Set("_description", description)
			.Set("_title", Label("Title", t))
			.Set("_scrollViewController", view.GetComponent<CScrollViewController>());
		// _typer and _animator are assigned directly as fields, not through Set.
		menu._typer = typer;

		// The preset buttons: Random and Reset on top, the save slots and the load slots below.
		Button random = PlayersRuleButton("Random", t, new Vector3(-50, 200), "RANDOM_RULES");
		// Random is also the menu's default selection.
		random.onClick.AddListener(menu.SetRandomRules);
		PlayersRuleButton("Reset", t, new Vector3(50, 200), "RESET_RULES").onClick.AddListener(menu.ResetRules);
		// Worked through: x = -50 + 100 * i gives -50, 50 and 150. Save buttons sit at y 100 and
		// load buttons at y 0.
		for (int i = 0; i < 3; i++)
		{
			// The copy is needed because a C# for-loop variable is shared by every lambda. Without
			// it, every button would call SaveRules or LoadRules with 3.
			int slot = i;
			PlayersRuleButton("Save" + i, t, new Vector3(-50 + 100 * i, 100), "SAVE_RULES").onClick.AddListener(() => menu.SaveRules(slot));
			PlayersRuleButton("Load" + i, t, new Vector3(-50 + 100 * i, 0), "LOAD_RULES").onClick.AddListener(() => menu.LoadRules(slot));
		}
		return menu.Set("_defaultSelected", random);
	}

	static CVariantsMenu.RuleCategory PlayersRules(string aName, params CExtraRules.Rules[] aRules)
	{
		// aRules keeps the order written in the call, so each category lists its rules in that
		// order.
		return new CVariantsMenu.RuleCategory { name = aName, rules = aRules };
	}

	static Button PlayersRuleButton(string aName, Transform aParent, Vector3 aPosition, string aKey)
	{
		Button button = PlayersButton(aName, aParent, aPosition);
		// The description key is aKey plus "_DESC", for example "SAVE_RULES_DESC". All three save
		// buttons share one pair of keys, as do the load buttons.
		CExtraRuleButton description = button.gameObject.AddComponent<CExtraRuleButton>().Set("_name", aKey).Set("_description", aKey + "_DESC");
		// Selecting the button makes CExtraRuleButton show its name and description.
		PlayersOnSelect(button.gameObject, description.OnSelect);
		return button;
	}

	static GameObject PlayersRuleCategory()
	{
		// The category prefab is built unparented, and its toggles go under "Content".
		GameObject node = UI("RuleCategory", null);
		GameObject content = UI("Content", node.transform, typeof(GridLayoutGroup));
		// Two rows of five toggles (cells of 100) under the title.
		((RectTransform)node.transform).sizeDelta = new Vector2(500, 300);
		((RectTransform)content.transform).sizeDelta = new Vector2(500, 200);
		node.AddComponent<CToggleCategory>().Set("_title", Label("Title", node.transform)).Set("_contentPanel", content.transform);
		return node;
	}

	/// <summary>
	/// A rule's toggle: its value change and its selection reach CExtraRulesToggle as the prefab's
	/// inspector events do.
	/// </summary>
	static GameObject PlayersRuleToggle()
	{
		// Animator lives on the toggle itself, and CExtraRulesToggle is given the state names
		// Idle, Selected and Active.
		GameObject node = UI("RuleToggle", null, typeof(Toggle), typeof(Animator));
		CExtraRulesToggle rule = node.AddComponent<CExtraRulesToggle>()
			.Set("_label", Label("Label", node.transform))
			.Set("_icon", PlayersImage("Icon", node.transform))
			.Set("_idleAnim", "Idle")
			.Set("_selectedAnim", "Selected")
			.Set("_activeAnim", "Active");
		// The new bool is ignored, so OnChangeValue gets no arguments.
		node.GetComponent<Toggle>().onValueChanged.AddListener(aOn => rule.OnChangeValue());
		PlayersOnSelect(node, () => rule.OnSelect());
		return node;
	}

	// ------------------------------------------------------------------ stage select

	static CStageSelect PlayersStageSelect(Transform aCanvas)
	{
		// Panels laid out in the "Stages" strip sit 20 apart.
		GameObject node = UI("StageSelect", aCanvas);
		GameObject strip = UI("Stages", node.transform, typeof(HorizontalLayoutGroup));
		strip.GetComponent<HorizontalLayoutGroup>().spacing = 20;
		return node.AddComponent<CStageSelect>()
			.Set("_stagePanel", Resources.Load<GameObject>(PLAYERS_STAGE_PANEL))
			.Set("_stagesRect", strip.transform)
			.Set("_randomThumbnail", new Sprite());
	}

	/// <summary>
	/// A stage's panel: thumbnail and name, the lock, and the arcade medals with their hint.
	/// </summary>
	static GameObject PlayersStagePanel()
	{
		// The shaker sits on the inner "Panel", so a shake moves the panel's contents while the
		// root stays put.
		GameObject node = UI("StagePanel", null);
		GameObject panel = UI("Panel", node.transform, typeof(CShaker2D));
		((RectTransform)panel.transform).sizeDelta = new Vector2(300, 200);
		Transform p = panel.transform;
		node.AddComponent<CStagePanel>()
			.Set("_panel", panel.transform)
			.Set("_stageName", PlayersText("Name", p))
			.Set("_stageImage", PlayersImage("Thumbnail", p))
			.Set("_lock", UI("Lock", p, typeof(Image), typeof(Animator)))
			.Set("_shaker", panel.GetComponent<CShaker2D>())
			.Set("_shakeData", new CVibration { intensity = 10, decay = 40 })
			.Set("_clearedIcon", PlayersMedal("Cleared", p))
			.Set("_timeIcon", PlayersMedal("Time", p))
			.Set("_challengeIcon", PlayersMedal("Challenge", p))
			.Set("_challengeText", Label("Hint", p));
		return node;
	}

	/// <summary>
	/// Each medal gets its own grayscale Material instance.
	/// </summary>
	static Image PlayersMedal(string aName, Transform aParent)
	{
		Image medal = PlayersImage(aName, aParent);
		medal.material = new Material(Shader.Find("UI/Grayscale"));
		return medal;
	}
}
