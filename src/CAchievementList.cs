/*
 * Holds a list of achievement records as an asset; each record has display text, an unlocked flag,
 * a sprite URL and platform ids, and CopyFrom overwrites all six fields with another record's.
 */
using UnityEngine;
using System;

public class CAchievementList : ScriptableObject
{  
  public CAchievement[] achievements;
}

[Serializable]
public class CAchievement
{
  public string name;
  public string description;
  public bool unlocked;
  public string spriteURL;
  public string idSteam;
  public int idGamejolt;

  public void CopyFrom(CAchievement aAchievement)
  {
    name = aAchievement.name;
    description = aAchievement.description;
    unlocked = aAchievement.unlocked;
    spriteURL = aAchievement.spriteURL;
    idSteam = aAchievement.idSteam;
    idGamejolt = aAchievement.idGamejolt;
  }
}
