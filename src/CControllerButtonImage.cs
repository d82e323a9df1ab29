/*
 * Shows the prompt glyph for one action on whichever device was used last: the joystick sprite for
 * _button when CInputControl.lastController yields a joystick, otherwise the sprite for _key, or a
 * default key sprite with the key's name as text. OnEnable waits for CInputManager.joysticks to
 * exist before the first draw, and Update redraws only when lastController differs from the cached
 * _last.
 */
using GartaLio.ObmeLio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CControllerButtonImage : MonoBehaviour
{
    [SerializeField]
    private CJoystick.Axis _button;
    [SerializeField]
    private KeyCode _key;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Text _text;

    private HorizontalLayoutGroup _layoutGroup;
    private ContentSizeFitter _sizeFitter;

    /// <summary>
    /// Original size of the image, restored whenever a joystick sprite is shown.
    /// </summary>
    private Vector2 _size;
    private int _last;

    private void Awake()
    {
        _size = _image.GetComponent<RectTransform>().sizeDelta;
        _layoutGroup = _image.GetComponent<HorizontalLayoutGroup>();
        _sizeFitter = _image.GetComponent<ContentSizeFitter>();
    }

    private void OnEnable()
    {
        StartCoroutine(WaitForInputManager());
    }

    private void Update()
    {
        if (_last != CInputControl.lastController)
        {
            _image.sprite = GetLastControllerSprite();
        }
    }

    private Sprite GetLastControllerSprite()
    {
        Sprite sprite = null;
        CJoystick joystick = null;
        // A negative lastController, or a null lookup result, falls through to the keyboard
        // branch.
        if (CInputControl.lastController >= 0)
        {
            joystick = CInputManager.Inst.GetJoystick(CInputControl.lastController);
        }
        // Cached before the branches so Update stops redrawing until the controller changes again.
        _last = CInputControl.lastController;
        if (joystick != null)
        {
            sprite = joystick.GetSprite(_button);
            _layoutGroup.enabled = false;
            _sizeFitter.enabled = false;
            _text.gameObject.SetActive(false);
            _image.GetComponent<RectTransform>().sizeDelta = _size;
        }
        else
        {
            sprite = CGlobalValues.GetKeySprite(_key);
            if (sprite == null)
            {
                sprite = CGlobalValues.GetDefaultKeySprite();
                // For the fallback the layout group and size fitter are turned on so the image
                // sizes itself around the key name text.
                _layoutGroup.enabled = true;
                _sizeFitter.enabled = true;
                _text.gameObject.SetActive(true);
                _text.text = _key.ToString();
            }
            else
            {
                _text.gameObject.SetActive(false);
                _layoutGroup.enabled = false;
                _sizeFitter.enabled = false;
            }
        }
        return sprite;
    }

    private IEnumerator WaitForInputManager()
    {
        while (CInputManager.joysticks == null)
        {
            yield return null;
        }
        _image.sprite = GetLastControllerSprite();
    }
}
