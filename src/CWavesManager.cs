using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the enemy waves of an arcade stage. A wave opens the portals it uses, spits its enemies one
/// after another from them and closes them; when its enemies are all gone the next wave follows
/// after the pause between waves. Enemies and enemy bullets are updated here, and bullets are
/// pooled per prefab.
/// </summary>
public class CWavesManager : MonoBehaviour
{
	/// <summary>
	/// The enemies of one wave in spawn order, each from the spawn point of the same place in
	/// spawnPoints (the list repeats when it is shorter).
	/// </summary>
	[System.Serializable]
	public class Wave
	{
		public GameObject[] enemies;
		public int[] spawnPoints;
	}

	private enum State
	{
		IDLE,
		SPAWNING,
		FIGHTING,
		INTERVAL,
		DONE
	}

	[SerializeField]
	private CEnemySpawn[] _spawns;
	[SerializeField]
	private Wave[] _waves;

	private static CWavesManager _inst;

	private CManager _enemies = new CManager();
	private CManager _bullets = new CManager { destroyWhenDead = false };
	private Dictionary<GameObject, List<CThrownItem>> _bulletPools = new Dictionary<GameObject, List<CThrownItem>>();

	private State _state = State.IDLE;
	private int _wave = -1;
	private int _spawned;
	private float _time;
	/// <summary>
	/// Per spawn point of the current wave: when its next enemy comes out, and how many are left.
	/// </summary>
	private float[] _nextSpawnTime;
	private int[] _pending;

	public static CWavesManager Inst { get { return _inst; } }

	private void Awake()
	{
		_inst = this;
	}

	/// <summary>
	/// Warping enemies take their portal from the scene's objects pool, which may be the players
	/// scene's one: the portal is added to whichever pool lives.
	/// </summary>
	private void Start()
	{
		CObjectsPool.PreloadObject(CGlobalValues.EnemyRespawnPortal, 2);
	}

	/// <summary>
	/// Starts the next wave, with its banner; past the last wave the waves are done.
	/// </summary>
	public void StartWave()
	{
		_wave++;
		if (_wave >= _waves.Length)
		{
			_state = State.DONE;
			return;
		}

		Wave lWave = _waves[_wave];
		CWavesPanel lPanel = CGameCanvas.Inst.GetWavesPanel();
		CGameCanvas.Inst.ShowMenu(lPanel);
		lPanel.SetDuration(CGlobalValues.IntersticialWaveTime);
		lPanel.FadeOn(_wave + 1, _wave == _waves.Length - 1);

		_nextSpawnTime = new float[_spawns.Length];
		_pending = new int[_spawns.Length];
		for (int i = 0; i < lWave.enemies.Length; i++)
			_pending[SpawnPointOf(lWave, i)]++;
		for (int i = 0; i < _spawns.Length; i++)
		{
			if (_pending[i] > 0)
			{
				_spawns[i].SetState(CEnemySpawn.State.STARTING);
				_nextSpawnTime[i] = _spawns[i].GetSpawnAnimTime();
			}
		}
		_spawned = 0;
		_time = 0;
		_state = State.SPAWNING;
	}

	public void APIUpdate()
	{
		_enemies.APIUpdate();
		_bullets.APIUpdate();
		_time += Time.deltaTime;

		switch (_state)
		{
			case State.SPAWNING:
				SpawnDue();
				break;
			case State.FIGHTING:
				if (_enemies.Length() == 0)
				{
					_time = 0;
					_state = _wave >= _waves.Length - 1 ? State.DONE : State.INTERVAL;
				}
				break;
			case State.INTERVAL:
				if (_time >= CGlobalValues.IntersticialWaveTime)
					StartWave();
				break;
		}
	}

	/// <summary>
	/// True once the last wave's enemies are all gone.
	/// </summary>
	public bool IsDone()
	{
		return _state == State.DONE;
	}

	/// <summary>
	/// A bullet of that prefab from the pool, made when none is free; the caller revives and throws it.
	/// </summary>
	public CThrownItem GetBullet(GameObject aPrefab)
	{
		List<CThrownItem> lPool;
		if (!_bulletPools.TryGetValue(aPrefab, out lPool))
		{
			lPool = new List<CThrownItem>();
			_bulletPools.Add(aPrefab, lPool);
		}

		for (int i = 0; i < lPool.Count; i++)
		{
			if (lPool[i] != null && !lPool[i].gameObject.activeSelf)
			{
				_bullets.Revive(lPool[i]);
				return lPool[i];
			}
		}

		CThrownItem lBullet = Instantiate(aPrefab).GetComponent<CThrownItem>();
		lBullet.APIInit();
		_bullets.AddObject(lBullet);
		lPool.Add(lBullet);
		return lBullet;
	}

	/// <summary>
	/// Destroys the enemies and pooled bullets left at the end of the stage.
	/// </summary>
	public void PurgePools()
	{
		_enemies.Flush();
		foreach (List<CThrownItem> lPool in _bulletPools.Values)
		{
			for (int i = 0; i < lPool.Count; i++)
			{
				if (lPool[i] != null)
					Destroy(lPool[i].gameObject);
			}
		}
		_bulletPools.Clear();
		_bullets = new CManager { destroyWhenDead = false };
	}

	private int SpawnPointOf(Wave aWave, int aEnemy)
	{
		return aWave.spawnPoints[aEnemy % aWave.spawnPoints.Length];
	}

	/// <summary>
	/// Spits the enemies whose time has come, in the wave's order; a portal closes after its last one.
	/// </summary>
	private void SpawnDue()
	{
		Wave lWave = _waves[_wave];
		while (_spawned < lWave.enemies.Length)
		{
			int lPoint = SpawnPointOf(lWave, _spawned);
			CEnemySpawn lSpawn = _spawns[lPoint];
			if (_time < _nextSpawnTime[lPoint])
				return;

			lSpawn.SetState(CEnemySpawn.State.SHOWING);
			CEnemy lEnemy = Instantiate(lWave.enemies[_spawned], lSpawn.GetPos(), lSpawn.GetRotation()).GetComponent<CEnemy>();
			lEnemy.APIInit();
			_enemies.AddObject(lEnemy);
			_spawned++;

			_pending[lPoint]--;
			_nextSpawnTime[lPoint] = _time + lSpawn.GetSpawnSeparationTime();
			if (_pending[lPoint] == 0)
				StartCoroutine(CGame.ExecuteAfterTime(lSpawn.GetTimeBeforeClose(), () => lSpawn.SetState(CEnemySpawn.State.OFF)));
		}
		_state = State.FIGHTING;
	}
}
