/*
 * Checks playlist handling, volume and sound effects through the tray menu's "PlayEvNowItem"
 * entry, which toggles between playing and stopping on each click. Song writes short silent WAV
 * files into the test folder. LogDuring collects the audio log, and Plays keeps only its play
 * lines, so a test can count and order the songs heard.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using InstantElevatorMusic.Audio;
using Xunit;
using static InstantElevatorMusic.Tests.TrayProgram;

namespace InstantElevatorMusic.Tests
{
    public class PlaylistTests
    {
        public PlaylistTests()
        {
            Idle();
        }

        /// <summary>A silent WAV file of the given length.</summary>
        private static string Song(string name, double seconds)
        {
            // The file goes into the shared test folder, where a later call with the same name
            // overwrites it.
            string path = Path.Combine(Folder, name);
            // 8000 one-byte samples per second: 0.2 s gives 1600 bytes and 5 s gives 40000.
            int size = (int)(8000 * seconds);
            using (BinaryWriter wav = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts the 36 header bytes after it plus the data.
                wav.Write("RIFF".ToCharArray()); wav.Write(36 + size); wav.Write("WAVEfmt ".ToCharArray());
                // The format chunk is 16 bytes: PCM format 1, one channel, 8000 samples per second
                // and 8000 bytes per second.
                wav.Write(16); wav.Write((short)1); wav.Write((short)1); wav.Write(8000); wav.Write(8000);
                // Block align of 1 byte and 8 bits per sample, then the data chunk with its
                // length.
                wav.Write((short)1); wav.Write((short)8); wav.Write("data".ToCharArray()); wav.Write(size);
                // 8-bit PCM samples are unsigned with 128 as the midpoint, so every sample is
                // silence.
                wav.Write(Enumerable.Repeat((byte)128, size).ToArray());
            }
            return path;
        }

        private static string[] Plays(string[] lines)
        {
            return lines.Where(l => l.Contains(" play ")).ToArray();
        }

        [Fact]
        public void AOneSongPlaylistLoopsEvenAfterALongerOne()
        {
            // The longer playlist ends on the default music, which the shorter one keeps.
            Apply(settings => settings.MusicPlaylist = new StringCollection { "iem://default-music", Path.Combine(Folder, "missing.mp3") });
            // Switching from the two-entry playlist to one holding only the default music must
            // leave a single looping song.
            Apply(settings => settings.MusicPlaylist = new StringCollection { "iem://default-music" });
            // Plays for a second and stops gathering there.
            string[] heard = LogDuring(() => { Click(Menu("PlayEvNowItem")); Thread.Sleep(1000); });
            // A single play line and no end line for music.mp3 show that the one song loops in
            // place rather than ending and starting again.
            Assert.Single(Plays(heard));
            Assert.DoesNotContain(heard, l => l.Contains(" end ") && l.Contains("music.mp3"));
            // The second click stops the music.
            Click(Menu("PlayEvNowItem"));
        }

        [Fact]
        public void ALongerPlaylistMovesToAnotherSongAtEachEnd()
        {
            // Two songs of 0.2 s each end quickly, so three plays come within the wait.
            Apply(settings => settings.MusicPlaylist = new StringCollection { Song("a.wav", 0.2), Song("b.wav", 0.2) });
            string[] heard = LogDuring(() => Click(Menu("PlayEvNowItem")), lines => Plays(lines).Length >= 3);
            string[] songs = Plays(heard).Select(l => l.Contains("a.wav") ? "a" : "b").ToArray();
            // Each end moves to the other song, so the plays alternate: a, b, a or b, a, b.
            Assert.NotEqual(songs[0], songs[1]);
            Assert.NotEqual(songs[1], songs[2]);
            Assert.Contains(heard, l => l.Contains(" end "));
            Click(Menu("PlayEvNowItem"));
        }

        [Fact]
        public void UnreadableSongsAreSkippedAndWhenAllAreTheDefaultMusicPlays()
        {
            string missing = Path.Combine(Folder, "missing.mp3");
            // The missing file comes first and must be skipped.
            Apply(settings => settings.MusicPlaylist = new StringCollection { missing, Song("long.wav", 5) });
            string[] heard = LogDuring(() => Click(Menu("PlayEvNowItem")), lines => Plays(lines).Any());
            Assert.All(Plays(heard), l => Assert.Contains("long.wav", l));
            Click(Menu("PlayEvNowItem"));

            File.WriteAllText(Path.Combine(Folder, "empty.mp3"), "");
            // With every entry unreadable, the saved playlist is replaced by the default music
            // entry alone.
            Apply(settings => settings.MusicPlaylist = new StringCollection { missing, Path.Combine(Folder, "empty.mp3") });
            Assert.Equal(new[] { "iem://default-music" }, Items(Settings.Default.MusicPlaylist));
            heard = LogDuring(() => Click(Menu("PlayEvNowItem")), lines => Plays(lines).Any());
            // The default music entry plays music.mp3.
            Assert.Contains("music.mp3", Plays(heard)[0]);
            Click(Menu("PlayEvNowItem"));
        }

        [Fact]
        public void TheVolumeMustBeZeroToHundredAndItAndTheFadeOutApply()
        {
            IElevatorMusicPlayer player = ElevatorMusic.Instance.ElevatorMusicPlayer;
            // SetVolume takes 0 to 100 and throws outside that range.
            Assert.Throws<InvalidOperationException>(() => player.SetVolume(101));
            Assert.Throws<InvalidOperationException>(() => player.SetVolume(-1));
            Apply(settings => { settings.Volume = 40; settings.Fadeout = 30; });
            string[] heard = LogDuring(() => { Click(Menu("PlayEvNowItem")); Click(Menu("PlayEvNowItem")); }, lines => lines.Any(l => l.Contains(" stop ")));
            // A volume of 40 is set on the player as 0.40.
            Assert.Contains(heard, l => l.Contains(" volume ") && l.EndsWith("music.mp3 volume=0.40"));
            // A fade-out of 30 slides the volume to -1.00 over 30 ms.
            Assert.Contains(heard, l => l.Contains(" slide ") && l.Contains("to=-1.00 in=30ms"));
        }

        [Fact]
        public void SoundEffectsPlayOnlyWhileTheirSettingIsOn()
        {
            // Sound effects play from memory, not from a file.
            Assert.Contains(LogDuring(SoundEffects.Whirrp), l => l.Contains(" play (memory:"));
            Apply(settings => settings.SoundEffects = false);
            // With the setting off, not one log line is written.
            Assert.Empty(LogDuring(SoundEffects.Whirrp));
        }
    }
}
