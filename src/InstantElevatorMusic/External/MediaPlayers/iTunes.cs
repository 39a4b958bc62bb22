using System;
using System.Diagnostics;
using System.Reflection;

namespace InstantElevatorMusic.External.MediaPlayers
{
    /// <summary>
    /// Asks iTunes through its COM automation object whether it is playing.
    /// </summary>
    class iTunes : IMediaPlayer
    {
        // ITPlayerState: 0 stopped, 1 playing.
        private const int ITPlayerStatePlaying = 1;

        public bool Playing()
        {
            // Creating the automation object starts iTunes, so a player that isn't running is
            // not asked.
            if (Process.GetProcessesByName("iTunes").Length == 0)
                return false;
            Type type = Type.GetTypeFromProgID("iTunes.Application", true);
            object app = Activator.CreateInstance(type);
            int state = (int)type.InvokeMember("PlayerState", BindingFlags.GetProperty, null, app, null);
            return state == ITPlayerStatePlaying;
        }
    }
}
