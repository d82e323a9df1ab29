/*
 * Wraps the Text on the same object; the getter fetches it lazily, so the text and color accessors
 * also work if called before Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CText : CGUIObject
{
  private Text _text;

  protected Text text
  {
    get
    {
      if (_text == null)
      {
        _text = GetComponent<Text>();
      }

      return _text;
    }
  }

  public override void Awake()
  {
    base.Awake();
    _text = GetComponent<Text>();
  }

  public void SetText(string aText)
  {
    text.text = aText;
  }

  public string GetText()
  {
    return text.text;
  }

  public void SetColor(Color aColor)
  {
    text.color = aColor;
  }

  public Color GetColor()
  {
    return text.color;
  }
}
