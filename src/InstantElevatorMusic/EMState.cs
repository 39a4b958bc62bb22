/*
 * Whether the program is watching for triggers, playing music, or silenced.
 */
namespace InstantElevatorMusic
{
    public enum EMState
    {
        Monitoring,
        Playing,
        Silenced
    }
}
