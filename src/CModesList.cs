/*
 * Mode setup data: CMode is an editor template for one mode's lives, time, wins and sudden death
 * defaults, and MatchData carries the values chosen for a match plus the enums both use.
 * CModesList stores the modes with an order array.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CMode
{
    public string modeName;
    public MatchData.Special special;
    public bool useLives;
    public bool editLives;
    public int defaultLives = 1;
    public bool useTime;
    public bool editTime;
    public int defaultTime;
    public bool editWins;
    public int defaultWins;
    public MatchData.SuddenDeathType suddenDeath;
    public bool timeActivatedSuddenDeath;
    public float timeToSuddenDeath;
    public RuntimeAnimatorController icon;
}

public class MatchData
{
    public enum GameType
    {
        DEATHMATCH,
        TIME_ATTACK,
        GRAFFITI,
        KING_OF_THE_HILL,
        FOOTBALL,
        PING_PONG
    };

    /// <summary>
    /// Every GameType has an entry, but TIME_ATTACK, PING_PONG and FOOTBALL all map to 0, so the
    /// value does not identify a single type.
    /// </summary>
    public static readonly Dictionary<GameType, int> MODE_DICT =
        new Dictionary<GameType, int>()
        {
            {GameType.DEATHMATCH, 1},
            {GameType.TIME_ATTACK, 0},
            {GameType.GRAFFITI, 2},
            {GameType.KING_OF_THE_HILL, 3},
            {GameType.PING_PONG, 0},
            {GameType.FOOTBALL, 0},
        };

    public enum Special
    {
        None,
        Graffiti,
        KingOfTheHill,
        Arcade
    }

    public enum TeamType
    {
        SINGLE,
        TEAM
    }

    /// <summary>
    /// NONE is last, so a SuddenDeathType field left unset holds CRUMBLING_DAMAGE, value 0.
    /// </summary>
    public enum SuddenDeathType
    {
        CRUMBLING_DAMAGE,
        CRUMBLING,
        DAMAGE,
        NONE
    }

    public Special special;

    public Color[] teamColors;

    public TeamType team;
    public int numberOfTeams;

    /// <summary>
    /// Starts at 1, like CMode.defaultLives, rather than 0.
    /// </summary>
    public int lives = 1;

    public bool useLives;

    public bool useTime;
    public int time;

    public int wins;

    public SuddenDeathType suddenDeath;
    public bool timeActivatedSuddenDeath;
    public float timeToSuddenDeath;

    public CExtraRules extraRules;
}

public class CModesList : ScriptableObject
{
    public int[] order;

    public CMode[] modes;
}
