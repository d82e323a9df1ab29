/*
 * Fills a sign with a player's jump, grab and shield controls. SetSprites reads the player's
 * joystick index and controller scheme. A joystick index of zero or more shows the joystick's
 * button sprites and hides every key-name label. A negative index shows keyboard key sprites; a
 * key with no sprite of its own gets a default sprite with the key's name written over it.
 * Renderers beyond an action's binding count get a null sprite, so each action shows at most as
 * many bindings as it has renderers.
 */
using UnityEngine;
using GartaLio.ObmeLio;
public class CControlsSign : MonoBehaviour
{
	#region Members
	[SerializeField] private SpriteRenderer[] _jump = null;
	[SerializeField] private SpriteRenderer[] _grab = null;
	[SerializeField] private SpriteRenderer[] _shield = null;

	[SerializeField] private TextMesh[] _jumpKeyName = null;
	[SerializeField] private TextMesh[] _grabKeyName = null;
	[SerializeField] private TextMesh[] _shieldKeyName = null;
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods
	public void SetSprites(CPlayer aPlayer)
	{
		int jIndex = aPlayer.GetJoystick();
		CControllerScheme scheme = aPlayer.GetScheme();
		int jumpRounds, grabRounds, shieldRounds;
		
		// Set joystick buttons
		if (jIndex >= 0)
		{
			CJoystick joy = CInputManager.Inst.GetJoystick(jIndex);

			// Each action fills min(bindings, renderers) slots. For example, three jump buttons
			// and two jump renderers fill two slots, while one button and two renderers fill one
			// slot and clear the other in the loops at the end.
			jumpRounds = Mathf.Min(scheme.jumpController.Length, _jump.Length);
			grabRounds = Mathf.Min(scheme.grabController.Length, _grab.Length);
			shieldRounds = Mathf.Min(scheme.shieldController.Length, _shield.Length);

			for (int i=0; i<jumpRounds; i++)
			{
				_jump[i].sprite = joy.GetSprite(scheme.jumpController[i]);
			}

			for (int i=0; i<grabRounds; i++)
			{
				_grab[i].sprite = joy.GetSprite(scheme.grabController[i]);
			}

			for (int i=0; i<shieldRounds; i++)
			{
				_shield[i].sprite = joy.GetSprite(scheme.shieldController[i]);
			}

			// Joystick bindings never use the text labels, so every label is hidden, not just the
			// ones past the binding count.
			for (int i=0; i<_jumpKeyName.Length; i++)
			{
				_jumpKeyName[i].gameObject.SetActive(false);
			}
			for (int i=0; i<_grabKeyName.Length; i++)
			{
				_grabKeyName[i].gameObject.SetActive(false);
			}
			for (int i=0; i<_shieldKeyName.Length; i++)
			{
				_shieldKeyName[i].gameObject.SetActive(false);
			}
		}
		// Set keyboard buttons
		else
		{
			jumpRounds = Mathf.Min(scheme.jumpKeyboard.Length, _jump.Length);
			grabRounds = Mathf.Min(scheme.grabKeyboard.Length, _grab.Length);
			shieldRounds = Mathf.Min(scheme.shieldKeyboard.Length, _shield.Length);

			for (int i=0; i<jumpRounds; i++)
			{
				KeyCode key = scheme.jumpKeyboard[i];
				Sprite spr = CGlobalValues.GetKeySprite(key);
				TextMesh keyName = _jumpKeyName[i];
				// A null sprite means the key has no dedicated art, so the generic key sprite is
				// used and the KeyCode name, such as "F5", is printed over it.
				if (spr == null)
				{
					spr = CGlobalValues.GetDefaultKeySprite();
					keyName.gameObject.SetActive(true);
					keyName.text = key.ToString();
				}
				else
				{
					keyName.gameObject.SetActive(false);
				}
				_jump[i].sprite = spr;
			}

			// hide all names that are not needed
			for (int i=jumpRounds; i<_jumpKeyName.Length; i++)
			{
				_jumpKeyName[i].gameObject.SetActive(false);
			}
			
			for (int i=grabRounds; i<_grabKeyName.Length; i++)
			{
				_grabKeyName[i].gameObject.SetActive(false);
			}
			
			for (int i=shieldRounds; i<_shieldKeyName.Length; i++)
			{
				_shieldKeyName[i].gameObject.SetActive(false);
			}

			for (int i=0; i<grabRounds; i++)
			{
				KeyCode key = scheme.grabKeyboard[i];
				Sprite spr = CGlobalValues.GetKeySprite(key);
				TextMesh keyName = _grabKeyName[i];
				if (spr == null)
				{
					spr = CGlobalValues.GetDefaultKeySprite();	
					keyName.gameObject.SetActive(true);
					keyName.text = key.ToString();
				}
				else
				{
					keyName.gameObject.SetActive(false);
				}
				_grab[i].sprite = spr;
			}

			for (int i=0; i<shieldRounds; i++)
			{
				KeyCode key = scheme.shieldKeyboard[i];
				Sprite spr = CGlobalValues.GetKeySprite(key);
				TextMesh keyName = _shieldKeyName[i];
				if (spr == null)
				{
					spr = CGlobalValues.GetDefaultKeySprite();
					keyName.gameObject.SetActive(true);
					keyName.text = key.ToString();
				}
				else
				{
					keyName.gameObject.SetActive(false);
				}
				_shield[i].sprite = spr;
			}
		}	

		// Hide sprites not used
		for (int i=jumpRounds; i<_jump.Length; i++)
		{
			_jump[i].sprite = null;
		}
		
		for (int i=grabRounds; i<_grab.Length; i++)
		{
			_grab[i].sprite = null;
		}
		
		for (int i=shieldRounds; i<_shield.Length; i++)
		{
			_shield[i].sprite = null;
		}
	}
	#endregion
}
