/*
 * Checks that text components show string-table entries in the chosen language, that the
 * placeholder helpers fill in keys and numbers, and that user languages written as CSV tables
 * under the data folder's sync/lang directory are found and loaded. Each test boots a fresh world
 * with its own empty data folder. MakeText attaches the text component to a label and steps a
 * frame before any reads. ChooseLanguage writes both language options before asking the strings to
 * reload.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TextTests
{
	static CGameText MakeText(string aTemplate)
	{
		Text label = Scenes.Label("Title", null, aTemplate);
		CGameText text = label.gameObject.AddComponent<CGameText>();
		// One engine frame runs here so the new component has started before tests read its text.
		Engine.Step();
		return text;
	}

	static void ChooseLanguage(CIntegration.Lang aLang, string aOther = "")
	{
		CGameOptions.Inst.language = aLang;
		CGameOptions.Inst.otherLanguage = aOther;
		// The reload comes only after both option fields are written, so it sees the new pair.
		CGameStrings.Inst.ChangeLanguage();
	}

	[Fact]
	public void ATextShowsItsKeyInTheChosenLanguage()
	{
		World.Boot();
		CGameText text = MakeText("[PRESS_START]");
		Assert.Equal("PRESS START", text.GetText());
		Assert.Contains("PRESS START", Engine.ScreenTexts());

		ChooseLanguage(CIntegration.Lang.ES);
		Assert.Equal("PULSA START", text.GetText());
		ChooseLanguage(CIntegration.Lang.DE);
		// German is checked only to differ from English, with no exact text pinned.
		Assert.NotEqual("PRESS START", text.GetText());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PlaceholdersAreFilledIn()
	{
		World.Boot();
		Engine.Step();
		Assert.Equal("PRESS START P1", CStringConstants.FillText("[PRESS_START] [PLAYER_SHORT]1"));
		// The player index counts from zero: 1 shows as "PLAYER 2".
		Assert.Equal("PLAYER 2 WINS!", CStringConstants.ReplacePlayer(CStringConstants.SINGLE_WIN_TEXT, 1));
		Assert.Equal("ROUND 3", CStringConstants.ReplaceString(CStringConstants.ROUND_START, CStringConstants.REF_ROUND, "3"));
		Assert.Equal("TEAM 2 WINS!", CStringConstants.ReplaceString(CStringConstants.TEAM_WIN_TEXT, CStringConstants.REF_TEAM, "2"));
		// A key missing from the table shows as itself.
		Assert.Equal("NO_SUCH_KEY", CStringConstants.FillText("[NO_SUCH_KEY]"));
	}

	[Fact]
	public void AUserLanguageWithAllFiveTablesIsFoundAndChosen()
	{
		string data = World.Boot();
		string folder = Path.Combine(data, "sync", "lang");
		foreach (string table in new[] { "general", "characters", "extrarules", "stages", "tips" })
		{
			Directory.CreateDirectory(Path.Combine(folder, "PIRATE"));
			// The value is quoted so its comma stays part of the text instead of splitting the
			// row.
			File.WriteAllText(Path.Combine(folder, "PIRATE", table + ".csv"), "PRESS_START,\"PRESS START, ARR\"\n");
		}
		// Missing tables, or a folder marked to be ignored, are not offered.
		Directory.CreateDirectory(Path.Combine(folder, "HALF"));
		File.WriteAllText(Path.Combine(folder, "HALF", "general.csv"), "PRESS_START,x\n");
		Directory.CreateDirectory(Path.Combine(folder, "!DRAFT"));

		CGameText text = MakeText("[PRESS_START]");
		// Discovery runs after the folders are written, so it sees them.
		CGameStrings.Inst.FindOtherLanguages();
		Assert.Equal(new[] { "PIRATE" }, CGameStrings.Inst.GetOtherLanguages());
		ChooseLanguage(CIntegration.Lang.OTHER, "PIRATE");
		Assert.Equal("PRESS START, ARR", text.GetText());

		// An unknown user language falls back to English.
		ChooseLanguage(CIntegration.Lang.OTHER, "KLINGON");
		Assert.Equal("PRESS START", text.GetText());
	}

	[Fact]
	public void AUserLanguageInALowerCaseFolderLoadsByTheNameOffered()
	{
		string folder = Path.Combine(World.Boot(), "sync", "lang", "pirate");
		Directory.CreateDirectory(folder);
		foreach (string table in new[] { "general", "characters", "extrarules", "stages", "tips" })
			File.WriteAllText(Path.Combine(folder, table + ".csv"), "PRESS_START,ARR\n");
		CGameText text = MakeText("[PRESS_START]");
		CGameStrings.Inst.FindOtherLanguages();
		// The name is taken from the offered list rather than typed, whatever case discovery
		// returns.
		ChooseLanguage(CIntegration.Lang.OTHER, CGameStrings.Inst.GetOtherLanguages()[0]);
		Assert.Equal("ARR", text.GetText());
	}
}
