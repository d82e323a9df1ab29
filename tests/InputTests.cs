/*
 * Tests the routes input takes to players: XInput pads through GamePad, Unity joystick keys and
 * axes through joystick maps, the input configuration scene, and phones sending six-byte UDP
 * messages to CReceiver. The constructor resets pad state, boots, sends UDP broadcasts to loopback
 * and runs one frame. Dispose resets the engine and pads, so state from one test does not carry
 * into the next.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GartaLio;
using GartaLio.ObmeLio;
using UDPController;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class InputTests : IDisposable
{
	public InputTests()
	{
		GamePad.Reset();
		World.Boot();
		// Keeps the receiver's broadcasts on this machine instead of the network.
		CUDPConnection.broadcastAddress = "127.0.0.1";
		Engine.Step();
	}

	public void Dispose()
	{
		Engine.Reset();
		GamePad.Reset();
	}

	/// <summary>
	/// Runs frames until the condition holds, giving the loopback socket time between them.
	/// </summary>
	static void Until(Func<bool> aCondition)
	{
		// The condition is checked once before any frame runs. Otherwise it gets up to 300 frames
		// with a 2 ms sleep before each, about 600 ms of sleeping, before the assert fails.
		bool met = aCondition();
		for (int i = 0; i < 300 && !met; i++)
		{
			Thread.Sleep(2);
			Engine.Step();
			met = aCondition();
		}
		Assert.True(met);
	}

	/// <summary>
	/// Builds a map from the given button pairs plus fixed axes: LV on axis 3 with a -1 multiplier,
	/// and R2 on axis 4. CacheData runs last, after every list is assigned.
	/// </summary>
	static CJoystickMap Map(params (CJoystick.Axis, int)[] aButtons)
	{
		CJoystickMap map = ScriptableObject.CreateInstance<CJoystickMap>();
		map.buttonList = Array.ConvertAll(aButtons, b => new CJoystickMap.AxisAssign { axis = b.Item1, button = b.Item2 });
		map.axisList = new[] { new CJoystickMap.AxisAssign { axis = CJoystick.Axis.LV, button = 3 }, new CJoystickMap.AxisAssign { axis = CJoystick.Axis.R2, button = 4 } };
		map.axisMultiplierList = new[] { new CJoystickMap.AxisMultiplier { axis = CJoystick.Axis.LV, multiplier = -1 } };
		map.CacheData();
		return map;
	}

	[Fact]
	public void PadsAndTheKeyboardReachTheirPlayersActionsAndRumbleReachesXInput()
	{
		GamePadState pad = new GamePadState { IsConnected = true };
		GamePad.SetState(PlayerIndex.One, pad);
		Engine.SetJoystickNames("USB Gamepad");
		Engine.Step();
		pad.Buttons.A = ButtonState.Pressed;
		GamePad.SetState(PlayerIndex.One, pad);
		Engine.Hold(KeyCode.Joystick1Button2);
		Engine.Hold(KeyCode.Space);
		Engine.SetAxis(CJoystick.JOYSTICK_AXES[0][0], 1f);
		Engine.Step();

		CControllerScheme scheme = CControllerScheme.DefaultController;
		// Player 0 reads the XInput pad and player 1 the generic USB Gamepad. A jumps only for 0,
		// while Joystick1Button2 and the first axis act only for 1. Player -2 reads the held
		// Space.
		Assert.True(CGameInput.JumpFirstPress(0, scheme));
		Assert.False(CGameInput.JumpFirstPress(1, scheme));
		Assert.True(CGameInput.FirePressed(1, scheme));
		Assert.False(CGameInput.FirePressed(0, scheme));
		Assert.Equal(1f, CGameInput.HorizontalAxis(1, scheme));
		Assert.Equal(0f, CGameInput.HorizontalAxis(0, scheme));
		Assert.True(CGameInput.JumpPressed(-2, scheme));

		// A 0.8 rumble on player 0 shows on both XInput motors after one frame.
		CGameInput.Vibrate(0, 0.8f, 0, 0);
		Engine.Step();
		Assert.Equal(new[] { 0.8f, 0.8f }, GamePad.GetVibration(PlayerIndex.One));
	}

	[Fact]
	public void AHeldLeaveButtonAOneAxisMoveAndAHalfPulledXInputTriggerCount()
	{
		GamePadState pad = new GamePadState { IsConnected = true };
		GamePad.SetState(PlayerIndex.One, pad);
		Engine.Step();
		Assert.False(CGameInput.EndGamePressed());
		Assert.False(CInput.AxisMoved());
		pad.Buttons.Start = ButtonState.Pressed;
		pad.Triggers.Left = 0.8f;
		GamePad.SetState(PlayerIndex.One, pad);
		Engine.SetAxis("Horizontal", 1f);
		Engine.Step();
		Assert.True(CGameInput.EndGamePressed());
		Assert.True(CInput.AxisMoved());
		// L2 grabs past 0.7.
		Assert.True(CGameInput.FirePressed(0, CControllerScheme.DefaultController));
	}

	[Fact]
	public void ARumbleRunsDownToStillMotorsAndNeverBelowZero()
	{
		GamePad.SetState(PlayerIndex.One, new GamePadState { IsConnected = true });
		Engine.SetJoystickNames("USB Gamepad");
		Engine.Step();
		CGameInput.Vibrate(0, 0.5f, 2.2f, 0);
		Engine.Step();
		Assert.True(GamePad.GetVibration(PlayerIndex.One)[0] > 0f);
		// Tracks the least value of the first motor over up to 60 frames. It must reach 0 and not
		// go below it.
		float least = 1f;
		Assert.True(Engine.RunUntil(() => { least = Mathf.Min(least, GamePad.GetVibration(PlayerIndex.One)[0]); return least <= 0f; }, 60));
		Assert.Equal(0f, least);
	}

	[Fact]
	public void TheInputToolShowsThePadLiveAndSavesAMapThatLoadsBackTheSame()
	{
		Engine.SetJoystickNames("USB Gamepad");
		// Holding button 0 and half a stick must show live within two frames, as a green BTN1 and
		// LH at 0.5.
		Engine.LoadSceneNow(Scenes.INPUT_CONFIG);
		Engine.Hold(KeyCode.Joystick1Button0);
		Engine.SetAxis("Joy1Axis1", 0.5f);
		Engine.Run(2);
		List<string> screen = Engine.ScreenTexts();
		Assert.Contains("1: USB Gamepad: Generic", screen);
		Assert.Contains("<color=#00ff00ff>BTN1</color>", screen);
		Assert.Contains("BTN2", screen);
		Assert.Contains("LH: 0.5", screen);

		// The stick rests before Set BTN2, so the button 5 press is what gets bound.
		Engine.SetAxis("Joy1Axis1", 0f);
		foreach (string click in new[] { "Configuration", "Set BTN2" })
		{
			Engine.ClickGUI(click);
			Engine.Step();
		}
		Engine.Press(KeyCode.Joystick1Button5);
		Engine.Step();
		Engine.ClickGUI("Save");
		Engine.Run(2);
		Assert.Contains("BTN2: button 5", Engine.ScreenTexts());

		// Reads the menu's private map by field name and compares it input by input with a fresh
		// map loaded from the pad's user map path.
		CJoystickMap edited = (CJoystickMap)Engine.Get(UnityEngine.Object.FindObjectOfType<CInputConfigMenu>(), "_map");
		CJoystickMap loaded = ScriptableObject.CreateInstance<CJoystickMap>();
		Assert.NotNull(loaded.LoadJSON(CInputManager.GetUserMapPath("USB Gamepad")));
		Assert.Equal(edited.mapName, loaded.mapName);
		foreach (CJoystick.Axis input in CEnumUtils.GetValues<CJoystick.Axis>())
		{
			Assert.Equal(edited.GetButton(input), loaded.GetButton(input));
			Assert.Equal(edited.GetAxis(input), loaded.GetAxis(input));
			Assert.Equal(edited.GetAxisMultiplier(input), loaded.GetAxisMultiplier(input));
		}
		// The pad now reads through the saved map.
		Assert.Equal(KeyCode.Joystick1Button5, CInputManager.Inst.GetJoystick(0).GetButtonKey(CJoystick.Axis.BTN2));
	}

	[Fact]
	public void TheInputToolsPadListOpensOnAClickAndItsItemChoosesThePadShown()
	{
		GamePad.SetState(PlayerIndex.One, new GamePadState { IsConnected = true });
		Engine.SetJoystickNames("USB Gamepad");
		Engine.LoadSceneNow(Scenes.INPUT_CONFIG);
		Engine.Run(2);
		// With an XInput pad connected, it is listed first. Choosing Generic from the list must
		// show the USB Gamepad as pad 2.
		Assert.Contains("1: XInput 1: XBox 360", Engine.ScreenTexts());
		// The list's header shows the chosen pad's map, as does the list's first item.
		foreach (string click in new[] { "XBox 360", "Generic" })
		{
			Engine.ClickGUI(click);
			Engine.Step();
		}
		Engine.Step();
		Assert.Contains("2: USB Gamepad: Generic", Engine.ScreenTexts());
	}

	[Fact]
	public void APhoneGetsAFreeSlotAndItsButtonsPressAndReleaseItsJoystick()
	{
		CReceiver receiver = CReceiver.Inst;
		// Port 0 gives the socket any free port, which GetPort reads back.
		receiver.SetPort(0);
		receiver.Broadcast();
		using (UdpClient phone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			IPEndPoint game = new IPEndPoint(IPAddress.Loopback, receiver.GetPort());
			byte[] message = null;
			// The phone first asks for an id. The reply is a handshake carrying the assigned id,
			// expected to be 2 here.
			CConstants.SetHandshake(ref message, CConstants.ID_REQUEST);
			phone.Send(message, message.Length, game);
			byte[] offer = null;
			IPEndPoint from = null;
			Until(() => phone.Available > 0 && CConstants.GetType(offer = phone.Receive(ref from)) == CConstants.Type.Handshake);
			byte id = CConstants.GetAssignedID(offer);
			Assert.Equal(2, id);

			// Sending the handshake back with that id fills connected slot 0. After
			// StartListening, one frame turns the slot into a CUdpJoystick.
			CConstants.SetHandshake(ref message, id);
			phone.Send(message, message.Length, game);
			Until(() => receiver.GetConnectedControllers()[0] != null);
			receiver.StartListening();
			Engine.Step();
			Assert.IsType<CUdpJoystick>(CInputManager.Inst.GetJoystick(0));

			// Only the paired phone presses its slot's buttons.
			using (UdpClient stranger = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				// The stranger's message carries the paired id but comes from another endpoint,
				// and BTN3 must stay up.
				CConstants.SetButton(ref message, id, (int)CJoystick.Axis.BTN3, true);
				stranger.Send(message, message.Length, game);
			}
			CConstants.SetButton(ref message, id, (int)CJoystick.Axis.BTN4, true);
			phone.Send(message, message.Length, game);
			Until(() => CInputControl.GetButton(0, CJoystick.Axis.BTN4));
			Assert.False(CInputControl.GetButton(0, CJoystick.Axis.BTN3));
			// GetJoystickDown gives the slot index, 0, on the press frame and -1 one frame later.
			Assert.Equal(0, CInputControl.GetJoystickDown(CJoystick.Axis.BTN4));
			Engine.Step();
			Assert.Equal(-1, CInputControl.GetJoystickDown(CJoystick.Axis.BTN4));

			CConstants.SetButton(ref message, id, (int)CJoystick.Axis.BTN4, false);
			phone.Send(message, message.Length, game);
			Until(() => !CInputControl.GetButton(0, CJoystick.Axis.BTN4));

			// Silent past the timeout, it loses its slot and its joystick.
			int lost = -1;
			receiver.SetOnDisconnection(aSlot => lost = aSlot);
			// Sets the private timeout to 0.1, so the silent phone is dropped within the Until
			// loop.
			receiver.Set("_timeout", 0.1f);
			Until(() => lost == 0);
			Engine.Step();
			Assert.Null(CInputManager.Inst.GetJoystick(0));
		}
	}

	[Fact]
	public void MapLookUpsGiveUnityKeysAndAxesOrNothingWhenUnmapped()
	{
		// BTN1 is listed twice; lookups return the first entry, 2.
		CJoystickMap map = Map((CJoystick.Axis.BTN1, 2), (CJoystick.Axis.BTN1, 7), (CJoystick.Axis.START, 9));
		Assert.Equal(2, map.GetButton(CJoystick.Axis.BTN1));
		Assert.Equal(-1, map.GetButton(CJoystick.Axis.BTN2));
		Assert.Equal(1f, map.GetAxisMultiplier(CJoystick.Axis.LH));
		Assert.Equal("BTN2", map.GetName(CJoystick.Axis.BTN2));

		CJoystick joystick = new CJoystick();
		joystick.Setup("second", 1, map);
		// Index 1 makes button 9 the second joystick's key, Joystick2Button0 + 9. BTN2 is unmapped
		// and gives KeyCode.None.
		Assert.Equal(KeyCode.Joystick2Button0 + 9, joystick.GetButtonKey(CJoystick.Axis.START));
		Assert.Equal(KeyCode.None, joystick.GetButtonKey(CJoystick.Axis.BTN2));
		Assert.Equal(string.Empty, joystick.GetAxisName(CJoystick.Axis.LH));
		// LV on axis 3 reads Joy2Axis4, and the -1 multiplier turns 0.5 into -0.5.
		Engine.SetAxis("Joy2Axis4", 0.5f);
		Assert.Equal(-0.5f, joystick.GetAxis(CJoystick.Axis.LV));

		// A pad Unity does not list answers with any joystick's key and axis.
		joystick.Setup("phone", -1, map);
		Assert.Equal(KeyCode.JoystickButton9, joystick.GetButtonKey(CJoystick.Axis.START));
		Assert.Equal("JoyAxis4", joystick.GetAxisName(CJoystick.Axis.LV));
	}

	[Fact]
	public void LoadingAMapDropsUnknownInputsAndAMissingOrBrokenFileChangesNothing()
	{
		string path = System.IO.Path.Combine(Engine.persistentDataPath, "map.json");
		CJoystickMap map = Map((CJoystick.Axis.BTN1, 2));
		// First with no file, then with a cut-off file: both loads return null and leave BTN1 on
		// button 2.
		Assert.Null(map.LoadJSON(path));
		CTxtManager.Write(path, "{ \"buttons\": [");
		Assert.Null(map.LoadJSON(path));
		Assert.Equal(2, map.GetButton(CJoystick.Axis.BTN1));

		// BTN9 is not an input name and "3" is refused, so only L1 stays. The load also replaces
		// the earlier axes, leaving the axis list empty.
		CTxtManager.Write(path, "{\"name\":\"pad\",\"buttons\":[{\"input\":\"BTN9\",\"button\":1},{\"input\":\"3\",\"button\":2},{\"input\":\"L1\",\"button\":4}]}");
		Assert.NotNull(map.LoadJSON(path));
		Assert.Equal(new[] { CJoystick.Axis.L1 }, map.GetButtonList());
		Assert.Empty(map.GetAxisList());
	}

	[Fact]
	public void AxisAndButtonEdgesLastOneFrameAndNobodyPressingGivesMinusOne()
	{
		CJoystick joystick = new CJoystick();
		joystick.Setup("pad", 0, Map((CJoystick.Axis.BTN1, 0)));
		// Each call moves the joystick one frame on, so edges compare against the previous call.
		bool[] Edges()
		{
			joystick.UpdateState();
			return new[] { joystick.GetTriggerDown(CJoystick.Axis.R2, 0.7f), joystick.GetAxisPositiveDown(CJoystick.Axis.LV, 0.5f), joystick.GetAxisNegativeDown(CJoystick.Axis.LV, 0.5f) };
		}
		// R2 at 0.7 meets its 0.7 threshold, and raw LV at -0.6 is inverted to 0.6, a positive
		// edge. Holding the same values gives no edges. Raw 0.6 then reads -0.6, a negative edge.
		Engine.SetAxis("Joy1Axis5", 0.7f);
		Engine.SetAxis("Joy1Axis4", -0.6f);
		Assert.Equal(new[] { true, true, false }, Edges());
		Assert.Equal(new[] { false, false, false }, Edges());
		Engine.SetAxis("Joy1Axis4", 0.6f);
		Assert.Equal(new[] { false, false, true }, Edges());

		Engine.SetJoystickNames("one", "two");
		Engine.Step();
		Assert.Equal(-1, CInputControl.GetJoystickDown(CJoystick.Axis.BTN1));
		Engine.Press(KeyCode.Joystick2Button0);
		Engine.Step();
		// Joystick2Button0 is BTN1 on joystick index 1. Slot 5 has no joystick and reads false.
		Assert.Equal(1, CInputControl.GetJoystickPressed(CJoystick.Axis.BTN1));
		Assert.False(CInputControl.GetButton(5, CJoystick.Axis.BTN1));
		Engine.Step();
		Assert.Equal(-1, CInputControl.GetJoystickPressed(CJoystick.Axis.BTN1));
	}

	[Fact]
	public void TheSixByteProtocolKeepsButtonNumbersAndSplitsAPressAndReleaseInOneFrame()
	{
		// The expected bytes give the layout: type, id, input number, a zero, the state, and a
		// final zero. The input number reads back unchanged.
		byte[] message = null;
		foreach (CJoystick.Axis input in CEnumUtils.GetValues<CJoystick.Axis>())
		{
			CConstants.SetButton(ref message, 3, (int)input, false);
			Assert.Equal(new byte[] { CConstants.TYPE_BUTTON, 3, (byte)input, 0, CConstants.STATE_RELEASED, 0 }, message);
			Assert.Equal((int)input, CConstants.GetButtonValue(message));
		}
		Assert.Equal(CConstants.Type.Broadcast, CConstants.GetType(new byte[] { 9, 0, 0, 0, 0, 0 }));
		foreach (float stick in new[] { -1f, -0.5f, 0f, 1f })
		{
			CConstants.SetStickValue(ref message, stick);
			// Stick values go into bytes 4 and 5 and must come back exactly for -1, -0.5, 0 and 1.
			Assert.Equal(stick, CConstants.GetStickValue(message[4], message[5], 0, 0));
		}

		CReceiver receiver = CReceiver.Inst;
		receiver.SetPort(0);
		receiver.StartListening();
		using (UdpClient phone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			IPEndPoint game = new IPEndPoint(IPAddress.Loopback, receiver.GetPort());
			CConstants.SetHandshake(ref message, 3);
			phone.Send(message, message.Length, game);
			// The press and the release are sent back to back, yet the receiver shows the down on
			// one frame and the up on the next.
			foreach (bool press in new[] { true, false })
			{
				CConstants.SetButton(ref message, 3, (int)CJoystick.Axis.START, press);
				phone.Send(message, message.Length, game);
			}
			Until(() => CReceiver.GetButtonDown(1, CJoystick.Axis.START));
			Engine.Step();
			Assert.True(CReceiver.GetButtonUp(1, CJoystick.Axis.START));
		}
	}
}
