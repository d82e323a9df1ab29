/*
 * Hooks the integration overlay so that when it opens, a running game manager pauses with argument
 * 0.
 */
using UnityEngine;

public class CGameIntegration : CIntegration {

	// Use this for initialization
    protected override void Start()
    {
        base.Start();
        SetOnOverlay(OnOverlay);
    }

    private void OnOverlay(bool aState)
    {
        if (CGameManager.Inst != null && aState)
        {
            CGameManager.Inst.Pause(0);
        }
    }
}
