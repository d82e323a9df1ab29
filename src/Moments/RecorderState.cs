/*
 * Declares three recorder states, Recording, Paused and PreProcessing, numbered 0 to 2.
 */
namespace Moments
{
    public enum RecorderState
    {
        Recording,
        Paused,
        PreProcessing
    }
}
