using UnityEngine;

public class CTimeKeeper : MonoBehaviour {

    static CTimeKeeper _inst;
    public static CTimeKeeper Inst { get { return _inst; } }

    bool _pause = false;
    /// <summary>
    /// Both statics go through Inst, so they need a CTimeKeeper in a loaded scene before first use.
    /// </summary>
    public static bool pause { get { return Inst._pause; } set { Inst.SetPause(value); } }

    float _timeScale = 1;
    public static float timeScale { get { return Inst._timeScale; } set { Inst._timeScale = value; if (!Inst._pause) Time.timeScale = value; } }

    void Awake()
    {
        // Keeps one persistent instance; later copies destroy themselves.
        if (_inst != null && _inst != this)
        {
            Destroy(gameObject);
            return;
        }

        _inst = this;
        DontDestroyOnLoad(gameObject);
    }

    // pause: Pausing the time for the Application Keeper
    public void SetPause(bool aPause)
    {
        _pause = aPause;

        //To get the actual default TimeScale
        if(Time.timeScale > 0)
        {_timeScale = Time.timeScale;}
        
       
        if (_pause)
        { Time.timeScale = 0; }
        else
        { Time.timeScale = _timeScale; }
    }

    // pause: Turns off pause when it is on and on when is off
    public void TogglePause()
    {
        SetPause(!_pause);
        
    }

    // Give the delta time of the Time since last update depending of the Pause
    public static float RealDeltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }

}
