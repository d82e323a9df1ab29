/*
 * Runs a menu panel that remembers which of its Selectables was selected last. Awake hooks a
 * Select trigger onto each child Selectable to record it, and Show restores either that item or
 * the fixed default through SelectDefault, asking the input module to skip its cursor transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMenu : CGUIObject {
	[SerializeField]
	protected Selectable _defaultSelected;
	[SerializeField]
	private bool _alwaysUseDefault;

	protected Selectable _lastSelected;

	protected CMenu _previous;
	protected CMenuManager _manager;

	public override void Awake () {
		base.Awake ();
		_lastSelected = _defaultSelected;

		Selectable[] tComponents = GetComponentsInChildren<Selectable> ();
		for (int i=0; i<tComponents.Length; i++) {
			Selectable tSelectable = tComponents[i];
			EventTrigger tTrigger = tSelectable.gameObject.AddComponent<EventTrigger> ();
			EventTrigger.Entry tOnSelect = new EventTrigger.Entry ();
			tOnSelect.eventID = EventTriggerType.Select;
			// tSelectable is declared inside the loop, so each listener captures its own item.
			tOnSelect.callback.AddListener ((BaseEventData aData) => { OnSelected(tSelectable); });
			tTrigger.triggers.Add(tOnSelect);
		}
	}

	private void OnSelected(Selectable aItem) {
		_lastSelected = aItem;
	}

	public override void Show () {
		base.Show ();
		SelectDefault ();
	}

	public void SelectDefault() {
		if (_defaultSelected == null) {
			EventSystem.current.SetSelectedGameObject(null);
		} else {
			// The one-shot flag makes the input module's cursor jump straight to the restored item
			// when a menu opens.
			CInputModule.Inst.DontUseTransitionNextTime ();
			if (_alwaysUseDefault) {
				_defaultSelected.Select ();
			} else {
				// Before any child is selected, _lastSelected still holds _defaultSelected from
				// Awake.
				_lastSelected.Select();
			}
		}
	}

	public void SelectNothing() {
		EventSystem.current.SetSelectedGameObject(null);
	}

	public void SetPreviousMenu(CMenu aMenu) {
		_previous = aMenu;
	}

	public CMenu GetPreviousMenu() {
		return _previous;
	}

	public void SetManager(CMenuManager aManager) {
		_manager = aManager;
	}
}
