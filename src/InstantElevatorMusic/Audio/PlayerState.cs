/*
 * The three states the audio player can be in.
 */
namespace InstantElevatorMusic.Audio
{
    public enum PlayerState
    {
        Stopped,
        Playing,
        Paused
    }
}
