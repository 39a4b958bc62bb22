/*
 * Exercises Util.WaitingFor and Util.MigrateSettingsV2 directly on Settings.Default, without going
 * through the tray menu. The constructor resets the settings before each test so that each one
 * starts from defaults.
 */
using System;
using Xunit;

namespace InstantElevatorMusic.Tests
{
    public class UtilTests
    {
        public UtilTests()
        {
            TrayProgram.ResetSettings();
        }

        [Fact]
        public void WaitingForNamesOnlyTheNonZeroParts()
        {
            // TimeSpan(1, 0, 5, 3) is 1 day, 0 hours, 5 minutes and 3 seconds. The zero hours are
            // left out, and singular or plural follows each count.
            Settings.Default.WaitingTotal = new TimeSpan(1, 0, 5, 3);
            Assert.Equal("You've been stuck in an elevator for 1 day, 5 minutes and 3 seconds.", Util.WaitingFor());
            Settings.Default.WaitingTotal = new TimeSpan(2, 1, 1, 1);
            Assert.Equal("You've been stuck in an elevator for 2 days, 1 hour, 1 minute and 1 second.", Util.WaitingFor());
            Settings.Default.WaitingTotal = TimeSpan.Zero;
            // A zero total still names the seconds.
            Assert.Equal("You've been stuck in an elevator for 0 seconds.", Util.WaitingFor());
        }

        [Fact]
        public void MigrateSettingsV2MovesTheMusicFileIntoThePlaylistAndSaves()
        {
            Settings.Default.MusicFile = "old.mp3";
            Settings.Default.ConfigVersion = 1;
            Util.MigrateSettingsV2();
            // Reloading proves the migration saved the settings.
            Settings.Default.Reload();
            Assert.Equal(new[] { "old.mp3" }, Playlist());
            Assert.False(Settings.Default.FirstRun);
            Assert.Equal(2f, Settings.Default.ConfigVersion);

            // The second call runs with ConfigVersion already at 2, and an empty MusicFile leaves
            // only the default entry.
            Settings.Default.MusicFile = "";
            Util.MigrateSettingsV2();
            Assert.Equal(new[] { "iem://default-music" }, Playlist());
        }

        private static string[] Playlist()
        {
            string[] items = new string[Settings.Default.MusicPlaylist.Count];
            Settings.Default.MusicPlaylist.CopyTo(items, 0);
            return items;
        }
    }
}
