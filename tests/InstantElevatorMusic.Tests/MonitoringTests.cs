/*
 * Drives the running tray program through a simulated desktop and checks when its monitoring loop
 * starts and stops music. Each test sets windows with SetDesktop, sends external signals, or
 * changes settings with Apply. It then waits for or holds an EMState and reads the trigger, window
 * title, debug text and the audio log lines gathered by LogDuring. Every test first calls Idle
 * from the shared TrayProgram helpers.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using InstantElevatorMusic.External;
using InstantElevatorMusic.External.Pipe;
using Xunit;
using static InstantElevatorMusic.Tests.TrayProgram;

namespace InstantElevatorMusic.Tests
{
    public class MonitoringTests
    {
        public MonitoringTests()
        {
            Idle();
        }

        [Fact]
        public void AProgressBarStartsMusicAndItsWindowGoingFadesItOutAndSavesTheWait()
        {
            // The saved waiting total before the music starts; the last check compares against it.
            TimeSpan waited = Saved().WaitingTotal;
            // Gathers the log lines written while a copy dialog with its bar at 40 appears, until
            // one of them shows a play.
            string[] played = LogDuring(() => SetDesktop(CopyDialog(NextHandle(), 40)), lines => lines.Any(l => l.Contains(" play ")));
            WaitForState(EMState.Playing);
            Assert.Equal(EMTriggers.ProgressBar, ElevatorMusic.Instance.Trigger);
            Assert.Equal("Copying 3 items", ElevatorMusic.Instance.CurrentWindowTitle);
            Assert.Contains(played, l => l.Contains(" play ") && l.Contains("music.mp3"));
            // A bar with value 40 between 0 and 100 reads as (40 - 0) / (100 - 0) = 0.40.
            Assert.Contains("Progress Bar Value: 0.40", ElevatorMusic.Instance.DebugInfo);

            // An empty desktop removes the dialog, and log lines are gathered until the player
            // logs a stop.
            string[] stopped = LogDuring(() => SetDesktop(), lines => lines.Any(l => l.Contains(" stop ")));
            // The fade slides the volume to -1.00 over 10 ms, the fade-out in effect for these
            // tests.
            Assert.Contains(stopped, l => l.Contains(" slide ") && l.Contains("to=-1.00 in=10ms"));
            WaitForState(EMState.Monitoring);
                        // The time spent playing is added to the saved total, which must have
                        // grown by at least 20 ms.
                        Assert.True(Saved().WaitingTotal >= waited + TimeSpan.FromMilliseconds(20));
        }

        [Fact]
        public void ATitleTriggerStopsWhenTheTitleChanges()
        {
            // The same handle keeps it one window whose title changes, rather than a new window.
            int handle = NextHandle();
            SetDesktop(Window(handle, 0, "#32770", @"C:\src - Update - TortoiseSVN"));
            WaitForState(EMState.Playing);
            // Same window with a new title: the trigger ends once the title no longer matches.
            SetDesktop(Window(handle, 0, "#32770", @"C:\src - Update Finished!"));
            WaitForState(EMState.Monitoring);
        }

        [Fact]
        public void ProgressBarsThatDontCountStartNoMusic()
        {
            // CheckBoundaries' default rejects a bar at exactly 0 and at exactly 1.
            SetDesktop(CopyDialog(NextHandle(), 0));
            // A bar at 0 of 0..100 is at exactly 0.
            StaysIn(EMState.Monitoring);
            // A bar at 100 of 0..100 is at exactly 1.
            SetDesktop(CopyDialog(NextHandle(), 100));
            StaysIn(EMState.Monitoring);
            int handle = NextHandle();
            // After the title, Window takes a rectangle and then the bar's value, minimum and
            // maximum. A bar under an Explorer window's "Address Band Root" child does not count,
            // even at 0.40.
            SetDesktop(Window(handle, 0, "CabinetWClass", "Explorer"),
                Window(handle + 1, handle, "Address Band Root", ""),
                Window(handle + 2, handle + 1, "msctls_progress32", "", "0,0,10,10", "40,0,100"));
            StaysIn(EMState.Monitoring);
            handle = NextHandle();
            // visible: 0 hides the bar, and a hidden bar does not count.
            SetDesktop(Window(handle, 0, "#32770", "Hidden bar"),
                Window(handle + 1, handle, "msctls_progress32", "", "0,0,10,10", "40,0,100", visible: 0));
            StaysIn(EMState.Monitoring);

            // Without the checks a bar at 0 counts.
            Apply(settings => settings.CheckBoundaries = 0);
            // With CheckBoundaries set to 0, the same bar at 0 now starts music.
            SetDesktop(CopyDialog(NextHandle(), 0));
            WaitForState(EMState.Playing);
        }

        [Fact]
        public void AnIgnoredProgramsProgressBarStartsNoMusic()
        {
            // Saved twice, as when the settings form picked one window twice.
            Apply(settings => settings.IgnoreList = new StringCollection { ProcessName + "\n#32770", ProcessName + "\n#32770" });
            // The copy dialog is a #32770 window of this process, so it is ignored.
            SetDesktop(CopyDialog(NextHandle(), 40));
            StaysIn(EMState.Monitoring);
            // The same program's window of another class is not ignored.
            int handle = NextHandle();
            // Takes only the bar from a copy dialog built on the same handle. That bar's parent is
            // the handle, now a TSetupForm window, whose class is not on the list.
            SetDesktop(Window(handle, 0, "TSetupForm", "Setup"), CopyDialog(handle, 40)[1]);
            WaitForState(EMState.Playing);

            // Ignoring the program whose window plays fades the music out.
            LogDuring(() => Apply(settings => settings.IgnoreList = new StringCollection { ProcessName + "\nTSetupForm" }),
                lines => lines.Any(l => l.Contains(" slide ") && l.Contains("to=-1.00")));
            // With the window's own class now ignored, the loop returns to monitoring and holds
            // there.
            StaysIn(EMState.Monitoring);
        }

        [Theory]
        [InlineData(EMTriggers.Firefox, "MozillaUIWindowClass", "42% of 3 files - Downloads", null)]
        [InlineData(EMTriggers.DownThemAll, "MozillaUIWindowClass", "42% - 1/3 - 1.5 MB/s - DownThemAll!", null)]
        [InlineData(EMTriggers.TeraCopy, "CSTeraCopyW", "Copy 3 files", null)]
        [InlineData(EMTriggers.TortoiseSVN, "#32770", @"C:\src - Checkout - TortoiseSVN", null)]
        [InlineData(EMTriggers.FreeDownloadManager, "#32770", "[42%] - movie.avi", "fdm")]
        [InlineData(EMTriggers.Photoshop, "PSFloatC", "Adobe Photoshop CS5", null)]
        [InlineData(EMTriggers.Eclipse, "Static", "Eclipse", null)]
        [InlineData(EMTriggers.MsoSplash, "MsoSplash", "", null)]
        [InlineData(EMTriggers.VSSplash, "VSSplash", "", null)]
        public void EachWaitingWindowStartsMusicOnlyWhileItsTriggerIsOn(EMTriggers trigger, string cls, string title, string processName)
        {
            // Stays null when the trigger does not depend on which program owns the window.
            Process owner = null;
            if (processName != null)
            {
                // A program of that name owns the window.
                string program = Path.Combine(Folder, processName);
                // A copy of sleep under that name gives a real process with that name. WaitFor
                // holds until the system reports the new name, which shows only once the copy
                // runs.
                File.Copy("/bin/sleep", program, true);
                owner = Process.Start(program, "30");
                WaitFor(() => Process.GetProcessById(owner.Id).ProcessName == processName);
            }
            try
            {
                // The Photoshop window is told apart by its size. This one is 617 by 393; the
                // look-alike further down is 600 by 393.
                string rect = trigger == EMTriggers.Photoshop ? "100,100,717,493" : "0,0,400,300";
                // Pid 0 when no particular process owns the window.
                int pid = owner == null ? 0 : owner.Id;
                SetDesktop(Window(NextHandle(), 0, cls, title, rect, pid: pid));
                WaitForState(EMState.Playing);
                Assert.Equal(trigger, ElevatorMusic.Instance.Trigger);
                SetDesktop();
                WaitForState(EMState.Monitoring);

                // Clears only this trigger's bit in the enabled-triggers mask, leaving the other
                // bits as they were.
                Apply(settings => settings.EnabledTriggers = 2047 & ~(int)trigger);
                // A new handle, so the same window shows up afresh with its trigger now off.
                SetDesktop(Window(NextHandle(), 0, cls, title, rect, pid: pid));
                StaysIn(EMState.Monitoring);
            }
            finally
            {
                // Ends the sleep copy instead of leaving it for its 30 seconds.
                if (owner != null)
                    owner.Kill();
            }
        }

        [Fact]
        public void LookAlikeWindowsStartNoMusic()
        {
            // The Photoshop splash is told apart by its size, Free Download Manager by its program.
            SetDesktop(Window(NextHandle(), 0, "PSFloatC", "Adobe Photoshop CS5", "0,0,600,393"));
            StaysIn(EMState.Monitoring);
            // Same class and title as the Free Download Manager case, but with pid 0 no "fdm"
            // process owns it.
            SetDesktop(Window(NextHandle(), 0, "#32770", "[42%] - movie.avi"));
            StaysIn(EMState.Monitoring);
            // Visual Studio's splash has an empty title.
            SetDesktop(Window(NextHandle(), 0, "VSSplash", "Loading"));
            StaysIn(EMState.Monitoring);
        }

        [Fact]
        public void AnExternalTriggerPlaysWhileMonitoringAndOnlyItsNameStopsIt()
        {
            // No wait follows, so the signal takes effect before ExternalSignal returns.
            ExternalSignal("build", true);
            Assert.Equal(EMState.Playing, ElevatorMusic.Instance.State);
            Assert.Equal(EMTriggers.External, ElevatorMusic.Instance.Trigger);
            // A signal under another name neither replaces the playing trigger nor stops it.
            ExternalSignal("other", true);
            ExternalSignal("other", false);
            Assert.Equal("build", ElevatorMusic.Instance.CurrentWindowTitle);
            StaysIn(EMState.Playing);
            ExternalSignal("build", false);
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);

            // While silenced, a play signal leaves the state at Silenced.
            ElevatorMusic.Instance.Silence(true);
            ExternalSignal("build", true);
            Assert.Equal(EMState.Silenced, ElevatorMusic.Instance.State);
            ElevatorMusic.Instance.Silence(false);

            // A signal through the pipe waits for the end of the loop's pass.
            BetweenPasses(() => { WriteToPipe("play build"); StaysIn(EMState.Monitoring); });
            WaitForState(EMState.Playing);
        }

        [Fact]
        public void IgnoringAnExternalTriggerSavesItsNameAndDropsItsSignals()
        {
            ExternalSignal("build", true);
            // The menu's ignore entry, used while the external trigger plays.
            Click(Menu("IgnoreItem"));
                        // The signal's name is saved with "External Program" in place of a window
                        // class, joined by a newline like the window entries.
                        Assert.Equal(new[] { "build\nExternal Program" }, Items(Saved().IgnoreList));
            ExternalSignal("build", true);
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
        }

        [Fact]
        public void WithThePipeOffExternalSignalsAreDropped()
        {
            ExternalSignal("build", true);
            // With the pipe off, the stop signal is dropped and the music plays on.
            Apply(settings => settings.PipeEnabled = false);
            ExternalSignal("build", false);
            Assert.Equal(EMState.Playing, ElevatorMusic.Instance.State);
            Apply(settings => settings.PipeEnabled = true);
            // Back on, the stop is taken.
            ExternalSignal("build", false);
            Apply(settings => settings.PipeEnabled = false);
            // Off again, the play signal is dropped.
            ExternalSignal("build", true);
            Assert.Equal(EMState.Monitoring, ElevatorMusic.Instance.State);
        }

        [Fact]
        public void WhileWinampPlaysATriggerStartsNoMusic()
        {
            // With this setting on, a playing media player holds back every trigger.
            Apply(settings => settings.SilentWhenMusicPlaying = true);
            // A hidden Winamp window still counts, and a title without "[Paused]" marks it as
            // playing.
            string winamp = Window(NextHandle(), 0, "Winamp v1.x", "1. Song - Winamp", visible: 0);
            string[] played = LogDuring(() => { SetDesktop(CopyDialog(NextHandle(), 40).Concat(new[] { winamp }).ToArray()); StaysIn(EMState.Monitoring); });
            Assert.DoesNotContain(played, l => l.Contains(" play "));
            Assert.Contains("Not playing music because media is playing.", ElevatorMusic.Instance.DebugInfo);

            // The "[Paused]" suffix marks Winamp as not playing, so the trigger plays.
            string paused = Window(NextHandle(), 0, "Winamp v1.x", "1. Song - Winamp [Paused]", visible: 0);
            SetDesktop(CopyDialog(NextHandle(), 40).Concat(new[] { paused }).ToArray());
            WaitForState(EMState.Playing);
        }

        [Fact]
        public void WhileAPlayerReportsMediaThroughThePipeATriggerStartsNoMusic()
        {
            Apply(settings => settings.SilentWhenMusicPlaying = true);
            // The pipe's media_playing command sets the flag the loop reads. WaitFor is needed
            // because the pipe handles commands on its own thread.
            WriteToPipe("media_playing true");
            WaitFor(() => IEMPipe.Instance.MediaPlayerPlaying);
            string[] played = LogDuring(() => { SetDesktop(CopyDialog(NextHandle(), 40)); StaysIn(EMState.Monitoring); });
            Assert.DoesNotContain(played, l => l.Contains(" play "));

            WriteToPipe("media_playing false");
            WaitFor(() => !IEMPipe.Instance.MediaPlayerPlaying);
            SetDesktop(CopyDialog(NextHandle(), 40));
            WaitForState(EMState.Playing);
        }

        [Fact]
        public void AMediaPlayerThatThrowsIsDropped()
        {
            // iTunes is running, but there is no COM to ask it through.
            string program = Path.Combine(Folder, "iTunes");
            // A copy of sleep named iTunes gives a process by that name.
            File.Copy("/bin/sleep", program, true);
            Process iTunes = Process.Start(program, "30");
            WaitFor(() => Process.GetProcessesByName("iTunes").Length > 0);
            try
            {
                // Asking the players with no COM to reach iTunes gives false instead of throwing.
                MediaPlayer players = new MediaPlayer();
                Assert.False(players.IsPlaying());
                // The player that threw is taken out of the private list, leaving two entries.
                Assert.Equal(2, Field<System.Collections.IList>(players, "_MediaPlayers").Count);
            }
            finally
            {
                iTunes.Kill();
            }
        }
    }
}
