/*
 * Signature for handlers that are told when the program's state changes.
 */
using System;

namespace InstantElevatorMusic
{
    public delegate void StateChangedHandler(object sender, EventArgs args);
}
