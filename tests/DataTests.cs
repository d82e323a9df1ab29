/*
 * Tests the saved game data: options, rule sets, match statistics, progress and achievements, each
 * written under the data folder and read back by the Load calls. Most tests boot into a fresh
 * folder, change and save data, then Reload to show the values survive a restart. Platform tests
 * call SteamPlatform.Start and stop it in finally, so the next test sees no running platform.
 */
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Achievement enum values as int indexes for the integer-based achievement calls.
	/// </summary>
	const int BAD_LUCK = (int)CGameConstants.Achievement.BAD_LUCK;
	const int PING_PONG = (int)CGameConstants.Achievement.PING_PONG;

	/// <summary>
	/// Boots into the data folder (a new one when null) and runs the first frame; the saved data
	/// is read from its files again.
	/// </summary>
	static string Boot(string aDataPath = null)
	{
		// A given path overrides the new one, so a second boot reads the files the first one
		// wrote.
		string path = World.Boot(false);
		Engine.persistentDataPath = aDataPath ?? path;
		Engine.LoadSceneNow(Scenes.BOOT);
		// Reload runs before the first Step, so the boot scene's first frame starts from what is
		// on disk.
		Reload();
		Engine.Step();
		return Engine.persistentDataPath;
	}

	static void Reload()
	{
		// Tests call this after Save to stand for a restart. CProgress is not reloaded here.
		CGameOptions.Load();
		CGameSaveData.Load();
		CMatchDataCollection.Load();
	}

	[Fact]
	public void MatchEventsAreCountedSavedAndReadBackAfterARestart()
	{
		Boot();
		CMatchDataCollection.StartMatch(2);
		CMatchDataCollection.RegisterJump();
		CMatchDataCollection.RegisterJump();
		CMatchDataCollection.RegisterKill(0);
		CMatchDataCollection.RegisterFall(1);
		CMatchDataCollection.RegisterSuicide(1);
		// Character 2 wins a 90-second match. Later asserts read the second array back as
		// lastPlayers and the third as matchSuicides.
		CMatchDataCollection.RegisterMatch(2, false, 90, new[] { 2, 1 }, new[] { 3, 2 }, new[] { 0, 1 });
		CMatchDataCollection.Save();

		Reload();
		CMatchDataCollection data = CMatchDataCollection.Inst;
		Assert.Equal(1, CMatchDataCollection.GetMatches(2));
		Assert.Equal(1, CMatchDataCollection.GetTotalMatches());
		Assert.Equal(1, data.charWins[2]);
		Assert.Equal(1, System.Linq.Enumerable.Sum(data.charWins));
		Assert.Equal(new[] { 2, 1, 1, 1, 90f }, new float[] { data.totalJumps, data.totalKills, data.totalFalls, data.totalSuicides, data.playTime });
		Assert.Equal(new[] { 0, 1 }, data.matchSuicides);
		Assert.Equal(new[] { 3, 2 }, data.lastPlayers);

		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.STATS);
		World.RunToScene(Scenes.STATS, 3);
		Assert.Contains("Total kills: 1", Engine.ScreenTexts());
		Assert.Contains(CGameStrings.Inst.GetCharacters(CGlobalValues.Characters[2].name) + ": 1", Engine.ScreenTexts());
	}

	[Fact]
	public void AnAchievementUnlockedByAFeatIsKeptAndMergedWithThePlatform()
	{
		string path = Boot();
		// The achievement must stay locked before each of the BAD_LUCK_GLASS_AMOUNT broken glasses
		// and be unlocked only after the last one.
		for (int i = 0; i < CGameConstants.BAD_LUCK_GLASS_AMOUNT; i++)
		{
			Assert.False(CPlatformData.GetAchievement(BAD_LUCK).unlocked);
			CMatchDataCollection.RegisterBrokenGlass();
		}
		Assert.True(CPlatformData.GetAchievement(BAD_LUCK).unlocked);

		SteamPlatform.Start();
		try
		{
			// PING_PONG exists only on the platform. After the second boot, the locally earned
			// BAD_LUCK must reach the platform and PING_PONG must be in the local data.
			SteamPlatform.achievements["PING_PONG"] = true;
			Boot(path);
			Engine.Step();
			Assert.True(SteamPlatform.achievements["BAD_LUCK"]);
			CPlatformData.Load();
			Assert.True(CPlatformData.GetAchievement(BAD_LUCK).unlocked);
			Assert.True(CPlatformData.GetAchievement(PING_PONG).unlocked);
			// An achievement unlocked on neither side stays locked, so the merge does not unlock
			// everything.
			Assert.False(CPlatformData.GetAchievement(CAchievements.Achievement.That_key).unlocked);
			Assert.Empty(Engine.errors);
		}
		finally
		{
			SteamPlatform.Stop();
		}
	}

	[Fact]
	public void ThatKeyUnlocksOnAPadButtonBoundToNothingAndNotOnGrab()
	{
		World.Match(1);
		Engine.SetJoystickNames("USB Gamepad");
		World.Play();
		Engine.Run(10);
		Engine.Press(KeyCode.Joystick1Button2);
		Engine.Run(2);
		Assert.False(CPlatformData.GetAchievement(CAchievements.Achievement.That_key).unlocked);
		// L3 is bound to no action.
		Engine.Press(KeyCode.Joystick1Button10);
		Engine.Run(2);
		Assert.True(CPlatformData.GetAchievement(CAchievements.Achievement.That_key).unlocked);
	}

	[Fact]
	public void TheIntegrationAnswersOfflineUntilThePlatformRunsAndStagePicksReachAnalytics()
	{
		Boot();
		// Before the platform runs, the save goes nowhere, the load leaves file null, and each
		// query returns its offline value.
		COptions file = null;
		CIntegration.SaveFile(new COptions(), "cloud");
		CIntegration.LoadFile(ref file, "cloud");
		Assert.Null(file);
		Assert.False(CIntegration.Online);
		Assert.Equal("", CIntegration.GetUserName() + CIntegration.GetUserID());
		Assert.Equal(-1, CIntegration.GetFriendCount());
		Assert.Equal(CIntegration.UserState.Offline, CIntegration.GetUserState());
		Assert.Equal(CIntegration.Lang.NONE, CIntegration.GetLanguage());
		// Offline, neither callback may run, because each would throw and fail the test.
		CIntegration.SetOnOverlay(aOn => throw new InvalidOperationException());
		CIntegration.GetNumberOfPlayers((aOk, aNum) => throw new InvalidOperationException());

		SteamPlatform.Start("Ana", "german");
		try
		{
			// Booting again after Start lets the integration pick up the platform's user name and
			// language.
			Boot();
			bool overlay = false;
			CIntegration.SetOnOverlay(aOn => overlay = aOn);
			SteamPlatform.Post(new GameOverlayActivated_t { m_bActive = 1 });
			// Unlocked locally as TRICKY_TRICKY, it is expected on the platform under the key
			// PEEK_A_BOO.
			CAchievements.Inst.UnlockAchievement(CAchievements.Achievements.TRICKY_TRICKY);
			CIntegration.SaveFile(new COptions { fxVolume = 0.5f }, "cloud");
			CIntegration.LoadFile(ref file, "cloud");
			Engine.Step();
			Assert.True(overlay);
			Assert.True(SteamPlatform.achievements["PEEK_A_BOO"]);
			Assert.Equal(0.5f, file.fxVolume);
			Assert.Equal("Ana", CIntegration.GetUserName());
			Assert.Equal(CIntegration.Lang.DE, CIntegration.GetLanguage());
		}
		finally
		{
			SteamPlatform.Stop();
		}

		// After Stop, analytics still records the stage pick, including the -1 index.
		CAnalytics.SendStage(-1);
		Assert.Equal(-1, Analytics.events[Analytics.events.Count - 1].Value["stage"]);
	}

	[Fact]
	public void OptionsAreSavedAndEraseWipesStatisticsAndRules()
	{
		Boot();
		CGameOptions.Inst.screenShakeIntensity = 0;
		CGameOptions.Inst.language = CIntegration.Lang.FR;
		CGameOptions.Inst.colors[0] = 3;
		CGameOptions.Save();
		CGameSaveData.Inst.SetRules(1, new CExtraRules());
		// Rule set 1 gets NoPause and is stored in extra slot 2, the slot checked after the reload
		// and after the erase.
		CGameSaveData.Inst.GetRules(1).rules.Set(CExtraRules.Rules.NoPause, true);
		CGameSaveData.Inst.SetExtraRuleSet(CGameSaveData.Inst.GetRules(1), 2);
		CGameSaveData.Save();
		CMatchDataCollection.RegisterJump();
		CMatchDataCollection.Save();
		CProgress.Inst.UnlockItem(1);

		Reload();
		Assert.Equal(0f, CGameOptions.Inst.screenShakeIntensity);
		Assert.Equal(CIntegration.Lang.FR, CGameOptions.Inst.language);
		Assert.Equal(3, CGameOptions.Inst.colors[0]);
		Assert.True(CGameSaveData.Inst.GetExtraRuleSet(2).rules.Get(CExtraRules.Rules.NoPause));

		// Statistics, rule sets and progress are erased but options are not, so the colour saved
		// earlier still reads 3.
		CGameSaveData.Erase();
		CMatchDataCollection.Erase();
		CProgress.Erase();
		Reload();
		CProgress.Load();
		Assert.False(CProgress.Inst.IsUnlocked(1));
		Assert.Null(CGameSaveData.Inst.GetExtraRuleSet(2));
		Assert.Equal(0, CMatchDataCollection.Inst.totalJumps);
		Assert.Equal(3, CGameOptions.Inst.colors[0]);
	}

	[Fact]
	public void MissingOrUnreadableFilesGiveTheDefaults()
	{
		string path = Boot();
		Directory.CreateDirectory(path);
		// A malformed options file must give the same defaults as a missing one.
		File.WriteAllText(Path.Combine(path, CGameConstants.GAME_OPTIONS_SAVE + ".pgd"), "{not json");
		Reload();
		Assert.Equal(new[] { 0, 1, 2, 3 }, CGameOptions.Inst.colors);
		Assert.Equal(1f, CGameOptions.Inst.screenShakeIntensity);
		Assert.True(CGameOptions.Inst.chromaticAberration);
		Assert.Equal(CIntegration.DEFAULT_LANG, CGameOptions.Inst.language);
		Assert.Equal((CExtraRules.Rules)0, CGameSaveData.Inst.GetRules(4).rules.rulesMask);
		Assert.Null(CGameSaveData.Inst.GetExtraRuleSet(0));
		Assert.Equal(0, CMatchDataCollection.GetMatches(7));

		SteamPlatform.Start("Ana", "spanish");
		try
		{
			// The first boot's options, made when the language tables first load.
			World.Boot();
			Assert.Equal(CIntegration.Lang.ES, CGameOptions.Inst.language);
		}
		finally
		{
			SteamPlatform.Stop();
		}
	}

	[Fact]
	public void ASyncWithALongerOrShorterListKeepsTheSavedUnlocks()
	{
		Boot();
		CAchievements.Inst.UnlockAchievement(BAD_LUCK);
		int n = CPlatformData.Inst.achievements.Length;
		// One list is longer than the saved one and one just long enough to hold BAD_LUCK. The
		// unlock must survive both, and the saved list keeps the longer length, n + 1.
		foreach (int length in new[] { n + 1, BAD_LUCK + 1 })
		{
			CAchievement[] list = new CAchievement[length];
			for (int i = 0; i < length; i++)
				list[i] = new CAchievement();
			CPlatformData.SyncAchievementList(list);
			Assert.True(CPlatformData.GetAchievement(BAD_LUCK).unlocked);
		}
		CPlatformData.Load();
		Assert.True(CPlatformData.GetAchievement(BAD_LUCK).unlocked);
		Assert.Equal(n + 1, CPlatformData.Inst.achievements.Length);
	}

	[Fact]
	public void CloudSavesTellAFailedWriteAndAFailedReadKeepsTheDataAndFrenchIsFound()
	{
		Boot();
		COptions file = new COptions { fxVolume = 0.5f };
		// Without a running platform, the cloud save reports failure.
		Assert.False(CIntegration.SaveFile(file, "cloud"));
		SteamPlatform.Start("Ana", "french");
		try
		{
			World.Boot();
			Assert.Equal(CIntegration.Lang.FR, CGameOptions.Inst.language);
			Assert.True(CIntegration.SaveFile(file, "cloud"));
			// Loading a name that was never saved leaves file as it was.
			CIntegration.LoadFile(ref file, "none");
			Assert.Equal(0.5f, file.fxVolume);
		}
		finally
		{
			SteamPlatform.Stop();
		}
	}
}
