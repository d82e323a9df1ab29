using UnityEngine;
using Xunit;

/// <summary>
/// The trailer camera on a versus stage, in a match set up as the menus leave it.
/// </summary>
public class CinematicTests
{
	static string State { get { return World.MatchState; } }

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
		World.Match(1);
		World.Play();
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
