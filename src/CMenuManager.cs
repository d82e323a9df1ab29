/*
 * Keeps an array of menus, with one active index and a previous index for going back. APIInit
 * initializes each menu, links it to this manager and shows the default menu. With no default menu
 * the manager starts disabled and APIUpdate does nothing. ShowMenu shows one menu and hides the
 * rest, and records the outgoing menu in _prevMenu and, optionally, in the target menu itself.
 * ShowPreviousMenu prefers the menu's own stored link and falls back to _prevMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMenuManager : MonoBehaviour
{
  [SerializeField]
  private CMenu[] _menues;

  [SerializeField]
  private CMenu _defaultMenu;  

  [SerializeField]
  private AudioClip[] _backSound;

  /// <summary>
  /// Index into _menues; it stays 0 if the default menu is not found.
  /// </summary>
  private int _activeMenu;
  private int _prevMenu;

  private bool _disabled;

  private Camera _camera;

  public virtual void APIInit()
  {
    for (int lIndex = 0; lIndex < _menues.Length; ++lIndex)
    {
      CMenu lMenu = _menues[lIndex];
      lMenu.APIInit();
      lMenu.SetManager(this);

      if (_defaultMenu != null && lMenu == _defaultMenu)
      {
        _activeMenu = lIndex;
        lMenu.Show();
      }
    }

    _disabled = _defaultMenu == null;    
  }

  public virtual void APIUpdate()
  {
    if (!_disabled)
    {
      _menues[_activeMenu].APIUpdate();
    }
  }

  public virtual void ShowMenu(CMenu aMenu)
  {
    ShowMenu(aMenu, true);
  }

  /// <summary>
  /// If aMenu is not in the array, every menu is hidden and both indices stay unchanged.
  /// </summary>
  public virtual void ShowMenu(CMenu aMenu, bool aSavePrev)
  {
    // This is set before the indices change, so the link points to the menu shown until now.
    if (aSavePrev)
      aMenu.SetPreviousMenu(_menues[_activeMenu]);

    for (int lIndex = 0; lIndex < _menues.Length; ++lIndex)
    {
      CMenu lMenu = _menues[lIndex];
      if (lMenu == aMenu)
      {
        lMenu.Show();
        _prevMenu = _activeMenu;
        _activeMenu = lIndex;
      }
      else
      {
        lMenu.Hide();
      }
    }

    _disabled = false;
  }

  public virtual void ShowMenu(int aMenu, bool aSavePrev = true)
  {
    // An out-of-range index changes no menu, but the manager is still enabled below.
    if (aMenu >= 0 && aMenu < _menues.Length)
    {
      for (int lIndex = 0; lIndex < aMenu; ++lIndex)
      {
        _menues[lIndex].Hide();
      }

      CMenu lMenu = _menues[aMenu];
      lMenu.Show();
      if (aSavePrev)
        lMenu.SetPreviousMenu(_menues[_activeMenu]);

      _prevMenu = _activeMenu;
      _activeMenu = aMenu;

      for (int lIndex = aMenu + 1; lIndex < _menues.Length; ++lIndex)
      {
        _menues[lIndex].Hide();
      }
    }

    _disabled = false;
  }

  public void ShowPreviousMenu()
  {
    if (_backSound != null && _backSound.Length > 0)
      CAudioManager.Inst.PlayFX(_backSound[Random.Range(0, _backSound.Length)], false, Vector3.zero);

    CMenu lMenu = _menues[_activeMenu];
    if (lMenu != null)
    {
      CMenu lPrevMenu = lMenu.GetPreviousMenu();
      if (lPrevMenu != null)
      {
        // False keeps the chain intact. From A to B to C, C links to B and B links to A, so two
        // backs reach A; saving here would make B link back to C.
        ShowMenu(lPrevMenu, false);
        return;
      }
    }

    // Used when the active menu has no stored link.
    ShowMenu(_prevMenu, false);    
  }

  public void Disable()
  {
    for (int lIndex = 0; lIndex < _menues.Length; ++lIndex)
    {
      _menues[lIndex].Hide();
    }

    _disabled = true;
  }

  public virtual void Enable()
  {
    ShowMenu(_defaultMenu);    
  }

  public bool IsEnabled()
  {
    return !_disabled;
  }

  public void SetMenues(params CMenu[] aMenues)
  {
    _menues = aMenues;
  }

  public Camera GetCamera()
  {
    if (_camera == null)
    {
      // Looked up from the Canvas on this object on first call, then cached.
      _camera = GetComponent<Canvas>().worldCamera;
    }

    return _camera;
  }

  public CMenu GetMenu(int aIndex)
  {
    return _menues[aIndex];
  }

  public CMenu GetActiveMenu()
  {
    return _menues[_activeMenu];
  }

  public void SetBackSound(AudioClip[] aClips)
  {
    _backSound = aClips;
  }

  public void SelectNothing()
  {
    EventSystem.current.SetSelectedGameObject(null);
  }
}
