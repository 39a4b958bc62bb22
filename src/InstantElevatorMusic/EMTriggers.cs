using System;

namespace InstantElevatorMusic
{
    /// <summary>
    /// What started the music. Settings.EnabledTriggers holds these bits; its default of 2047
    /// turns every trigger on. None marks music the user started.
    /// </summary>
    [Flags]
    public enum EMTriggers
    {
        None = 0,
        ProgressBar = 1,
        Firefox = 2,
        MsoSplash = 4,
        TeraCopy = 8,
        VSSplash = 16,
        Eclipse = 32,
        DownThemAll = 64,
        TortoiseSVN = 128,
        Photoshop = 256,
        FreeDownloadManager = 512,
        External = 1024
    }
}
