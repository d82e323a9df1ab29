using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel de pausa cuando se está en un entrenamiento.
/// </summary>
public class CPausePanel : CMenu {

    [SerializeField]
    private Text _player;

    /// <summary>
    /// Volver atrás de la pausa.
    /// </summary>
    public void Continue()
    {
        CGameManager.Inst.UnPause();
    }

    // volver a la escena main menu
    public void BackToMainMenu()
    {
        CGameManager.Inst.BackToMainMenu();
    }

    public override void Hide()
    {
        base.Hide();

        // Nothing stays selected after hiding, so a stale button is not highlighted when the panel
        // opens again.
        SelectNothing();
    }

    public void SetPlayer(int aPlayer)
    {
        // aPlayer counts from zero, but the label counts from one: index 0 shows as player 1.
        _player.text = CGameStrings.Inst.GetGeneral("PLAYER_SHORT") + (aPlayer + 1);
        _player.color = CGameManager.Inst.GetPlayer(aPlayer).GetColor();
    }
}
