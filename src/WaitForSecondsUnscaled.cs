/*
 * Coroutine yield that waits the given seconds of unscaled time, so it keeps counting while
 * Time.timeScale is 0.
 */
using UnityEngine;

internal class WaitForSecondsUnscaled : CustomYieldInstruction
{
    private float _seconds;
    private float _startTime;

    public WaitForSecondsUnscaled(float aSeconds)
    {
        _seconds = aSeconds;
        // The clock starts when the instruction is built, not when it is first yielded.
        _startTime = Time.unscaledTime;
    }

    public override bool keepWaiting
    {
        get
        {
            return Time.unscaledTime - _startTime < _seconds;
        }
    }
}
