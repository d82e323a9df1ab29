// Stand-in for the Unity engine: UnityEngine.EventSystems. The event system keeps the selected
// object and runs its input module's Process each frame; UI raycasts find nothing (no pointer here).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is not kept, and selectedObject reads EventSystem.current
		/// instead; Unity keeps this argument and reads the selection from it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject { get { return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public int pointerId;
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public int sortingOrder;
		public float distance;
	}

	public class EventSystem : UIBehaviour
	{
		GameObject _selected;

		static readonly List<EventSystem> _systems = new List<EventSystem>();

		/// <summary>The first enabled event system; a later one waits until it goes.</summary>
		public static EventSystem current
		{
			get { return _systems.Count > 0 ? _systems[0] : null; }
			set { _systems.Remove(value); if (value != null) _systems.Insert(0, value); }
		}
		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public GameObject currentSelectedGameObject { get { return _selected; } }

		/// <summary>Selecting an object runs the Select entries of its EventTriggers.</summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			if (_selected == selected) return;
			// The object selected before gets no Deselect here, not even its EventTrigger entries;
			// Unity sends Deselect to the old selection before it selects the new one.
			_selected = selected;
			if (selected == null) return;
			foreach (EventTrigger t in selected.GetComponents<EventTrigger>())
				foreach (EventTrigger.Entry e in t.triggers)
					if (e.eventID == EventTriggerType.Select) e.callback.Invoke(new BaseEventData(this));
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }

		protected override void OnEnable() { _systems.Add(this); }
		protected override void OnDisable() { _systems.Remove(this); }

		protected override void Start()
		{
			if (_selected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
		}

		protected virtual void Update()
		{
			if (current != this) return;
			BaseInputModule module = GetComponent<BaseInputModule>();
			if (module != null && module.isActiveAndEnabled) module.Process();
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
		public abstract void Process();
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();
	}
}
