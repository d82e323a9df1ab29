/* CGameInput
 * Esta clase es utilizada para mandar a llamar los scheme del juego y asi sabes cuales de los dos se estan presionando */

using UnityEngine;
using GartaLio.ObmeLio;
using GartaLio;

/// <summary>
/// Static input queries: fixed menu buttons, plus per-player action checks that read the bindings
/// of a CControllerScheme. The keyboard player is singled out by CInputModule.KEYBOARD_ID.
/// </summary>
public class CGameInput : object {

    /// <summary>
    /// These are the buttons polled by EndGamePressed, and pressing any one of them counts.
    /// </summary>
    private static readonly CJoystick.Axis[] LEAVE_BUTTONS = new CJoystick.Axis[] { CJoystick.Axis.L1, CJoystick.Axis.R1, CJoystick.Axis.SELECT, CJoystick.Axis.START };

    /*================================*/
    /*         NON ASSIGNED           */
    /*================================*/

    public static bool AcceptIsDown()
    {
        // A result of zero or more from CInputControl.GetJoystickDown counts as a press and a
        // negative result as none. The joystick is checked before the keyboard, and either one
        // suffices.
        if (CInputControl.GetJoystickDown(CJoystick.Axis.BTN1) >= 0) return true;
        if (Input.GetKeyDown(KeyCode.Return)) return true;
        return false;
    }

    public static bool BackIsDown()
    {
        if (CInputControl.GetJoystickDown(CJoystick.Axis.BTN2) >= 0) return true;
        if (Input.GetKeyDown(KeyCode.Escape)) return true;
        return false;
    }

    public static bool StartIsDown()
    {
        // Start and Accept share Return, and Pause and Back share Escape, so one key press can
        // satisfy both checks in the same frame.
        if (CInputControl.GetJoystickDown(CJoystick.Axis.START) >= 0) return true;
        if (Input.GetKeyDown(KeyCode.Return)) return true;
        return false;
    }

    public static bool PauseIsDown()
    {
        if (CInputControl.GetJoystickDown(CJoystick.Axis.START) >= 0) return true;
        if (Input.GetKeyDown(KeyCode.Escape)) return true;
        return false;
    }
     
    /*================================*/
    /*           END GAME             */
    /*================================*/


    public static bool EndGamePressed()
    {
        // Uses GetJoystickPressed rather than the Down variants above. The loop does not stop at
        // the first match, but the result is the same: true if any leave button reads zero or
        // more.
        bool pressed = false;

        for (int i = 0; i < LEAVE_BUTTONS.Length; i++)
        {
            if (CInputControl.GetJoystickPressed(LEAVE_BUTTONS[i]) >= 0)
                pressed = true;
        }

        return pressed;
    }

    public static bool AcceptFirstPress(int aJoystick)
    {
        // In the per-player variants, the keyboard player is read with fixed keys and every other
        // id is read through CInputControl for that joystick.
        if (aJoystick == CInputModule.KEYBOARD_ID) return Input.GetKeyDown(KeyCode.Return);
        else return CInputControl.GetButtonDown(aJoystick, CJoystick.Axis.BTN1);
    }

    public static bool EndGameFirstPressed(int aJoystick)
    {
        // On the keyboard the end-game key is LeftShift, which no scheme contains.
        if (aJoystick == CInputModule.KEYBOARD_ID) return Input.GetKeyDown(KeyCode.LeftShift);
        else return CInputControl.GetButtonDown(aJoystick, CJoystick.Axis.SELECT);
    }

    public static bool BackFirstPress(int aJoystick)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) return Input.GetKeyDown(KeyCode.Escape);
        else return CInputControl.GetButtonDown(aJoystick, CJoystick.Axis.BTN2);
    }
    public static bool PauseFirstPress(int aJoystick)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) return Input.GetKeyDown(KeyCode.Escape);
        else return CInputControl.GetButtonDown(aJoystick, CJoystick.Axis.START);
    }

    /*================================*/
    /*            ASSIGNED            */
    /*================================*/


    public static bool JumpFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonFirstPress(aJoystick, aScheme.jumpController, aScheme.jumpKeyboard);
    }

    public static bool JumpPressed(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonPressed(aJoystick, aScheme.jumpController, aScheme.jumpKeyboard);
    }

    /// <summary>
    /// Fire reads the grab bindings and Block below reads the shield bindings. All of these
    /// wrappers pass one action's pair of arrays to ButtonFirstPress or ButtonPressed.
    /// </summary>
    public static bool FireFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonFirstPress(aJoystick, aScheme.grabController, aScheme.grabKeyboard);
    }

    public static bool FirePressed(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonPressed(aJoystick, aScheme.grabController, aScheme.grabKeyboard);
    }

    public static bool BlockFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonFirstPress(aJoystick, aScheme.shieldController, aScheme.shieldKeyboard);
    }

    public static bool TauntFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        return ButtonFirstPress(aJoystick, aScheme.tauntController, aScheme.tauntKeyboard);
    }

    /// <summary>
    /// Held check. Keyboard keys use Input.GetKey. Joystick entries that map to a key code are read
    /// as buttons, other entries with an axis name are read as triggers past 0.7, and entries with
    /// neither are skipped. Returns true on the first match, and empty arrays or a missing joystick
    /// give false.
    /// </summary>
    private static bool ButtonPressed(int aJoystick, CJoystick.Axis[] aButtons, KeyCode[] aKeys)
    {
        if(aJoystick == CInputModule.KEYBOARD_ID)
        {
            for (int i = 0; i < aKeys.Length; i++)
            {
                if (Input.GetKey(aKeys[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aButtons.Length; i++)
            {
                CJoystick.Axis btn = aButtons[i];
                // Fetched on each pass; a null result means no joystick for this id, so every
                // entry is skipped.
                CJoystick joy = CInputManager.Inst.GetJoystick(aJoystick);

                if (joy != null)
                {
                    if (joy.GetButtonKey(btn) != KeyCode.None)
                    {
                        if (joy.GetButton(btn))
                            return true;
                    }
                    else if (joy.GetAxisName(btn) != string.Empty)
                    {
                        if (joy.GetTrigger(btn, 0.7f))
                            return true;
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Edge check that chooses the reader differently from ButtonPressed. An entry without an axis
    /// name goes to GetButtonDown, and any entry with one goes to GetTriggerDown at 0.7, whatever
    /// its key code.
    /// </summary>
    private static bool ButtonFirstPress(int aJoystick, CJoystick.Axis[] aButtons, KeyCode[] aKeys)
    {
        if(aJoystick == CInputModule.KEYBOARD_ID)
        {
            for (int i = 0; i < aKeys.Length; i++)
            {
                if (Input.GetKeyDown(aKeys[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aButtons.Length; i++)
            {
                CJoystick.Axis btn = aButtons[i];
                CJoystick joy = CInputManager.Inst.GetJoystick(aJoystick);

                if (joy != null)
                {
                    if (joy.GetAxisName(btn) == string.Empty)
                    {
                        if (joy.GetButtonDown(btn))
                            return true;
                    }
                    else
                    {
                        if (joy.GetTriggerDown(btn, 0.7f))
                            return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same joystick logic as ButtonFirstPress but has no keyboard branch, so it takes
    /// only a controller array.
    /// </summary>
    public static bool ControllerButtonFirstPress(int aJoystick, CJoystick.Axis[] aButtons)
    {
        for (int i = 0; i < aButtons.Length; i++)
        {
            CJoystick.Axis btn = aButtons[i];

            CJoystick joy = CInputManager.Inst.GetJoystick(aJoystick);
            if (joy != null)
            {
                if (joy.GetAxisName(btn) == string.Empty)
                {
                    if (joy.GetButtonDown(btn))
                    {
                        return true;
                    }
                }
                else
                {
                    if (joy.GetTriggerDown(btn, 0.7f))
                        return true;
                }
            }
        }

        return false;
    }



    /// <summary>
    /// On a joystick, left fires from a digital left button, or when GetAxisNegativeDown reports a
    /// horizontal axis at threshold 0.7.
    /// </summary>
    public static bool LeftFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.leftKeyboard.Length; i++)
            {
                if (Input.GetKeyDown(aScheme.leftKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.leftController.Length; i++)
            {
                if (CInputControl.GetButtonDown(aJoystick, aScheme.leftController[i]))
                    return true;
            }

            for (int i = 0; i < aScheme.hAxisController.Length; i++)
            {
                if (CInputControl.GetAxisNegativeDown(aJoystick, aScheme.hAxisController[i], 0.7f))
                    return true;
            }
        }

        return false;
    }
    public static bool RightFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.rightKeyboard.Length; i++)
            {
                if (Input.GetKeyDown(aScheme.rightKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.rightController.Length; i++)
            {
                if (CInputControl.GetButtonDown(aJoystick, aScheme.rightController[i]))
                    return true;
            }

            for (int i = 0; i < aScheme.hAxisController.Length; i++)
            {
                if (CInputControl.GetAxisPositiveDown(aJoystick, aScheme.hAxisController[i], 0.7f))
                    return true;
            }
        }

        return false;
    }
    public static bool UpFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.upKeyboard.Length; i++)
            {
                if (Input.GetKeyDown(aScheme.upKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.upController.Length; i++)
            {
                if (CInputControl.GetButtonDown(aJoystick, aScheme.upController[i]))
                    return true;
            }

            // Up uses the positive side of the vertical axes and Down the negative side, so these
            // checks treat a positive vertical reading as up.
            for (int i = 0; i < aScheme.vAxisController.Length; i++)
            {
                if (CInputControl.GetAxisPositiveDown(aJoystick, aScheme.vAxisController[i], 0.7f))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Held version of UpFirstPress: a vertical axis must exceed 0.7 right now, so a stick at 0.5
    /// does not count.
    /// </summary>
    public static bool UpPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.upKeyboard.Length; i++)
            {
                if (Input.GetKey(aScheme.upKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.upController.Length; i++)
            {
                if (CInputControl.GetButton(aJoystick, aScheme.upController[i]))
                    return true;
            }

            for (int i = 0; i < aScheme.vAxisController.Length; i++)
            {
                if (CInputControl.GetAxis(aJoystick, aScheme.vAxisController[i]) > 0.7f)
                    return true;
            }
        }

        return false;
    }

    public static bool DownFirstPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.downKeyboard.Length; i++)
            {
                if (Input.GetKeyDown(aScheme.downKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.downController.Length; i++)
            {
                if (CInputControl.GetButtonDown(aJoystick, aScheme.downController[i]))
                    return true;
            }

            for (int i = 0; i < aScheme.vAxisController.Length; i++)
            {
                if (CInputControl.GetAxisNegativeDown(aJoystick, aScheme.vAxisController[i], 0.7f))
                    return true;
            }
        }

        return false;
    }

    public static bool DownPress(int aJoystick, CControllerScheme aScheme)
    {
        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.downKeyboard.Length; i++)
            {
                if (Input.GetKey(aScheme.downKeyboard[i])) return true;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.downController.Length; i++)
            {
                if (CInputControl.GetButton(aJoystick, aScheme.downController[i]))
                    return true;
            }

            for (int i = 0; i < aScheme.vAxisController.Length; i++)
            {
                // Uses strictly below -0.7, mirroring UpPress.
                if (CInputControl.GetAxis(aJoystick, aScheme.vAxisController[i]) < -0.7f)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns only -1, 0 or 1. Each held left source subtracts one, each right source adds one,
    /// and analog axes count only beyond ±0.7. For example, A with LeftArrow gives -2, clamped to
    /// -1. A with D gives 0, and a stick at -0.9 plus a held right button gives 0.
    /// </summary>
    public static float HorizontalAxis(int aJoystick, CControllerScheme aScheme)
    {
        float value = 0;

        if (aJoystick == CInputModule.KEYBOARD_ID) 
        {
            for (int i = 0; i < aScheme.leftKeyboard.Length; i++)
            {
                if (Input.GetKey(aScheme.leftKeyboard[i])) value--;
            }

            for (int i = 0; i < aScheme.rightKeyboard.Length; i++)
            {
                if (Input.GetKey(aScheme.rightKeyboard[i])) value++;
            }
        }
        else
        {
            for (int i = 0; i < aScheme.leftController.Length; i++)
            {
                if (CInputControl.GetButton(aJoystick, aScheme.leftController[i]))
                    value--;
            }

            for (int i = 0; i < aScheme.rightController.Length; i++)
            {
                if (CInputControl.GetButton(aJoystick, aScheme.rightController[i]))
                    value++;
            }

            for (int i = 0; i < aScheme.hAxisController.Length; i++)
            {
                float axis = CInputControl.GetAxis(aJoystick, aScheme.hAxisController[i]);

                if (axis < -0.7f)
                    value--;

                else if (axis > 0.7f)
                    value++;
            }
        }

        // The clamp keeps the result in [-1, 1] when several sources agree.
        if (value > 1.0f) value = 1;
        else if (value < -1.0f) value = -1;


        return value;
    }

    /// <summary>
    /// Drives motors 0 and 1 with the same settings, while VibrateRight below drives only motor 1.
    /// </summary>
    public static void Vibrate(int aJoystick, float aIntensity, float aDecay, float aDelay)
    {
        CInputControl.VibrateMotor(aJoystick, 0, aIntensity, aDecay, aDelay);
        CInputControl.VibrateMotor(aJoystick, 1, aIntensity, aDecay, aDelay);
	}

	public static void Vibrate(int aJoystick, CVibration aData)
	{
        CInputControl.VibrateMotor(aJoystick, 0, aData);
        CInputControl.VibrateMotor(aJoystick, 1, aData);
	}

    public static void VibrateRight(int aJoystick, CVibration aData)
    {
        CInputControl.VibrateMotor(aJoystick, 1, aData);
    }
	
}
