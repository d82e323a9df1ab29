using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maneja la UI para un retrato que se puede cambiar en el editor.
/// </summary>
public class CPortrait : MonoBehaviour
{
    [SerializeField]
    private Image _portrait;
    [SerializeField]
    private Image _frame;

    public void SetPortrait(Sprite aSprite)
    {
        _portrait.sprite = aSprite;
    }

    public void SetColor(Color aColor)
    {
        _frame.color = aColor;
    }
}
