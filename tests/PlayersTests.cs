using System;
using System.Linq;
using GartaLio.ObmeLio;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The players scene: joining and picking characters, the mode, the variants and the stage.
/// </summary>
public class PlayersTests : IDisposable
{
	const KeyCode PAD_ACCEPT = KeyCode.Joystick1Button0;
	const KeyCode PAD_BACK = KeyCode.Joystick1Button1;
	const KeyCode PAD_NEXT_SKIN = KeyCode.Joystick1Button6;
	const KeyCode PAD_START = KeyCode.Joystick1Button9;

	public void Dispose()
	{
		Engine.Reset();
	}

	/// <summary>
	/// Boots with a pad plugged in and opens the players scene as the main menu's Versus or Arcade does.
	/// </summary>
	static void Open(bool aArcade, Action aSetUp = null)
	{
		World.Boot();
		CProgress.Load();
		CGameSaveData.Load();
		Engine.SetJoystickNames("USB Gamepad");
		CGlobalValues.ArcadeModeOn = aArcade;
		aSetUp?.Invoke();
		CGlobalValues.Inst.LoadMenu(CMainUiManager.Menu.CHARACTER_SELECT);
		World.RunToScene(Scenes.GAME);
		Engine.Run(5);
	}

	static void Press(KeyCode aKey, int aFrames = 30)
	{
		Engine.Press(aKey);
		Engine.Run(aFrames);
	}

	/// <summary>
	/// Pushes the pad's stick to one side for a frame.
	/// </summary>
	static void PadStick(float aValue)
	{
		string axis = CJoystick.JOYSTICK_AXES[0][0];
		Engine.SetAxis(axis, aValue);
		Engine.Step();
		Engine.SetAxis(axis, 0);
		Engine.Run(30);
	}

	static CCharacterName Slot(int aIndex)
	{
		return CCharacterSelect.Inst.GetComponentsInChildren<CCharacterName>()[aIndex];
	}

	static T Menu<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	[Fact]
	public void TwoPlayersJoinPickFreeUnlockedCharactersAndSkinsAndGoOn()
	{
		// VOLT is locked; NOVA's second palette is unlocked.
		Open(false, () =>
		{
			CUnlockables unlockables = CGlobalValues.Unlockables;
			unlockables.unlockables = unlockables.unlockables.Append(new CUnlockables.Item { type = CUnlockables.Type.Character, index = 2, condition = CUnlockables.Condition.ClearArcade }).ToArray();
			unlockables.CacheData();
			unlockables.UnlockItem(CUnlockables.Type.Palette, 1, 1);
		});
		Press(KeyCode.Return);
		Press(PAD_ACCEPT);
		Assert.Equal(-2, Slot(0).GetJoystick());
		Assert.Equal(0, Slot(1).GetJoystick());
		Assert.Equal(1, Slot(1).GetAssign().character.id);

		// Left from the first character wraps past the locked VOLT to HEX, which the keyboard locks in.
		Press(KeyCode.LeftArrow);
		Assert.Equal(3, Slot(0).GetAssign().character.id);
		Press(KeyCode.Return, 70);
		Assert.True(Slot(0).IsReady());
		// The pad cannot lock HEX too.
		PadStick(1);
		Assert.Equal(3, Slot(1).GetAssign().character.id);
		Press(PAD_ACCEPT, 70);
		Assert.False(Slot(1).IsReady());
		PadStick(-1);
		Press(PAD_ACCEPT, 70);
		Assert.True(Slot(1).IsReady());
		// NOVA's skins: its unlocked palette, then the original colours again.
		Press(PAD_NEXT_SKIN);
		Assert.Equal(1, Slot(1).GetAssign().palette);
		Press(PAD_NEXT_SKIN);
		Assert.Equal(-1, Slot(1).GetAssign().palette);

		// Back un-readies, then leaves; one player alone cannot start a versus match.
		Press(KeyCode.Escape);
		Assert.False(Slot(0).IsReady());
		Press(KeyCode.Escape);
		Assert.True(Slot(0).IsEmpty());
		Press(PAD_START);
		Assert.Null(CGlobalValues.Inst.GetPlayersAssign());

		// The keyboard joins again on the slot's last character.
		Press(KeyCode.Return);
		Press(KeyCode.Return, 70);
		Press(PAD_START);
		CPlayerAssign[] players = CGlobalValues.Inst.GetPlayersAssign();
		Assert.Equal(new[] { -2, 0 }, players.Select(p => p.joystickNum));
		Assert.Equal(new[] { 3, 1 }, players.Select(p => p.character.id));
		Assert.NotNull(CGlobalValues.Inst.GetMatchData());
		Engine.Run(30);
		Assert.True(Menu<CModeSelectPanel>().gameObject.activeSelf);
		Assert.Empty(Engine.errors);
	}
}
