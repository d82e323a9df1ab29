/*
 * Localisation keys and text helpers: the constants are keys or placeholders for CGameStrings
 * lookups. The Replace methods fetch a general string and swap a placeholder for a player number,
 * character name or given value, and FillText swaps every bracketed key in a text for its general
 * string.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class CStringConstants
{
    //UI Strings
    public const string SINGLE_WIN_TEXT = "SINGLE_WIN_TEXT";
    public const string TEAM_WIN_TEXT = "TEAM_WIN_TEXT";
    public const string ROUND_START = "ROUND";
    public const string OFFLINE = "OFFLINE";
    public const string RANDOM = "RANDOM";
    public const string UNAVAILABLE = "UNAVAILABLE";
    public const string PRESS_START = "PRESS_START";
    public const string PLAYER = "PLAYER";
    public const string PLAYER_SHORT = "PLAYER_SHORT";
    public const string TEAM = "TEAM";
    public const string TEAM_SHORT = "TEAM_SHORT";
    public const string TEXT_ROUND_NAME = "TextRound";

    public static readonly Dictionary<MatchData.TeamType, string> TEAM_MODES =
        new Dictionary<MatchData.TeamType, string>()
        {
            {MatchData.TeamType.SINGLE, "MODE_SINGLE"},
            {MatchData.TeamType.TEAM, "MODE_TEAMS"},
        };

    public const string BEAT_TIME = "BEAT_TIME";
    public const string CHALLENGE_NO_DIE = "CHALLENGE_NO_DIE";

    //Strings referencers
    public const string REF_PLAYER = "%P";
    public const string REF_ROUND = "%R";
    public const string REF_TEAM = "%T";
    /// <summary>
    /// Same text as REF_TEAM, so replacing either one fills every %T in the string.
    /// </summary>
    public const string REF_TIME = "%T";

    //A string with references to general texts
    public static string ReplacePlayer(string aKey, int aPlayer)
    {
        // Player numbers are shown from 1, so aPlayer 0 turns %P into 1.
        return CGameStrings.Inst.GetGeneral(aKey).Replace(REF_PLAYER, (aPlayer + 1).ToString());
    }

    public static string ReplacePlayerName(string aKey, int aPlayer)
    {
        // Uses the localised name of the character that player aPlayer has.
        return CGameStrings.Inst.GetGeneral(aKey).Replace(REF_PLAYER, CGameStrings.Inst.GetCharacters(CGameManager.Inst.GetPlayer(aPlayer).GetCharacter().name));
    }

    public static string ReplaceString(string aKey, string aRef, string aValue)
    {
        return CGameStrings.Inst.GetGeneral(aKey).Replace(aRef, aValue);
    }

    public static string ReplaceGameString(string aString, string aRef, string aValue)
    {
        // Works on text already in hand, so no key lookup happens here.
        return aString.Replace(aRef, aValue);
    }

    public static string FillText(string aText)
    {
        // Lazy matching stops each key at its first ']', so "[A] and [B]" yields two keys, and \s
        // lets a key span a line break.
        return Regex.Replace(aText, @"\[((\s*?.*?)*?)\]", Replace);
    }

    private static string Replace(Match tMatch)
    {
        //We have to remove the '[' and ']' first of all
        string key = tMatch.Value.Substring(1, tMatch.Value.Length - 2);

        // The inner text, spaces included, is the lookup key.
        return CGameStrings.Inst.GetGeneral(key);
    }
}
