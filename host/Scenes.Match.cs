using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Vectrosity;
using GartaLio;

/// <summary>
/// The match: the fighter and item prefabs, the game canvas (HUD and every panel of the match),
/// the three versus stages and the ready and team rooms the players menu shows before a match.
/// World units: the camera sees about 17.8 by 10 around the origin; fighters stand with their feet
/// at their position.
/// </summary>
public static partial class Scenes
{
	public const int ROOFTOP = 5;
	public const int FOUNDRY = 6;
	public const int GREENHOUSE = 7;

	const float FLOOR_TOP = -3.5f;

	static int PlayerLayer { get { return LayerMask.NameToLayer("Player"); } }
	static int ItemLayer { get { return LayerMask.NameToLayer(CGameConstants.LAYERNAME_ITEMS); } }
	static int MovingPlatformLayer { get { return LayerMask.NameToLayer("MovingPlatform"); } }
	/// <summary>
	/// What fighters and items stand on: everything but fighters, items and ignored objects.
	/// </summary>
	static int SolidMask { get { return Physics2D.DefaultRaycastLayers & ~(1 << PlayerLayer) & ~(1 << ItemLayer); } }

	static partial void RegisterMatchScenes()
	{
		Engine.RegisterPrefab("fx_particles", () => Particles("Particles", null).gameObject);
		Engine.RegisterPrefab("fx_trail", () => Node("Trail", null, typeof(SpriteRenderer), typeof(CTrailFader)));
		Engine.RegisterPrefab("fx_bomb_clone", () => Node("BombClone", null, typeof(SpriteRenderer), typeof(CTrailBomb)));
		Engine.RegisterPrefab("pref_shield_bar", () => UI("ShieldBar", null, typeof(Slider), typeof(CPlayerShieldUI)));
		Engine.RegisterPrefab(CGameConstants.PLAYER_PREFAB, Player);
		Engine.RegisterPrefab("pref_item", () => Item<CThrownItem>("Item", null, Vector3.zero, false).gameObject);
		Engine.RegisterPrefab("pref_item_explosive", () => SpecialItem<CExplosiveItem>("ExplosiveItem")
			.Set("_damage", 30f).Set("_explosionParticles", Fx()).gameObject);
		Engine.RegisterPrefab("pref_item_sin", () => SpecialItem<CSinItem>("SinItem").gameObject);
		Engine.RegisterPrefab("pref_item_wrapping", () => SpecialItem<CWrappingItem>("WrappingItem").gameObject);
		Engine.RegisterPrefab("pref_tip_image", () => UI("TipImage", null, typeof(Image)));
		RegisterCanvasPrefabs();

		Engine.RegisterScene(ROOFTOP, () => BuildStage(ROOFTOP));
		Engine.RegisterScene(FOUNDRY, () => BuildStage(FOUNDRY));
		Engine.RegisterScene(GREENHOUSE, () => BuildStage(GREENHOUSE));
	}

	#region ART AND SOUND
	static GameObject Fx()
	{
		return Resources.Load<GameObject>("fx_particles");
	}

	static Sprite Art()
	{
		return new Sprite();
	}

	/// <summary>
	/// A blank clip in every sound field of the component that is still empty.
	/// </summary>
	static T Sounds<T>(T aComponent) where T : Component
	{
		for (Type t = aComponent.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
			{
				if (f.FieldType == typeof(AudioClip) && f.GetValue(aComponent) == null)
					f.SetValue(aComponent, new AudioClip { name = f.Name });
				else if (f.FieldType == typeof(AudioClip[]) && (f.GetValue(aComponent) == null || ((AudioClip[])f.GetValue(aComponent)).Length == 0))
					f.SetValue(aComponent, new[] { new AudioClip { name = f.Name } });
			}
		}
		return aComponent;
	}

	static ParticleSystem Particles(string aName, Transform aParent)
	{
		GameObject node = Node(aName, aParent, typeof(ParticleSystem), typeof(CParticleTinter));
		return node.GetComponent<ParticleSystem>();
	}

	static T Box<T>(T aCollider, Vector2 aSize, Vector2 aOffset, bool aTrigger) where T : Collider2D
	{
		BoxCollider2D box = aCollider as BoxCollider2D;
		box.size = aSize;
		box.offset = aOffset;
		aCollider.isTrigger = aTrigger;
		return aCollider;
	}

	/// <summary>
	/// A solid box (floor, wall, platform) centred at aPos.
	/// </summary>
	static GameObject Solid(string aName, Transform aParent, Vector2 aPos, Vector2 aSize, params Type[] aComponents)
	{
		GameObject node = Node(aName, aParent, aComponents);
		node.transform.position = aPos;
		Box(node.AddComponent<BoxCollider2D>(), aSize, Vector2.zero, false);
		return node;
	}
	#endregion

	#region FIGHTER AND ITEMS
	/// <summary>
	/// The fighter: a trigger box from the feet up (items test it as a trigger; the controller's rays
	/// skip triggers, so fighters pass through each other), the sprite with its outline, the shield
	/// and grab areas, the number marker and its effects. A full jump (jump held 19 frames or more) rises
	/// about 4.4 units at the stage gravity, over the ledges, the hill and the arcade portals' ledges.
	/// </summary>
	static GameObject Player()
	{
		GameObject player = Node("Player", null);
		player.tag = CGameConstants.TAG_PLAYER;
		player.layer = PlayerLayer;
		Box(player.AddComponent<BoxCollider2D>(), new Vector2(0.8f, 1.2f), new Vector2(0f, 0.6f), true);
		player.AddComponent<CCharacterController2D>().Set("_collisionMask", (LayerMask)SolidMask);

		GameObject sprite = Node("Sprite", player.transform, typeof(SpriteRenderer), typeof(Animator), typeof(CPaletteSwapper));
		Node("Outline", sprite.transform, typeof(SpriteRenderer), typeof(CReskinWithReference));
		Node("Shield", player.transform).AddComponent<CPlayerShield>().Set("_radius", 1f).Set("_offset", new Vector2(0f, 0.6f));
		GameObject grab = Node("GrabArea", player.transform);
		grab.layer = PlayerLayer;
		Box(grab.AddComponent<BoxCollider2D>(), new Vector2(1.8f, 1.4f), new Vector2(0f, 0.6f), true);
		CPlayerGrabArea grabArea = grab.AddComponent<CPlayerGrabArea>();

		GameObject indicator = Node("Indicator", player.transform);
		indicator.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		GameObject mesh = Node("Mesh", indicator.transform, typeof(MeshRenderer));
		CPlayerIndicator marker = indicator.AddComponent<CPlayerIndicator>()
			.Set("_mesh", mesh)
			.Set("_text", Node("Number", mesh.transform, typeof(TextMesh)).GetComponent<TextMesh>())
			.Set("_portrait", Node("Portrait", mesh.transform, typeof(SpriteRenderer)))
			.Set("_blinkLegth", 1f)
			.Set("_renderers", new Renderer[] { mesh.GetComponent<MeshRenderer>() });

		CPlayer cplayer = player.AddComponent<CPlayer>()
			.Set("_jumpSpeed", 13.5f)
			.Set("_movingPlatformsMask", (LayerMask)(1 << MovingPlatformLayer))
			.Set("_sprite", sprite.GetComponent<SpriteRenderer>())
			.Set("_grabArea", grabArea)
			.Set("_playerIndicator", marker)
			.Set("_itemPos", new Vector3(0.6f, 0.2f, 0f))
			.Set("_shieldBarPrefab", Resources.Load<GameObject>("pref_shield_bar"))
			.Set("_trailPrefab", Resources.Load<GameObject>("fx_trail"))
			.Set("_bombclonePrefab", Resources.Load<GameObject>("fx_bomb_clone"))
			.Set("_preSpawnRumble", new CVibration { intensity = 0.2f, decay = 0.5f })
			.Set("_spawnRumble", new CVibration { intensity = 0.5f, decay = 2f })
			.Set("_vibrationShoot", new CVibration { intensity = 0.6f, decay = 3f })
			.Set("_vibrationCharge", new CVibration { intensity = 0.3f, decay = 1f })
			.Set("_vibrationDie", new CVibration { intensity = 1f, decay = 2f, delay = 0.2f });
		foreach (string field in new[] { "_parMovement", "_parFeedback", "_throwParticles", "_throwParticlesSmall", "_damageParticles", "_parShield" })
			cplayer.Set(field, Particles(field, player.transform));
		foreach (string field in new[] { "_parJump", "_parGlassJump", "_parGrabPsychic", "_parChargePsychic", "_parTrailPsychic", "_parCrashPsychic",
			"_parGrabElectric", "_parChargeElectric", "_parTrailElectric", "_parCrashElectric", "_parGrabMagic", "_parChargeMagic",
			"_parTrailMagic", "_parCrashMagic", "_parNoticePrefab", "_parMeleeHit", "_preSpawnParticlesPrefab", "_parGraffitiHit" })
			cplayer.Set(field, Fx());
		Sounds(cplayer);
		return player;
	}

	/// <summary>
	/// A throwable item: a trigger box while it lies or is held (solid in flight), its controller
	/// standing on solid ground, and a spinning mesh.
	/// </summary>
	static T Item<T>(string aName, Transform aParent, Vector3 aPos, bool aUIMode) where T : CThrownItem
	{
		GameObject item = Node(aName, aParent);
		item.transform.position = aPos;
		item.tag = CGameConstants.TAG_ITEM;
		item.layer = ItemLayer;
		Box(item.AddComponent<BoxCollider2D>(), new Vector2(0.5f, 0.5f), new Vector2(0f, 0.25f), true);
		item.AddComponent<CCharacterController2D>().Set("_collisionMask", (LayerMask)SolidMask);
		GameObject mesh = Node("Mesh", item.transform, typeof(MeshRenderer));
		mesh.transform.localPosition = new Vector3(0f, 0.25f, 0f);
		T thrown = item.AddComponent<T>()
			.Set("_mesh", mesh.transform)
			.Set("_uiMode", aUIMode);
		thrown._hitMask = Physics2D.DefaultRaycastLayers;
		return Sounds(thrown);
	}

	/// <summary>
	/// The spawner's items bring their own trail and aura.
	/// </summary>
	static T SpecialItem<T>(string aName) where T : CSpecialItem
	{
		T item = Item<T>(aName, null, Vector3.zero, false);
		item.Set("_overrideTrailParticles", Particles("Trail", item.transform))
			.Set("_parAura", Particles("Aura", item.transform));
		if (item is CSinItem)
			item.Set("_flippable", item.transform.Find("Mesh")).transform.Find("Mesh").gameObject.AddComponent<Animator>();
		return item;
	}
	#endregion

	#region STAGES
	/// <summary>
	/// A versus stage: the manager with its spawn points and effects, the floor in two halves with a
	/// gap between them, side ledges, the camera, items and the stage's features. The rooftop has
	/// glass walls and the special item spawner, the foundry a pair of portals and a moving platform,
	/// the greenhouse a hill. A stage started on its own gets the game canvas too.
	/// </summary>
	static void BuildStage(int aStage)
	{
		Transform stage = Node("Stage", null).transform;
		Camera camera = StageCamera(stage);
		CSpawnPoint[] spawns = StageFloor(stage, FLOOR_TOP);
		Solid("LedgeLeft", stage, new Vector2(-5f, 0.25f), new Vector2(3f, 0.5f));
		Solid("LedgeRight", stage, new Vector2(5f, 0.25f), new Vector2(3f, 0.5f));
		Item<CThrownItem>("ItemLedge", stage, new Vector3(5f, 0.5f, 0f), false);

		if (aStage == ROOFTOP)
		{
			foreach (float x in new[] { -8f, 8f })
			{
				GameObject glass = Solid("Glass", stage, new Vector2(x, 2.5f), new Vector2(0.4f, 4f));
				glass.tag = CGameConstants.TAG_GLASS;
				CGlassWall wall = glass.AddComponent<CGlassWall>();
				wall._particles = Fx();
				wall._meshHealthy = Node("Healthy", glass.transform, typeof(MeshRenderer));
				wall._meshShattered = Node("Shattered", glass.transform, typeof(MeshRenderer));
				wall._meshBroken = Node("Broken", glass.transform, typeof(MeshRenderer));
				Sounds(wall);
			}
			Node("ItemSpawner", stage, typeof(CSpecialItemSpawner)).transform.position = new Vector3(-5f, 0.5f, 0f);
		}
		else if (aStage == FOUNDRY)
		{
			CObjectNode[] portals = new CObjectNode[2];
			for (int i = 0; i < portals.Length; i++)
			{
				GameObject portal = Node("Portal" + i, stage);
				portal.tag = CGameConstants.TAG_PORTAL;
				portal.transform.position = new Vector3(i == 0 ? -7.5f : 7.5f, -1.5f, 0f);
				Box(portal.AddComponent<BoxCollider2D>(), new Vector2(0.5f, 1.5f), Vector2.zero, true);
				portals[i] = portal.AddComponent<CObjectNode>();
				portal.AddComponent<CPortal>();
			}
			portals[0].Set("_next", portals[1]);
			portals[1].Set("_next", portals[0]);

			CObjectNode low = Node("PlatformLow", stage, typeof(CObjectNode)).GetComponent<CObjectNode>();
			low.transform.position = new Vector3(0f, -1f, 0f);
			CObjectNode high = Node("PlatformHigh", stage, typeof(CObjectNode)).GetComponent<CObjectNode>();
			high.transform.position = new Vector3(0f, 2f, 0f);
			low.Set("_next", high);
			GameObject platform = Solid("Platform", stage, low.transform.position, new Vector2(2.5f, 0.4f));
			platform.layer = MovingPlatformLayer;
			platform.AddComponent<COscilatingPlatform>().Set("_waitTime", 1f).Set("_velocity", 1.5f)._firstNode = low;
		}
		else
		{
			GameObject hill = Node("Hill", stage, typeof(CHill));
			Solid("HillTop", hill.transform, new Vector2(0f, -1f), new Vector2(3f, 0.5f), typeof(CHillPart));
		}

		GameObject crumbling = Node("SuddenDeath", stage, typeof(Animator));
		crumbling.AddComponent<CSuddenDeathAnimator>()._animator = crumbling.GetComponent<Animator>();
		crumbling.GetComponent<CSuddenDeathAnimator>()._timeToStart = 3f;
		crumbling.GetComponent<CSuddenDeathAnimator>()._particles.Add(Node("Dust", crumbling.transform, typeof(ParticleSystem)));

		StageManager<CGameManager>(stage, camera, spawns);
	}

	static Camera StageCamera(Transform aStage)
	{
		Camera camera = MainCamera(aStage);
		camera.gameObject.AddComponent<CCameraShake>();
		camera.gameObject.AddComponent<VignetteAndChromaticAberration>();
		camera.gameObject.AddComponent<CCamera>();
		// The trailer camera: F6 frees it (numpad 4 6 8 2 move it, + and - zoom), F5 hides the canvas.
		camera.gameObject.AddComponent<CCinematicMode>().Set("_moveSpeed", 5f)
			.Set("_moveLeft", new[] { KeyCode.Keypad4 }).Set("_moveRight", new[] { KeyCode.Keypad6 })
			.Set("_moveUp", new[] { KeyCode.Keypad8 }).Set("_moveDown", new[] { KeyCode.Keypad2 });
		return camera;
	}

	/// <summary>
	/// The floor in two halves with a gap between them, its top at aTop, the fighters' four spawn
	/// points on it and an item by each outer one.
	/// </summary>
	static CSpawnPoint[] StageFloor(Transform aStage, float aTop)
	{
		Solid("FloorLeft", aStage, new Vector2(-4.5f, aTop - 0.5f), new Vector2(7f, 1f));
		Solid("FloorRight", aStage, new Vector2(4.5f, aTop - 0.5f), new Vector2(7f, 1f));
		CSpawnPoint[] spawns = new CSpawnPoint[4];
		float[] spawnX = { -6f, 6f, -3f, 3f };
		for (int i = 0; i < spawns.Length; i++)
		{
			spawns[i] = Node("Spawn" + i, aStage, typeof(CSpawnPoint)).GetComponent<CSpawnPoint>();
			spawns[i].transform.position = new Vector3(spawnX[i], aTop, 0f);
		}
		Item<CThrownItem>("ItemLeft", aStage, new Vector3(-4.5f, aTop, 0f), false);
		Item<CThrownItem>("ItemRight", aStage, new Vector3(4.5f, aTop, 0f), false);
		return spawns;
	}

	/// <summary>
	/// The stage's manager; loaded over the players scene, the stage uses the canvas, pool and event
	/// system there, started on its own it brings them. The borders lie 3 units above and below the
	/// camera, so a full jump from the highest place a fighter stands (the foundry platform's top, the
	/// arcade's top ledge) comes down again.
	/// </summary>
	static T StageManager<T>(Transform aStage, Camera aCamera, CSpawnPoint[] aSpawns) where T : CGameManager
	{
		if (CGameCanvas.Inst == null)
		{
			ObjectsPool(aStage);
			AddEventSystem(aStage);
			GameCanvas(aStage, aCamera);
		}

		return aStage.gameObject.AddComponent<T>()
			.Set("_spawnPoints", aSpawns)
			.Set("_borderMargin", new Vector2(1f, 3f))
			.Set("_mainCamera", aCamera)
			.Set("_lights", new GameObject[0])
			.Set("_dieParticles", Fx())
			.Set("_dieParticlesSideAngle", 90f)
			.Set("_dieParticlesCornerAngle", 45f)
			.Set("_itemRespawnParticles", Fx())
			.Set("_graffitiRenderer", Node("Graffiti", aStage, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>());
	}
	#endregion

	#region GAME CANVAS
	static void RegisterCanvasPrefabs()
	{
		Engine.RegisterPrefab("pref_damage_text", () => UI("DamageText", null, typeof(Text), typeof(CDamageText)));
		Engine.RegisterPrefab("pref_rule_icon", () => UI("RuleIcon", null, typeof(Image)));
		Engine.RegisterPrefab("pref_kill_message", KillMessage);
		Engine.RegisterPrefab("pref_score_counter", () =>
		{
			GameObject counter = UI("ScoreCounter", null);
			Node("Screen", counter.transform, typeof(Animator));
			return Sounds(counter.AddComponent<CScoreCounter>().Set("_text", Label("Text", counter.transform))).gameObject;
		});
		Engine.RegisterPrefab("pref_score_portrait", () =>
		{
			GameObject portrait = UI("Portrait", null);
			portrait.AddComponent<CPortrait>()
				.Set("_portrait", UI("Image", portrait.transform, typeof(Image)).GetComponent<Image>())
				.Set("_frame", UI("Frame", portrait.transform, typeof(Image)).GetComponent<Image>());
			return portrait;
		});
		Engine.RegisterPrefab("pref_victory_card", () =>
		{
			GameObject card = UI("VictoryCard", null, typeof(Image));
			card.AddComponent<CVictoryCard>()
				.Set("_colorables", new MaskableGraphic[] { card.GetComponent<Image>() })
				.Set("_portrait", UI("Portrait", card.transform, typeof(Image)).GetComponent<Image>())
				.Set("_place", Label("Place", card.transform))
				.Set("_playerNumber", Label("Number", card.transform))
				.Set("_kills", Label("Kills", card.transform))
				.Set("_falls", Label("Falls", card.transform))
				.Set("_suicides", Label("Suicides", card.transform));
			return card;
		});
	}

	static GameObject KillMessage()
	{
		GameObject message = UI("KillMessage", null);
		message.AddComponent<CKillMessage>()
			.Set("_backgroundKill", UI("BackgroundKill", message.transform, typeof(Image)))
			.Set("_backgroundText", UI("BackgroundText", message.transform, typeof(Image)))
			.Set("_portraitLeft", UI("Killer", message.transform, typeof(Image)).GetComponent<Image>())
			.Set("_portraitRight", UI("Killed", message.transform, typeof(Image)).GetComponent<Image>())
			.Set("_killIcon", UI("Icon", message.transform, typeof(Image)).GetComponent<Image>())
			.Set("_text", Label("Text", message.transform));
		return message;
	}

	/// <summary>
	/// A text filled from the language tables ("[GO]" shows the GO entry).
	/// </summary>
	static Text GameText(string aName, Transform aParent, string aText)
	{
		Text text = Label(aName, aParent, aText);
		text.gameObject.AddComponent<CGameText>();
		return text;
	}

	static T Panel<T>(string aName, Transform aParent) where T : Component
	{
		return UI(aName, aParent).AddComponent<T>();
	}

	/// <summary>
	/// Stands in for the animation clips' events and transitions: when the animator has played
	/// state i through, it sends message i to the animated object and/or plays next state i.
	/// </summary>
	public class AnimationEvents : MonoBehaviour
	{
		public Animator animator;
		public GameObject receiver;
		public string[] states;
		public string[] messages;
		public string[] next;
		int _played = -1;

		void LateUpdate()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			for (int i = 0; i < states.Length; i++)
			{
				if (!info.IsName(states[i]))
					continue;
				if (info.normalizedTime < 1f)
					_played = -1;
				else if (_played != i)
				{
					_played = i;
					if (!string.IsNullOrEmpty(next[i]))
						animator.Play(next[i]);
					if (!string.IsNullOrEmpty(messages[i]))
						receiver.SendMessage(messages[i]);
				}
			}
		}
	}

	static void Events(Animator aAnimator, GameObject aReceiver, string[] aStates, string[] aMessages, string[] aNext)
	{
		AnimationEvents events = aAnimator.gameObject.AddComponent<AnimationEvents>();
		events.animator = aAnimator;
		events.receiver = aReceiver;
		events.states = aStates;
		events.messages = aMessages;
		events.next = aNext;
	}

	/// <summary>
	/// The match's canvas under a container (a second canvas removes its container): the HUD with
	/// damage texts and the kill feed, the round start, tips, help, timer, pause, score and sudden
	/// death panels, the replay, waves and victory panels and the arcade lives. The canvas camera is
	/// aCamera, or the first camera under aParent.
	/// </summary>
	public static CGameCanvas GameCanvas(Transform aParent, Camera aCamera = null)
	{
		Transform root = Node("GameCanvas", aParent).transform;
		GameObject canvasNode = UI("Canvas", root, typeof(Canvas));
		canvasNode.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
		canvasNode.GetComponent<Canvas>().worldCamera = aCamera ?? (aParent != null ? aParent.GetComponentInChildren<Camera>(true) : null);
		Transform canvas = canvasNode.transform;

		Transform hudTransform = UI("HudTransform", canvas).transform;
		CHudPanel hud = Panel<CHudPanel>("Hud", canvas)
			.Set("_damageTextPref", Resources.Load<GameObject>("pref_damage_text"))
			.Set("_killSprites", new[] { Art() })
			.Set("_suicideSprites", new[] { Art() })
			.Set("_extrRulePrefab", Resources.Load<GameObject>("pref_rule_icon"));
		hud.Set("_messageTransform", UI("Messages", hud.transform).transform)
			.Set("_messageStartPoint", UI("MessageStart", hud.transform).GetComponent<RectTransform>())
			.Set("_extraRulesContainer", UI("Rules", hud.transform).GetComponent<RectTransform>());
		hud.gameObject.AddComponent<CMessagePool>().Set("_killMessagePref", Resources.Load<GameObject>("pref_kill_message"));
		for (int i = 0; i < 4; i++)
			PlayerHud(hud.transform, i);

		CStartRoundCountdown startRound = Panel<CStartRoundCountdown>("StartRound", canvas);
		Text round = Label("TextRound", startRound.transform);
		GameObject go = UI("Go", startRound.transform);
		GameText("TextGo", go.transform, "[GO]");
		Sounds(startRound.Set("_startRoundImage", round.gameObject.AddComponent<CText>()).Set("_goImage", go.AddComponent<CGUIObject>()));
		// A hidden menu until a round starts: it reads the match data when it first wakes.
		startRound.gameObject.SetActive(false);

		CControlsPanel controls = Panel<CControlsPanel>("Controls", canvas);
		Animator controlsAnimator = controls.gameObject.AddComponent<Animator>();
		controls.Set("_animator", controlsAnimator).Set("_enterAnimation", "ENTER").Set("_leaveAnimation", "LEAVE")
			.Set("_tipText", Label("Tip", controls.transform))
			.Set("_imageLocation", UI("TipImage", controls.transform).transform);
		Label("LiveFrom", controls.transform, "[LIVE_FROM] [STAGE_NAME_FIELD]").gameObject.AddComponent<CLiveFromText>();
		Events(controlsAnimator, controls.gameObject, new[] { "ENTER", "LEAVE" }, new[] { "StartWaiting", "Finish" }, new string[2]);

		CHelpPanel help = Panel<CHelpPanel>("Help", canvas);
		UI("Image", help.transform, typeof(Image));

		GameObject timerContainer = UI("Timer", canvas);
		CTimer timer = UI("Time", timerContainer.transform, typeof(Text)).AddComponent<CTimer>().Set("_useHours", false);

		CPausePanel pause = Panel<CPausePanel>("Pause", canvas);
		GameText("Title", pause.transform, "[PAUSE]");
		pause.Set("_player", Label("Player", pause.transform))
			.Set("_defaultSelected", PauseButton(pause, "Continue", "[CONTINUE]", pause.Continue))
			.Set("_alwaysUseDefault", true);
		PauseButton(pause, "MainMenu", "[MAIN_MENU]", pause.BackToMainMenu).transform.localPosition = new Vector3(0f, -100f, 0f);

		CSuddenDeathPanel suddenDeath = Panel<CSuddenDeathPanel>("SuddenDeath", canvas);
		GameText("Text", suddenDeath.transform, "[SUDDEN_DEATH]");
		Animator banner = suddenDeath.gameObject.AddComponent<Animator>();
		suddenDeath.Set("_animator", banner);
		Events(banner, suddenDeath.gameObject, new[] { "IN" }, new string[1], new[] { "OUT" });

		CReplayPanel replay = Panel<CReplayPanel>("Replay", canvas);
		GameObject replayContainer = UI("Container", replay.transform);
		replay.Set("_replay", UI("Display", replayContainer.transform, typeof(RawImage)).AddComponent<CDisplayReplay>())
			.Set("_logo", UI("Logo", replay.transform, typeof(Image)).AddComponent<CGUIObject>())
			.Set("_replayContainer", replayContainer);

		CWavesPanel waves = Panel<CWavesPanel>("Waves", canvas);
		waves.Set("_waveText", Label("Wave", waves.transform))
			.Set("_animator", UI("Animation", waves.transform, typeof(Animator)).GetComponent<Animator>());

		GameObject[] lives = new GameObject[10];
		Transform livesPanel = UI("Lives", canvas).transform;
		for (int i = 0; i < lives.Length; i++)
			lives[i] = UI("Life" + i, livesPanel, typeof(Image));

		canvasNode.AddComponent<CGameCanvas>()
			.Set("_hud", hud)
			.Set("_scoreTransition", ScorePanel(canvas))
			.Set("_pause", pause)
			.Set("_startRound", startRound)
			.Set("_suddenDeath", suddenDeath)
			.Set("_helpPanel", help)
			.Set("_controlsPanel", controls)
			.Set("_victoryPanel", VictoryPanel(canvas))
			.Set("_timerContainer", timerContainer)
			.Set("_timer", timer)
			.Set("_hudTransform", hudTransform)
			.Set("_replayPanel", replay)
			.Set("_wavesPanel", waves)
			.Set("_livesPanel", lives);
		return canvasNode.GetComponent<CGameCanvas>();
	}

	/// <summary>
	/// A player's panel on the HUD: number, portrait, damage tint, the offline overlay while the
	/// fighter is down, and the shakes of its hits and deaths.
	/// </summary>
	static CPlayerHUD PlayerHud(Transform aHud, int aSlot)
	{
		GameObject panel = UI("PlayerHud" + aSlot, aHud);
		panel.transform.localPosition = new Vector3(-720f + 480f * aSlot, -480f, 0f);
		GameObject content = UI("Content", panel.transform, typeof(CShaker2D));
		return panel.AddComponent<CPlayerHUD>()
			.Set("_content", content)
			.Set("_playerNumber", Label("Number", content.transform).gameObject.AddComponent<CText>())
			.Set("_noiseLayer", UI("Noise", content.transform, typeof(Image)))
			.Set("_damagePanel", UI("Damage", content.transform, typeof(Image)).AddComponent<CImage>())
			.Set("_offlinePanel", GameText("Offline", content.transform, "[OFFLINE]").GetComponent<CGameText>())
			.Set("_colorables", new MaskableGraphic[] { UI("Frame", content.transform, typeof(Image)).GetComponent<Image>() })
			.Set("_portrait", UI("Portrait", content.transform, typeof(Image)).GetComponent<Image>())
			.Set("_hitShake", new CVibration { intensity = 10f, decay = 40f })
			.Set("_dieShake", new CVibration { intensity = 20f, decay = 40f });
	}

	static Button PauseButton(CPausePanel aPanel, string aName, string aText, UnityAction aAction)
	{
		Button button = UI(aName, aPanel.transform, typeof(Button)).GetComponent<Button>();
		GameText("Text", button.transform, aText);
		button.onClick.AddListener(aAction);
		return button;
	}

	static CMenu TextMenu(string aName, Transform aParent, string aText)
	{
		CMenu menu = Panel<CMenu>(aName, aParent);
		GameText("Text", menu.transform, aText);
		return menu;
	}

	/// <summary>
	/// The round's score screen: a column base per team, the draw text, the continue prompts and the
	/// graffiti graph with a line per player.
	/// </summary>
	static CScoreTransition ScorePanel(Transform aCanvas)
	{
		CScoreTransition score = Panel<CScoreTransition>("Score", aCanvas);
		GameObject columns = UI("Columns", score.transform);
		CScoreBase[] bases = new CScoreBase[4];
		for (int i = 0; i < bases.Length; i++)
		{
			bases[i] = Panel<CScoreBase>("Base" + i, columns.transform);
			bases[i].Set("_graphics", new MaskableGraphic[] { bases[i].gameObject.AddComponent<Image>() })
				.Set("_baseText", Label("Name", bases[i].transform))
				.Set("_portraitTransform", UI("Portraits", bases[i].transform).transform)
				.Set("_portraitPref", Resources.Load<GameObject>("pref_score_portrait"));
		}
		GameObject graph = UI("Graph", score.transform);
		VectorObject2D[] lines = new VectorObject2D[4];
		for (int i = 0; i < lines.Length; i++)
			lines[i] = UI("Line" + i, graph.transform, typeof(VectorObject2D)).GetComponent<VectorObject2D>();
		return Sounds(score.Set("_scoreCounterPrefabs", new[] { Resources.Load<GameObject>("pref_score_counter") })
			.Set("_bases", bases)
			.Set("_drawText", TextMenu("Draw", score.transform, "[DRAW]"))
			.Set("_endRoundMenu", TextMenu("EndRound", score.transform, "[CONTINUE]"))
			.Set("_endGameMenu", TextMenu("EndGame", score.transform, ""))
			.Set("_graphTransition", graph)
			.Set("_scoreTransition", columns)
			.Set("_graphLines", lines)
			.Set("_graphSize", new Vector2(800f, 400f)));
	}

	/// <summary>
	/// The results card wall and its menus; the podium it drives lives in the podium scene.
	/// </summary>
	static CVictoryPanel VictoryPanel(Transform aCanvas)
	{
		CVictoryPanel victory = Panel<CVictoryPanel>("Victory", aCanvas);
		Transform panel = victory.transform;
		GameObject menu = UI("Menu", panel);
		GameObject arcadeMenu = UI("ArcadeMenu", panel);
		Button restart = ResultsButton("Restart", menu.transform, "[REPLAY]", 0f, victory.Replay);
		ResultsButton("MainMenu", menu.transform, "[MAIN_MENU]", -100f, victory.GoToMainMenu);
		Button next = ResultsButton("Next", arcadeMenu.transform, "[NEXT]", 0f, victory.Next);
		Button arcadeRestart = ResultsButton("Restart", arcadeMenu.transform, "[REPLAY]", -100f, victory.Replay);
		ResultsButton("MainMenu", arcadeMenu.transform, "[MAIN_MENU]", -200f, victory.GoToMainMenu);
		GameObject unlockedCamera = Node("UnlockedCamera", panel);
		return Sounds(victory.Set("_text", Label("Text", panel).gameObject.AddComponent<CText>())
			.Set("_image", PodiumImage(panel))
			.Set("_victoryCardPrefab", Resources.Load<GameObject>("pref_victory_card"))
			.Set("_victoryCardsParent", UI("Cards", panel).transform)
			.Set("_monitor", ResultsMonitor(panel))
			.Set("_fallCurve", AnimationCurve.Linear(0, 0, 1, 1))
			.Set("_placeColors", new[] { Color.yellow, Color.gray, new Color(0.8f, 0.5f, 0.2f), Color.white })
			.Set("_info", UI("Info", panel))
			.Set("_matchData", UI("MatchData", panel))
			.Set("_menu", menu)
			.Set("_arcadeMenu", arcadeMenu)
			.Set("_arcadeNextButton", next.gameObject)
			.Set("_arcadeRestartButton", arcadeRestart)
			.Set("_normalDefaultSelected", restart)
			.Set("_arcadeDefaultSelected", next)
			.Set("_unlockedCamera", unlockedCamera)
			.Set("_unlockedPalettePanel", ResultsText("UnlockedPalette", panel, "[NEW_PALETTE]"))
			.Set("_unlockedAnimator", Node("Unlocked", unlockedCamera.transform, typeof(Animator)).GetComponent<Animator>())
			.Set("_unlockedPaletteSwapper", Node("Palette", unlockedCamera.transform, typeof(SpriteRenderer), typeof(CPaletteSwapper)).GetComponent<CPaletteSwapper>())
			.Set("_unlockOutlineReskiner", Node("Outline", unlockedCamera.transform, typeof(SpriteRenderer), typeof(CReskinWithReference)).GetComponent<CReskinWithReference>())
			.Set("_unlockedPaletteAnimator", Node("PaletteAnimation", unlockedCamera.transform, typeof(Animator)).GetComponent<Animator>())
			.Set("_unlockedCharacterPanel", ResultsText("UnlockedCharacter", panel, "[NEW_CHARACTER]"))
			.Set("_unlockedCharacterAnimator", Node("CharacterAnimation", unlockedCamera.transform, typeof(Animator)).GetComponent<Animator>())
			.Set("_toDisplayOnlyOnArcade", new GameObject[0]));
	}
	#endregion

	/// <summary>
	/// The scene's pool of preloaded objects (the first one lives; the lobbies flush it). Its list is
	/// empty here: the arcade's preloads come with the arcade stages.
	/// </summary>
	static void ObjectsPool(Transform aParent)
	{
		Node("ObjectsPool", aParent).AddComponent<CObjectsPool>().Set("_objectsList", ScriptableObject.CreateInstance<CObjectsList>());
	}

	#region READY AND TEAM ROOMS
	/// <summary>
	/// The ready room, a menu of the players menu (its parent is that menu's canvas): each fighter
	/// warms up on its own platform with an item at hand and readies by hitting the target to its
	/// right; then a countdown runs and the chosen stage loads. The lobby's world objects are
	/// children of the menu, so they show and hide with it.
	/// </summary>
	public static CPlayersReady ReadyRoom(Transform aCanvas)
	{
		CPlayersReady room = Panel<CPlayersReady>("ReadyRoom", aCanvas);
		Lobby lobby = new Lobby(room.transform);
		CReadyTarget[] targets = new CReadyTarget[4];
		CControlsSign[] signs = new CControlsSign[4];
		Collider2D[] platforms = new Collider2D[4];
		CSpawnPoint[] particleSpawns = new CSpawnPoint[4];
		GameObject[] flags = new GameObject[4];
		SpriteRenderer[] icons = new SpriteRenderer[4];
		SpriteRenderer[] banners = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 spawn = lobby.spawns[i].GetPos();
			targets[i] = ReadyTarget("Target" + i, room.transform, spawn + new Vector3(1.6f, 0.8f, 0f));
			signs[i] = ControlsSign(room.transform, spawn + new Vector3(0f, 3f, 0f));
			GameObject platform = Node("Platform" + i, room.transform);
			platform.transform.position = spawn;
			platforms[i] = Box(platform.AddComponent<BoxCollider2D>(), new Vector2(1.5f, 0.4f), Vector2.zero, true);
			particleSpawns[i] = Node("ParticleSpawn" + i, platform.transform, typeof(CSpawnPoint)).GetComponent<CSpawnPoint>();
			flags[i] = Node("Flag" + i, room.transform);
			flags[i].transform.position = new Vector3(-6f + 4f * i, 3.5f, 0f);
			icons[i] = Node("Icon", flags[i].transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			banners[i] = Node("Banner", flags[i].transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		}
		CAsignRandomFlags randomFlags = Node("Flags", room.transform).AddComponent<CAsignRandomFlags>()
			.Set("_flags", flags).Set("_icons", icons).Set("_banners", banners);
		room.gameObject.AddComponent<CButtonHoldMonitor>();
		room.Set("_playersParent", lobby.players)
			.Set("_spawnPoints", lobby.spawns)
			.Set("_playerPrefab", Resources.Load<GameObject>(CGameConstants.PLAYER_PREFAB))
			.Set("_readyParticlesPref", Fx())
			.Set("_particleSpawns", particleSpawns)
			.Set("_readyColliders", platforms)
			.Set("_countDown", UI("Countdown", room.transform, typeof(Animator)).GetComponent<Animator>())
			.Set("_controlsSigns", signs)
			.Set("_targets", targets)
			.Set("_flags", randomFlags)
			.Set("_teamFlags", new CFlagTeamPainter[0])
			.Set("_useRandomStage", false);
		return room;
	}

	/// <summary>
	/// The team room: the same lobby with two targets a fighter: the one above joins team 1 (an
	/// upward throw), the one to its right team 2.
	/// </summary>
	public static CTeamSelectPanel TeamRoom(Transform aCanvas)
	{
		CTeamSelectPanel room = Panel<CTeamSelectPanel>("TeamRoom", aCanvas);
		Lobby lobby = new Lobby(room.transform);
		CReadyTarget[] team1 = new CReadyTarget[4];
		CReadyTarget[] team2 = new CReadyTarget[4];
		CFlagTeamPainter[] flags = new CFlagTeamPainter[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 spawn = lobby.spawns[i].GetPos();
			team1[i] = ReadyTarget("Team1Target" + i, room.transform, spawn + new Vector3(0.4f, 3.5f, 0f));
			team1[i].transform.localScale = new Vector3(4f, 0.33f, 1f);
			team2[i] = ReadyTarget("Team2Target" + i, room.transform, spawn + new Vector3(1.6f, 0.8f, 0f));
			flags[i] = Node("Flag" + i, room.transform, typeof(SpriteRenderer), typeof(CFlagTeamPainter)).GetComponent<CFlagTeamPainter>();
		}
		room.gameObject.AddComponent<CButtonHoldMonitor>();
		room.Set("_playersParent", lobby.players)
			.Set("_spawnPoints", lobby.spawns)
			.Set("_playerPrefab", Resources.Load<GameObject>(CGameConstants.PLAYER_PREFAB))
			.Set("_team1Text", GameText("Team1", room.transform, "[TEAM_SHORT] 1"))
			.Set("_team2Text", GameText("Team2", room.transform, "[TEAM_SHORT] 2"))
			.Set("_countDown", UI("Countdown", room.transform, typeof(Animator)).GetComponent<Animator>())
			.Set("_targets1", team1)
			.Set("_targets2", team2)
			.Set("_teamFlags", flags)
			.Set("_useRandomStage", false);
		return room;
	}

	/// <summary>
	/// Floor, side walls, four spawn points four units apart with an item in front of each (the items
	/// stay in the room: they are in UI mode) and the parent of the spawned fighters.
	/// </summary>
	class Lobby
	{
		public CSpawnPoint[] spawns = new CSpawnPoint[4];
		public Transform players;

		public Lobby(Transform aRoom)
		{
			ObjectsPool(aRoom);
			Solid("Floor", aRoom, new Vector2(0f, FLOOR_TOP - 0.5f), new Vector2(18f, 1f));
			Solid("WallLeft", aRoom, new Vector2(-8.5f, 0f), new Vector2(1f, 10f));
			Solid("WallRight", aRoom, new Vector2(8.5f, 0f), new Vector2(1f, 10f));
			players = Node("Players", aRoom).transform;
			for (int i = 0; i < spawns.Length; i++)
			{
				spawns[i] = Node("Spawn" + i, aRoom, typeof(CSpawnPoint)).GetComponent<CSpawnPoint>();
				spawns[i].transform.position = new Vector3(-7f + 4f * i, FLOOR_TOP, 0f);
				Item<CThrownItem>("Item" + i, aRoom, new Vector3(-6.3f + 4f * i, FLOOR_TOP, 0f), true);
			}
		}
	}

	/// <summary>
	/// A solid target with its meter; a thrown item hitting it fills the meter by its speed.
	/// </summary>
	static CReadyTarget ReadyTarget(string aName, Transform aParent, Vector3 aPos)
	{
		GameObject target = Solid(aName, aParent, aPos, new Vector2(0.4f, 1.2f));
		GameObject meter = Node("Meter", target.transform, typeof(SpriteRenderer));
		return Sounds(target.AddComponent<CReadyTarget>()
			.Set("_meter", meter.transform)
			.Set("_readyObject", Node("Ready", target.transform, typeof(SpriteRenderer)))
			.Set("_animator", target.AddComponent<Animator>())
			.Set("_particles", Fx())
			.Set("_particlesPos", aPos)
			.Set("_colorables", new[] { meter.GetComponent<SpriteRenderer>() }));
	}

	/// <summary>
	/// The sign over a fighter with its jump, grab and shield prompts (two slots each).
	/// </summary>
	static CControlsSign ControlsSign(Transform aParent, Vector3 aPos)
	{
		GameObject sign = Node("ControlsSign", aParent);
		sign.transform.position = aPos;
		CControlsSign controls = sign.AddComponent<CControlsSign>();
		foreach (string action in new[] { "_jump", "_grab", "_shield" })
		{
			SpriteRenderer[] sprites = new SpriteRenderer[2];
			TextMesh[] names = new TextMesh[2];
			for (int i = 0; i < 2; i++)
			{
				sprites[i] = Node(action + i, sign.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				names[i] = Node("Key", sprites[i].transform, typeof(TextMesh)).GetComponent<TextMesh>();
			}
			controls.Set(action, sprites).Set(action + "KeyName", names);
		}
		return controls;
	}
	#endregion
}
