using System;
using System.Linq;
using GartaLio.ObmeLio;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The players scene: joining and picking characters, the mode, the variants and the stage.
/// </summary>
public class PlayersTests
{
	const KeyCode PAD_ACCEPT = KeyCode.Joystick1Button0;
	const KeyCode PAD_BACK = KeyCode.Joystick1Button1;
	const KeyCode PAD_NEXT_SKIN = KeyCode.Joystick1Button6;
	const KeyCode PAD_START = KeyCode.Joystick1Button9;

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
		// NOVA's second palette is unlocked; HEX is the last character a fresh save offers.
		Open(false, () => CGlobalValues.Unlockables.UnlockItem(CUnlockables.Type.Palette, 1, 1));
		Press(KeyCode.Return);
		Press(PAD_ACCEPT);
		Assert.Equal(-2, Slot(0).GetJoystick());
		Assert.Equal(0, Slot(1).GetJoystick());
		Assert.Equal(1, Slot(1).GetAssign().character.id);

		// Left from the first character wraps past the locked ECHO to HEX, which the keyboard locks in.
		Press(KeyCode.LeftArrow);
		Assert.Equal(3, Slot(0).GetAssign().character.id);
		Press(KeyCode.Return, 70);
		Assert.True(Slot(0).IsReady());
		// The pad, past VOLT, cannot lock HEX too.
		PadStick(1);
		PadStick(1);
		Assert.Equal(3, Slot(1).GetAssign().character.id);
		Press(PAD_ACCEPT, 70);
		Assert.False(Slot(1).IsReady());
		PadStick(-1);
		PadStick(-1);
		Press(PAD_ACCEPT, 70);
		Assert.True(Slot(1).IsReady());
		// NOVA's skins: its unlocked palette, then the original colours again.
		Material skin = Slot(1).GetComponentInChildren<SpriteRenderer>().material;
		Press(PAD_NEXT_SKIN);
		Assert.Equal((1, 1f), (Slot(1).GetAssign().palette, skin.GetFloat("_SwapActive")));
		Press(PAD_NEXT_SKIN);
		Assert.Equal((-1, 0f), (Slot(1).GetAssign().palette, skin.GetFloat("_SwapActive")));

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

	/// <summary>
	/// A fresh save offers the four characters a full lobby needs; the fifth is the locked one.
	/// </summary>
	[Fact]
	public void FourPlayersOnAFreshSaveReadyFourCharactersAndGoOn()
	{
		Open(false, () => Engine.SetJoystickNames("USB Gamepad", "USB Gamepad", "USB Gamepad"));
		KeyCode[] accepts = { KeyCode.Return, PAD_ACCEPT, KeyCode.Joystick2Button0, KeyCode.Joystick3Button0 };
		foreach (KeyCode accept in accepts)
			Press(accept);
		foreach (KeyCode accept in accepts)
			Press(accept, 70);
		Assert.All(Enumerable.Range(0, 4), i => Assert.True(Slot(i).IsReady()));
		Press(PAD_START);
		Assert.Equal(new[] { 0, 1, 2, 3 }, CGlobalValues.Inst.GetPlayersAssign().Select(p => p.character.id));
		Engine.Run(30);
		Assert.True(Menu<CModeSelectPanel>().gameObject.activeSelf);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ACharacterHeldInTheHighestSlotStaysTakenAfterALowerSlotEmpties()
	{
		Open(false, () => Engine.SetJoystickNames("USB Gamepad", "USB Gamepad"));
		Press(KeyCode.Return);
		Press(PAD_ACCEPT);
		Press(KeyCode.Joystick2Button0);
		Press(KeyCode.Joystick2Button0, 70);
		Assert.True(Slot(2).IsReady());
		// The keyboard leaves; the first pad moves to the second pad's character and cannot lock it.
		Press(KeyCode.Escape);
		PadStick(1);
		Assert.Same(Slot(2).GetAssign().character, Slot(1).GetAssign().character);
		Press(PAD_ACCEPT, 70);
		Assert.False(Slot(1).IsReady());
	}

	[Fact]
	public void AJoinSkipsEveryHeldCharacterAndClearingEmptiesEverySlot()
	{
		Open(false, () => Engine.SetJoystickNames("USB Gamepad", "USB Gamepad"));
		Press(KeyCode.Return);
		Press(PAD_ACCEPT);
		Press(KeyCode.Joystick2Button0);
		// The keyboard wraps to the last character and the first pad steps onto the second pad's;
		// joining again, the first pad steps past both.
		Press(KeyCode.LeftArrow);
		PadStick(1);
		Press(PAD_BACK);
		Press(PAD_ACCEPT);
		Assert.Equal(new[] { 3, 0, 2 }, Enumerable.Range(0, 3).Select(i => Slot(i).GetCharNum()));

		Press(PAD_BACK);
		CCharacterSelect.Inst.ClearPlayers();
		Assert.All(Enumerable.Range(0, 4), i => Assert.True(Slot(i).IsEmpty()));
		Slot(0).SetUnavailable();
		Assert.Contains(World.Say("UNAVAILABLE"), Engine.ScreenTexts());
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The keyboard (MERLA) and the pad (NOVA) join, ready up and go on to the mode select.
	/// </summary>
	static void ToModeSelect()
	{
		Open(false);
		Press(KeyCode.Return);
		Press(PAD_ACCEPT);
		Press(KeyCode.Return, 70);
		Press(PAD_ACCEPT, 70);
		Press(PAD_START);
	}

	static void Down(int aTimes)
	{
		for (int i = 0; i < aTimes; i++)
			Press(KeyCode.DownArrow, 10);
	}

	/// <summary>
	/// Accepts the stage shown and returns the menu the players menu then opens.
	/// </summary>
	static CMenu AcceptStage()
	{
		Engine.Press(KeyCode.Return);
		Engine.Run(2);
		Assert.Empty(Engine.errors);
		return (CMenu)Engine.Get(Menu<CPlayersMenu>(), "_nextMenu");
	}

	static CStage ChosenStage()
	{
		return (CStage)Engine.Get(CGlobalValues.Inst, "_stage");
	}

	static int Value(string aOption)
	{
		return Menu<CModeSelectPanel>().transform.Find(aOption).GetComponentInChildren<CRangeSelect>(true).value;
	}

	[Fact]
	public void ModesResetTheirOptionsAndConfirmWritesTheMatchDataThenTeamsGoToTheTeamRoom()
	{
		ToModeSelect();
		Assert.Equal(3, Value("Lives"));
		Down(2);
		Press(KeyCode.RightArrow);
		Assert.Equal(4, Value("Lives"));
		// The next mode, Time Attack, has its own defaults and shows time instead of lives.
		Press(KeyCode.UpArrow, 10);
		Press(KeyCode.UpArrow);
		Press(KeyCode.RightArrow);
		Assert.Equal(new[] { 1, 2, 3 }, new[] { Value("Lives"), Value("Time"), Value("Wins") });
		Assert.False(Menu<CModeSelectPanel>().transform.Find("Lives").gameObject.activeSelf);
		Down(1);
		Press(KeyCode.RightArrow);
		Down(1);
		Press(KeyCode.RightArrow);
		Down(3);
		Press(KeyCode.Return);

		MatchData data = CGlobalValues.Inst.GetMatchData();
		Assert.Equal(0, CGlobalValues.currentMode);
		Assert.Equal((false, true, 1, 3, 3), (data.useLives, data.useTime, data.lives, data.time, data.wins));
		Assert.Equal(MatchData.TeamType.TEAM, data.team);
		Assert.Equal(2, data.numberOfTeams);
		Assert.True(Menu<CStageSelect>().gameObject.activeSelf);

		Press(KeyCode.RightArrow);
		Assert.IsType<CTeamSelectPanel>(AcceptStage());
		Assert.Same(CGlobalValues.Stages[CGlobalValues.StagesOrder[0]], ChosenStage());
	}

	[Fact]
	public void VariantsSwitchRulesAndTheirPartnersRandomiseResetAndComeBackFromSlotsAndTheMode()
	{
		ToModeSelect();
		Down(4);
		Press(KeyCode.Return);
		CExtraRulesToggle[] toggles = Menu<CVariantsMenu>().GetComponentsInChildren<CExtraRulesToggle>();
		Assert.Equal(26, toggles.Length);
		Func<CExtraRules.Rules> rules = () => CGlobalValues.Inst.GetMatchData().extraRules.rules.rulesMask;
		Action<CExtraRules.Rules> toggle = aRule =>
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(toggles.First(t => t.GetRule() == aRule).gameObject);
			Engine.Step();
			Press(KeyCode.Return, 10);
		};
		toggle(CExtraRules.Rules.Slow);
		Assert.Equal(CExtraRules.Rules.Slow, rules());
		// Fast shares a group with Slow, so it switches Slow off; Berserk shares none.
		toggle(CExtraRules.Rules.Fast);
		toggle(CExtraRules.Rules.Berserk);
		CExtraRules.Rules saved = CExtraRules.Rules.Fast | CExtraRules.Rules.Berserk;
		Assert.Equal(saved, rules());
		Assert.Equal(saved, (CExtraRules.Rules)toggles.Where(t => t.GetComponent<UnityEngine.UI.Toggle>().isOn).Sum(t => (int)t.GetRule()));

		// Random is selected first; below it are the save slots, then the load slots, and Reset is to its right.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(Menu<CVariantsMenu>().transform.Find("Random").gameObject);
		Engine.Step();
		Press(KeyCode.DownArrow, 10);
		Press(KeyCode.Return, 10);
		Press(KeyCode.UpArrow, 10);
		Press(KeyCode.RightArrow, 10);
		Press(KeyCode.Return, 10);
		Assert.Equal(0, (int)rules());
		Press(KeyCode.LeftArrow, 10);
		Down(2);
		Press(KeyCode.Return, 10);
		Assert.Equal(saved, rules());
		Press(KeyCode.UpArrow, 10);
		Press(KeyCode.UpArrow, 10);
		Press(KeyCode.Return, 10);
		Assert.NotEqual(0, (int)rules());
		CExtraRules.Rules random = rules();

		// Back keeps the set as the mode's rules, and the mode select shows their icons.
		Press(KeyCode.Escape);
		Assert.Equal(random, CGameSaveData.Inst.GetRules(CGlobalValues.currentMode).rules.rulesMask);
		Assert.True(Menu<CModeSelectPanel>().gameObject.activeSelf);
		Assert.Equal(Convert.ToString((int)random, 2).Count(c => c == '1'), Menu<CModeSelectPanel>().transform.Find("ExtraRules").childCount);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheVariantsAreSetAndSavedForTheModeScrolledTo()
	{
		ToModeSelect();
		Press(KeyCode.RightArrow);
		int mode = CGlobalValues.ModesOrder[1];
		Assert.Equal(mode, CGlobalValues.currentMode);
		Down(4);
		Press(KeyCode.Return);
		// Down from Random past a save and a load slot to the first row of rules (Slow), then right.
		Down(3);
		Press(KeyCode.RightArrow, 10);
		Press(KeyCode.Return, 10);
		Press(KeyCode.Escape);
		Assert.Equal(CExtraRules.Rules.SloMo, CGameSaveData.Inst.GetRules(mode).rules.rulesMask);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void VersusStagesStartWithRandomAndGoToTheReadyRoom()
	{
		ToModeSelect();
		Down(5);
		Press(KeyCode.Return);
		CStagePanel[] panels = Menu<CStageSelect>().GetComponentsInChildren<CStagePanel>();
		Assert.Equal(4, panels.Length);
		Assert.Equal(CGameStrings.Inst.GetGeneral("RANDOM"), panels[0].GetComponentInChildren<CText>().GetText());
		Assert.IsType<CPlayersReady>(AcceptStage());
		Assert.Equal(-1, ChosenStage().stage);
	}

	[Fact]
	public void ArcadeGoesOnWithOnePlayerAndRefusesTheStagesBeyondTheCleared()
	{
		Open(true, () => CProgress.Inst.clearedArcadeStages = 1);
		Press(KeyCode.Return);
		Press(KeyCode.Return, 70);
		Press(KeyCode.Return);
		CStagePanel[] panels = Menu<CStageSelect>().GetComponentsInChildren<CStagePanel>(true);
		Assert.Equal(new[] { false, false, true }, panels.Select(p => ((GameObject)Engine.Get(p, "_lock")).activeSelf));

		Press(KeyCode.RightArrow);
		Press(KeyCode.RightArrow);
		Assert.IsNotType<CPlayersReady>(AcceptStage());
		Assert.Null(ChosenStage());
		Press(KeyCode.LeftArrow);
		Assert.IsType<CPlayersReady>(AcceptStage());
		Assert.Same(CGlobalValues.ArcadeStages[1], ChosenStage());
		Assert.Equal(1, CGlobalValues.currentArcadeLevel);
	}
}
