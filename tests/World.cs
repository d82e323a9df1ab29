using System;
using System.Diagnostics;
using System.IO;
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
		Engine.logToConsole = false;
		Engine.persistentDataPath = Path.Combine(Path.GetTempPath(), "arena-tests", Guid.NewGuid().ToString("N"));
		CSaveLoad.options = new COptions();
		// The game's saved data is process-wide: read it again from the new, empty folder.
		CGameOptions.Load();
		CGameSaveData.Load();
		CMatchDataCollection.Load();
		Scenes.RegisterAll();
		if (aLoadBootScene)
		{
			Engine.LoadSceneNow(Scenes.BOOT);
			Engine.Step();
			// Progress sizes itself by the arcade stages, which the boot scene's data holds.
			CProgress.Load();
		}
		return Engine.persistentDataPath;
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
