/*
 * Scrolls a ScrollRect vertically so that a newly selected child is centred in the viewport,
 * easing there over _transitionTime. Init runs once, guarded by _loaded, and adds a Select trigger
 * to each Selectable found under this object at that moment; later children get none. Init also
 * reads the camera and size of the parent Canvas. OnSelect computes the target content offset, and
 * Update interpolates anchoredPosition.y from its current value to that target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class CScrollViewController : MonoBehaviour
{
  private ScrollRect _scrollRect;  
  private RectTransform _canvasTransform;
  private Camera _cam; 
  private float _origin;
  private float _targetPos;

  private bool _transition;

  [SerializeField]
  private float _transitionTime = 0.3f;
  private float _time;

  private bool _loaded;

  private void Awake()
  {
    _scrollRect = GetComponent<ScrollRect>();
  }

  public void Init()
  {
    if (!_loaded)
    {
      Canvas lCanvas = GetComponentInParent<Canvas>();

      _cam = lCanvas.worldCamera;
      _canvasTransform = lCanvas.GetComponent<RectTransform>();

      Selectable[] lSelectables = GetComponentsInChildren<Selectable>();

      int lLength = lSelectables.Length;
      for (int lIndex = 0; lIndex < lLength; ++lIndex)
      {
        Selectable lItem = lSelectables[lIndex];

        EventTrigger.Entry lEntry = new EventTrigger.Entry();

        // lItem is declared inside the loop, so each closure captures its own item.
        lEntry.callback.AddListener(
            (aData) => { OnSelect(lItem); }
        );
        lEntry.eventID = EventTriggerType.Select;

        EventTrigger lTrigger = lItem.gameObject.AddComponent<EventTrigger>();
        lTrigger.triggers.Add(lEntry);
      }

      _time = 0;
      _loaded = true;
    }
  }

  private void OnSelect(Selectable aItem)
  {
    // Example: a gap of 0.5 viewport units on a canvas 1080 high gives 540, minus half of a 400
    // viewport gives 340; with content 1000 high the clamp range is 0 to 600, so 340 stands.
    float lDist = (_cam.WorldToViewportPoint(_scrollRect.content.position) - _cam.WorldToViewportPoint(aItem.transform.position)).y;
    lDist *= _canvasTransform.sizeDelta.y;
    float lViewCenter = _scrollRect.viewport.rect.height * 0.5f;
    lDist -= lViewCenter;
    _targetPos = Mathf.Clamp(lDist, 0, _scrollRect.content.sizeDelta.y - _scrollRect.viewport.rect.height);
    _transition = true;

    // The start is taken from the current position, so a new selection during a transition
    // continues smoothly.
    _origin = _scrollRect.content.anchoredPosition.y;
    _time = 0;
  }

  private void Update()
  {
    if (_transition)
    {
      if (_time < _transitionTime)
      {
        _scrollRect.content.anchoredPosition = Vector2.right * _scrollRect.content.anchoredPosition.x +
                                     Vector2.up * Mathf.Lerp(_origin, _targetPos, _time/_transitionTime);
        // Time advances after applying, so the first frame uses t = 0 and the last frame snaps
        // exactly onto the target.
        _time += Time.deltaTime;
      }
      else
      {
        _scrollRect.content.anchoredPosition = Vector2.right * _scrollRect.content.anchoredPosition.x +
                                     Vector2.up * _targetPos;

        _time = 0;
        _transition = false;
      }
    }
  }

  public void ScrollTo(float aVal)
  {
    // Sets the position directly; a transition in progress keeps writing anchoredPosition and
    // overrides this.
    _scrollRect.verticalNormalizedPosition = aVal;
  }
}
