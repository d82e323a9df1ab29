/*
 * An asset holding menu music, UI sound effects, screen-transition assets, and the key and
 * joystick bindings and timings for going back and changing skins. The Header attributes only
 * group the fields in the Inspector.
 */
using UnityEngine;

using GartaLio.ObmeLio;

public class CUIData : ScriptableObject
{
	[Header("Music")]
	public AudioClip menuMusic;
	public AudioClip characterSelectMusic;

	[Header("SFX")]
	public AudioClip moveSound;
	public AudioClip selectSound;
	public AudioClip disabledSound;

	public AudioClip characterSelectMoveSound;
	public AudioClip characterSelectSelectSound;

	public AudioClip[] backSound;

	[Header("Transitions")]
	public Material transitionMaterial;
	public Texture2D[] transitionTextures;

	[Header("Other")]
	public float backHoldTime = 1;
	public float backHoldDelay = .3f;
	public KeyCode[] backKey = new KeyCode[] { KeyCode.Escape };
	public CJoystick.Axis[] backButton = new CJoystick.Axis[] { CJoystick.Axis.BTN2 };
	public KeyCode[] prevSkinKey = new KeyCode[] { KeyCode.A };
	public CJoystick.Axis[] prevSkinButton = new CJoystick.Axis[] { CJoystick.Axis.L1 };
	public KeyCode[] nextSkinKey = new KeyCode[] { KeyCode.S };
	public CJoystick.Axis[] nextSkinButton = new CJoystick.Axis[] { CJoystick.Axis.L2 };

	/// <summary>
	/// These values are only defaults for new assets; values saved in an asset override them.
	/// </summary>
	public float halfTransitionTime = .1f;
	public float transitionScale = .1f;
}
