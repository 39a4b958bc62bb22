using System.Runtime.InteropServices;

namespace InstantElevatorMusic.Audio
{
    /// <summary>
    /// Short sounds played through BASS beside the music, only while Settings.SoundEffects is on.
    /// </summary>
    static class SoundEffects
    {
        private const uint BASS_ATTRIB_VOL = 2;
        private const uint BASS_STREAM_AUTOFREE = 0x40000;

        private static int _Volume = Settings.Default.Volume;
        // BASS reads a memory stream from its buffer while it plays, so the sounds stay pinned.
        private static readonly GCHandle _Ding = GCHandle.Alloc(Properties.Resources.ding, GCHandleType.Pinned);
        private static readonly GCHandle _RecordScratch = GCHandle.Alloc(Properties.Resources.recordscratch, GCHandleType.Pinned);

        /// <summary>The record-scratch sound of music stopping.</summary>
        public static void Whirrp()
        {
            Play(_RecordScratch);
        }

        public static void Ding()
        {
            Play(_Ding);
        }

        /// <summary>0..100.</summary>
        public static void SetVolume(int volume)
        {
            _Volume = volume;
        }

        private static void Play(GCHandle sound)
        {
            if (!Settings.Default.SoundEffects)
                return;
            uint stream = Bass.BASS_StreamCreateFile(true, sound.AddrOfPinnedObject(), 0,
                (ulong)((byte[])sound.Target).Length, BASS_STREAM_AUTOFREE);
            Bass.BASS_ChannelSetAttribute(stream, BASS_ATTRIB_VOL, (float)_Volume / 100);
            Bass.BASS_ChannelPlay(stream, false);
        }
    }
}
