/*
 * Drives a spawn point's portal animator through three visual stages and exposes the timing values
 * used to sequence a spawn. SetState only fires animator triggers and plays sounds. The state
 * passed in is not stored, so callers must keep track of the current stage themselves.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemySpawn : CSpawnPoint 
{
    public enum State
    {
        /// <summary>
        /// OFF sets the End trigger, STARTING plays the create sound with Start, and SHOWING plays
        /// the spit sound with Split.
        /// </summary>
        OFF,
        STARTING,
        SHOWING
    }

    [SerializeField]
    private float _closePortalDuration = 1.0f;      // The total time the portal take to close

    [SerializeField]
    private float _idleTime = 1.0f;                 // How many time the portal will remain on the spawn point

    [SerializeField]
    private float _timeBeforeClose = 1.0f;          // Time before the portal shuts off the animation

    [SerializeField]
    private float _spawnAnimTime = 0.3f;            // Animation time to complete the spawn

    [SerializeField]
    private float _spawnSeparationTime = 3.0f;      // How many time the spawn need to wait to instatiate a new enemy

    [SerializeField]
    private Animator _portalAnimator;

    [SerializeField]
    [Header("FX")]
    private AudioClip[] _fxCreate;
    [SerializeField]
    private AudioClip[] _fxSpit;

    //-------------------------------------------------------------------------------------------
    private readonly int END = Animator.StringToHash("End");
    private readonly int START = Animator.StringToHash("Start");
    private readonly int SPLIT = Animator.StringToHash("Split");

    //-------------------------------------------------------------------------------------------
    public void SetState(State pState)
    {
        if (pState == State.OFF)
        {
            _portalAnimator.SetTrigger(END);
        }
        else if (pState == State.STARTING)
        {
            CAudioManager.Inst.PlayRandomFX(_fxCreate);
            _portalAnimator.SetTrigger(START);
            // Animator triggers stay set until a transition consumes them. Clearing a pending END
            // from an earlier close keeps it from cutting the new stage short.
            _portalAnimator.ResetTrigger(END);
        }
        else if (pState == State.SHOWING)
        {
            CAudioManager.Inst.PlayRandomFX(_fxSpit);
            _portalAnimator.SetTrigger(SPLIT);
            _portalAnimator.ResetTrigger(END);
        }
    }

    //-------------------------------------------------------------------------------------------
    public float ClosePortalDuration()
    {
        // These getters return the inspector timings unchanged; the field comments above describe
        // what each one means.
        return _closePortalDuration;
    }
    //-------------------------------------------------------------------------------------------
    public float GetIdleTime()
    {
        return _idleTime;
    }
    //-------------------------------------------------------------------------------------------
    public float GetTimeBeforeClose()
    {
        return _timeBeforeClose;
    }
    //-------------------------------------------------------------------------------------------
    public float GetSpawnAnimTime()
    {
        return _spawnAnimTime;
    }
    //-------------------------------------------------------------------------------------------
    public float GetSpawnSeparationTime()
    {
        return _spawnSeparationTime;
    }
}
