using UnityEngine;
using UnityEngine.UI;
using GartaLio.ObmeLio;

/// <summary>
/// Shows the prompt of one action for a given device: the pad's sprite of the button, or on the
/// keyboard the key's sprite (the default key sprite with the key's name when it has none).
/// </summary>
public class CInputButtonImage : MonoBehaviour
{
	[SerializeField]
	private CJoystick.Axis _button;
	[SerializeField]
	private KeyCode _key;
	[SerializeField]
	private Image _image;
	[SerializeField]
	private Text _text;

	/// <summary>
	/// aJoystick is the player's joystick number; -2 is the keyboard.
	/// </summary>
	public void ShowImage(int aJoystick)
	{
		CJoystick lJoystick = aJoystick >= 0 ? CInputManager.Inst.GetJoystick(aJoystick) : null;
		bool lShowKeyName = false;
		if (lJoystick != null)
		{
			_image.sprite = lJoystick.GetSprite(_button);
		}
		else
		{
			_image.sprite = CGlobalValues.GetKeySprite(_key);
			if (_image.sprite == null)
			{
				_image.sprite = CGlobalValues.GetDefaultKeySprite();
				lShowKeyName = true;
			}
		}

		if (_text != null)
		{
			_text.gameObject.SetActive(lShowKeyName);
			_text.text = lShowKeyName ? _key.ToString() : string.Empty;
		}
	}
}
