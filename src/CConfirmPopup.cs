/*
 * Yes/no popup: ShowMessage stores the text, the result callback and the control to focus on
 * close, then shows itself with the default choice focused. OnAction passes the choice to the
 * callback, if any, before hiding, and Hide returns focus to the stored control, so it relies on
 * ShowMessage having run first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GartaLio.UiManagement;

public class CConfirmPopup : CGUIObject
{
    [SerializeField]
    private Selectable _defaultSelected;

    [SerializeField]
    private Text _message;

    private Selectable _onCloseSelected;

    private Action<bool> _callback;

    public override void Show()
    {
        base.Show();
        _defaultSelected.Select();
    }

    public void OnAction(bool aValue)
    {
        if (_callback != null)
            _callback(aValue);
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        _onCloseSelected.Select();
    }

    public void ShowMessage(string aMessage, Action<bool> aCallback, Selectable aHideSelected)
    {
        _message.text = aMessage;
        _callback = aCallback;
        _onCloseSelected = aHideSelected;
        Show();
    }
}
