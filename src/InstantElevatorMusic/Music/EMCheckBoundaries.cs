using System;

namespace InstantElevatorMusic.Music
{
    /// <summary>
    /// The bits of Settings.CheckBoundaries: CheckMin rejects a progress bar at exactly 0,
    /// CheckMax one at exactly 1.
    /// </summary>
    [Flags]
    public enum EMCheckBoundaries
    {
        None = 0,
        CheckMin = 1,
        CheckMax = 2
    }
}
