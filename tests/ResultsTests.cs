using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Results, replays and unlocks: the victory cards and the podium, the kill replays
/// between rounds and the unlocks the results reveal, each from a match set up as the menus leave
/// it and started through LoadStage.
/// </summary>
public class ResultsTests
{
	/// <summary>
	/// A match of one life a player, won at aWins.
	/// </summary>
	static MatchData SetUp(int aPlayers, int aWins, int aMode = 1)
	{
		MatchData data = World.Match(aMode, aPlayers);
		data.lives = 1;
		data.wins = aWins;
		return data;
	}

	static CGameManager GM { get { return CGameManager.Inst; } }

	static string State { get { return World.MatchState; } }

	/// <summary>
	/// Drops each fighter far below the stage, credited to aBy (null: a fall; itself: a suicide).
	/// </summary>
	static void KnockOut(CPlayer aBy, params int[] aPlayers)
	{
		foreach (int i in aPlayers)
		{
			GM.GetPlayer(i).Set("_attacker", aBy);
			GM.GetPlayer(i).SetPos(new Vector3(0f, -30f, 0f));
		}
	}

	/// <summary>
	/// Ends the round: the replay panel plays, accept skips it, and accept on the score screen
	/// starts the next round (or, after the last, the results).
	/// </summary>
	static void EndRound()
	{
		Assert.True(Engine.RunUntil(() => State == "END_ROUND" || State == "END_GAME", 120));
		CReplayPanel replay = Object.FindObjectOfType<CReplayPanel>();
		Assert.True(Engine.RunUntil(() => replay != null && Engine.Get(replay, "_state").ToString() == "SHOW_REPLAY", 200));
		Engine.Press(KeyCode.Return);
		if (State == "END_GAME")
			return;
		Assert.True(Engine.RunUntil(() => Engine.ScreenTexts().Contains(World.Say("CONTINUE")), 300));
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400));
	}

	static CVictoryPanel Victory { get { return (CVictoryPanel)Engine.Get(CGameCanvas.Inst, "_victoryPanel"); } }

	/// <summary>
	/// Runs until the results wait for a choice (the cards have dropped and the podium has panned).
	/// </summary>
	static void ToResults()
	{
		Assert.True(Engine.RunUntil(() => Victory.IsVisible() && Engine.Get(Victory, "_state").ToString() == "WAITING", 900));
		Engine.Run(2);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AfterAThreePlayerMatchTheCardsAndPodiumShowThePlacesAndReplayMainMenuAndNextLeave()
	{
		MatchData data = SetUp(3, 2);
		World.Play();
		CPlayer p1 = GM.GetPlayer(0), p2 = GM.GetPlayer(1);
		KnockOut(p2, 0);
		KnockOut(null, 2);
		EndRound();
		KnockOut(p2, 1);
		KnockOut(p1, 2);
		EndRound();
		KnockOut(null, 1, 2);
		EndRound();
		ToResults();

		CVictoryCard[] cards = ((Transform)Engine.Get(Victory, "_victoryCardsParent")).GetComponentsInChildren<CVictoryCard>();
		string[] Card(CVictoryCard c) => new[] { "_place", "_kills", "_falls", "_suicides" }.Select(f => ((Text)Engine.Get(c, f)).text).ToArray();
		Assert.Equal(new[] { "#1", "1", "0", "0" }, Card(cards[0]));
		Assert.Equal(new[] { "#2", "1", "1", "1" }, Card(cards[1]));
		Assert.Equal(new[] { "#3", "0", "2", "0" }, Card(cards[2]));
		Assert.Equal(Color.yellow, ((Text)Engine.Get(cards[0], "_place")).color);

		CPlaces places = (CPlaces)Engine.Get(CPodium.Inst, "_freeForAllPodium");
		for (int i = 0; i < 3; i++)
			Assert.Equal(places.GetPlacePositions(i)[0].GetPos().x, GM.GetPlayer(i).GetPosX(), 3);
		Assert.NotNull(Object.FindObjectOfType<CShowReplay>().GetComponent<RawImage>().texture);
		Assert.Same(((RawImage)Engine.Get(Victory, "_image")).texture, ((CGameObject)Engine.Get(CPodium.Inst, "_camera")).GetComponent<Camera>().targetTexture);

		// Replay: the same stage again with the same players and rules.
		CGameManager old = GM;
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => GM != null && GM != old && State == "INTRO", 20));
		Assert.Same(CGlobalValues.Stages[0], CGlobalValues.GetLoadedStageInfo());
		Assert.Equal(3, GM.GetPlayersLength());
		Assert.Same(data, CGlobalValues.Inst.GetMatchData());
		Assert.False(CPodium.Inst.gameObject.activeSelf);

		// One-round matches: Main menu; then Next as arcade has it (its manager and stages come with
		// the arcade): stage select in arcade, on the stage after the one cleared.
		data.wins = 1;
		Engine.Run(70);
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400));
		KnockOut(null, 1, 2);
		EndRound();
		ToResults();
		Engine.Press(KeyCode.DownArrow);
		Engine.Run(2);
		Engine.Press(KeyCode.Return);
		World.RunToScene(Scenes.MAIN_MENU, 10);

		CGlobalValues.ArcadeModeOn = true;
		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME, 10);
		World.Play();
		KnockOut(null, 1, 2);
		EndRound();
		ToResults();
		CGlobalValues.Inst.GetMatchData().special = MatchData.Special.Arcade;
		CGlobalValues.showStage = 1;
		Engine.Call(Victory, "Next");
		Engine.Run(60);
		CStageSelect select = Object.FindObjectOfType<CStageSelect>();
		Assert.True(GM == null && select.IsVisible());
		Assert.Equal(1, Engine.Get(select, "_selection"));
		Assert.Equal(CGlobalValues.ArcadeStagesOrder.Length, ((CStagePanel[])Engine.Get(select, "_stages")).Length);
		Assert.Empty(Engine.errors);
	}

	static CGUIObject ActiveMenu { get { return CGameCanvas.Inst.GetActiveMenu(); } }

	[Fact]
	public void AKillIsReplayedAtTheRoundsEndThenTheScoreScreenAndAcceptSkipsTheNextReplay()
	{
		SetUp(2, 2);
		World.Play();
		CPlayer p1 = GM.GetPlayer(0);
		KnockOut(p1, 1);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.False(GM.IsReplaysEmpty());
		CReplayPanel panel = Object.FindObjectOfType<CReplayPanel>();
		Assert.Same(panel, ActiveMenu);
		Assert.True(Engine.RunUntil(() => Engine.Get(panel, "_state").ToString() == "SHOW_REPLAY", 200));
		CDisplayReplay display = (CDisplayReplay)Engine.Get(panel, "_replay");
		Replay replay = (Replay)Engine.Get(display, "_replay");
		Assert.Equal(0, replay.owner);
		// Two loops of every frame, the ones near the kill the longest, then the score screen.
		System.Collections.Generic.List<Texture> shown = new System.Collections.Generic.List<Texture>();
		RawImage image = display.GetComponent<RawImage>();
		Assert.True(Engine.RunUntil(() => { if (shown.Count == 0 || shown[shown.Count - 1] != image.texture) shown.Add(image.texture); return ActiveMenu is CScoreTransition; }, 3000));
		Assert.InRange(shown.Count, 2 * replay.sequence.Length - 2, 2 * replay.sequence.Length + 2);
		Assert.True(Engine.RunUntil(() => Engine.ScreenTexts().Contains(World.Say("CONTINUE")), 300));
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400));
		Assert.True(GM.IsReplaysEmpty());

		KnockOut(p1, 1);
		Assert.True(Engine.RunUntil(() => Engine.Get(panel, "_state").ToString() == "SHOW_REPLAY" && panel.IsVisible(), 300));
		Engine.Press(KeyCode.Return);
		Engine.Run(2);
		Assert.IsType<CScoreTransition>(ActiveMenu);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void WithReplaysOffOrNoneRecordedTheScoreScreenComesAtOnce()
	{
		SetUp(2, 2);
		CGlobalValues.Inst.Set("_replaysActivated", false);
		World.Play();
		KnockOut(GM.GetPlayer(0), 1);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.IsType<CScoreTransition>(ActiveMenu);

		// A time-attack round that runs out with nobody knocked out.
		MatchData data = SetUp(2, 2, 0);
		data.time = 1;
		World.Play();
		GM.Set("_roundTime", 59.5f);
		Assert.True(Engine.RunUntil(() => State == "END_ROUND", 120));
		Assert.True(GM.IsReplaysEmpty());
		Assert.IsType<CScoreTransition>(ActiveMenu);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// data/CUnlockables: palette 0 of character 2 after an hour of play; unlockFirst begins with
	/// palette 0 of character 0 (cleared arcade); a random unlock every fifth match.
	/// </summary>
	[Fact]
	public void AMatchThatMeetsAnUnlockRevealsItOnTheResultsAndItIsSavedAndSelectable()
	{
		SetUp(2, 1);
		CMatchDataCollection.Inst.playTime = 3599f;
		CMatchDataCollection.Inst.numberOfMatches = 4;
		CUnlockables.Item[] items = CGlobalValues.Unlockables.unlockables;
		World.Play();
		KnockOut(null, 1);
		EndRound();
		Assert.True(Engine.RunUntil(() => Engine.ScreenTexts().Contains(World.Say("NEW_PALETTE")), 900));
		Assert.Equal(new[] { items[2], items[0] }, CGlobalValues.currentUnlock);
		CPaletteSwapper swapper = (CPaletteSwapper)Engine.Get(Victory, "_unlockedPaletteSwapper");
		Engine.Run(2);
		Assert.Same(CGlobalValues.Characters[2].palettes[0], Engine.Get(swapper, "_palette"));
		Assert.True(Engine.RunUntil(() => Engine.Get(swapper, "_palette") == CGlobalValues.Characters[0].palettes[0], 300));
		ToResults();

		CProgress.Load();
		Assert.True(CProgress.Inst.IsUnlocked(2) && CProgress.Inst.IsUnlocked(0) && !CProgress.Inst.IsUnlocked(1));
		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME, 10);
		Engine.Run(5);
		Assert.Equal(new[] { 1, 0, 1, 0 }, Enumerable.Range(0, 4).Select(c => CCharacterSelect.Inst.GetPaletteLength(c)));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// data/CUnlockables: ECHO (character 4) is locked until the arcade is cleared.
	/// </summary>
	[Fact]
	public void AMatchAfterClearingTheArcadeRevealsTheLockedCharacterWhichThenJoinsTheCharacterSelect()
	{
		SetUp(2, 1);
		Assert.False(CGlobalValues.Unlockables.IsUnlocked(CUnlockables.Type.Character, 4));
		CProgress.Inst.arcadeCleared = true;
		World.Play();
		KnockOut(null, 1);
		EndRound();
		Assert.True(Engine.RunUntil(() => Engine.ScreenTexts().Contains(World.Say("NEW_CHARACTER")), 900));
		Engine.Run(5);
		Engine.Press(KeyCode.Return);
		ToResults();

		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME, 10);
		Engine.Run(5);
		Assert.Contains(4, (System.Collections.Generic.List<int>)Engine.Get(CCharacterSelect.Inst, "_characterList"));
	}

	[Fact]
	public void ConditionsUnlockWhenMetAndEveryFifthMatchUnlocksFirstTheUnlockFirstItemsThenRandomOnesUntilNoneIsLeft()
	{
		World.Boot();
		CGameManager gm = new GameObject("Manager").AddComponent<CGameManager>();
		CUnlockables.Item[] items = CGlobalValues.Unlockables.unlockables;
		CUnlockables.Item[] Unlock(int aMatches)
		{
			CMatchDataCollection.Inst.numberOfMatches = aMatches;
			Engine.Call(gm, "UnlockItems");
			return CGlobalValues.currentUnlock;
		}
		Assert.Empty(Unlock(1));
		Assert.Equal(new[] { items[0] }, Unlock(5));
		CMatchDataCollection.Inst.playTime = 3600f;
		Assert.Equal(new[] { items[2] }, Unlock(6));
		Assert.Equal(new[] { items[1], items[3] }, Unlock(10));
		CUnlockables.Item random = Unlock(15).Single();
		Assert.Equal(CUnlockables.Condition.Random, random.condition);
		Assert.Equal(CUnlockables.Condition.Random, Unlock(20).Single().condition);
		Assert.NotSame(random, CGlobalValues.currentUnlock[0]);
		Assert.Empty(Unlock(25));
		for (int i = 0; i < CProgress.Inst.clearedTimeTrials.Length; i++)
			CProgress.Inst.clearedTimeTrials[i] = true;
		Assert.Equal(new[] { items[4] }, Unlock(26));
	}

	[Fact]
	public void TheReplaysSlowMotionBellFallsAfterItsPeak()
	{
		Assert.True(CMath.EasingQuartBell(4f, 0.5f, 0.55f) > CMath.EasingQuartBell(4f, 0.5f, 0.95f));
	}
}
