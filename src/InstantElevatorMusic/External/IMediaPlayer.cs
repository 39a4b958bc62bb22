namespace InstantElevatorMusic.External
{
    /// <summary>
    /// A media player that MediaPlayer asks whether it is playing.
    /// </summary>
    public interface IMediaPlayer
    {
        bool Playing();
    }
}
