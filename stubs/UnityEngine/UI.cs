// Stand-in for the Unity engine: RectTransform, Canvas, Event and UnityEngine.UI. UI keeps plain state
// (texts, colours, sprites, values); no drawing, and no layout but the grid's cells. The active texts
// are the screen's text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(_localPosition.x, _localPosition.y); }
			set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
		}

		/// <summary>
		/// Built from sizeDelta and pivot alone. Unity also uses the anchors and the parent's size,
		/// so a stretched RectTransform reports only its sizeDelta here. Example: sizeDelta 100×100
		/// with pivot 0.5 gives x −50, y −50.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
		public Camera worldCamera;
		public RenderMode renderMode;
		public int sortingOrder;
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public enum EventType { KeyDown, KeyUp, Layout, Repaint }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public char character;

		public static Event current { get; internal set; }

		/// <summary>A key-down event named by its KeyCode, as "UpArrow" or "a".</summary>
		public static Event KeyboardEvent(string key)
		{
			KeyCode code;
			// The name is matched to a KeyCode ignoring case, and a name that doesn't match leaves
			// None. Unity's KeyboardEvent also reads modifier prefixes such as # for Shift, which
			// this stub does not handle.
			Enum.TryParse(key, true, out code);
			return new Event { type = EventType.KeyDown, keyCode = code };
		}
	}

	public static partial class Engine
	{
		static partial void AddUITexts(List<string> texts)
		{
			foreach (Object o in LiveObjects(typeof(UI.Text), false))
			{
				UI.Text t = (UI.Text)o;
				if (t.enabled && !string.IsNullOrEmpty(t.text)) texts.Add(t.text);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
		public bool preserveAspect;
		/// <summary>
		/// Empty here, whereas Unity resizes the RectTransform to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public struct Navigation
	{
		[Flags]
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;
	}

	[Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger = "Normal";
		public string highlightedTrigger = "Highlighted";
		public string pressedTrigger = "Pressed";
		public string disabledTrigger = "Disabled";
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		static readonly List<Selectable> _all = new List<Selectable>();

		public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
		public Transition transition = Transition.ColorTint;
		public AnimationTriggers animationTriggers = new AnimationTriggers();
		public bool interactable = true;

		public Animator animator { get { return GetComponent<Animator>(); } }

		protected override void OnEnable() { _all.Add(this); }
		protected override void OnDisable() { _all.Remove(this); }

		public virtual bool IsInteractable() { return interactable; }

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public Selectable FindSelectableOnUp() { return Find(Navigation.Mode.Vertical, navigation.selectOnUp, Vector3.up); }
		public Selectable FindSelectableOnDown() { return Find(Navigation.Mode.Vertical, navigation.selectOnDown, Vector3.down); }
		public Selectable FindSelectableOnLeft() { return Find(Navigation.Mode.Horizontal, navigation.selectOnLeft, Vector3.left); }
		public Selectable FindSelectableOnRight() { return Find(Navigation.Mode.Horizontal, navigation.selectOnRight, Vector3.right); }

		/// <summary>Explicit links as set; otherwise the nearest active selectable in that direction.</summary>
		Selectable Find(Navigation.Mode axis, Selectable explicitTarget, Vector3 dir)
		{
			if (navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
			if ((navigation.mode & axis) == 0) return null;
			Selectable best = null;
			float bestScore = float.MaxValue;
			Vector3 from = transform.position;
			foreach (Selectable s in _all)
			{
				if (s == this || s == null || !s.IsInteractable() || !s.isActiveAndEnabled) continue;
				Vector3 d = s.transform.position - from;
				float along = Vector3.Dot(d, dir);
				if (along <= 0f) continue;
				float score = d.sqrMagnitude / along;
				if (score < bestScore) { bestScore = score; best = s; }
			}
			return best;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		public Direction direction;
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		[SerializeField] float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
		public Event lastEvent;
		/// <summary>
		/// Only keeps the event. Unity's InputField applies the key to its text, so text never
		/// changes through this call here.
		/// </summary>
		public void ProcessEvent(Event e) { lastEvent = e; }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public float verticalNormalizedPosition = 1f;
		public float horizontalNormalizedPosition;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	/// <summary>Places its active children in cells at the end of each frame: row by row from the upper
	/// left, as many columns as its width holds (at least one).</summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public int constraintCount = 2;

		void LateUpdate()
		{
			Rect r = ((RectTransform)transform).rect;
			// constraintCount and childAlignment are not read, unlike in Unity's grid. Example:
			// width 250, no padding, spacing 10 and cell 100 give floor(260 / 110) = 2 columns.
			int columns = Mathf.Max(1, Mathf.FloorToInt((r.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)));
			int cell = 0;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf) continue;
				child.localPosition = new Vector3(r.xMin + padding.left + (cell % columns) * (cellSize.x + spacing.x) + cellSize.x / 2f,
					r.yMax - padding.top - (cell / columns) * (cellSize.y + spacing.y) - cellSize.y / 2f, child.localPosition.z);
				cell++;
			}
		}
	}

	public class ContentSizeFitter : UIBehaviour { }
}
