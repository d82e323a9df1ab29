/*
 * Moves the secondary camera along a spline on a repeating loop until accept is pressed, which
 * sets the canvas continue flag and hides the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

public class CStageReel : CMenu {
    [SerializeField]
    private float _loopTime = 15f;

    private CBezierSpline _spline;

    private Camera _camera;
    private Transform _camTransform;
    private float _time;

    public override void Show() {
        base.Show();
        _camera = CGameManager.Inst.GetSecondaryCamera();
        _camTransform = _camera.transform;
        _time = 0f;
        _spline = CGameManager.Inst.GetReelSpline();
    }

    public override void APIUpdate() {
        base.APIUpdate();
        if( CGameInput.AcceptIsDown() ) {
            CGameCanvas.Inst.SetContinue( true );
            Hide();
        }

        _time += Time.deltaTime;
        // The parameter is elapsed over loop time, so a 15 s loop at 7.5 s gives 0.5. It wraps
        // only afterwards, so one frame may pass slightly over 1.
        _camTransform.position = _spline.GetPoint( ( _time / _loopTime ) );
        if( _time > _loopTime ) {
            _time -= _loopTime;
        }
    }
}
