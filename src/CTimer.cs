using UnityEngine;

public class CTimer : CText
{
  [SerializeField]
  private bool _useHours = true;

  /// <summary>
  /// With _useHours, 3725 s gives "01:02:05"; without it, minutes are not wrapped, so 3725 s gives
  /// "62:05". The time is rounded up to whole seconds first, so 59.2 s shows "01:00".
  /// </summary>
  public void SetTime(float aTime)
  {
    aTime = Mathf.Ceil(aTime);
    int lHours = Mathf.FloorToInt(aTime / 3600.0f);

    int lMinutes = 0;
    if (_useHours)
    {
      lMinutes = Mathf.FloorToInt((aTime / 60.0f) % 60.0f);
    }
    else
    {
      lMinutes = Mathf.FloorToInt(aTime / 60.0f);
    }

    int lSeconds = Mathf.CeilToInt(aTime % 60);

    // Negative times show as zero.
    if (lHours < 0) lHours = 0;
    if (lMinutes < 0) lMinutes = 0;
    if (lSeconds < 0) lSeconds = 0;

    string lText = string.Empty;
    if (_useHours)
    {
      lText += lHours.ZeroFill(2) + ":";
    }

    lText += lMinutes.ZeroFill(2) + ":" + lSeconds.ZeroFill(2);
    
    SetText(lText);
  }

  public void SetTime(int aSeconds, int aMinutes, int aHours = 0)
  {
    string lText = string.Empty;
    if (_useHours)
    {
      lText += aHours.ZeroFill(2) + ":";
    }

    lText += aMinutes.ZeroFill(2) + ":" + aSeconds.ZeroFill(2);

    SetText(lText);
  }

  public override bool IsVisible()
  {
    return gameObject.activeInHierarchy;
  }
}
