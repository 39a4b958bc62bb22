/*
 * Tells whether a media player, found by its main window class, is playing. It asks the window by
 * message, and otherwise treats a title without a paused or stopped suffix as playing. If there is
 * no window, it returns false.
 */
using System;
namespace InstantElevatorMusic.External.MediaPlayers
{
    class Winamp : IMediaPlayer
    {
        private const uint WM_USER = 0x400;
        private const int IPC_ISPLAYING = 104;
        #region IMediaPlayer Members

        public bool Playing()
        {
            IntPtr handle = Native.FindWindowW("Winamp v1.x", null);
            if (handle != IntPtr.Zero)
            {
                int playing = Native.SendMessage(handle, WM_USER, 0, IPC_ISPLAYING);
                string title = Native.GetWindowInfo(handle).Title;
                return playing == 1 || (!title.EndsWith("[Paused]") && !title.EndsWith("[Stopped]"));
            }
            return false;
        }

        #endregion
    }
}
