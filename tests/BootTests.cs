/*
 * Drives the game from the boot scene through the logos to the main menu and checks the options
 * and mixer values that result. It also checks that saved volumes reach the mixer and the audio
 * listener, that keys skip logos, that host scripts change scenes, and that missing or malformed
 * save files leave data as it was.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class BootTests
{
	static float MixerValue(string aParam)
	{
		// Reads the manager's private field by name, so renaming that field breaks every test that
		// uses this helper.
		AudioMixer mixer = (AudioMixer)Engine.Get(CAudioManager.Inst, "_masterMixer");
		float value;
		Assert.True(mixer.GetFloat(aParam, out value));
		return value;
	}

	[Fact]
	public void LogosPlayThenTheMainMenuLoadsWithDefaultOptions()
	{
		World.Boot();
		Engine.Run(60);
		Assert.Equal(Scenes.BOOT, Engine.activeScene);
		World.RunToScene(Scenes.MAIN_MENU);
		// Two logos of 3.5 s each.
		Assert.InRange(Engine.frame, 400, 440);
		Assert.Equal(1f, CSaveLoad.options.masterVolume);
		Assert.Equal(0f, MixerValue("musicVol"));
		Assert.Equal(0f, MixerValue("fxVol"));
		Assert.NotNull(CGame.Inst);
	}

	[Fact]
	public void AKeySkipsEachLogo()
	{
		World.Boot();
		Engine.Run(5);
		Engine.Press(KeyCode.Space);
		Engine.Run(5);
		Assert.Equal(Scenes.BOOT, Engine.activeScene);
		Engine.Press(KeyCode.Return);
		World.RunToScene(Scenes.MAIN_MENU, 5);
	}

	[Fact]
	public void SavedOptionsReachTheAudioManagerAtBoot()
	{
		World.Boot(false);
		CSaveLoad.options.musicVolume = 0.5f;
		CSaveLoad.options.fxVolume = 0.25f;
		CSaveLoad.options.masterVolume = 0.75f;
		CSaveLoad.SaveOptions();
		// With the in-memory options replaced by defaults, the volumes checked after the boot
		// scene loads can only come from the saved file.
		CSaveLoad.options = new COptions();

		Engine.LoadSceneNow(Scenes.BOOT);
		Engine.Step();
		// Music at 0.5 must read -40 and effects at 0.25 must read -60 on the mixer, while the
		// 0.75 master volume goes to the listener instead.
		Assert.Equal(-40f, MixerValue("musicVol"));
		Assert.Equal(-60f, MixerValue("fxVol"));
		Assert.Equal(0.75f, AudioListener.volume);
	}

	[Fact]
	public void TheInputArgumentLoadsTheInputConfigScene()
	{
		string data = World.Boot(false);
		// The third argument passes the input option; without it, two Space presses, one per logo,
		// reach the main menu.
		Assert.Contains("scene " + Scenes.INPUT_CONFIG, World.RunHost("wait 5\n", data, "input"));
		Assert.Contains("scene " + Scenes.MAIN_MENU, World.RunHost("wait 3\nSpace\nwait 3\nSpace\nwait 3\n", data));
	}

	[Fact]
	public void TheSceneInstructionOpensTheStatisticsScene()
	{
		string output = World.RunHost("wait 3\nscene " + Scenes.STATS + "\nwait 3\nscreen\n", World.Boot(false));
		Assert.Contains("scene " + Scenes.STATS, output);
		Assert.Contains("| Total kills: 0", output);
	}

	[Fact]
	public void AMissingOrBrokenSaveLeavesTheDataAsItWas()
	{
		string data = World.Boot(false);
		COptions options = new COptions { musicVolume = 0.3f };
		CSaveLoad.Load(ref options, "nothing");
		Assert.Equal(0.3f, options.musicVolume);

		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "broken.pgd"), "{ not json");
		CSaveLoad.Load(ref options, "broken");
		Assert.Equal(0.3f, options.musicVolume);
		Assert.Null(CSaveLoad.Deserialize<COptions>(new byte[0]));
	}
}
