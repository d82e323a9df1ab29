/*
 * Menu scene for choosing players and stages: APIInit registers it with CGlobalValues, points
 * input at the menu camera, unpauses time and hides the game canvas. The two GoTo methods
 * reactivate it as the current scene with its menu enabled.
 */
using UnityEngine;

public class CPlayersScene : CScene
{
    [SerializeField]
    private CMenuManager _menu;
    [SerializeField]
    private CMenu _stageSelectMenu;

    private bool _init;

    public override void APIInit()
    {
        base.APIInit();

        // _init keeps the menu manager from being initialised again when the scene is entered more
        // than once.
        if (!_init)
        {
            _menu.APIInit();
            _init = true;
        }

        CGlobalValues.Inst.SetPlayersMenuContainer(this);
        CInputModule.Inst.SetCanvasCamera(_menu.GetCamera());

        CTimeKeeper.pause = false;

        CGlobalValues.HideGameCanvas();
    }

    public override void APIUpdate()
    {
        base.APIUpdate();
        _menu.APIUpdate();
    }

    public void GoToPlayerSelect()
    {
        this.gameObject.SetActive(true);
        CGame.Inst.SetScene(this);

        _menu.Enable();
        CInputModule.Inst.SetCanvasCamera(_menu.GetCamera());

        CGlobalValues.HideGameCanvas();
    }

    public void GoToStageSelect()
    {
        this.gameObject.SetActive(true);
        CGame.Inst.SetScene(this);

        _menu.Enable();
        CInputModule.Inst.SetCanvasCamera(_menu.GetCamera());

        CGlobalValues.HideGameCanvas();
    }
}
