/*
 * Wraps one color swatch: Awake caches its Button and Image, SetColor tints it, and
 * SetInteractable toggles clicking, showing _overlay while disabled.
 */
using GartaLio.ObmeLio;
using GartaLio.UiManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CColorElement : MonoBehaviour
{
    [SerializeField]
    private GameObject _overlay;
    private Button _button;
    private Image _image;

	private void Awake() 
    {
        _button = GetComponent<Button>();
        _image = GetComponent<Image>();
    }

    public void SetInteractable(bool aVal)
    {
        _button.interactable = aVal;
        _overlay.SetActive(!aVal);
    }

    public void SetColor(Color aColor)
    {
        _image.color = aColor;
    }

    public void AddCallback(UnityAction aCallback)
    {
        _button.onClick.AddListener(aCallback);
    }

    public Button GetButton()
    {
        return _button;
    }
}
