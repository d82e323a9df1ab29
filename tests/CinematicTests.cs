using UnityEngine;
using Xunit;

/// <summary>
/// The trailer camera (issue 11, J3) on a versus stage, in a match set up as the menus leave it.
/// </summary>
public class CinematicTests : System.IDisposable
{
	public void Dispose()
	{
		typeof(CPlatformData).GetField("_inst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// A deathmatch of two, player 1 on the keyboard, started through LoadStage and run to its first
	/// PLAYING frame.
	/// </summary>
	static void Play()
	{
		World.Boot();
		Object.Destroy(Object.FindObjectOfType<CGameLogoScene>().gameObject);
		CPlayerAssign[] players = new CPlayerAssign[2];
		for (int i = 0; i < players.Length; i++)
			players[i] = new CPlayerAssign { character = CGlobalValues.GetCharacter(i), joystickNum = i - 2, isKeyboard = i == 0, color = i == 0 ? Color.red : Color.blue, team = i };
		CGlobalValues.Inst.SetPlayers(players);
		CMode mode = CGlobalValues.Modes[1];
		MatchData data = new MatchData
		{
			special = mode.special, team = MatchData.TeamType.SINGLE, numberOfTeams = 2, useLives = mode.useLives, lives = mode.defaultLives,
			useTime = mode.useTime, time = mode.defaultTime, wins = mode.defaultWins, extraRules = new CExtraRules()
		};
		CGlobalValues.GetTeamColors(out data.teamColors);
		CGlobalValues.Inst.SetMatchData(data);
		CGlobalValues.Inst.SetStage(CGlobalValues.Stages[0]);
		CGlobalValues.Inst.LoadStage();
		Assert.True(Engine.RunUntil(() => CGameManager.Inst != null && State == "INTRO", 10));
		Engine.Run(70);
		Engine.Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => State == "PLAYING", 400), State);
	}

	static string State { get { return Engine.Get(CGameManager.Inst, "_state").ToString(); } }

	/// <summary>
	/// Holds a key for half a second (30 frames of 1/60 s; the camera moves at 5 units a second).
	/// </summary>
	static void HoldHalfASecond(KeyCode aKey)
	{
		Engine.Hold(aKey);
		Engine.Run(30);
		Engine.Release(aKey);
		Engine.Step();
	}

	[Fact]
	public void F6FreesTheCameraToZoomAndMoveAndF6RestoresItWhileF5HidesTheCanvas()
	{
		Play();
		Transform cam = Camera.main.transform;
		Vector3 start = cam.position;
		GameObject canvas = CGameCanvas.Inst.transform.parent.gameObject;
		HoldHalfASecond(KeyCode.Keypad6);
		Engine.Press(KeyCode.F5);
		Engine.Run(2);
		Assert.Equal(start, cam.position);
		Assert.True(canvas.activeSelf);

		Engine.Press(KeyCode.F6);
		Engine.Run(2);
		HoldHalfASecond(KeyCode.KeypadPlus);
		Assert.Equal(start.z + 2.5f, cam.position.z, 1);
		HoldHalfASecond(KeyCode.KeypadMinus);
		HoldHalfASecond(KeyCode.Keypad6);
		HoldHalfASecond(KeyCode.Keypad8);
		Assert.True(Vector3.Distance(start + new Vector3(2.5f, 2.5f, 0f), cam.position) < 0.01f, cam.position.ToString());
		Engine.Press(KeyCode.F5);
		Engine.Run(2);
		Assert.False(canvas.activeSelf);
		Engine.Press(KeyCode.F5);
		Engine.Run(2);
		Assert.True(canvas.activeSelf);

		// Paused, the game's time stops but the camera still moves on unscaled time.
		Engine.Press(KeyCode.Escape);
		Engine.Run(2);
		Assert.Equal(0f, Time.timeScale);
		HoldHalfASecond(KeyCode.Keypad4);
		Assert.Equal(start.x, cam.position.x, 1);
		Engine.Press(KeyCode.Return);
		Engine.Run(2);

		Engine.Press(KeyCode.F5);
		Engine.Run(2);
		Assert.False(canvas.activeSelf);
		Engine.Press(KeyCode.F6);
		Engine.Run(2);
		Assert.Equal(start, cam.position);
		Assert.True(canvas.activeSelf);
		Engine.Run(60);
		Assert.Equal("PLAYING", State);
		Assert.Empty(Engine.errors);
	}
}
