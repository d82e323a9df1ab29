/*
 * Caches the sibling Image on Awake so that SetColor can tint it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class CImage : CGUIObject
{
    private Image _image;

    public CImage() { }

    public override void Awake()
    {
        base.Awake();
        _image = GetComponent<Image>();
    }

    public void SetColor(Color aColor)
    {
        _image.color = aColor;
    }
}
