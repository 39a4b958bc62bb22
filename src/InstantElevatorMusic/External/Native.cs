/*
 * Wraps the user32 calls the program uses to look at other programs' windows. It can enumerate
 * windows, read a window's title, class and rectangle, find the process that owns it, and read a
 * progress bar's position. The private imports take raw buffers and pointer arguments, and the
 * public helpers size those buffers and turn the results into strings, ints and floats.
 * SelectWindow builds its list from these helpers. FormatWindowInfo turns a WindowInfo into the
 * About dialog's debug text.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace InstantElevatorMusic.External
{
    /// <summary>
    /// The user32 calls that read the desktop's windows, and helpers built on them.
    /// </summary>
    public static class Native
    {
        private const uint PBM_GETRANGE = 0x407;
        private const uint PBM_GETPOS = 0x408;

        /// <summary>
        /// Callback for EnumWindows and EnumChildWindows. Returning true continues the enumeration
        /// and returning false stops it.
        /// </summary>
        public delegate bool WNDENUMPROC(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// A snapshot taken by GetWindowInfo. Its values do not follow later changes to the window.
        /// </summary>
        public struct WindowInfo
        {
            public IntPtr Handle;
            public String Title;
            public String Class;
            public RECT Rect;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, WNDENUMPROC lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowW(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// The raw SendMessageW is kept private so that callers go through the int overload below.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassNameW(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextLengthW(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextW(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// SendMessage waits until the target window's thread has handled the message, so a hung
        /// window also blocks the caller. The pointer-sized result is cut down to an int.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam)
        {
            return (int)SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam)).ToInt64();
        }

        public static String GetWndClassName(IntPtr hWnd)
        {
            // Window class names are at most 256 characters.
            StringBuilder sb = new StringBuilder(257);
            // Passing the capacity as nMaxCount makes a longer name get cut off instead of
            // overrunning the buffer.
            GetClassNameW(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        public static WindowInfo GetWindowInfo(IntPtr hWnd)
        {
            WindowInfo info = new WindowInfo();
            info.Handle = hWnd;
            // Adding one leaves room for the terminating null, which nMaxCount includes. A title
            // that grows between the two calls is cut to the first length.
            StringBuilder title = new StringBuilder(GetWindowTextLengthW(hWnd) + 1);
            GetWindowTextW(hWnd, title, title.Capacity);
            info.Title = title.ToString();
            info.Class = GetWndClassName(hWnd);
            GetWindowRect(hWnd, out info.Rect);
            return info;
        }

        /// <summary>
        /// The window's details for the About dialog's debug text, one per line.
        /// </summary>
        public static String FormatWindowInfo(String label, WindowInfo info)
        {
            // ToInt64 lets the hex format print the handle the same way in 32-bit and 64-bit
            // processes: a handle of 0x1A2B prints as "0x1A2B".
            return String.Format("{0}\n  Handle: 0x{1:X}\n  Title: {2}\n  Class: {3}\n  Rect: ({4}, {5}) - ({6}, {7})\n",
                label, info.Handle.ToInt64(), info.Title, info.Class,
                info.Rect.Left, info.Rect.Top, info.Rect.Right, info.Rect.Bottom);
        }

        /// <summary>
        /// The name of the process that owns the window, without ".exe"; empty when that process
        /// has already ended.
        /// </summary>
        public static String GetProcessNameFromWindow(IntPtr hWnd)
        {
            uint processId;
            GetWindowThreadProcessId(hWnd, out processId);
            try
            {
                // ProcessName has no extension. SelectWindow shows this form in its Program
                // column.
                return Process.GetProcessById((int)processId).ProcessName;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        /// <summary>
        /// How far the progress bar is within its range, from 0 to 1.
        /// </summary>
        public static float GetProgressBarProgress(IntPtr hWnd)
        {
            int pos = SendMessage(hWnd, PBM_GETPOS, 0, 0);
            // PBM_GETRANGE returns the low limit when wParam is true, the high limit when false.
            int low = SendMessage(hWnd, PBM_GETRANGE, 1, 0);
            int high = SendMessage(hWnd, PBM_GETRANGE, 0, 0);
            // An empty or inverted range reports 0, which avoids dividing by zero or returning a
            // negative share.
            if (high <= low)
                return 0f;
            // Example: a range of 0..200 at position 50 gives 50 / 200 = 0.25. The cast to float
            // before dividing avoids integer division, which would give 0.
            return (float)(pos - low) / (high - low);
        }
    }
}
