using GartaLio.ObmeLio;
using UnityEngine;
using Xunit;

public class GlobalValuesTests
{
	[Fact]
	public void TeamColoursComeFromTheGameDataAsACopy()
	{
		World.Boot();
		Color[] colors;
		CGlobalValues.GetTeamColors(out colors);
		Assert.True(colors.Length >= CGlobalValues.MaxPlayers);
		colors[0] = Color.clear;
		CGlobalValues.GetTeamColors(out colors);
		Assert.NotEqual(Color.clear, colors[0]);
		Assert.Equal(CGlobalValues.Characters[CGlobalValues.CharactersOrder[1]], CGlobalValues.GetCharacter(1 + CGlobalValues.CharactersOrder.Length));
	}

	[Fact]
	public void OnlyAnAssignedPlayersDeviceCountsForThePlayerHelpers()
	{
		World.Boot();
		CGlobalValues values = CGlobalValues.Inst;
		CPlayerAssign keyboard = new CPlayerAssign { isKeyboard = true, joystickNum = -2 };
		CJoystick.Axis[] accept = { CJoystick.Axis.BTN1 };
		KeyCode[] keys = { KeyCode.Return };

		// Nobody assigned: any device counts.
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.True(values.PlayerPressed(accept, keys));

		values.SetPlayers(new[] { new CPlayerAssign { joystickNum = 0 } });
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.False(values.PlayerPressed(accept, keys));
		Assert.True(values.Pressed(keyboard, accept, keys));
		Assert.True(values.DirectionFirstPressed(keyboard, accept, keys, true));
		// Back is read from any device.
		Engine.Press(KeyCode.Escape);
		Engine.Step();
		Assert.True(values.BackPressed());
		Assert.False(values.PlayerBackPressed());
	}

	[Fact]
	public void StagesAndMenusLoadByTheirBuildIndexes()
	{
		World.Boot();
		CGlobalValues values = CGlobalValues.Inst;
		values.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME, 5);
		// The players menu took the notice that its scene was loaded on request.
		Assert.False(CGlobalValues.SceneLoaded());
		Assert.Equal(CMainUiManager.Menu.CHARACTER_SELECT, values.GetMenu());

		// Stages load over the players scene (not run here: no match is set up).
		values.SetStage(CGlobalValues.Stages[1]);
		values.LoadStage();
		Assert.Equal(CGlobalValues.Stages[1].stage, CSceneTransitions.lastLoadedScene);
		Assert.Same(CGlobalValues.Stages[1], CGlobalValues.GetLoadedStageInfo());

		// The RANDOM entry loads one of the versus stages.
		values.SetStage(new CStage { stage = -1, name = "RANDOM" });
		values.LoadStage();
		Assert.Contains(CGlobalValues.GetLoadedStageInfo(), CGlobalValues.Stages);

		values.RemoveRemainingStages();
		Assert.Null(CGlobalValues.GetLoadedStageInfo());
	}
}
