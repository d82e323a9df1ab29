/*
 * Shared names and numbers: save file and directory names, tags, resource names, layer names,
 * achievement ids and thresholds, plus a helper that creates a directory when it is missing.
 */
using UnityEngine;
using System.IO;

public class CGameConstants
{
    public const string GAME_DATA_SAVE = "GameData";
    public const string GAME_OPTIONS_SAVE = "GameOptions";
    public const string MATCH_DATA_SAVE = "matchData";
    public const string PROGRESS_SAVE = "progress";
    public const string PROGRESS_DIR = "progress";
    public const string CONTROLLER_SCHEMES_SAVE = "Controllers";
    public const string SYNC_DIR = "sync";

    /// <summary>
    /// Four entries, one for each of up to four players.
    /// </summary>
    public static readonly string[] SPRITES_PLAYER = new string[]{
															"char_1",
															"char_2",
															"char_3",
															"char_4"};

    public static string GRAFFITI_LAYER = "Graffiti";

    /// <summary>
    /// Axis magnitude an input must reach to count as pressed, on the usual -1 to 1 axis range.
    /// </summary>
    public const float INPUT_AXIS_THRESHOLD = 0.7f;

    #region Tags
    public const string TAG_PLAYER = "Player";
    public const string TAG_ELEVATOR = "Elevator";
    public const string TAG_ITEM = "Item";
    public const string TAG_GLASS = "Glass";
    public const string TAG_PORTAL = "Portal";
    public const string TAG_ENEMY = "Enemy";
    #endregion

    #region Resources

    public const string PLAYER_PREFAB = "pref_player";

    public const string PLAYER_HUD = "panel_player";
    public const string EMPTY_HUD = "panel_empty";

    /// <summary>
    /// One HUD texture for each of four player slots, in slot order.
    /// </summary>
    public static readonly string[] PLAYER_HUD_TEXTURES = new string[]{
														"tex_Player1HUD", 
														"tex_Player2HUD",
														"tex_Player3HUD",
														"tex_Player4HUD"};

    public const string PODIUM_TEXTURE = "tex_PodiumCamera";

    
    #endregion

    #region layer names
    //RERUIRES UPDATE WHEN CHANGING LAYERS
    public const string LAYERNAME_DEFAULT = "Default";
    public const string LAYERNAME_ITEMS = "Item";
    #endregion

    #region Achievements
    /// <summary>
    /// Achievement ids; ARCADE is the last value.
    /// </summary>
    public enum Achievement
    {
        PING_PONG,
        ROCKET_AWAY,
        SHOW_OFF,
        BAD_LUCK,
        BIG_BANG,
        UNTOUCHABLE,
        RECYCLER,
        BANANA,
        DEADLY_GAZE,
        AGILE_MANEUVERS,
        FLAWLESS_VICTORY,
        NO_MANUAL,
        WAIT,
        PEEK_A_BOO,
        RUMPUS,
        ARCADE
    }

    public const int BAD_LUCK_GLASS_AMOUNT = 200;
    public const int UNTOUCHABLE_BOUNCE_AMOUNT = 500;
    public const int RECYCLER_GRAB_AMOUNT = 500;


    /// <summary>
    /// Does nothing if the directory exists; Directory.CreateDirectory also creates any missing
    /// parent directories.
    /// </summary>
    public static void CheckAndCreateDir(string aDir)
    {
        if (!Directory.Exists(aDir))
        {
            Directory.CreateDirectory(aDir);
        }
    }
    /// <summary>
    /// Evaluates to 86,400.
    /// </summary>
    public const int RUMPUS_PLAY_TIME = 60 * 60 * 24;

    #endregion
}
