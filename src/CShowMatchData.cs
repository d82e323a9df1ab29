/*
 * Draws match statistics with immediate-mode GUI on each OnGUI pass: one column of win counts per
 * character, and a second column with total kills, suicides and playtime.
 */
using UnityEngine;

public class CShowMatchData : CScene
{
  const int START = 10;
  const int LINE = 20;
  const int WIDTH = 200;

  void OnGUI()
  {
    Rect lRect = new Rect(START, START, WIDTH, LINE);
    GUI.Label(lRect, "Character wins");
    // Win i is labelled with Characters[i], so charWins must not be longer than Characters.
    for (int i = 0; i < CMatchDataCollection.Inst.charWins.Length; i++)
    {
      lRect.y += LINE;
      GUI.Label(lRect, CGameStrings.Inst.GetCharacters(CGlobalValues.Characters[i].name)
        + ": " + CMatchDataCollection.Inst.charWins[i]);
    }

    // The second column goes back to the top, one WIDTH to the right, at x = 210.
    lRect.y = START;
    lRect.x += WIDTH;
    GUI.Label(lRect, "Total kills: " + CMatchDataCollection.Inst.totalKills);
    lRect.y += LINE;
    GUI.Label(lRect, "Total suiicides: " + CMatchDataCollection.Inst.totalSuicides);
    lRect.y += LINE;
    GUI.Label(lRect, "Total playtime: " + CMatchDataCollection.Inst.playTime);
  }
}
