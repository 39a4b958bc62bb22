/*
 * Declares the kernel32 calls and flag values that IEMPipe uses to create a named pipe, wait for a
 * client, and open a pipe as a client. Handles come back as SafeFileHandle, so they close when
 * disposed or finalised.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace InstantElevatorMusic.External.Pipe
{
    /// <summary>
    /// The kernel32 named-pipe calls IEMPipe makes, with Windows' values for their flags.
    /// </summary>
    static class NamedPipes
    {
        public const uint OPEN_EXISTING = 3;
        public const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        public const uint DUPLEX = 0x00000003;
        public const uint PIPE_TYPE_MESSAGE = 0x00000004;
        public const uint PIPE_READMODE_MESSAGE = 0x00000002;
        public const uint PIPE_WAIT = 0x00000000;
        /// <summary>
        /// ConnectNamedPipe fails with this code when a client connected before the call was made.
        /// That case still means the pipe is connected.
        /// </summary>
        public const uint ERROR_PIPE_CONNECTED = 535;

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(String lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateNamedPipeW(String lpName, uint dwOpenMode, uint dwPipeMode,
            uint nMaxInstances, uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll")]
        public static extern bool ConnectNamedPipe(SafeFileHandle hNamedPipe, IntPtr lpOverlapped);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }
}
