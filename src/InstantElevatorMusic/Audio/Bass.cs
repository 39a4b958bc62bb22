/*
 * Declares the bass.dll entry points that the player and the sound effects call, plus two helpers
 * that turn BASS's raw results into readable text. A caller sets up the engine with BASS_Init,
 * then loads plug-ins and creates, plays and frees streams, and finally calls BASS_Free. The
 * helpers unpack the block that BASS_PluginGetInfo points to and format packed version numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace InstantElevatorMusic.Audio
{
    /// <summary>
    /// The bass.dll calls the player and the sound effects make, declared after BASS's C API.
    /// </summary>
    static class Bass
    {
        /// <summary>
        /// Callback type for BASS_ChannelSetSync. The native side keeps only a function pointer, so
        /// the caller must keep the delegate referenced for as long as the sync can fire.
        /// </summary>
        public delegate void SyncProc(uint handle, uint channel, uint data, uint user);

        /// <summary>
        /// Mirrors the native info block field for field. Marshal.PtrToStructure copies by layout,
        /// so the field order and types must match the C struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BASS_PluginInfo
        {
            public uint version;
            public uint formatc;
            /// <summary>
            /// Points to formatc BASS_PluginForm entries laid out one after another.
            /// GetPluginFormats reads them.
            /// </summary>
            public IntPtr formats;
        }

        /// <summary>
        /// One format entry. Name and exts are pointers to ANSI strings, which
        /// Marshal.PtrToStringAnsi reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct BASS_PluginForm
        {
            public uint ctype;
            public IntPtr name;
            public IntPtr exts;
        }

        [DllImport("bass.dll")]
        public static extern bool BASS_Init(int device, uint freq, uint flags, IntPtr win, IntPtr dsguid);

        [DllImport("bass.dll")]
        public static extern int BASS_ErrorGetCode();

        [DllImport("bass.dll")]
        public static extern uint BASS_GetVersion();

        [DllImport("bass.dll")]
        public static extern uint BASS_PluginLoad([MarshalAs(UnmanagedType.LPStr)] string file, uint flags);

        [DllImport("bass.dll")]
        public static extern IntPtr BASS_PluginGetInfo(uint handle);

        [DllImport("bass.dll")]
        public static extern bool BASS_PluginFree(uint handle);

        [DllImport("bass.dll")]
        public static extern uint BASS_StreamCreateFile(bool mem, [MarshalAs(UnmanagedType.LPStr)] string file, ulong offset, ulong length, uint flags);

        /// <summary>
        /// With mem true, file is the address of a memory block rather than a path. That block must
        /// not move while the stream reads it.
        /// </summary>
        [DllImport("bass.dll")]
        public static extern uint BASS_StreamCreateFile(bool mem, IntPtr file, ulong offset, ulong length, uint flags);

        [DllImport("bass.dll")]
        public static extern bool BASS_StreamFree(uint handle);

        [DllImport("bass.dll")]
        public static extern bool BASS_ChannelPlay(uint handle, bool restart);

        [DllImport("bass.dll")]
        public static extern bool BASS_ChannelSetAttribute(uint handle, uint attrib, float value);

        [DllImport("bass.dll")]
        public static extern bool BASS_ChannelSlideAttribute(uint handle, uint attrib, float value, uint time);

        [DllImport("bass.dll")]
        public static extern uint BASS_ChannelSetSync(uint handle, uint type, ulong param, SyncProc proc, uint user);

        [DllImport("bass.dll")]
        public static extern bool BASS_Free();

        /// <summary>
        /// A BASS version number holds one part a byte, highest first: 0x02040A00 is "2.4.10.0".
        /// </summary>
        public static string DecodeVersion(uint version)
        {
            // The top part needs no mask, because shifting a uint right by 24 leaves only its
            // highest byte.
            return String.Format("{0}.{1}.{2}.{3}", version >> 24, (version >> 16) & 0xFF,
                (version >> 8) & 0xFF, version & 0xFF);
        }

        /// <summary>
        /// The plug-in's formats as "description|patterns" pairs, as a file dialog filter takes
        /// them.
        /// </summary>
        public static List<string> GetPluginFormats(BASS_PluginInfo info)
        {
            List<string> formats = new List<string>();
            // This is the step between entries. A uint and two pointers make 12 bytes in a 32-bit
            // process and 24 in a 64-bit one, where padding follows the uint.
            int size = Marshal.SizeOf(typeof(BASS_PluginForm));
            for (int i = 0; i < info.formatc; i++)
            {
                // ToInt64 keeps the address arithmetic right in both bitnesses: entry 2 of a
                // 64-bit block starts 48 bytes past formats. A formatc of 0 returns an empty list.
                BASS_PluginForm form = (BASS_PluginForm)Marshal.PtrToStructure(
                    new IntPtr(info.formats.ToInt64() + i * size), typeof(BASS_PluginForm));
                formats.Add(Marshal.PtrToStringAnsi(form.name) + "|" + Marshal.PtrToStringAnsi(form.exts));
            }
            return formats;
        }
    }
}
