/*
 * An integer selector kept within minValue and maxValue that shows its value in a Text. Direction
 * events on the enabled axis step it by one before passing the event to the base class. Awake sets
 * the base class's lock flags for the enabled axes and runs the stored value through the range
 * rules.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRangeSelect : CSelectableObject
{
  [SerializeField]
  private Text _text;

  public int minValue;
  public int maxValue = 9;

  public bool wrap = true;

  public bool horizontal = true;
  public bool vertical = false;

  [SerializeField]
  private int _value;
  public int value
  {
    get { return _value; }
    // Any out-of-range value jumps to the other end when wrapping, whatever its size. With 0 to 9,
    // setting 10 or 15 gives 0 when wrapping and 9 when not.
    set
    {
      _value = value;

      if (_value > maxValue)
      {
        if (wrap)
          _value = minValue;
        else
          _value = maxValue;
      }
      else if (_value < minValue)
      {
        if (wrap)
          _value = maxValue;
        else
          _value = minValue;
      }

      _text.text = _value.ToString();
    }
  }

  protected override void Awake()
  {
    base.Awake();

    if (horizontal)
    {
      _lockLeft = true;
      _lockRight = true;
    }
    if (vertical)
    {
      _lockUp = true;
      _lockDown = true;
    }
    
    // Reassigning through the setter brings the serialized value into range and shows it.
    value = _value;
  }  

  protected override void Start()
  {
    base.Start();

    _text.text = value.ToString();
  }
 
  public override void OnRightEvent()
  {
    if (horizontal)
      value++;

    base.OnRightEvent();
  }
  
  public override void OnLeftEvent()
  {
    if (horizontal)
      value--;
    
    base.OnLeftEvent();
  }

  public override void OnUpEvent()
  {
    if (vertical)
      value++;

    base.OnUpEvent();
  }
  
  public override void OnDownEvent()
  {
    if (vertical)
      value--;

    base.OnDownEvent();
  }
}
