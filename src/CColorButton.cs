/*
 * Opens a grid menu for choosing one player's color from CGlobalValues.OptionalColors. Start
 * builds one CColorElement per color, wires explicit navigation between them and sizes the scroll
 * content to the row count. SetIndex binds the button to one slot of CGameOptions.Inst.colors;
 * ShowOptions disables colors held by any slot except this one's own, and a click writes the
 * choice into that slot and closes the menu, returning focus to the main button.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLio.UiManagement;

public class CColorButton : CGUIObject
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private GameObject _colorsMenu;
    [SerializeField]
    private Transform _colorContainer;
    [SerializeField]
    private GridLayoutGroup _colorGrid;
    [SerializeField]
    private ScrollRect _colorScroll;
    [SerializeField]
    private Image _colorImage;
    [SerializeField]
    private GameObject _colorElement;

    private int _value;
    public int value
    {
        set
        {
            // Updates the preview swatch first; an index outside OptionalColors throws before
            // _value changes.
            _colorImage.color = CGlobalValues.OptionalColors[value];
            _value = value;
        }
        get
        {
            return _value;
        }
    }

    private CColorElement[] _buttons;

    /// <summary>
    /// Slot of CGameOptions.Inst.colors this button reads and writes.
    /// </summary>
    private int _colorIndex;

    private void Start()
    {
        _buttons = new CColorElement[CGlobalValues.OptionalColors.Length];
        var aLength = CGlobalValues.OptionalColors.Length;
        for (int i = 0; i < aLength; i++)
        {
            var aElement = Instantiate(_colorElement).GetComponent<CColorElement>();
            aElement.SetColor(CGlobalValues.OptionalColors[i]);
            aElement.transform.SetParent(_colorContainer);
            aElement.transform.localScale = Vector3.one;
            _buttons[i] = aElement;
        }
        // With 10 colors and 4 per row, aVertical is (10 + 3) / 4 = 3.
        var aConstraint = _colorGrid.constraintCount;
        // Rounded up, so a partial last row counts as a row.
        var aVertical = (aLength + aConstraint - 1) / aConstraint;
        for (int i = 0; i < _buttons.Length; i++)
        {
            var aButton = _buttons[i].GetButton();
            // A per-iteration copy, because the lambda would otherwise capture the single loop
            // variable and see its final value.
            var aTempInd = i;
            aButton.onClick.AddListener(() =>
            {
                SelectColor(aTempInd);
                HideOptions();
            });
            var aNavigation = new Navigation();
            aNavigation.mode = Navigation.Mode.Explicit;
            // aPosition is the column; e.g. with 4 columns, i = 5 links left to 4, right to 6, up
            // to 1 and down to 9 when it exists; the last button never links right.
            var aPosition = i % aConstraint;
            if (aPosition > 0)
            {
                aNavigation.selectOnLeft = _buttons[i - 1].GetButton();
            }
            if (aPosition < aConstraint - 1 && i < _buttons.Length - 1)
            {
                aNavigation.selectOnRight = _buttons[i + 1].GetButton();
            }
            if (i - aConstraint >= 0)
            {
                aNavigation.selectOnUp = _buttons[i - aConstraint].GetButton();
            }
            if (i + aConstraint < _buttons.Length)
            {
                aNavigation.selectOnDown = _buttons[i + aConstraint].GetButton();
            }
            aButton.navigation = aNavigation;
            // Removes any z offset from the button's local position.
            aButton.transform.localPosition = aButton.transform.localPosition - Vector3.forward * aButton.transform.localPosition.z;
        }
        // Content height is rows times cell height plus the gaps between rows plus vertical
        // padding; 3 rows of 50 with spacing 10 and padding 5 and 5 give 180.
        var aSize = aVertical * _colorGrid.cellSize.y + (aVertical - 1) * _colorGrid.spacing.y + _colorGrid.padding.top + _colorGrid.padding.bottom;
        _colorScroll.content.sizeDelta = new Vector2(_colorScroll.content.sizeDelta.x, aSize);
    }

    public void ShowOptions()
    {
        _colorsMenu.SetActive(true);
        for (int i = 0; i < _buttons.Length; i++)
        {
            var aSelected = IsSelected(i);
            // A color stays pickable when no slot holds it or when it is this button's current
            // value.
            _buttons[i].SetInteractable(!aSelected || (aSelected && value == i));
        }
        // Focus moves to the current color after 0.1 seconds via CGame.ExecuteAfterTime rather
        // than immediately.
        StartCoroutine(CGame.ExecuteAfterTime(0.1f, () =>
        {
            _buttons[value].GetButton().Select();
        }));
    }

    private bool IsSelected(int aInd)
    {
        for (int i = 0; i < CGameOptions.Inst.colors.Length; ++i)
        {
            if (CGameOptions.Inst.colors[i] == aInd)
            {
                return true;
            }
        }

        return false;
    }

    public void SelectColor(int aInd)
    {
        value = aInd;
        // Duplicate picks are kept out only by ShowOptions disabling colors that other slots
        // already hold.
        CGameOptions.Inst.colors[_colorIndex] = aInd;
    }

    public void HideOptions()
    {
        _colorsMenu.SetActive(false);
        _button.Select();
    }

    public void SetIndex(int aIndex)
    {
        _colorIndex = aIndex;
        value = CGameOptions.Inst.colors[aIndex];
    }

    public override void APIUpdate()
    {
        base.APIUpdate();
        // Back closes the menu only while it is open.
        if (_colorsMenu.activeSelf)
        {
            if (CMainUiManager.Inst.BackPressed())
            {
                HideOptions();
            }
        }
    }

    public bool InMenu()
    {
        return _colorsMenu.activeSelf;
    }
}
