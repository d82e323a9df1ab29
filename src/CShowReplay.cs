/*
 * Loops a replay's frames on a RawImage at _frameRate. CheckForReplay asks CGameManager for a
 * random replay every three seconds until one is returned, then swaps it in. Update advances one
 * frame per interval; at the end of the sequence it wraps to frame 0 and starts a new search for
 * the next replay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class CShowReplay : MonoBehaviour
{
  /// <summary>
  /// Holds a found sequence until the coroutine moves it into _replay; it is null again afterwards,
  /// so the next search loops.
  /// </summary>
  private Texture2D[] _replayPrime;
  private Texture2D[] _replay;
  private bool _hasReplay;
  private RawImage _image;

  [SerializeField]
  private int _frameRate = 30;

  private float _timeBetweenFrames;
  private float _time;
  private int _cursor;

  void Awake()
  {
    _image = GetComponent<RawImage>();
  }

  void Start()
  {
    _hasReplay = false;
    StartCoroutine(CheckForReplay());
  }
	
	// Update is called once per frame
	void Update ()
  {
	  if(_hasReplay)
    {
      // At most one frame advances per Update; at 30 fps the interval is about 0.033 s.
      if(_time >= _timeBetweenFrames)
      {
        _cursor++;
        if (_cursor >= _replay.Length)
        {
          // The current replay keeps looping until this search finds another one and replaces
          // _replay.
          StartCoroutine(CheckForReplay());
          _cursor = 0;
        }
        _image.texture = _replay[_cursor];
        _time = 0;
      }
      _time += Time.deltaTime;
    }
	}

  IEnumerator CheckForReplay()
  {
    while(_replayPrime == null) {
      Replay lReplay = CGameManager.Inst.GetRandomReplay();
      if (lReplay != null)
      {
        _replayPrime = lReplay.sequence;
      }
      yield return new WaitForSeconds(3.0f);
    }

    _replay = _replayPrime;
    _replayPrime = null;
    _hasReplay = true;
    _cursor = 0;
    _timeBetweenFrames = 1f / _frameRate;
    _image.texture = _replay[0];
  }
}
