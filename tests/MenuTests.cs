/*
 * Boots the game into its menus through the Engine test host and drives them with simulated keys,
 * checking the selected UI object by name and the texts on screen. Boot starts a new run in a data
 * folder and returns that folder, so passing it to a later Boot reads back what the earlier run
 * saved. Dispose resets the engine and starts a new run after each test. ToMenu, Choose and
 * ToOptions build on Boot in that order to reach a panel, and Key and Keys press a key and run
 * frames. Until waits on real time for the UDP phone handshake.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UDPController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : IDisposable
{
	/// <summary>
	/// xUnit disposes each test's class instance after the test, so engine state and the run do not
	/// carry into the next test.
	/// </summary>
	public void Dispose()
	{
		Engine.Reset();
		World.NewRun();
	}

	/// <summary>
	/// Starts a new run in the data folder (a new one when null): the logos are skipped with keys and
	/// the title waits with "press start".
	/// </summary>
	static string Boot(string aDataPath = null)
	{
		string path = World.Boot(false);
		// A given folder reuses an earlier run's saves; null takes the fresh folder World.Boot
		// returned.
		Engine.persistentDataPath = aDataPath ?? path;
		World.NewRun();
		Engine.LoadSceneNow(Scenes.BOOT);
		// Port 0 lets the system choose a free port; the phone test reads the port in use with
		// GetPort.
		CReceiver.Inst.SetPort(0);
		Engine.Run(5);
		// Space over 5 frames, then Return, skips the logos.
		Key(KeyCode.Space, 5);
		Key(KeyCode.Return, 1);
		World.RunToScene(Scenes.MAIN_MENU, 5);
		// In the saved language.
		Assert.True(Engine.RunUntil(() => Screen().Contains(CGameStrings.Inst.GetGeneral(CStringConstants.PRESS_START)), 200));
		Assert.Empty(Engine.errors);
		return Engine.persistentDataPath;
	}

	static void Key(KeyCode aKey, int aFrames = 3)
	{
		Engine.Press(aKey);
		Engine.Run(aFrames);
	}

	static string[] Screen()
	{
		return Engine.ScreenTexts().ToArray();
	}

	static string Selected()
	{
		GameObject selected = EventSystem.current.currentSelectedGameObject;
		// Null when nothing is selected, which is what ToMenu waits to see change.
		return selected != null ? selected.name : null;
	}

	/// <summary>
	/// From the title to the main menu, with an entry selected (the first one, or the last used).
	/// </summary>
	static CMainUiManager ToMenu()
	{
		Key(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Selected() != null, 100));
		Engine.Run(2);
		return CMainUiManager.Inst;
	}

	/// <summary>
	/// Moves down the main menu to the entry and accepts it.
	/// </summary>
	static void Choose(string aEntry)
	{
		// At most 7 presses, the number of main-menu entries, so wrapping reaches any entry; the
		// 25 frames after accepting let the panel open or the scene start.
		for (int i = 0; i < 7 && Selected() != aEntry; i++)
			Key(KeyCode.DownArrow);
		Assert.Equal(aEntry, Selected());
		Key(KeyCode.Return, 25);
	}

	[Fact]
	public void TheTitleShowsPressStartAndAKeyOpensTheMainMenu()
	{
		Boot();
		Assert.DoesNotContain("VERSUS", Screen());
		// The other panels start hidden.
		Assert.DoesNotContain("CREDITS", Screen());
		ToMenu();
		Assert.Equal("VERSUS", Selected());
		Assert.Contains("VERSUS", Screen());
		Assert.DoesNotContain("PRESS START", Screen());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheEntriesAreSelectedInTurnWrappingAroundAndExitQuits()
	{
		Boot();
		ToMenu();
		// Going down through all seven entries ends back on VERSUS; going up from VERSUS wraps to
		// EXIT, and accepting EXIT only requests a quit.
		foreach (string entry in new[] { "ARCADE", "OPTIONS", "COLORS", "CREDITS", "CONTROLLERS", "EXIT", "VERSUS" })
		{
			Key(KeyCode.DownArrow);
			Assert.Equal(entry, Selected());
		}
		Key(KeyCode.UpArrow);
		Assert.Equal("EXIT", Selected());
		Assert.False(Engine.quitRequested);
		Key(KeyCode.Return);
		Assert.True(Engine.quitRequested);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EachEntryOpensItsPanelAndBackReturnsToTheMenuThenToTheTitle()
	{
		Boot();
		CMainUiManager manager = ToMenu();
		// Panels and entry names are paired by index.
		CMenu[] panels = { manager._optionsPanel, manager._colorsMenu, manager._creditsPanel, manager._udpControllerMenu };
		string[] entries = { "OPTIONS", "COLORS", "CREDITS", "CONTROLLERS" };
		for (int i = 0; i < panels.Length; i++)
		{
			Choose(entries[i]);
			Assert.Same(panels[i], manager.GetActiveMenu());
			Assert.True(panels[i].gameObject.activeSelf);
			Assert.False(manager._mainMenuPanel.gameObject.activeSelf);
			// Back returns to the main menu with the same entry still selected; the final Escape
			// after the loop returns to the title.
			Key(KeyCode.Escape, 25);
			Assert.Same(manager._mainMenuPanel, manager.GetActiveMenu());
			Assert.Equal(entries[i], Selected());
		}
		Key(KeyCode.Escape, 10);
		Assert.True(Engine.RunUntil(() => Screen().Contains("PRESS START"), 200));
		Assert.DoesNotContain("VERSUS", Screen());
		Assert.Empty(Engine.errors);

		// Reopening from the title selects the last used entry, CONTROLLERS; from there Choose
		// wraps down through EXIT to VERSUS.
		ToMenu();
		Assert.Equal("CONTROLLERS", Selected());
		Choose("VERSUS");
		Assert.Equal(Scenes.GAME, Engine.activeScene);
		Assert.False(CGlobalValues.ArcadeModeOn);

		// Back held in character select comes back to the menu, its entries driven by the keys.
		Engine.Hold(KeyCode.Escape);
		World.RunToScene(Scenes.MAIN_MENU, 300);
		Engine.Release(KeyCode.Escape);
		Key(KeyCode.DownArrow);
		Assert.Equal("ARCADE", Selected());
	}

	[Fact]
	public void ComingBackFromCharacterSelectTheMenuShowsTheTitle()
	{
		Boot();
		ToMenu();
		Choose("VERSUS");
		Engine.Hold(KeyCode.Escape);
		World.RunToScene(Scenes.MAIN_MENU, 300);
		Engine.Release(KeyCode.Escape);
		Engine.Run(5);
		Assert.True(((RectTransform)Engine.Get(CMainUiManager.Inst._mainMenuPanel, "_splashTitle")).gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheLastMatchStandingsShowOnceAMatchWasPlayed()
	{
		string data = Boot();
		CMainUiManager manager = ToMenu();
		CScreenContent content = (CScreenContent)Engine.Get(manager._mainMenuPanel, "_screenContent");
		// With no saved match the last-match block is hidden and the empty placeholder is shown.
		Assert.False(((Component)Engine.Get(content, "_lastMatch")).gameObject.activeSelf);
		Assert.True(((GameObject)Engine.Get(content, "_empty")).activeSelf);
		Assert.DoesNotContain("LAST MATCH", Screen());
		// Two teams: the second (character 3) won, the first (character 0) came second.
		CMatchDataCollection.RegisterMatch(0, false, 60, new[] { 2, 1 }, new[] { 0, 3 }, new[] { 0, 1 });
		// Saved to disk so the next Boot on the same folder reads it.
		CMatchDataCollection.Save();

		Boot(data);
		manager = ToMenu();
		content = (CScreenContent)Engine.Get(manager._mainMenuPanel, "_screenContent");
		CMatchDataTeam[] rows = (CMatchDataTeam[])Engine.Get(Engine.Get(content, "_lastMatch"), "_data");
		Assert.False(((GameObject)Engine.Get(content, "_empty")).activeSelf);
		Assert.Contains("LAST MATCH", Screen());
		// Four team rows with two in use; each shows one portrait and its place, the winning team
		// (character 3) first.
		Assert.Equal(new[] { true, true, false, false }, rows.Select(r => r.gameObject.activeSelf));
		for (int i = 0; i < 2; i++)
		{
			Image[] portraits = (Image[])Engine.Get(rows[i], "_portraits");
			Assert.Same(CGlobalValues.Characters[i == 0 ? 3 : 0].portrait, portraits[0].sprite);
			Assert.False(portraits[1].gameObject.activeSelf);
			Assert.Equal((i + 1).ToString(), ((Text)Engine.Get(rows[i], "_place")).text);
		}
		Assert.Empty(Engine.errors);

		// Arcade also loads the game scene, this time with arcade mode on.
		Choose("ARCADE");
		Assert.Equal(Scenes.GAME, Engine.activeScene);
		Assert.True(CGlobalValues.ArcadeModeOn);
	}

	/// <summary>
	/// Runs frames until the condition holds, giving the loopback socket time between them.
	/// </summary>
	static void Until(Func<bool> aCondition)
	{
		// At most 300 rounds of a 2 ms sleep plus one frame; after that the condition must hold.
		for (int i = 0; i < 300 && !aCondition(); i++)
		{
			Thread.Sleep(2);
			Engine.Step();
		}
		Assert.True(aCondition());
	}

	[Fact]
	public void ThePhonePanelBroadcastsAndShowsAPhoneThatConnectsInItsSlot()
	{
		Boot();
		ToMenu();
		Choose("CONTROLLERS");
		Assert.Contains("1 NOT CONNECTED", Screen());
		using (UdpClient phone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			IPEndPoint game = new IPEndPoint(IPAddress.Loopback, CReceiver.Inst.GetPort());
			byte[] message = null;
			// ID_REQUEST goes to the game's port; the reply carries an assigned id that is sent
			// back in a second handshake, which fills slot 1.
			CConstants.SetHandshake(ref message, CConstants.ID_REQUEST);
			phone.Send(message, message.Length, game);
			IPEndPoint from = null;
			Until(() => phone.Available > 0);
			CConstants.SetHandshake(ref message, CConstants.GetAssignedID(phone.Receive(ref from)));
			phone.Send(message, message.Length, game);
			Until(() => Screen().Contains("1 CONNECTED"));
		}
		// The socket is closed by this point, yet slot 1 still shows connected and slot 2 does
		// not.
		Assert.Contains("1 CONNECTED", Screen());
		Assert.Contains("2 NOT CONNECTED", Screen());
		Key(KeyCode.Escape, 25);
		Assert.Equal("CONTROLLERS", Selected());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheCreditsScrollWithUpAndDownAndBackReturns()
	{
		Boot();
		CMainUiManager manager = ToMenu();
		Choose("CREDITS");
		ScrollRect scroll = (ScrollRect)Engine.Get(manager._creditsPanel, "_scrollRect");
		Assert.Contains("CREDITS", Screen());
		// A ScrollRect's verticalNormalizedPosition is 1 at the top and falls toward 0: 30 frames
		// of Down must lower it by more than 0.2, and 10 frames of Up raise it again.
		float top = scroll.verticalNormalizedPosition;
		Engine.Hold(KeyCode.DownArrow);
		Engine.Run(30);
		Engine.Release(KeyCode.DownArrow);
		float down = scroll.verticalNormalizedPosition;
		Assert.True(down < top - 0.2f);
		Engine.Hold(KeyCode.UpArrow);
		Engine.Run(10);
		Engine.Release(KeyCode.UpArrow);
		Assert.True(scroll.verticalNormalizedPosition > down);
		Key(KeyCode.Escape, 25);
		Assert.Same(manager._mainMenuPanel, manager.GetActiveMenu());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheDemoMakesThePlayersFromTheCharacterOrderAndTheSavedColours()
	{
		Boot();
		// The colours are saved, then a new run starts so the demo reads them from disk.
		CGameOptions.Inst.colors = new[] { 5, 1, 2, 3 };
		CGameOptions.Save();
		World.NewRun();
		Engine.LoadSceneNow(Scenes.DEMO);
		Engine.Run(5);
		// Players2 starts selected; three Downs reach KEYBOARD, Return adds it, two Ups return to
		// Players3, and Return confirms three players.
		Assert.Equal("Players2", Selected());
		CDemoMenu demo = UnityEngine.Object.FindObjectOfType<CDemoMenu>();
		GameObject[] controllers = (GameObject[])Engine.Get(demo, "_controllers");
		// The keyboard takes the last of the three slots.
		for (int i = 0; i < 3; i++)
			Key(KeyCode.DownArrow);
		Assert.Equal("KEYBOARD", Selected());
		Key(KeyCode.Return);
		Key(KeyCode.UpArrow);
		Key(KeyCode.UpArrow);
		Assert.Equal("Players3", Selected());
		Assert.Equal(new[] { true, true, false, false }, controllers.Select(c => c.activeSelf));
		Assert.True(((GameObject)Engine.Get(demo, "_keyboard")).activeSelf);
		Key(KeyCode.Return, 1);

		CPlayerAssign[] players = CGlobalValues.Inst.GetPlayersAssign();
		Assert.Equal(3, players.Length);
		for (int i = 0; i < players.Length; i++)
		{
			Assert.Same(CGlobalValues.Characters[CGlobalValues.CharactersOrder[i]], players[i].character);
			Assert.Equal(CGlobalValues.OptionalColors[new[] { 5, 1, 2 }[i]], players[i].color);
			Assert.Equal(i, players[i].team);
		}
		// Pads 0 and 1 come first, and the keyboard, numbered -2, takes the third slot.
		Assert.Equal(new[] { 0, 1, -2 }, players.Select(p => p.joystickNum));
		Assert.True(players[2].isKeyboard);
		MatchData match = CGlobalValues.Inst.GetMatchData();
		// Each player has its own team, with lives from the first mode in ModesOrder.
		Assert.Equal(3, match.numberOfTeams);
		Assert.Equal(CGlobalValues.Modes[CGlobalValues.ModesOrder[0]].defaultLives, match.lives);
		// The move to the ready room has begun.
		Assert.Same(Engine.Get(demo, "_ready"), Engine.Get(demo, "_nextMenu"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TwoPadsStartTheDemoReadyUpInTheReadyRoomAndTheStageLoads()
	{
		World.Boot();
		Engine.SetJoystickNames("USB Gamepad", "USB Gamepad");
		// Loaded through SceneManager with two pad names; Return over 120 frames starts the demo
		// with both pads.
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.DEMO);
		World.RunToScene(Scenes.DEMO, 5);
		Engine.Run(5);
		Key(KeyCode.Return, 120);
		// Each pad grabs the item at hand and throws it at its target.
		foreach (KeyCode grab in new[] { KeyCode.Joystick1Button2, KeyCode.Joystick2Button2 })
		{
			// The first press grabs and the second, 10 frames later, throws; 30 frames let the
			// item reach the target.
			Key(grab, 10);
			Key(grab, 30);
		}
		Assert.True(Engine.RunUntil(() => CGameManager.Inst != null, 200));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void KonamiCodeOnTheTitleUnlocksTheTemporaryItemsForThisRunOnly()
	{
		Boot();
		int[] items = CGlobalValues.Unlockables.tempUnlockables;
		Assert.DoesNotContain(items, id => CProgress.Inst.IsUnlocked(id));
		// The nine letters of KONAMICOD unlock nothing; the tenth key, E, completes the code.
		foreach (char letter in "KONAMICOD")
			Key((KeyCode)Enum.Parse(typeof(KeyCode), letter.ToString()), 1);
		Assert.DoesNotContain(items, id => CProgress.Inst.IsUnlocked(id));
		Key(KeyCode.E, 1);
		Assert.All(items, id => Assert.True(CProgress.Inst.IsUnlocked(id)));
		Assert.True(CGlobalValues.Unlockables.IsUnlocked(CUnlockables.Type.Character, 4));
		// Still on the title; nothing was saved.
		Assert.Contains("PRESS START", Screen());
		// Reloading progress from disk shows the unlocks were never saved.
		CProgress.Load();
		Assert.DoesNotContain(true, CProgress.Inst.unlocked);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// A new run to the options panel, its first option (the master volume) selected.
	/// </summary>
	static COptionsMenu ToOptions(string aDataPath = null)
	{
		Boot(aDataPath);
		CMainUiManager manager = ToMenu();
		Choose("OPTIONS");
		Assert.Equal("MASTER_VOLUME", Selected());
		return manager._optionsPanel;
	}

	static void Keys(KeyCode aKey, int aTimes)
	{
		for (int i = 0; i < aTimes; i++)
			Key(aKey);
	}

	static float MixerValue(string aParam)
	{
		float value;
		((UnityEngine.Audio.AudioMixer)Engine.Get(CAudioManager.Inst, "_masterMixer")).GetFloat(aParam, out value);
		return value;
	}

	[Fact]
	public void VolumesApplyAtOnceAreSavedOnLeavingAndRestoredAtTheNextBoot()
	{
		ToOptions();
		Key(KeyCode.LeftArrow);
		// One Left lowers the master volume a step, from 1 to 0.9 at once; two Lefts on music give
		// 0.8, and the mixer's musicVol drops below 0.
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Key(KeyCode.DownArrow);
		Keys(KeyCode.LeftArrow, 2);
		Assert.Equal(0.8f, CSaveLoad.options.musicVolume, 3);
		Assert.True(MixerValue("musicVol") < 0);
		string data = Engine.persistentDataPath;
		// The saved file still holds 1 for master volume, because saving waits until the panel is
		// left.
		COptions saved = new COptions();
		CSaveLoad.Load(ref saved, "options");
		Assert.Equal(1f, saved.masterVolume);
		Key(KeyCode.Escape, 25);
		Assert.Same(CMainUiManager.Inst._mainMenuPanel, CMainUiManager.Inst.GetActiveMenu());

		// A new boot on the same folder restores both volumes.
		Boot(data);
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Assert.Equal(0.8f, CSaveLoad.options.musicVolume, 3);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void DisplayOptionsApplyAndAreSaved()
	{
		COptionsMenu options = ToOptions();
		string data = Engine.persistentDataPath;
		// Three Downs reach the fullscreen toggle; the listener counts change events, one per
		// Return.
		Keys(KeyCode.DownArrow, 3);
		int changes = 0;
		((Toggle)Engine.Get(options, "_fullscreen")).onValueChanged.AddListener(aOn => changes++);
		Key(KeyCode.Return);
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Equal(1, changes);
		// Alt+F toggles it anywhere.
		Engine.Hold(KeyCode.LeftAlt);
		Key(KeyCode.F);
		Engine.Release(KeyCode.LeftAlt);
		Assert.True(UnityEngine.Screen.fullScreen);
		// A second Alt+F turns fullscreen back off.
		Engine.Hold(KeyCode.LeftAlt);
		Key(KeyCode.F);
		Engine.Release(KeyCode.LeftAlt);
		// The resolution list wraps from the last (the current 1920 x 1080) to the first.
		Key(KeyCode.DownArrow);
		Key(KeyCode.RightArrow);
		// Down and Left on quality, then Down and Left on screen shake, each lower their value one
		// step.
		Key(KeyCode.DownArrow);
		Key(KeyCode.LeftArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.LeftArrow);
		Assert.Equal(0.8f, CGameOptions.Inst.screenShakeIntensity, 3);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.False(CGameOptions.Inst.chromaticAberration);
		// Resolution and quality apply on leaving.
		Assert.Equal(1920, UnityEngine.Screen.width);
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Key(KeyCode.Escape, 25);
		// Leaving with Escape applies the chosen resolution and quality: 1280 wide, quality 2.
		Assert.Equal(1280, UnityEngine.Screen.width);
		Assert.Equal(2, QualitySettings.GetQualityLevel());

		// All six settings come back on the next boot from the same folder.
		Boot(data);
		Assert.Equal(new object[] { false, 1280, 720, 2, 0.8f, false }, new object[] { UnityEngine.Screen.fullScreen, UnityEngine.Screen.width,
			UnityEngine.Screen.height, QualitySettings.GetQualityLevel(), CGameOptions.Inst.screenShakeIntensity, CGameOptions.Inst.chromaticAberration });
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InAWindowTheOptionsKeepTheWindowsSize()
	{
		Boot();
		// Windowed at 1280 x 720 before the panel opens; leaving the panel must keep that width.
		UnityEngine.Screen.SetResolution(1280, 720, false);
		ToMenu();
		Choose("OPTIONS");
		Key(KeyCode.Escape, 25);
		Assert.Equal(1280, UnityEngine.Screen.width);
	}

	[Fact]
	public void ChoosingSpanishChangesTheTextsOnScreenAndIsSaved()
	{
		ToOptions();
		string data = Engine.persistentDataPath;
		// Up from the first option wraps to the last ones: back, erase, defaults, language.
		Keys(KeyCode.UpArrow, 4);
		Assert.Contains("ENGLISH", Screen());
		// Right on the language option switches to Spanish and the texts change at once; the next
		// boot keeps ES and its title text.
		Key(KeyCode.RightArrow);
		Assert.Contains("VOLUMEN GENERAL", Screen());
		Assert.DoesNotContain("MASTER VOLUME", Screen());
		Key(KeyCode.Escape, 25);
		Assert.Contains("OPCIONES", Screen());

		Boot(data);
		Assert.Equal(CIntegration.Lang.ES, CGameOptions.Inst.language);
		Assert.Contains("PULSA START", Screen());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void DefaultsRestoreTheOptionsAndErasingProgressAsksFirst()
	{
		Boot();
		CProgress.Inst.UnlockItem(0);
		CMatchDataCollection.RegisterMatch(0, false, 60, new[] { 1, 2 }, new[] { 0, 1 }, new[] { 0, 1 });
		CMatchDataCollection.Save();
		COptionsMenu options = ToOptions(Engine.persistentDataPath);
		// Left lowers the master volume to 0.9 so that Defaults has something to restore; three
		// Ups wrap to DEFAULTS.
		Key(KeyCode.LeftArrow);
		Keys(KeyCode.UpArrow, 3);
		Assert.Equal("DEFAULTS", Selected());
		Key(KeyCode.Return, 10);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(1f, CSaveLoad.options.masterVolume);

		// No, then Back, keep the data; Yes wipes it.
		Key(KeyCode.DownArrow);
		CConfirmPopup popup = (CConfirmPopup)Engine.Get(options, "_popup");
		// NO starts selected; accepting it or pressing Escape closes the popup with focus back on
		// ERASE_PROGRESS, and the unlock and the match are kept.
		foreach (KeyCode answer in new[] { KeyCode.Return, KeyCode.Escape })
		{
			Key(KeyCode.Return);
			Assert.True(popup.IsVisible());
			Assert.Equal("NO", Selected());
			Assert.Contains(CGameStrings.Inst.GetGeneral("ERASE_PROGRESS_WARNING"), Screen());
			Key(answer);
			Assert.False(popup.IsVisible());
			Assert.Equal("ERASE_PROGRESS", Selected());
			Assert.Same(options, CMainUiManager.Inst.GetActiveMenu());
			Assert.True(CProgress.Inst.IsUnlocked(0));
			Assert.Equal(1, CMatchDataCollection.GetTotalMatches());
		}
		Key(KeyCode.Return);
		// Left moves to YES; accepting wipes the data, and a new run reading from disk shows
		// nothing unlocked and no matches.
		Key(KeyCode.LeftArrow);
		Assert.Equal("YES", Selected());
		Key(KeyCode.Return);
		Assert.False(popup.IsVisible());
		World.NewRun();
		Assert.False(CProgress.Inst.IsUnlocked(0));
		Assert.Equal(0, CMatchDataCollection.GetTotalMatches());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ASlotsColourIsChosenFromTheFreeOnesAndSaved()
	{
		Boot();
		CMainUiManager manager = ToMenu();
		Choose("COLORS");
		Assert.Equal("Player1", Selected());
		// Return on the first slot opens its palette with the first colour selected.
		Key(KeyCode.Return, 10);
		CColorButton slot = ((CColorButton[])Engine.Get(manager._colorsMenu, "_buttons"))[0];
		CColorElement[] colors = (CColorElement[])Engine.Get(slot, "_buttons");
		Assert.Same(colors[0].gameObject, EventSystem.current.currentSelectedGameObject);
		// The other slots hold colours 1 to 3.
		Assert.Equal(new[] { true, false, false, false, true, true, true, true }, colors.Select(c => c.GetButton().interactable));
		// After Right and Return the palette is still open; Down and Return close it, back on
		// Player1, with colour 5 for slot 0.
		Key(KeyCode.RightArrow);
		Key(KeyCode.Return);
		Assert.True(slot.InMenu());
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.False(slot.InMenu());
		Assert.Equal("Player1", Selected());
		Assert.Equal(5, CGameOptions.Inst.colors[0]);
		Key(KeyCode.Escape, 25);
		Assert.Same(manager._mainMenuPanel, manager.GetActiveMenu());

		// A new run reloads the colours from disk: only slot 0 has changed.
		World.NewRun();
		Assert.Equal(new[] { 5, 1, 2, 3 }, CGameOptions.Inst.colors);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AnEffectLastsItsClipAtItsPitchAndATimedPitchChangeEndsAtItsTarget()
	{
		World.Boot();
		CAudioManager audio = CAudioManager.Inst;
		AudioClip clip = new AudioClip();
		// A clip played at pitch 0.5 is still alive after 90 frames.
		CAudioSource source = audio.PlayFX(clip);
		source.SetPitch(0.5f);
		source.PlayClip();
		Engine.Run(90);
		Assert.False(source.IsDead());
		// Back from the pool at pitch 1, it lasts the clip's second, not its last pitch's two.
		source.Stop();
		Engine.Step();
		Assert.Same(source, audio.PlayFX(clip));
		Engine.Run(80);
		Assert.True(source.IsDead());

		// A timed pitch change to 2 over 0.5 seconds ends exactly at 2 after 40 frames; the same
		// source handed out again from the pool is back at pitch 1 one frame later.
		audio.SetPitch(source, 2f, 0.5f);
		Engine.Run(40);
		Assert.Equal(2f, source.GetPitch());
		Assert.Same(source, audio.PlayFX(clip));
		Engine.Step();
		Assert.Equal(1f, source.GetPitch());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AColourGridWithAPartialLastRowIsTallEnoughToScrollToIt()
	{
		Boot();
		CMainUiManager manager = ToMenu();
		GridLayoutGroup grid = (GridLayoutGroup)Engine.Get(((CColorButton[])Engine.Get(manager._colorsMenu, "_buttons"))[0], "_colorGrid");
		// Set before the panel opens, so the grid is laid out three to a row.
		grid.constraintCount = 3;
		Choose("COLORS");
		// Eight colours in rows of three: three rows.
		Assert.Equal(3 * grid.cellSize.y, ((RectTransform)grid.transform).sizeDelta.y);
	}

	/// <summary>
	/// PutUnder from another parent lands just before its target; a same-parent cursor glides from
	/// its own anchors.
	/// </summary>
	[Fact]
	public void WidgetsLandWhereTheyArePutAndTheCursorGlidesFromWhereItIsToItsTarget()
	{
		World.Boot(false);
		Transform parent = Scenes.UI("Panel", null).transform;
		RectTransform target = (RectTransform)Scenes.UI("Target", parent).transform;
		Scenes.UI("Moved", null).AddComponent<CSelectableObject>().PutUnder((RectTransform)Scenes.UI("Next", parent).transform);
		// Moved lands just before Next, its new sibling, after Target.
		Assert.Equal(new[] { "Target", "Moved", "Next" }, parent.Cast<Transform>().Select(t => t.name));

		// Target's anchors are set to one; the same-parent cursor glides from its own anchors, so
		// one frame later its anchorMin is at zero.
		target.anchorMin = target.anchorMax = Vector2.one;
		CCursorSelect same = Scenes.UI("Same", parent).AddComponent<CCursorSelect>().Set("_sameParent", true);
		same.Select(target);
		Engine.Step();
		Assert.Equal(Vector2.zero, same.GetTransform().anchorMin);
	}
}
