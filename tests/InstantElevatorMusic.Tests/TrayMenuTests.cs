/*
 * Drives the running tray program through its menu items, tray-icon double-clicks and the desktop
 * file of windows, then checks ElevatorMusic.Instance state, menu texts, the play log and the
 * saved settings. The helpers come from TrayProgram through the static import. The program is
 * shared by all the tests, so each one starts from the reset that the constructor performs. No
 * test depends on another test's leftovers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using InstantElevatorMusic.Properties;
using Xunit;
using static InstantElevatorMusic.Tests.TrayProgram;

namespace InstantElevatorMusic.Tests
{
    public class TrayMenuTests
    {
        /// <summary>
        /// The constructor runs before every test. Idle starts the program on its first call only,
        /// and on every call it returns to monitoring an empty desktop with the default settings.
        /// </summary>
        public TrayMenuTests()
        {
            Idle();
        }

        [Fact]
        public void StartShowsTheTrayIconItsMenuTheHelpBalloonAndTheNewerVersion()
        {
            Assert.True(TrayIcon.Visible);
            Assert.Equal(Resources.NOWRUNNING_BALLOON_TEXT, FirstBalloon);
            // These are the visible texts in menu order. DownloadUpdateItem is left out because it
            // appears only once the update check answers, so it is checked after the wait below.
            Assert.Equal(new[] { "Go elevator music", "Silence", "-", "&Help", "Settings", "*Help*", "-", "Exit" },
                Field<ContextMenu>(Icon, "notificationMenu").MenuItems.Cast<MenuItem>()
                    .Where(item => item.Visible && item != Menu("DownloadUpdateItem")).Select(item => item.Text));
                        // Saved reloads from the saved file, so this checks that FirstRun was
                        // written to disk and not only changed in memory.
                        Assert.False(Saved().FirstRun);
            // Start served version 99.1 through the proxy, so the update item should show up once
            // the program's check completes.
            WaitFor(() => Menu("DownloadUpdateItem").Visible);
            Assert.Equal("A newer version is available...", Menu("DownloadUpdateItem").Text);
            Assert.True(Menu("DownloadUpdateItem").Enabled);
        }

        [Fact]
        public void PlayNowAndDoubleClickStartAndStopTheUsersMusic()
        {
            // LogDuring notes the log length first and returns only the lines written after the
            // click, waiting until a " play " line appears.
            string[] played = LogDuring(() => Click(Menu("PlayEvNowItem")), lines => lines.Any(l => l.Contains(" play ")));
            Assert.Contains(played, l => l.Contains(" play ") && l.Contains("music.mp3"));
            Assert.Equal(EMState.Playing, ElevatorMusic.Instance.State);
            // Trigger None means the music was started by hand and not by a detected window.
            Assert.Equal(EMTriggers.None, ElevatorMusic.Instance.Trigger);
            Assert.Equal("Stop elevator music", Menu("PlayEvNowItem").Text);
            Assert.True(Menu("PlayEvNowItem").Enabled);
            Assert.False(Menu("IgnoreItem").Visible);

            string[] stopped = LogDuring(() => DoubleClickTrayIcon(), lines => lines.Any(l => l.Contains(" stop ")));
            // The slide's 10 ms matches the Fadeout of 10 that Start and Idle save.
            Assert.Contains(stopped, l => l.Contains(" slide ") && l.Contains("to=-1.00 in=10ms"));
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
            Assert.Equal("Go elevator music", Menu("PlayEvNowItem").Text);

            // A second double-click starts the music again and the menu item stops it, so both
            // controls toggle.
            DoubleClickTrayIcon();
            Assert.Equal(EMState.Playing, ElevatorMusic.Instance.State);
            Click(Menu("PlayEvNowItem"));
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
        }

        [Fact]
        public void DoubleClickWhileATriggerPlaysSilences()
        {
            // A #32770 dialog whose progress bar is at 40 of 100 starts the music as a trigger.
            // While it plays, the item is disabled, and a double-click silences instead of
            // stopping.
            SetDesktop(CopyDialog(NextHandle(), 40));
            WaitFor(() => Menu("PlayEvNowItem").Text == "Elevator music playing");
            Assert.False(Menu("PlayEvNowItem").Enabled);
            DoubleClickTrayIcon();
            Assert.Equal(EMState.Silenced, ElevatorMusic.Instance.State);
        }

        [Fact]
        public void SilenceKeepsTriggersQuietUntilUnsilenced()
        {
            Click(Menu("SilenceEvItem"));
            Assert.Equal(EMState.Silenced, ElevatorMusic.Instance.State);
            Assert.True(Menu("SilenceEvItem").Checked);
            Assert.Equal("Go elevator music", Menu("PlayEvNowItem").Text);
            // This dialog would start the music when not silenced. StaysIn sleeps 300 ms and then
            // checks the state held.
            SetDesktop(CopyDialog(NextHandle(), 40));
            StaysIn(EMState.Silenced);

            Click(Menu("SilenceEvItem"));
            Assert.False(Menu("SilenceEvItem").Checked);
            // The dialog is still in the desktop file, so unsilencing starts the music without a
            // new window.
            WaitForState(EMState.Playing);
        }

        [Fact]
        public void IgnoringAProgressBarsProgramSavesItAndItNoLongerStartsMusic()
        {
            // A window of the program that played before the program was ignored.
            int earlier = NextHandle();
            // This window plays and then leaves, so its handle has played before the program is
            // ignored.
            SetDesktop(CopyDialog(earlier, 40, "Installing Foo"));
            WaitForState(EMState.Playing);
            SetDesktop();
            WaitForState(EMState.Monitoring);
            SetDesktop(CopyDialog(NextHandle(), 40, "Installing Foo"));
            WaitFor(() => Menu("IgnoreItem").Visible);
            Assert.Equal("Ignore Installing Foo", Menu("IgnoreItem").Text);

            Click(Menu("IgnoreItem"));
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
            WaitForForm(f => f.GetType().Name == "BalloonWindow" && f.Text.StartsWith("You won't receive elevator music while 'Installing Foo' is running."));
                        // The entry is the process name and the window class joined by a newline.
                        // Every window here belongs to this test process, because no pid is given.
                        Assert.Equal(new[] { ProcessName + "\n#32770" }, Items(Saved().IgnoreList));

            // A different title with the same process and class stays quiet, so the entry does not
            // match on the title.
            SetDesktop(CopyDialog(NextHandle(), 40, "Installing Bar"));
            StaysIn(EMState.Monitoring);

            // That window still plays, and the program can be ignored from it again.
            SetDesktop(CopyDialog(earlier, 40, "Installing Foo"));
            // The earlier handle still plays. Ignoring it again leaves a single entry rather than
            // a duplicate.
            WaitForState(EMState.Playing);
            Click(Menu("IgnoreItem"));
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
            Assert.Equal(new[] { ProcessName + "\n#32770" }, Items(Saved().IgnoreList));
        }

        [Fact]
        public void IgnoringAnotherTriggerTurnsItOff()
        {
            // A Static window titled "Eclipse" is detected as the Eclipse trigger. Ignoring it
            // clears that bit in EnabledTriggers instead of adding to IgnoreList.
            SetDesktop(Window(NextHandle(), 0, "Static", "Eclipse"));
            WaitFor(() => Menu("IgnoreItem").Visible);
            Click(Menu("IgnoreItem"));
                        Assert.Equal(2047 & ~(int)EMTriggers.Eclipse, Saved().EnabledTriggers);
            Assert.Null(Saved().IgnoreList);
            SetDesktop(Window(NextHandle(), 0, "Static", "Eclipse"));
            StaysIn(EMState.Monitoring);
        }

        [Fact]
        public void HelpShowsTheHelpBalloon()
        {
            // MenuAt counts hidden items too, so index 4 refers to the whole menu, not to the
            // visible list checked above.
            Click(MenuAt(4));
            WaitForForm(f => f.GetType().Name == "BalloonWindow" && f.Text == Resources.NOWRUNNING_BALLOON_TEXT && f.Visible);
        }
    }
}
