/*
 * Drives whole matches frame by frame through the Engine and World test helpers. Each test sets
 * the match data with World.Match, loads a stage with World.Play or LoadStage, then presses, holds
 * and releases keys and runs frames. It reads the game state through public getters and through
 * private fields fetched with Engine.Get. Room opens the menus' ready or team room, Throw and
 * GrabAndThrow act for a fighter once a stage runs, and KnockOut and ToScoreScreen end a round and
 * reach its scores. GM is null until a stage's game manager exists, and the ready-room test waits
 * on that. The last tests check smaller parts on a bare World.Boot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The match: the ready and team rooms, the rounds on a versus stage, fighting, the modes
/// and pause, each set up as the menus leave it and started through LoadStage.
/// </summary>
public class MatchTests
{
	/// <summary>
	/// Drops the fighter far below the stage: the next frame it is out of the borders.
	/// </summary>
	static void KnockOut(params int[] aPlayers)
	{
		// Every listed index is moved in the same frame, so KnockOut(0, 1) gives a double knockout
		// that the round scores as a draw; y = -30 lies far under FLOOR (-3.5).
		foreach (int i in aPlayers)
			GM.GetPlayer(i).SetPos(new Vector3(0f, -30f, 0f));
	}

	/// <summary>
	/// The round's kill replays play first; accept skips to the score screen, which waits for accept.
	/// </summary>
	static void ToScoreScreen(bool aWaitForAccept = true)
	{
		// Looked up only once: if the replay panel is not there yet, the condition stays false and
		// the wait fails after 200 frames.
		CReplayPanel replay = Object.FindObjectOfType<CReplayPanel>();
		Assert.True(Engine.RunUntil(() => replay != null && Engine.Get(replay, "_state").ToString() == "SHOW_REPLAY", 200));
		Engine.Press(KeyCode.Return);
		// With aWaitForAccept false the check short-circuits, and the caller runs its own frames
		// on the score screen instead.
		Assert.True(!aWaitForAccept || Engine.RunUntil(() => Engine.ScreenTexts().Contains(World.Say("CONTINUE")), 300));
	}

	/// <summary>
	/// The players scene as the menus leave it, showing the ready or team room (the stage select's
	/// link); player 2 is on a pad.
	/// </summary>
	static void Room(bool aTeams)
	{
		// With one pad name, player 2 plays on joystick 1, which is why Throw(1) presses
		// Joystick1Button2.
		Engine.SetJoystickNames("USB Gamepad");
		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME, 5);
		// Resources.FindObjectsOfTypeAll also returns inactive objects, which the hidden room
		// panels are; FindObjectOfType would miss them.
		CMenu room = aTeams ? (CMenu)Resources.FindObjectsOfTypeAll<CTeamSelectPanel>()[0] : Resources.FindObjectsOfTypeAll<CPlayersReady>()[0];
		Object.FindObjectOfType<CPlayersMenu>().ShowMenu(room);
		Engine.Run(20);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Grabs the item at hand and throws it at once (up while aUp is held); the keyboard player with
	/// Z, the pad player with its grab button.
	/// </summary>
	static void Throw(int aPlayer, KeyCode aUp = KeyCode.None)
	{
		// Index 0 is the keyboard player; any other index presses joystick 1's button, the one pad
		// Room names.
		KeyCode grab = aPlayer == 0 ? KeyCode.Z : KeyCode.Joystick1Button2;
		// The first press picks up the item; 10 frames later the fighter must be holding it, or
		// the second press would throw nothing.
		Engine.Press(grab);
		Engine.Run(10);
		Assert.True(CPlayersManager.Inst.GetPlayer(aPlayer).IsGrabbing());
		// The direction is held across the second press so the throw takes it, then let go.
		Engine.Hold(aUp);
		Engine.Press(grab);
		Engine.Run(3);
		Engine.Release(aUp);
	}


	/// <summary>
	/// Player 1 walks right to the item by its spot, jumps, lands, grabs the item and throws it
	/// charged to the right, at player 2's spot.
	/// </summary>
	static void GrabAndThrow()
	{
		CPlayer p1 = GM.GetPlayer(0);
		float x = p1.GetPosX();
		// Fifteen frames of D carry the fighter 1 to 1.5 units right, onto the item's spot; the
		// range is measured one frame after the release.
		Engine.Hold(KeyCode.D);
		Engine.Run(15);
		Engine.Release(KeyCode.D);
		Engine.Step();
		Assert.InRange(p1.GetPosX() - x, 1f, 1.5f);

		Engine.Hold(KeyCode.Space);
		// top starts at floor height, so the wait cannot pass on the first frame while the fighter
		// is still grounded: it must have risen above -3 (0.5 over FLOOR) and come back down.
		float top = p1.GetPosY();
		Engine.Run(20);
		Engine.Release(KeyCode.Space);
		Assert.True(Engine.RunUntil(() => { top = Mathf.Max(top, p1.GetPosY()); return top > -3f && p1.IsGrounded(); }, 120));
		// The landing must be back on the floor to two decimals, where the item is then grabbed.
		Assert.Equal(FLOOR, p1.GetPosY(), 2);

		Engine.Press(KeyCode.Z);
		Engine.Run(10);
		Assert.True(p1.IsGrabbing());
		// Z held for 30 frames after the grab charges the throw; releasing it throws, so two
		// frames later the hands are empty.
		Engine.Hold(KeyCode.Z);
		Engine.Run(30);
		Engine.Release(KeyCode.Z);
		Engine.Run(2);
		Assert.False(p1.IsGrabbing());
	}

	/// <summary>
	/// Null until a stage's game manager exists; the ready-room test asserts this before both
	/// players are ready.
	/// </summary>
	static CGameManager GM { get { return CGameManager.Inst; } }

	/// <summary>
	/// Fighter y when standing on the default stage's floor, used both to check landings and to
	/// place a fighter on the ground.
	/// </summary>
	const float FLOOR = -3.5f;

	static string State { get { return World.MatchState; } }


	[Fact]
	public void TheRoundStartsWithRoundOneAndGoThenPlays()
	{
		// LoadStage is used instead of World.Play so the intro is not skipped: the state sits in
		// INTRO until Return, then shows the round banner with %R set to 1, and one frame into
		// PLAYING shows GO.
		World.Match(1);
		CGlobalValues.Inst.LoadStage();
		Engine.Run(30);
		Assert.Equal("INTRO", State);
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "START_ROUND", 300));
		Assert.Contains(World.Say("ROUND").Replace("%R", "1"), Engine.ScreenTexts());
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 300));
		Engine.Step();
		Assert.Contains(World.Say("GO"), Engine.ScreenTexts());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AFighterWalksJumpsAndThrowsAnItemThatKnocksTheOtherOutAndItRespawns()
	{
		World.Match(1);
		World.Play();
		CPlayer p1 = GM.GetPlayer(0), p2 = GM.GetPlayer(1);
		Assert.True(p1.IsGrounded());
		GrabAndThrow();
		Assert.True(Engine.RunUntil(() => p2.GetDamage() > 0, 30));
		Assert.Same(p1, p2.GetAttacker());
		Assert.True(Engine.RunUntil(() => p2.IsDead(), 60));
		// Each death takes one life, so the first knockout leaves 2.
		Assert.Equal(2, p2.GetLives());
		Engine.Step();
		// One frame after the death there is exactly one kill message: the attacker's portrait on
		// the left, the victim's hit portrait on the right.
		CKillMessage feed = Object.FindObjectsOfType<CKillMessage>().Single();
		Assert.Same(p1.GetCharacter().portrait, ((UnityEngine.UI.Image)Engine.Get(feed, "_portraitLeft")).sprite);
		Assert.Same(p2.GetCharacter().hitPortrait, ((UnityEngine.UI.Image)Engine.Get(feed, "_portraitRight")).sprite);

		// Respawn time plus the pre-respawn delay, in seconds, times 60 frames: 10 frames short of
		// that the fighter is still down, and 12 frames later (2 past) it is back with its damage
		// reset.
		Engine.Run((int)((GM.GetRespawnTime() + CGlobalValues.PreRespawnTime) * 60) - 10);
		Assert.True(p2.IsDead());
		Engine.Run(12);
		Assert.False(p2.IsDead());
		Assert.Equal(0f, p2.GetDamage());
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// On the rooftop the left ledge's spawner holds the explosive (the random pick under this seed).
	/// Thrown from the floor it blows the other fighter out; spent, its time to live runs out where
	/// it hit, next to the respawned fighter, and it must not blow again.
	/// </summary>
	[Fact]
	public void AThrownExplosiveExplodesOnceAndItsSpentShellLeavesTheRespawnAlone()
	{
		World.Match(1);
		// Seeded before World.Play so the spawner's random pick is the same on every run.
		Random.InitState(3);
		World.Play();
		CPlayer p1 = GM.GetPlayer(0), p2 = GM.GetPlayer(1);
		// The spawner's private _token holds the spawned item, reached through two private-field
		// reads.
		CThrownItem bomb = (CThrownItem)Engine.Get(Engine.Get(Object.FindObjectOfType<CSpecialItemSpawner>(), "_token"), "item");
		Assert.IsType<CExplosiveItem>(bomb);
		// Placed by the left ledge's spawner, given 5 frames to settle, then grabs the bomb and is
		// moved down to the floor before throwing it.
		p1.SetPos(new Vector3(-4.1f, 0.5f, 0f));
		Engine.Run(5);
		Engine.Press(KeyCode.Z);
		Engine.Run(10);
		Assert.True(p1.IsGrabbing());
		p1.SetPos(new Vector3(-1.7f, FLOOR, 0f));
		Engine.Run(10);
		Engine.Press(KeyCode.Z);
		Assert.True(Engine.RunUntil(() => p2.IsDead(), 60));
		// The bomb is spent by the time its explosion has knocked player 2 out.
		Assert.True(bomb.IsDead());
		Assert.True(Engine.RunUntil(() => !p2.IsDead(), 400));
		// 300 more frames let the spent shell's time to live run out beside the respawned fighter;
		// damage still 0 and a single kill for player 1 show it did not blow again.
		Engine.Run(300);
		Assert.Equal(0f, p2.GetDamage());
		Assert.Equal(1, CMatchDataCollection.Inst.matchKills[0]);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The foundry's moving platform at its top, the highest place a fighter stands on a stage.
	/// </summary>
	static CPlayer OnFoundryPlatform()
	{
		World.Match(1);
		// Stage index 1 is the foundry.
		CGlobalValues.Inst.SetStage(CGlobalValues.Stages[1]);
		World.Play();
		Transform platform = GameObject.Find("Platform").transform;
		// Up to 600 frames for the platform to reach its top (y 2 or more); the fighter is then
		// set 0.2 above it and must be grounded 5 frames later.
		Assert.True(Engine.RunUntil(() => platform.position.y >= 2f, 600));
		CPlayer p1 = GM.GetPlayer(0);
		p1.SetPos(platform.position + new Vector3(0f, 0.2f, 0f));
		Engine.Run(5);
		Assert.True(p1.IsGrounded());
		return p1;
	}

	[Fact]
	public void AFullJumpFromTheFoundryPlatformsTopStaysUnderTheTopBorderAndLands()
	{
		CPlayer p1 = OnFoundryPlatform();
		Engine.Hold(KeyCode.Space);
		Engine.Run(30);
		Engine.Release(KeyCode.Space);
		// Thirty frames of jump from the platform's top lift the fighter past y 5; the wait ends
		// on either death or landing, and only landing passes.
		Assert.True(p1.GetPosY() > 5f);
		Assert.True(Engine.RunUntil(() => p1.IsDead() || p1.IsGrounded(), 120));
		Assert.False(p1.IsDead());
	}

	[Fact]
	public void AFighterRidesTheFoundryPlatformDownWithoutLeavingIt()
	{
		CPlayer p1 = OnFoundryPlatform();
		Transform platform = GameObject.Find("Platform").transform;
		// First wait for the platform to head down below 1.5, then follow it until the fighter
		// leaves it or the platform reaches -1; only the second passes.
		Assert.True(Engine.RunUntil(() => platform.position.y < 1.5f, 120));
		Assert.True(Engine.RunUntil(() => !p1.IsGrounded() || platform.position.y <= -1f, 300));
		Assert.True(p1.IsGrounded());
		// Still at the 0.2 offset above the platform's origin that the fighter was placed at.
		Assert.Equal(platform.position.y + 0.2f, p1.GetPosY(), 1);
	}

	[Fact]
	public void TheLastStandingWinsTheRoundThenTheMatchAndADrawBringsSuddenDeath()
	{
		MatchData data = World.Match(1);
		// One life each and two round wins for the match: one knockout ends a round, and a second
		// round win ends the match.
		data.lives = 1;
		data.wins = 2;
		World.Play();
		KnockOut(1);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.Equal(1, GM.GetScore(0));
		ToScoreScreen();
		Assert.Contains(World.Say("PLAYER_SHORT") + " 1", Engine.ScreenTexts());
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400));
		Assert.Equal(2, GM.GetRound());
		Assert.False(GM.GetPlayer(1).IsDead());

		// Both fighters are knocked out in the same frame, which is a draw: the scores stay 1 and
		// 0.
		KnockOut(0, 1);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.Equal(new[] { 1, 0 }, new[] { GM.GetScore(0), GM.GetScore(1) });
		ToScoreScreen();
		Assert.Contains(World.Say("DRAW"), Engine.ScreenTexts());
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400));
		Engine.Step();
		Assert.Contains(World.Say("SUDDEN_DEATH"), Engine.ScreenTexts());
		// In sudden death player 1 has one life and player 2 starts at damage 1.
		Assert.Equal(1, GM.GetPlayer(0).GetLives());
		Assert.Equal(1f, GM.GetPlayer(1).GetDamage());

		KnockOut(1);
		Assert.True(Engine.RunUntil(() => State == "END_GAME", 120));
		// The timer keeps the sudden-death countdown (from 5 s) once the round is over.
		Assert.Contains("00:04", Engine.ScreenTexts());
		// Player 1's second round win reaches data.wins, so the state becomes END_GAME rather than
		// END_ROUND, with places 1 and 2.
		Assert.Equal(2, GM.GetScore(0));
		Assert.Equal(1, GM.GetPlayerPlace(0));
		Assert.Equal(2, GM.GetPlayerPlace(1));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PlayersReadyUpByHittingTheirTargetsAndTheStageLoadsWithTheirColours()
	{
		World.Match(1);
		Room(false);
		// Player 1's throw readies only its own target; the stage waits (GM stays null) until
		// player 2 has thrown as well.
		Throw(0);
		Engine.Run(10);
		CReadyTarget[] targets = (CReadyTarget[])Engine.Get(Object.FindObjectOfType<CPlayersReady>(), "_targets");
		Assert.True(targets[0].IsReady());
		Assert.False(targets[1].IsReady());
		Assert.Null(GM);
		Throw(1);
		Assert.True(Engine.RunUntil(() => GM != null, 120));
		// The players scene, ready room and all, is hidden under the stage.
		Assert.Null(Object.FindObjectOfType<CReadyTarget>());
		// The stage's fighters take the room's colours, red and blue, under a single game canvas.
		Assert.Equal(Color.red, GM.GetPlayer(0).GetColor());
		Assert.Equal(Color.blue, GM.GetPlayer(1).GetColor());
		Assert.Single(Object.FindObjectsOfType<CGameCanvas>());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InTheTeamRoomEachPicksATeamByItsTargetAndPlaysInTheTeamColour()
	{
		MatchData data = World.Match(1, 2, true);
		Room(true);
		// Player 1 throws with W held, player 2 throws straight; player 2 ends on team 1, and each
		// fighter takes its team's colour from the match data.
		Throw(0, KeyCode.W);
		Throw(1);
		Assert.True(Engine.RunUntil(() => GM != null, 120));
		Assert.Equal(data.teamColors[0], GM.GetPlayer(0).GetColor());
		Assert.Equal(data.teamColors[1], GM.GetPlayer(1).GetColor());
		Assert.Equal(1, GM.GetPlayer(1).GetTeam());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void StartPausesForThatPlayerContinueResumesAndMainMenuLeavesUnlessNoPause()
	{
		MatchData data = World.Match(1);
		World.Play();
		// Escape is player 1's start: the pause panel names player 1 in red and time stops; Return
		// then picks Continue.
		Engine.Press(KeyCode.Escape);
		Engine.Run(2);
		Assert.Equal("PAUSE", State);
		Assert.True(CTimeKeeper.pause);
		UnityEngine.UI.Text player = (UnityEngine.UI.Text)Engine.Get(Object.FindObjectOfType<CPausePanel>(), "_player");
		Assert.Equal(World.Say("PLAYER_SHORT") + "1", player.text);
		Assert.Equal(Color.red, player.color);
		Engine.Press(KeyCode.Return);
		Engine.Run(2);
		Assert.Equal("PLAYING", State);
		Assert.False(CTimeKeeper.pause);

		// Pausing again, moving down to the main-menu entry and accepting leaves the match with
		// time unpaused.
		Engine.Press(KeyCode.Escape);
		Engine.Run(2);
		Engine.Press(KeyCode.DownArrow);
		Engine.Run(2);
		Engine.Press(KeyCode.Return);
		World.RunToScene(Scenes.MAIN_MENU, 10);
		Assert.False(CTimeKeeper.pause);

		// The same match data, now with NoPause set, is played again, and Escape is then ignored.
		data.extraRules.rules.Set(CExtraRules.Rules.NoPause, true);
		World.Play();
		Engine.Press(KeyCode.Escape);
		Engine.Run(2);
		Assert.Equal("PLAYING", State);
	}

	[Fact]
	public void ThePlatformOverlayPausesEvenUnderNoPause()
	{
		// Started before and stopped in finally, so no other test sees the platform running.
		Steamworks.SteamPlatform.Start();
		try
		{
			MatchData data = World.Match(1);
			data.extraRules.rules.Set(CExtraRules.Rules.NoPause, true);
			World.Play();
			// An overlay-activated callback with m_bActive 1 pauses the match even though NoPause
			// is set.
			Steamworks.SteamPlatform.Post(new Steamworks.GameOverlayActivated_t { m_bActive = 1 });
			Engine.Run(2);
			Assert.Equal("PAUSE", State);
			Assert.Empty(Engine.errors);
		}
		finally
		{
			Steamworks.SteamPlatform.Stop();
		}
	}

	[Fact]
	public void InGraffitiMovesAndHitsPaintTheGridAndTheMostPaintedTeamWinsWithAGraph()
	{
		World.Match(2, 3, true);
		World.Play();
		GrabAndThrow();
		Assert.True(Engine.RunUntil(() => GM.GetPlayer(1).GetDamage() > 0, 30));
		// The paint grid is read from a private field: the cells at x 6 and x -5.5 on the floor
		// line stay 0, unpainted.
		int[,] grid = (int[,])Engine.Get(GM, "_grid");
		Assert.Equal(0, grid[GM.GetGridX(6f), GM.GetGridY(-3f)]);
		Assert.Equal(0, grid[GM.GetGridX(-5.5f), GM.GetGridY(-3f)]);
		Assert.True(Engine.RunUntil(() => State == "END_GAME", 3700));
		Assert.Equal(1, GM.GetScore(0));
		// One row per sample, GraffitiSampleAmount rows in all; in the last row team 0's column is
		// above team 1's.
		int[,] progress = GM.GetGraffitiProgress();
		Assert.Equal(CGlobalValues.GraffitiSampleAmount, progress.GetLength(0));
		Assert.True(progress[progress.GetLength(0) - 1, 0] > progress[progress.GetLength(0) - 1, 1]);
		// The graph is read 60 frames into the score screen, without waiting for the continue
		// text.
		ToScoreScreen(false);
		Engine.Run(60);
		Vectrosity.VectorObject2D[] lines = (Vectrosity.VectorObject2D[])Engine.Get(Engine.Get(CGameCanvas.Inst, "_scoreTransition"), "_graphLines");
		// More than three points on the first line shows the graph was drawn from the samples.
		Assert.True(lines[0].vectorLine.points2.Count > 3);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AFighterJumpsOntoTheHillScoresStandingThereAndTheBestScoreWinsTheRound()
	{
		MatchData data = World.Match(3);
		// A round of time 1, shown as 01:00 in the timer test, on stage index 2.
		data.time = 1;
		CGlobalValues.Inst.SetStage(CGlobalValues.Stages[2]);
		World.Play();
		// Player 1 walks to the floor's edge, jumps and steers onto the hill, as typed keys would.
		Engine.Hold(KeyCode.RightArrow);
		Engine.Run(44);
		Engine.Release(KeyCode.RightArrow);
		Engine.Hold(KeyCode.Space);
		Engine.Run(40);
		Engine.Hold(KeyCode.RightArrow);
		Engine.Run(20);
		Engine.Release(KeyCode.RightArrow);
		Engine.Release(KeyCode.Space);
		Engine.Run(60);
		Assert.True(GM.GetPlayer(0).IsGrounded());
		// Round scores come from a private field: only player 1 has scored, between 0.5 and 1.5
		// after the last 60 frames on the hill, while player 2 never moved.
		float[] scores = (float[])Engine.Get(GM, "_roundScores");
		Assert.InRange(scores[0], 0.5f, 1.5f);
		Assert.Equal(0f, scores[1]);
		// Up to 3700 frames: a 60-second round is 3600 frames at 60 a second.
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 3700));
		Assert.Equal(1, GM.GetScore(0));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EachFighterInPlayHasAHudPanelTintedByItsDamageAndOfflineWhileDown()
	{
		World.Match(1);
		World.Play();
		// Passing true includes the inactive panels: four in all, with only the first two active
		// for the two fighters.
		CPlayerHUD[] huds = CGameCanvas.Inst.GetComponentsInChildren<CPlayerHUD>(true);
		Assert.Equal(new[] { true, true, false, false }, huds.Select(h => ((GameObject)Engine.Get(h, "_content")).activeSelf));
		UnityEngine.UI.Image tint = ((CImage)Engine.Get(huds[1], "_damagePanel")).GetComponent<UnityEngine.UI.Image>();
		// The tint is green at zero damage and changes the frame after any hit.
		Assert.Equal(Color.green, tint.color);
		GM.GetPlayer(1).Hit(new Vector3(5f, 0f, 0f), GM.GetPlayer(0));
		Engine.Step();
		Assert.NotEqual(Color.green, tint.color);

		// While the fighter is down its panel shows OFFLINE, and the text is gone the frame after
		// the respawn.
		KnockOut(1);
		Engine.Run(5);
		Assert.Contains(World.Say("OFFLINE"), Engine.ScreenTexts());
		Assert.True(Engine.RunUntil(() => !GM.GetPlayer(1).IsDead(), 400));
		Engine.Step();
		Assert.DoesNotContain(World.Say("OFFLINE"), Engine.ScreenTexts());
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Player 2 on an XInput pad: a hit rumbles it; knocked out, the death's rumble takes over and
	/// runs down to still motors; the respawn rumbles again.
	/// </summary>
	[Fact]
	public void AnXInputPadRumblesOnHitDeathAndRespawnAndStopsAfterAKnockOut()
	{
		World.Match(1);
		// The pad is marked connected before World.Play so the match sets it up; Reset in finally
		// clears it for the other tests.
		XInputDotNetPure.GamePad.SetState(XInputDotNetPure.PlayerIndex.One, new XInputDotNetPure.GamePadState { IsConnected = true });
		try
		{
			World.Play();
			// Reads the first motor of pad one each time it is called.
			System.Func<float> motor = () => XInputDotNetPure.GamePad.GetVibration(XInputDotNetPure.PlayerIndex.One)[0];
			GM.GetPlayer(1).Hit(new Vector3(-20f, 0f, 0f), GM.GetPlayer(0));
			Engine.Run(2);
			Assert.True(motor() > 0f);
			// The knockout comes after the hit: the death's rumble keeps the motor going, runs
			// down to 0 within 120 frames, and the respawn starts it again within 400.
			KnockOut(1);
			Engine.Run(2);
			Assert.True(motor() > 0f);
			Assert.True(Engine.RunUntil(() => motor() == 0f, 120));
			Assert.True(Engine.RunUntil(() => motor() > 0f, 400));
			Assert.Empty(Engine.errors);
		}
		finally
		{
			XInputDotNetPure.GamePad.Reset();
		}
	}

	[Fact]
	public void ByTimeTheTimerEndsTheRoundAndAFallCostsAPoint()
	{
		MatchData data = World.Match(0);
		data.time = 1;
		World.Play();
		// After 10 frames the one-minute timer shows 01:00; after 110 more (120 frames, 2 seconds)
		// it shows 00:58.
		Engine.Run(10);
		Assert.Contains("01:00", Engine.ScreenTexts());
		Engine.Run(110);
		Assert.Contains("00:58", Engine.ScreenTexts());
		// By time a knockout does not end the round: 30 frames later it is still PLAYING, and when
		// the timer runs out player 1 leads 1 to 0.
		KnockOut(1);
		Engine.Run(30);
		Assert.Equal("PLAYING", State);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 3700));
		Assert.Equal(new[] { 1, 0 }, new[] { GM.GetScore(0), GM.GetScore(1) });
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InTeamsTheRoundGoesToTheTeamLeftStandingAndHitsGrowWithDamage()
	{
		MatchData data = World.Match(1, 4, true);
		data.lives = 1;
		World.Play();
		Assert.Equal(2, GM.GetNumberOfTeams());
		CPlayer p1 = GM.GetPlayer(0), p2 = GM.GetPlayer(1);
		// Two hits of the same force, with invincibility cleared between them; the asserted 1.1
		// means the second knockback is 2.1 times the first, with damage at 0.1 after both.
		p2.Hit(new Vector3(10f, 0f, 0f), p1);
		float first = ((Vector3)Engine.Get(p2, "_knockbackForce")).x;
		p2.StopInvincible();
		p2.Hit(new Vector3(10f, 0f, 0f), p1);
		Assert.Equal(1.1f, (((Vector3)Engine.Get(p2, "_knockbackForce")).x - first) / first, 3);
		Assert.Equal(0.1f, p2.GetDamage(), 3);

		// Indices 1 and 3 go out in turn with one life each; the round goes on after the first and
		// ends after the second, so the fighters left, 0 and 2, form one team.
		KnockOut(1);
		Engine.Run(90);
		Assert.Equal("PLAYING", State);
		KnockOut(3);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.Equal(new[] { 1, 0 }, new[] { GM.GetScore(0), GM.GetScore(1) });
		ToScoreScreen();
		Assert.Contains(World.Say("TEAM_SHORT") + " 2", Engine.ScreenTexts());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ACameraShakeHoldsItsStrengthThroughItsDelay()
	{
		World.Match(1);
		World.Play();
		// Three frames into the shake's delay the curve already holds the preset's intensity
		// scaled by the screen-shake option.
		CCamera.Inst.Shake(CGlobalValues.PlayerDieShake);
		Engine.Run(3);
		GartaLio.CVibration curve = (GartaLio.CVibration)Engine.Get(CCamera.Inst.GetComponent<CCameraShake>(), "_curve");
		Assert.Equal(CGlobalValues.PlayerDieShake.intensity * CGameOptions.Inst.screenShakeIntensity, curve.intensity);
	}

	[Fact]
	public void ATimeScaleSetWhilePausedTakesEffectOnResume()
	{
		World.Boot();
		// While paused, Time.timeScale is 0 whatever value is set; unpausing applies the 0.5
		// stored meanwhile.
		CTimeKeeper.pause = true;
		CTimeKeeper.timeScale = 0.5f;
		Assert.Equal(0f, Time.timeScale);
		CTimeKeeper.pause = false;
		Assert.Equal(0.5f, Time.timeScale);
	}

	[Fact]
	public void AShakerTurnsAboutItsRestAndComesBackToItAfterBothShakes()
	{
		World.Boot(false);
		CShaker2D shaker = new GameObject().AddComponent<CShaker2D>();
		Transform t = shaker.transform;
		// The rest angle is 90; the two shakes must keep z within 90 ± 11 over 30 hand-driven
		// APIUpdate frames, and stopping the constant shake brings back the rest rotation and zero
		// position.
		t.rotation = Quaternion.Euler(0f, 0f, 90f);
		shaker.workOnPause = true;
		shaker.APIInit();
		shaker.StartConstantShake(5f);
		shaker.Shake(10f, 50f);
		for (int i = 0; i < 30; i++)
		{
			Engine.Step();
			shaker.APIUpdate();
			Assert.InRange(t.eulerAngles.z, 79f, 101f);
		}
		shaker.StopConstantShake();
		Assert.Equal(Vector3.zero, t.position);
		Assert.Equal(90f, t.eulerAngles.z, 3);
	}

	[Fact]
	public void ManagersAndPoolsInitialisedAgainKeepOnlyWhatIsLiveAndFree()
	{
		World.Boot(false);
		CManager manager = new CManager { destroyWhenDead = false };
		CGameObject gone = new GameObject().AddComponent<CGameObject>(), kept = new GameObject().AddComponent<CGameObject>();
		manager.AddObjects(new[] { gone, kept });
		// Object.Destroy takes effect at the end of the frame, so the Step has to come before
		// APIInit for re-init to drop the destroyed entry and leave 1.
		Object.Destroy(gone.gameObject);
		Engine.Step();
		manager.APIInit();
		Assert.Equal(1, manager.Length());

		CObjectPool pool = new CObjectPool();
		// A pool of 2 copies of kept's object; the second APIInit, under the handed-out object's
		// parent and with false, leaves that object inactive.
		pool.SetInitialData(kept.gameObject, 2);
		pool.APIInit(new GameObject().transform);
		CGameObject handed = pool.GetObject();
		pool.APIInit(handed.transform.parent, false);
		Assert.False(handed.gameObject.activeSelf);
	}

	[Fact]
	public void TheAnimatorHelperMovesToItsTargetAndUnscaledParticlesPlayAtNormalTime()
	{
		World.Boot(false);
		CAnimator mover = new GameObject().AddComponent<CAnimator>();
		// After 20 frames of MoveTo to x 2 over 0.5, the object is within 0.1 of the target and
		// the Animator's Speed is back to 0.
		mover.MoveTo(new Vector3(2f, 0f, 0f), 0.5f);
		Engine.Run(20);
		Assert.True(Vector3.Distance(new Vector3(2f, 0f, 0f), mover.transform.position) < 0.1f);
		Assert.Equal(0f, mover.GetComponent<Animator>().GetFloat("Speed"));

		ParticleSystem particles = new GameObject().AddComponent<ParticleSystem>();
		particles.gameObject.AddComponent<CUnscaledTimeParticles>().Play();
		Assert.True(particles.isPlaying);
	}

	/// <summary>
	/// A block on the moving-platform layer with no platform behind it is plain ground.
	/// </summary>
	[Fact]
	public void AFighterLandsOnAStillBlockOfTheMovingPlatformLayer()
	{
		World.Match(1);
		World.Play();
		GameObject block = Scenes.Node("Block", null, typeof(BoxCollider2D));
		block.layer = LayerMask.NameToLayer("MovingPlatform");
		block.transform.position = new Vector3(0f, -1f, 0f);
		// A 2 by 0.5 box centred at y -1 has its top at -0.75, the y the fighter dropped from 0
		// comes to rest at.
		block.GetComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
		CPlayer p1 = GM.GetPlayer(0);
		p1.SetPos(Vector3.zero);
		Engine.Run(30);
		Assert.True(p1.IsGrounded());
		Assert.Equal(-0.75f, p1.GetPosY(), 2);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Under this seed the rooftop's spawner holds the sine item: thrown, its velocity (which its
	/// hit and its mesh follow) points along the wave it flies.
	/// </summary>
	[Fact]
	public void AThrownSineItemsVelocityPointsAlongItsPath()
	{
		World.Match(1);
		// Seed 1 makes the spawner hold the sine item.
		Random.InitState(1);
		World.Play();
		CThrownItem sine = (CThrownItem)Engine.Get(Engine.Get(Object.FindObjectOfType<CSpecialItemSpawner>(), "_token"), "item");
		Assert.IsType<CSinItem>(sine);
		GM.GetPlayer(0).SetPos(new Vector3(-4.1f, 0.5f, 0f));
		Engine.Run(5);
		Engine.Press(KeyCode.Z);
		Engine.Run(10);
		Engine.Press(KeyCode.Z);
		// Within 10 frames of the second Z the item is flying; over the next Step its displacement
		// and its velocity must agree within 5 degrees.
		Assert.True(Engine.RunUntil(() => sine.IsFlying(), 10));
		Vector3 from = sine.GetPos();
		Engine.Step();
		Assert.InRange(Vector3.Angle(sine.GetVel(), sine.GetPos() - from), 0f, 5f);
	}
}
