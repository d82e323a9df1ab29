using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a clean engine and an empty data folder of its own.
/// </summary>
public static class World
{
	public static string Boot(bool aLoadBootScene = true)
	{
		Engine.Reset();
		UnityEngine.Random.InitState(0);
		Engine.logToConsole = false;
		Engine.persistentDataPath = Path.Combine(Path.GetTempPath(), "arena-tests", Guid.NewGuid().ToString("N"));
		CSaveLoad.options = new COptions();
		NewRun();
		Scenes.RegisterAll();
		if (aLoadBootScene)
		{
			Engine.LoadSceneNow(Scenes.BOOT);
			Engine.Step();
		}
		return Engine.persistentDataPath;
	}

	/// <summary>
	/// Forgets what a run of the program keeps in memory: the saved data read once (read again from
	/// the data folder on first use), this run's unlocks and the session state.
	/// </summary>
	public static void NewRun()
	{
		foreach (Type type in new[] { typeof(CGameOptions), typeof(CProgress), typeof(CMatchDataCollection), typeof(CGameSaveData), typeof(CPlatformData) })
			type.GetField("_inst", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(CProgress).GetField("_tempUnlocked", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new bool[0]);
		typeof(CGlobalValues).GetField("_sceneRequested", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		CGlobalValues.GameStarted = false;
		CGlobalValues.ArcadeModeOn = false;
		CGlobalValues.showStage = -1;
		CGlobalValues.unlockLastStage = false;
		CGlobalValues.currentUnlock = null;
	}

	/// <summary>
	/// A match set up as the menus leave it, on the first versus stage: player 1 on the keyboard,
	/// the others on pads that press nothing; the mode by its place in the modes list (0 time
	/// attack, 1 deathmatch, 2 graffiti, 3 king of the hill).
	/// </summary>
	public static MatchData Match(int aMode, int aPlayers = 2, bool aTeams = false)
	{
		Boot();
		// The logos would load the main menu over the match: the menus have taken over from them.
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<CGameLogoScene>().gameObject);
		CPlayerAssign[] players = new CPlayerAssign[aPlayers];
		Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };
		for (int i = 0; i < aPlayers; i++)
			players[i] = new CPlayerAssign { character = CGlobalValues.GetCharacter(i), joystickNum = i == 0 ? -2 : i - 1, isKeyboard = i == 0, color = colors[i], team = aTeams ? i % 2 : i };
		CGlobalValues.Inst.SetPlayers(players);
		CMode mode = CGlobalValues.Modes[aMode];
		MatchData data = new MatchData
		{
			special = mode.special, team = aTeams ? MatchData.TeamType.TEAM : MatchData.TeamType.SINGLE, numberOfTeams = aTeams ? 2 : aPlayers,
			useLives = mode.useLives, lives = mode.defaultLives, useTime = mode.useTime, time = mode.defaultTime, wins = mode.defaultWins,
			suddenDeath = mode.suddenDeath, timeActivatedSuddenDeath = mode.timeActivatedSuddenDeath, timeToSuddenDeath = mode.timeToSuddenDeath,
			extraRules = new CExtraRules()
		};
		CGlobalValues.GetTeamColors(out data.teamColors);
		CGlobalValues.Inst.SetMatchData(data);
		CGlobalValues.Inst.SetStage(CGlobalValues.Stages[0]);
		return data;
	}

	/// <summary>
	/// The match manager's state.
	/// </summary>
	public static string MatchState { get { return Engine.Get(CGameManager.Inst, "_state").ToString(); } }

	/// <summary>
	/// Loads the set stage, dismisses the tips with accept and runs to the first PLAYING frame.
	/// </summary>
	public static void Play()
	{
		CGlobalValues.Inst.LoadStage();
		Assert.True(Engine.RunUntil(() => CGameManager.Inst != null && MatchState == "INTRO", 10));
		Engine.Run(70);
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => MatchState == "PLAYING", 400), MatchState);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// A general text in the language in use.
	/// </summary>
	public static string Say(string aKey)
	{
		return CGameStrings.Inst.GetGeneral(aKey);
	}

	/// <summary>
	/// Runs frames until the scene with that build index is active.
	/// </summary>
	public static void RunToScene(int aScene, int aMaxFrames = 1200)
	{
		Assert.True(Engine.RunUntil(() => Engine.activeScene == aScene, aMaxFrames), "scene " + aScene + " never loaded");
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Runs the start as a program with the given arguments and typed lines; returns what it printed.
	/// </summary>
	public static string RunHost(string aInput, string aDataPath, params string[] aArgs)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		foreach (string arg in aArgs)
			info.ArgumentList.Add(arg);
		info.Environment["GAME_DATA_DIR"] = aDataPath;
		using (Process host = Process.Start(info))
		{
			host.StandardInput.Write(aInput);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			Assert.True(host.WaitForExit(60000));
			return output;
		}
	}
}
