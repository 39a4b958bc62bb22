using InstantElevatorMusic.External.Pipe;

namespace InstantElevatorMusic.External.MediaPlayers
{
    /// <summary>
    /// A player that reports itself through the named pipe's media_playing command.
    /// </summary>
    class PipePlayer : IMediaPlayer
    {
        public bool Playing()
        {
            return IEMPipe.Instance.MediaPlayerPlaying;
        }
    }
}
