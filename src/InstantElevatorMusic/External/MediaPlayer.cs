using System;
using System.Collections.Generic;

using InstantElevatorMusic.External.MediaPlayers;

namespace InstantElevatorMusic.External
{
    /// <summary>
    /// Asks each known player in turn whether it is playing.
    /// </summary>
    public class MediaPlayer
    {
        private List<IMediaPlayer> _MediaPlayers;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaPlayer"/> class.
        /// </summary>
        public MediaPlayer()
        {
            _MediaPlayers = new List<IMediaPlayer>();
            _MediaPlayers.Add(new iTunes());
            _MediaPlayers.Add(new Winamp());
            _MediaPlayers.Add(new PipePlayer());
        }

        /// <summary>
        /// Returns a value indicating if the media player is playing
        /// </summary>
        public bool IsPlaying()
        {
            // Iterates a copy so that removing a failing player does not break the enumeration. A
            // player that throws is dropped for the rest of this instance's life.
            foreach (IMediaPlayer player in _MediaPlayers.ToArray())
            {
                try
                {
                    if (player.Playing())
                        return true;
                }
                catch (Exception)
                {
                    _MediaPlayers.Remove(player);
                }
            }
            return false;
        }
    }
}
