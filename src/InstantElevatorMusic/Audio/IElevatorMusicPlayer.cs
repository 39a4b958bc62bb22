using System.Collections.Generic;

namespace InstantElevatorMusic.Audio
{
    /// <summary>
    /// Plays the elevator music for ElevatorMusic and tells the settings and About forms what it
    /// can play.
    /// </summary>
    public interface IElevatorMusicPlayer
    {
        void Play();
        void Pause();
        /// <summary>Reloads the playlist and player settings.</summary>
        void Reset();
        /// <summary>0..100.</summary>
        void SetVolume(int newVolume);
        /// <summary>An OpenFileDialog filter of the playable formats.</summary>
        string GetSupportedFormats();
        /// <summary>The loaded engine and plug-ins as "file|version".</summary>
        List<string> GetPlugins();
    }
}
