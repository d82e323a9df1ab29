using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The arcade: the enemy prefabs with their bullets, the enemies' respawn portal and the three
/// arcade stages. An arcade stage is the versus stage's camera and split floor, raised so that an
/// enemy standing on it is above the line where a falling enemy warps to the top (the camera's
/// bottom plus CGameData's spawnDistanceBottom), side ledges under two enemy portals, a top ledge
/// under a third one above the gap, and the waves of the stage as data of its CWavesManager.
/// </summary>
public static partial class Scenes
{
	public const int SEWERS = 8;
	public const int SUBWAY = 9;
	public const int TOWER = 10;

	const float ARCADE_FLOOR_TOP = -2.5f;
	const string ENEMY_BULLET = "pref_enemy_bullet";

	static int EnemyLayer { get { return LayerMask.NameToLayer("Enemy"); } }
	/// <summary>
	/// What enemies stand on and turn at; they pass through each other (a ray from an enemy's centre
	/// would stop on its own box).
	/// </summary>
	static int EnemySolidMask { get { return SolidMask & ~(1 << EnemyLayer); } }

	static partial void RegisterArcadeScenes()
	{
		Engine.RegisterPrefab(ENEMY_BULLET, () => Item<CThrownItem>("EnemyBullet", null, Vector3.zero, false).gameObject);
		Engine.RegisterPrefab("pref_enemy_respawn_portal", RespawnPortal);
		Engine.RegisterPrefab("pref_enemy_walker", () => Walker<CEnemyWalker>("Walker").gameObject);
		Engine.RegisterPrefab("pref_enemy_shielded", () => Walker<CEnemyShielded>("Shielded")
			.Set("_parMeleeHitWeak", Fx()).gameObject);
		Engine.RegisterPrefab("pref_enemy_turtoise", () => Shooter(Walker<CEnemyTurtoise>("Turtoise"))
			.Set("_bulletSpeed", 8f).Set("_range", 3f).Set("_aboveFactor", 0.5f).gameObject);
		Engine.RegisterPrefab("pref_enemy_walker_turret", () => Shooter(Walker<CEnemyWalkerTurret>("WalkerTurret"))
			.Set("_bulletSpeed", 6f).Set("_reloadTime", 2f).gameObject);
		Engine.RegisterPrefab("pref_enemy_turret", () => Shooter(Turn(Enemy<CEnemyTurret>("Turret"), "StartTurn"))
			.Set("_bulletSpeed", 6f).Set("_range", 4f).Set("_useGravity", false).Set("_minDistanceToFloor", 1.5f).Set("_upVel", 3f)
			.Set("_floorLayer", (LayerMask)EnemySolidMask).gameObject);
		Engine.RegisterPrefab("pref_enemy_bomber", () => Shooter(Enemy<CEnemyBomber>("Bomber"))
			.Set("_range", 2f).Set("_useGravity", false).Set("_dropBombTime", 0.2f).Set("_minDistanceToFloor", 1.5f).Set("_upVel", 3f)
			.Set("_floorLayer", (LayerMask)EnemySolidMask).gameObject);
		Engine.RegisterPrefab("pref_enemy_mole", Mole);

		Engine.RegisterScene(SEWERS, () => BuildArcadeStage(new[]
		{
			Wave(new[] { "walker", "shielded" }, 0, 1),
			Wave(new[] { "turtoise", "walker_turret", "mole" }, 0, 1, 2),
			Wave(new[] { "turret", "bomber" }, 0, 1)
		}));
		Engine.RegisterScene(SUBWAY, () => BuildArcadeStage(new[]
		{
			Wave(new[] { "walker", "walker_turret", "walker" }, 0, 1, 2),
			Wave(new[] { "turret", "bomber", "shielded" }, 0, 1, 2),
			Wave(new[] { "mole", "turtoise", "walker", "shielded" }, 0, 1)
		}));
		Engine.RegisterScene(TOWER, () => BuildArcadeStage(new[]
		{
			Wave(new[] { "turtoise", "turret", "walker" }, 0, 1, 2),
			Wave(new[] { "bomber", "mole", "shielded", "walker_turret" }, 0, 1),
			Wave(new[] { "walker_turret", "walker", "bomber", "turret", "shielded" }, 0, 1, 2)
		}));
	}

	/// <summary>
	/// One wave: the enemy prefabs by the end of their name, spat in turn from the spawn points given.
	/// </summary>
	static CWavesManager.Wave Wave(string[] aEnemies, params int[] aSpawns)
	{
		return new CWavesManager.Wave
		{
			enemies = System.Array.ConvertAll(aEnemies, e => Resources.Load<GameObject>("pref_enemy_" + e)),
			spawnPoints = aSpawns
		};
	}

	static void BuildArcadeStage(CWavesManager.Wave[] aWaves)
	{
		Transform stage = Node("Stage", null).transform;
		Camera camera = StageCamera(stage);
		CSpawnPoint[] spawns = StageFloor(stage, ARCADE_FLOOR_TOP);
		Solid("LedgeLeft", stage, new Vector2(-5.5f, 0.25f), new Vector2(3f, 0.5f));
		Solid("LedgeRight", stage, new Vector2(5.5f, 0.25f), new Vector2(3f, 0.5f));
		Solid("LedgeTop", stage, new Vector2(0f, 1.5f), new Vector2(4f, 0.5f));

		Vector3[] portals = { new Vector3(-5.5f, 3f, 0f), new Vector3(5.5f, 3f, 0f), new Vector3(0f, 3.5f, 0f) };
		CEnemySpawn[] enemySpawns = new CEnemySpawn[portals.Length];
		for (int i = 0; i < portals.Length; i++)
		{
			GameObject portal = Node("EnemySpawn" + i, stage, typeof(Animator));
			portal.transform.position = portals[i];
			enemySpawns[i] = Sounds(portal.AddComponent<CEnemySpawn>()
				.Set("_portalAnimator", portal.GetComponent<Animator>())
				.Set("_spawnSeparationTime", 1.5f));
		}
		Node("Waves", stage).AddComponent<CWavesManager>().Set("_spawns", enemySpawns).Set("_waves", aWaves);

		StageManager<CArcadeManager>(stage, camera, spawns).Set("_parLife", Fx());
	}

	#region ENEMIES
	/// <summary>
	/// An enemy: a trigger box from the feet up tagged Enemy (items and fighters meet it as a
	/// trigger), its controller standing on solid ground, the sprite with its animator.
	/// </summary>
	static T Enemy<T>(string aName) where T : CEnemy
	{
		GameObject enemy = Node(aName, null);
		enemy.tag = CTags.Enemy;
		enemy.layer = EnemyLayer;
		Box(enemy.AddComponent<BoxCollider2D>(), new Vector2(0.8f, 0.8f), new Vector2(0f, 0.4f), true);
		enemy.AddComponent<CCharacterController2D>().Set("_collisionMask", (LayerMask)EnemySolidMask);
		GameObject sprite = Node("Sprite", enemy.transform, typeof(SpriteRenderer), typeof(Animator));
		T component = enemy.AddComponent<T>()
			.Set("_sprite", sprite.GetComponent<SpriteRenderer>())
			.Set("_animator", sprite.GetComponent<Animator>())
			.Set("_parMeleeHit", Fx())
			.Set("_hitTime", 0.5f)
			.Set("_bulletSpawnPos", new Vector3(0.6f, 0.4f, 0f));
		return Sounds(component);
	}

	/// <summary>
	/// A walker that walks off ledges (it warps to the top when it falls through the gap) and turns
	/// at walls, at the screen's edges and when its turn animation ends.
	/// </summary>
	static T Walker<T>(string aName) where T : CEnemyWalker
	{
		return Turn(Enemy<T>(aName), null)
			.Set("_enemyWalkSpeed", 2f)
			.Set("_collidesWith", (LayerMask)EnemySolidMask)
			.Set("_turningDelay", 0.2f)
			.Set("_jumpSpeedY", 8f)
			.Set("_jumpSpeedX", 2f)
			.Set("_parJump", Fx());
	}

	/// <summary>
	/// The turn animation the Turn trigger plays; it ends with EndTurn (and may start with a message).
	/// </summary>
	static T Turn<T>(T aEnemy, string aStart) where T : CEnemy
	{
		Graph(aEnemy).Add("Turn", false, true, "Turn", aStart, null, "EndTurn", null);
		return aEnemy;
	}

	static T Shooter<T>(T aEnemy) where T : CEnemy
	{
		return aEnemy.Set("_bulletPref", Resources.Load<GameObject>(ENEMY_BULLET))
			.Set("_trailParticles", Fx())
			.Set("_crashParticles", Fx());
	}

	/// <summary>
	/// The mole hides while the Hide bool is on (it cannot be hit then) and pops up when it goes off;
	/// the pop ends its popping state.
	/// </summary>
	static GameObject Mole()
	{
		CEnemyMole mole = Shooter(Enemy<CEnemyMole>("Mole")).Set("_bulletSpeed", 6f).Set("_range", 3f).Set("_itemLayer", (LayerMask)(1 << ItemLayer));
		AnimatorGraph graph = Graph(mole);
		graph.Add("Hide", true, true, "Hide", "Hide", true, null, null);
		graph.Add("Hide", true, false, "Pop", "Hide", false, "ChangePopingState", false);
		return mole.gameObject;
	}

	static AnimatorGraph Graph(CEnemy aEnemy)
	{
		Animator animator = aEnemy.GetComponentInChildren<Animator>();
		AnimatorGraph graph = animator.GetComponent<AnimatorGraph>() ?? animator.gameObject.AddComponent<AnimatorGraph>();
		graph.animator = animator;
		graph.receiver = aEnemy.gameObject;
		return graph;
	}

	/// <summary>
	/// The portal an enemy leaves and comes back through when it warps; its start animation runs
	/// into the end state, where the portal switches itself off.
	/// </summary>
	static GameObject RespawnPortal()
	{
		GameObject portal = Node("EnemyRespawnPortal", null, typeof(Animator));
		Sounds(portal.AddComponent<CEnemyRespawnPortal>().Set("_startAnim", "Start").Set("_endAnim", "End"));
		AnimatorGraph graph = portal.AddComponent<AnimatorGraph>();
		graph.animator = portal.GetComponent<Animator>();
		graph.receiver = portal;
		graph.Add("Start", false, true, "Start", null, null, null, null, "End");
		return portal;
	}
	#endregion

	/// <summary>
	/// Stands in for an animator controller's transitions and the events of its clips: a trigger
	/// set, or a bool turned to a value, plays a state and sends its start message; once the state
	/// has played through, its end message goes out and the next state (the entry one unless given)
	/// plays. An animator enabled again starts from the entry state, as Unity's does.
	/// </summary>
	public class AnimatorGraph : MonoBehaviour
	{
		public Animator animator;
		public GameObject receiver;
		public string entry = "Idle";
		public List<string> parameters = new List<string>();
		public List<bool> isBool = new List<bool>();
		public List<bool> values = new List<bool>();
		public List<string> states = new List<string>();
		public List<string> startMessages = new List<string>();
		public List<string> endMessages = new List<string>();
		public List<string> nexts = new List<string>();
		/// <summary>
		/// The messages' arguments ("" for none, else "true"/"false").
		/// </summary>
		public List<string> startArgs = new List<string>();
		public List<string> endArgs = new List<string>();
		Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		bool _ended;

		public void Add(string aParameter, bool aIsBool, bool aValue, string aState, string aStart, object aStartArg, string aEnd, object aEndArg, string aNext = null)
		{
			parameters.Add(aParameter);
			isBool.Add(aIsBool);
			values.Add(aValue);
			states.Add(aState);
			startMessages.Add(aStart);
			startArgs.Add(aStartArg == null ? "" : aStartArg.ToString());
			endMessages.Add(aEnd);
			endArgs.Add(aEndArg == null ? "" : aEndArg.ToString());
			nexts.Add(aNext ?? entry);
		}

		void OnEnable()
		{
			animator.Play(entry);
			_bools.Clear();
			_ended = false;
		}

		void LateUpdate()
		{
			for (int i = 0; i < parameters.Count; i++)
			{
				bool fire;
				if (isBool[i])
				{
					bool last;
					bool now = animator.GetBool(parameters[i]);
					fire = now == values[i] && (!_bools.TryGetValue(parameters[i], out last) || last != now) && (_bools.ContainsKey(parameters[i]) || now);
				}
				else
				{
					fire = animator.IsTriggerSet(parameters[i]);
					if (fire)
						animator.ResetTrigger(parameters[i]);
				}
				if (fire)
				{
					animator.Play(states[i]);
					_ended = false;
					Send(startMessages[i], startArgs[i]);
				}
			}
			foreach (string p in parameters)
				_bools[p] = animator.GetBool(p);

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			int current = states.FindIndex(s => info.IsName(s));
			if (current >= 0 && info.normalizedTime >= 1f && !_ended)
			{
				_ended = true;
				animator.Play(nexts[current]);
				Send(endMessages[current], endArgs[current]);
			}
		}

		void Send(string aMessage, string aArg)
		{
			if (string.IsNullOrEmpty(aMessage))
				return;
			if (aArg == "")
				receiver.SendMessage(aMessage);
			else
				receiver.SendMessage(aMessage, bool.Parse(aArg));
		}
	}
}
