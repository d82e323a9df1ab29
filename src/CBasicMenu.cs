/*
 * Menu that, after the base per-frame update, goes back to the previous menu whenever the back
 * input is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBasicMenu : CMenu {

    public override void APIUpdate()
    {
        base.APIUpdate();

        if (CMainUiManager.Inst.BackPressed())
        {
            CMainUiManager.Inst.ShowPreviousMenu();
        }
    }
}
