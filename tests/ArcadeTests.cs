using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The arcade: enemy waves on an arcade stage, the shared life pool, winning and losing,
/// and the medals and progress a clear leaves.
/// </summary>
public class ArcadeTests
{
	/// <summary>
	/// Two players on arcade stage aStage as the menus leave it: player 1 on the keyboard, player 2 on a
	/// pad that presses nothing.
	/// </summary>
	static void SetUp(int aStage)
	{
		World.Boot();
		Object.Destroy(Object.FindObjectOfType<CGameLogoScene>().gameObject);
		CProgress.Load();
		CGlobalValues.ArcadeModeOn = true;
		CGlobalValues.currentArcadeLevel = aStage;
		CGlobalValues.Inst.SetPlayers(new[]
		{
			new CPlayerAssign { character = CGlobalValues.GetCharacter(0), joystickNum = -2, isKeyboard = true, color = Color.red },
			new CPlayerAssign { character = CGlobalValues.GetCharacter(1), joystickNum = 0, color = Color.blue }
		});
		CGlobalValues.Inst.SetMatchData(new MatchData { extraRules = new CExtraRules() });
		CGlobalValues.Inst.SetStage(CGlobalValues.ArcadeStages[aStage]);
		CGlobalValues.Inst.LoadStage();
		Assert.True(Engine.RunUntil(() => GM != null && State == "INTRO", 10));
		Engine.Run(70);
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400), State);
	}

	static CArcadeManager GM { get { return CArcadeManager.Inst as CArcadeManager; } }

	static string State { get { return World.MatchState; } }

	static CEnemy[] Enemies { get { return Object.FindObjectsOfType<CEnemy>(); } }

	static int LivesShown()
	{
		return ((GameObject[])Engine.Get(CGameCanvas.Inst, "_livesPanel")).Count(l => l.activeSelf);
	}

	/// <summary>
	/// Knocks each enemy in play away from a player (behind a shielded one: a shield guards the
	/// front), as a knocked enemy flying into it would; hidden moles wait.
	/// </summary>
	static void KnockEnemies()
	{
		foreach (CEnemy e in Enemies)
		{
			if (Engine.Get(e, "_state").ToString() != "BEHAVING" || (bool)Engine.Get(e, "_isHiding"))
				continue;
			int dir = (int)Engine.Get(e, "_direction");
			CPlayer behind = Enumerable.Range(0, 2).Select(GM.GetPlayer).FirstOrDefault(p => (p.GetPosX() - e.GetPosX()) * dir < 0 || !(e is CEnemyShielded));
			if (behind != null)
				e.MeleeHit(behind);
		}
	}

	[Fact]
	public void TwoPlayersShareTheLivesAndWinWhenTheWavesOfEveryEnemyAreKnockedOut()
	{
		SetUp(0);
		Assert.Equal(8, GM.GetArcadeLives());
		Assert.Equal(8, LivesShown());
		Assert.Contains(World.Say("WAVE") + " 1", Engine.ScreenTexts());
		GM.GetPlayer(1).SetPos(new Vector3(0f, -30f, 0f));
		Assert.True(Engine.RunUntil(() => GM.GetPlayer(1).IsDead(), 5));
		Assert.True(Engine.RunUntil(() => !GM.GetPlayer(1).IsDead(), 300));
		Assert.Equal(7, GM.GetArcadeLives());
		Assert.Equal(7, LivesShown());

		var types = new System.Collections.Generic.HashSet<System.Type>();
		bool lastWave = false;
		Assert.True(Engine.RunUntil(() =>
		{
			foreach (CEnemy e in Enemies)
				types.Add(e.GetType());
			lastWave |= Engine.ScreenTexts().Contains(World.Say("LAST_WAVE"));
			KnockEnemies();
			return State == "END_GAME";
		}, 6000));
		Assert.Equal(7, types.Count);
		Assert.True(lastWave);
		Assert.True(GM.Win());
		NoErrors();
	}

	/// <summary>
	/// The fighters stand still: the first walker walks into one and knocks it about.
	/// </summary>
	[Fact]
	public void AWalkerWalksIntoAStandingFighterAndKnocksIt()
	{
		SetUp(0);
		Assert.True(Engine.RunUntil(() => (bool)Engine.Get(GM.GetPlayer(0), "_hitByEnemy") || (bool)Engine.Get(GM.GetPlayer(1), "_hitByEnemy"), 900));
		NoErrors();
	}

	/// <summary>
	/// The README's arcade run typed into the start: the keyboard player alone clears SEWERS by
	/// throwing at every wave's enemies (the mole from above, the turret and the bomber from their
	/// ledges), in time and without dying, so the next stage opens with both medals earned.
	/// </summary>
	[Fact]
	public void FromTheStartOnePlayerWinsTheSewersByThrowingAtEveryWaveAndEarnsBothMedals()
	{
		string output = World.RunHost(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "arcade-sewers.txt")), World.Boot());
		Assert.Contains("| NEXT", output);
		World.NewRun();
		CProgress.Load();
		Assert.Equal(1, CProgress.Inst.clearedArcadeStages);
		Assert.True(CProgress.Inst.clearedTimeTrials[0]);
		Assert.True(CProgress.Inst.clearedChallenges[0]);
	}

	static void NoErrors()
	{
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Knocks the players out as they come back until the pool is empty and both are down.
	/// </summary>
	[Fact]
	public void WhenEveryPlayerIsDownWithThePoolEmptyTheStageIsLost()
	{
		SetUp(0);
		int deaths = 0;
		Assert.True(Engine.RunUntil(() =>
		{
			// The podium then shows the players again.
			if (State == "END_GAME")
				return true;
			for (int i = 0; i < 2; i++)
			{
				if (!GM.GetPlayer(i).IsDead())
				{
					GM.GetPlayer(i).SetPos(new Vector3(0f, -30f, 0f));
					deaths++;
				}
			}
			return State == "END_GAME";
		}, 2000));
		Assert.Equal(10, deaths);
		Assert.Equal(0, LivesShown());
		Assert.False(GM.Win());
		Assert.False(((GameObject)Engine.Get(Object.FindObjectOfType<CVictoryPanel>(), "_arcadeNextButton")).activeSelf);
		NoErrors();
	}

	/// <summary>
	/// A wave is done only when all its enemies are gone. The last enemy and the last players fall
	/// together with no lives left: the win is checked first.
	/// </summary>
	[Fact]
	public void TheNextWaveWaitsForTheLastEnemyAndTheLastWaveBeatsTheLastFall()
	{
		SetUp(0);
		Engine.Set(GM, "_availableLives", 0);
		Assert.True(Engine.RunUntil(() => Enemies.Length == 2, 300));
		Enemies[0].Kill();
		Engine.Run((int)(CGlobalValues.IntersticialWaveTime * 60) + 60);
		Assert.Equal(0, Engine.Get(CWavesManager.Inst, "_wave"));
		for (int wave = 0; wave < 3; wave++)
		{
			Assert.True(Engine.RunUntil(() => Enemies.Length > 0 && Engine.Get(CWavesManager.Inst, "_state").ToString() == "FIGHTING", 600));
			if (wave == 2)
			{
				GM.GetPlayer(0).SetPos(new Vector3(0f, -30f, 0f));
				GM.GetPlayer(1).SetPos(new Vector3(0f, -30f, 0f));
			}
			foreach (CEnemy e in Enemies)
				e.Kill();
		}
		Assert.True(Engine.RunUntil(() => State == "END_GAME", 300));
		Assert.True(GM.Win());
		Assert.Equal(0, Engine.Get(GM, "_availableLives"));
		NoErrors();
	}

	/// <summary>
	/// Clears every wave as its enemies come (or knocks a player out first, and runs past the time
	/// limit before the last wave ends).
	/// </summary>
	static void Clear(bool aDeathAndSlow = false)
	{
		if (aDeathAndSlow)
		{
			GM.GetPlayer(0).SetPos(new Vector3(0f, -30f, 0f));
			Engine.Step();
		}
		Assert.True(Engine.RunUntil(() =>
		{
			if (aDeathAndSlow && (int)Engine.Get(CWavesManager.Inst, "_wave") == 2)
				Engine.Set(GM, "_roundTime", 1000f);
			foreach (CEnemy e in Enemies)
				e.Kill();
			return State == "END_GAME";
		}, 3000));
		Assert.True(GM.Win());
	}

	[Fact]
	public void AClearOpensTheNextStageWithTheTimeAndNoDeathMedalsAllSavedAndShownInStageSelect()
	{
		SetUp(1);
		Clear();
		NoErrors();
		Engine.errors.Clear();
		Assert.True(CGlobalValues.arcadeTime);
		Assert.True(CGlobalValues.arcadeChallenge);
		Assert.Equal(2, CGlobalValues.showStage);
		CProgress.Load();
		Assert.Equal(2, CProgress.Inst.clearedArcadeStages);
		Assert.True(CProgress.Inst.clearedTimeTrials[1] && CProgress.Inst.clearedChallenges[1]);

		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.STAGE_SELECT);
		World.RunToScene(Scenes.GAME);
		CStageSelect select = Resources.FindObjectsOfTypeAll<CStageSelect>()[0];
		Object.FindObjectOfType<CPlayersMenu>().ShowMenu(select);
		Engine.Run(30);
		CStagePanel[] panels = select.GetComponentsInChildren<CStagePanel>(true);
		Assert.False(((GameObject)Engine.Get(panels[2], "_lock")).activeSelf);
		Assert.Equal(new[] { 1f, 0f, 1f }, panels.Select(p => ((Material)Engine.Get(p, "_timeMat")).GetFloat("_EffectAmount")));
		Assert.Equal(new[] { 1f, 0f, 1f }, panels.Select(p => ((Material)Engine.Get(p, "_challengeMat")).GetFloat("_EffectAmount")));
		// Cleared in time but not without dying: the hint tells how to earn the last medal.
		CProgress.Inst.clearedChallenges[1] = false;
		select.Show();
		Assert.Equal(CGameStrings.Inst.GetStages("CHALLENGE_NO_DIE"), ((UnityEngine.UI.Text)Engine.Get(panels[1], "_challengeText")).text);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AClearWithADeathOverTheTimeLimitOpensTheNextStageWithoutMedals()
	{
		SetUp(0);
		Clear(true);
		Assert.False(CGlobalValues.arcadeTime || CGlobalValues.arcadeChallenge);
		Assert.Equal(1, CProgress.Inst.clearedArcadeStages);
		Assert.False(CProgress.Inst.clearedTimeTrials[0] || CProgress.Inst.clearedChallenges[0]);
		NoErrors();
	}

	/// <summary>
	/// A walker falling through the floor's gap comes back at the top through a respawn portal; a
	/// walking turret's bullets come from the pool and are used again; a mole hides from a player
	/// close by (and takes no hit then) and pops up when the player leaves.
	/// </summary>
	[Fact]
	public void EnemiesWarpFromTheBottomShootPooledBulletsAndMolesHide()
	{
		SetUp(0);
		Assert.True(Engine.RunUntil(() => Enemies.Length == 2, 300));
		CEnemy walker = Enemies.First(e => e is CEnemyWalker && !(e is CEnemyShielded));
		walker.SetPos(new Vector3(0f, -2.4f, 0f));
		Assert.True(Engine.RunUntil(() => Engine.Get(walker, "_state").ToString() == "WARPING", 60));
		Assert.Equal(4f, walker.GetPosY(), 2);
		Assert.Contains(Object.FindObjectsOfType<CEnemyRespawnPortal>(), p => p.transform.position.y < -2f);
		Assert.True(Engine.RunUntil(() => walker.gameObject.activeSelf && Engine.Get(walker, "_state").ToString() == "BEHAVING", 60));
		foreach (CEnemy e in Enemies)
			e.Kill();

		Assert.True(Engine.RunUntil(() => Enemies.Length == 3, 600));
		var pools = (System.Collections.IDictionary)Engine.Get(CWavesManager.Inst, "_bulletPools");
		Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<CThrownItem>().Count(i => i.IsOwnedByEnemy()) >= 1, 600));
		Engine.Run(600);
		System.Collections.IList bullets = pools.Values.Cast<System.Collections.IList>().Single();
		Assert.InRange(bullets.Count, 1, 3);

		CEnemyMole mole = Enemies.OfType<CEnemyMole>().Single();
		Assert.True(Engine.RunUntil(() => Engine.Get(mole, "_bState").ToString() == "IDLE", 300));
		CPlayer p1 = GM.GetPlayer(0);
		p1.SetPos(mole.GetPos() + new Vector3(1.2f, 0f, 0f));
		Assert.True(Engine.RunUntil(() => (bool)Engine.Get(mole, "_isHiding"), 120));
		mole.MeleeHit(p1);
		Assert.Equal("BEHAVING", Engine.Get(mole, "_state").ToString());
		p1.SetPos(new Vector3(-6f, -2.5f, 0f));
		Assert.True(Engine.RunUntil(() => !(bool)Engine.Get(mole, "_isHiding") && Engine.Get(mole, "_bState").ToString() != "POPING", 240));
		NoErrors();
	}

	static int Dir(CEnemy aEnemy)
	{
		return (int)Engine.Get(aEnemy, "_direction");
	}

	/// <summary>
	/// Kills the enemies as they come until one of type T is in play.
	/// </summary>
	static T Next<T>() where T : CEnemy
	{
		T found = null;
		Assert.True(Engine.RunUntil(() =>
		{
			foreach (CEnemy e in Enemies)
			{
				if (e.GetType() == typeof(T))
					found = (T)e;
				else
					e.Kill();
			}
			return found != null && Engine.Get(found, "_state").ToString() == "BEHAVING";
		}, 3000));
		return found;
	}

	/// <summary>
	/// Knocked into the left ledge's side, a walker turns there and not when it lands; a turtle
	/// lifted off the ground while aiming drops its charge; a turret that backed away into a
	/// ceiling backs away in full the next time it is too close to the floor.
	/// </summary>
	[Fact]
	public void KnockedEnemiesTurnAtWallsAndCutVolleysAndBackAwaysEndClean()
	{
		SetUp(0);
		CPlayer p1 = GM.GetPlayer(0);
		CEnemyWalker walker = Next<CEnemyWalker>();
		walker.SetPos(new Vector3(6f, -2.5f, 0f));
		Engine.Run(10);
		int dir = Dir(walker);
		p1.SetPos(new Vector3(7f, -2.5f, 0f));
		walker.MeleeHit(p1);
		Assert.True(Engine.RunUntil(() => Dir(walker) != dir, 60));
		Assert.Equal(0f, ((Vector3)Engine.Get(walker, "_bounceNormal")).y);
		Assert.True(Engine.RunUntil(() => Engine.Get(walker, "_state").ToString() == "BEHAVING", 60));
		Assert.Equal(-dir, Dir(walker));

		CEnemyTurtoise turtle = Next<CEnemyTurtoise>();
		turtle.SetPos(new Vector3(-5f, -2.5f, 0f));
		Assert.True(Engine.RunUntil(() => { p1.SetPos(turtle.GetPos() + Vector3.up * 1.5f); return (bool)Engine.Get(turtle, "_fireState"); }, 120));
		p1.SetPos(new Vector3(6f, -2.5f, 0f));
		turtle.SetPos(turtle.GetPos() + Vector3.up);
		Engine.Run(3);
		Assert.False(((Animator)Engine.Get(turtle, "_animator")).GetBool("Charge"));

		CEnemyTurret turret = Next<CEnemyTurret>();
		p1.SetPos(new Vector3(-6f, 0.5f, 0f));
		GM.GetPlayer(1).SetPos(new Vector3(-5.5f, 0.5f, 0f));
		GameObject ceiling = Scenes.Node("Ceiling", null, typeof(BoxCollider2D));
		ceiling.transform.position = new Vector3(-3f, -1.2f, 0f);
		ceiling.GetComponent<BoxCollider2D>().size = new Vector2(2f, 0.2f);
		turret.SetPos(new Vector3(-3f, -2.5f, 0f));
		Engine.Run(20);
		Assert.True((bool)Engine.Get(turret, "_collidesTop"));
		turret.SetPos(new Vector3(4f, -2.5f, 0f));
		Engine.Step();
		Assert.True(Engine.RunUntil(() => Engine.Get(turret, "_bState").ToString() == "IDLE", 60));
		Assert.True(turret.GetPosY() > -1.6f);
		NoErrors();
	}
}
