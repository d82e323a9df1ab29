/* CControllerScheme
 * Esta clase serializable guarda la informacion de la configuracion de un tipo de scheme */

using UnityEngine;
using GartaLio.ObmeLio;
using GartaLio;
using System.Collections.Generic;

/// <summary>
/// Holds one control scheme: for each action, the joystick axes and the keyboard keys that trigger
/// it, plus a derived list of unbound axes. It is serializable so that CSchemeList can store and
/// reload schemes.
/// </summary>
[System.Serializable]
public class CControllerScheme : object {

    /// <summary>
    /// This is the shared instance behind DefaultController. It is created on first read and then
    /// reused, so an edit to its arrays reaches every caller that holds it.
    /// </summary>
    private static CControllerScheme _default;

    public bool automaticAssign;

    public string defaultController;

    /// <summary>
    /// Each controller array lists the joystick axes or buttons for one action. CGameInput tests
    /// them in order and any one match counts, so an empty array turns the action off on a joystick
    /// and a null array throws.
    /// </summary>
    public CJoystick.Axis[] jumpController;
    public CJoystick.Axis[] grabController;
    public CJoystick.Axis[] shieldController;
    public CJoystick.Axis[] tauntController;
    public CJoystick.Axis[] hAxisController;
    public CJoystick.Axis[] vAxisController;
    public CJoystick.Axis[] leftController;
    public CJoystick.Axis[] rightController;
    public CJoystick.Axis[] upController;
    public CJoystick.Axis[] downController;

    /// <summary>
    /// Keyboard arrays work the same way for the keyboard player. SetDefaults gives the jump and
    /// direction actions two keys each, for example jump on X or Space.
    /// </summary>
    public KeyCode[] jumpKeyboard;
    public KeyCode[] grabKeyboard;
    public KeyCode[] shieldKeyboard;
    public KeyCode[] tauntKeyboard;
    public KeyCode[] leftKeyboard;
    public KeyCode[] rightKeyboard;
    public KeyCode[] upKeyboard;
    public KeyCode[] downKeyboard;

    /// <summary>
    /// Holds the axes bound to no action, as computed by GetUselessKeys from the controller arrays.
    /// It goes stale if those arrays change and GetUselessKeys is not called again.
    /// </summary>
    public CJoystick.Axis[] uselessButtons;

    public CControllerScheme() : base() {} // generic constructor

    /// <summary>
    /// Builds the shared default scheme lazily on first access. SetDefaults must run before the
    /// instance is returned, because the bare constructor leaves every array null and CGameInput
    /// would throw on their Length.
    /// </summary>
    public static CControllerScheme DefaultController
    {
        get
        {
            if(_default == null)
            {
                _default = new CControllerScheme();
                _default.SetDefaults();
            }
            return _default;
        }
    }

    /// <summary>
    /// Replaces every binding with a new array, so earlier edits to this scheme are lost.
    /// hAxisController and vAxisController each hold both the left stick and the d-pad, so either
    /// one drives movement.
    /// </summary>
    public void SetDefaults()
    {
        automaticAssign = false;
        defaultController = "NONE";

        jumpController = new CJoystick.Axis[1];
        jumpController[0] = CJoystick.Axis.BTN1;

        jumpKeyboard = new KeyCode[2];
        jumpKeyboard[0] = KeyCode.X;
        jumpKeyboard[1] = KeyCode.Space;

        grabController = new CJoystick.Axis[3];
        grabController[0] = CJoystick.Axis.BTN3;
        grabController[1] = CJoystick.Axis.L1;
        grabController[2] = CJoystick.Axis.L2;

        grabKeyboard = new KeyCode[1];
        grabKeyboard[0] = KeyCode.Z;

        shieldController = new CJoystick.Axis[3];
        shieldController[0] = CJoystick.Axis.BTN2;
        shieldController[1] = CJoystick.Axis.R1;
        shieldController[2] = CJoystick.Axis.R2;

        shieldKeyboard = new KeyCode[1];
        shieldKeyboard[0] = KeyCode.C;

        tauntController = new CJoystick.Axis[1];
        tauntController[0] = CJoystick.Axis.BTN4;

        tauntKeyboard = new KeyCode[1];
        tauntKeyboard[0] = KeyCode.V;

        hAxisController = new CJoystick.Axis[2];
        hAxisController[0] = CJoystick.Axis.LH;
        hAxisController[1] = CJoystick.Axis.DPADH;

        vAxisController = new CJoystick.Axis[2];
        vAxisController[0] = CJoystick.Axis.LV;
        vAxisController[1] = CJoystick.Axis.DPADV;

        upController = new CJoystick.Axis[1];
        upController[0] = CJoystick.Axis.DPAD_UP;

        downController = new CJoystick.Axis[1];
        downController[0] = CJoystick.Axis.DPAD_DOWN;

        leftController = new CJoystick.Axis[1];
        leftController[0] = CJoystick.Axis.DPAD_LEFT;

        rightController = new CJoystick.Axis[1];
        rightController[0] = CJoystick.Axis.DPAD_RIGHT;

        upKeyboard = new KeyCode[2];
        upKeyboard[0] = KeyCode.W;
        upKeyboard[1] = KeyCode.UpArrow;

        rightKeyboard = new KeyCode[2];
        rightKeyboard[0] = KeyCode.D;
        rightKeyboard[1] = KeyCode.RightArrow;

        downKeyboard = new KeyCode[2];
        downKeyboard[0] = KeyCode.S;
        downKeyboard[1] = KeyCode.DownArrow;

        leftKeyboard = new KeyCode[2];
        leftKeyboard[0] = KeyCode.A;
        leftKeyboard[1] = KeyCode.LeftArrow;

        // Runs last because it reads every controller array, and calling it before they are
        // assigned would throw on a null array.
        GetUselessKeys();
    }

    /// <summary>
    /// Walks every value of CJoystick.Axis and adds a value that none of the binding lists below
    /// holds; continue skips a value as soon as one list holds it.
    /// </summary>
    public void GetUselessKeys()
    {
        // Starts from the full set of axis values, so uselessButtons keeps their enum order.
        CJoystick.Axis[] allbtn = CEnumUtils.GetValues<CJoystick.Axis>();
        List<CJoystick.Axis> useless = new List<CJoystick.Axis>();

        for (int i = 0; i < allbtn.Length; i++)
        {
            CJoystick.Axis curBtn = allbtn[i];

            if (!CompareAxes(curBtn, jumpController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, grabController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, shieldController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, tauntController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, shieldController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, hAxisController))
            {
                continue;
            }
    
            if (!CompareAxes(curBtn, vAxisController))
            {
                continue;
            }
  
            if (!CompareAxes(curBtn, leftController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, rightController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, upController))
            {
                continue;
            }

            if (!CompareAxes(curBtn, downController))
            {
                continue;
            }

            // Reached only when every CompareAxes call returned true, meaning the axis appears in
            // no list. With the defaults, SELECT and START are bound to nothing and end up here.
            useless.Add(curBtn);
        }

        uselessButtons = useless.ToArray();
    }

    /// <summary>
    /// Returns false at the first match and true when aButton is absent from aList. An empty list
    /// gives true and a null list throws.
    /// </summary>
    private bool CompareAxes(CJoystick.Axis aButton, CJoystick.Axis[] aList)
    {
        for (int j = 0; j < aList.Length; j++)
        {
            if (aList[j] == aButton)
            {
                return false;
            }
        }
        return true;
    }
}
