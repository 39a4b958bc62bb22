/*
 * Drives the running program's dialogs from the test thread. It opens the settings form from the
 * menu, sets and reads its controls, presses its buttons, and checks what gets saved and how the
 * program then behaves. It also checks what the About dialog and the update item show. The helpers
 * come from TrayProgram through the static import. Every control access goes through Invoke or
 * BeginInvoke, because the forms belong to the program's UI thread. Press waits for a click to
 * finish, while PressLater returns at once, for clicks that open a modal box the test must then
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using InstantElevatorMusic.Properties;
using Microsoft.Win32;
using Xunit;
using static InstantElevatorMusic.Tests.TrayProgram;

namespace InstantElevatorMusic.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Idle runs before every test.
        /// </summary>
        public DialogTests()
        {
            Idle();
        }

        /// <summary>
        /// Depth-first walk over every nested control, visiting a parent before its children. It is
        /// used where controls are matched by type or text rather than by name.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child))
                    yield return grandchild;
            }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Single makes a missing or duplicated name fail the test instead of quietly picking
            // one. The search reaches into nested containers.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Check(Form form, string name, bool value)
        {
            form.Invoke((MethodInvoker)(() => Find<CheckBox>(form, name).Checked = value));
        }

        private static void Type(Form form, string name, string text)
        {
            form.Invoke((MethodInvoker)(() => Find<Control>(form, name).Text = text));
        }

        private static void Press(Form form, string name)
        {
            // Invoke waits for the click handler to return, so effects such as OK closing the form
            // have happened by the time Press returns. A click that opens a modal box would block
            // here.
            form.Invoke((MethodInvoker)(() => ShowTabOf(form, name).PerformClick()));
        }

        private static void PressLater(Form form, string name)
        {
            // BeginInvoke queues the click and returns at once, which leaves the test thread free
            // to find and answer the box or dialog the click opens.
            form.BeginInvoke((MethodInvoker)(() => ShowTabOf(form, name).PerformClick()));
        }

        /// <summary>A button only clicks while its tab page shows, as for a user.</summary>
        private static Button ShowTabOf(Form form, string name)
        {
            Button button = Find<Button>(form, name);
            // Climbs through every ancestor, so a button inside nested tab controls gets each
            // enclosing page selected.
            for (Control parent = button.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage)
                    ((TabControl)parent.Parent).SelectedTab = (TabPage)parent;
            }
            return button;
        }

        private static void Raise(Form form, Control control, string method, EventArgs args)
        {
            // Runs Call on the UI thread with a method name such as OnScroll and its event args.
            // This fires events that have no public trigger.
            form.Invoke((MethodInvoker)(() => Call(control, method, args)));
        }

        private static Form OpenSettings()
        {
            // The settings item is reached by its position, 5, in the menu. WaitForForm then
            // returns once ConfigForm is visible.
            Click(MenuAt(5));
            return WaitForForm(f => f.Name == "ConfigForm" && f.Visible);
        }

        [Fact]
        public void TheSettingsFormShowsTheSavedSettingsAndOkSavesEveryFieldForTheRunningProgram()
        {
            Apply(settings =>
            {
                // Only these two bits are set, so the ProgressBar and Eclipse boxes read checked
                // and Firefox reads unchecked.
                settings.EnabledTriggers = (int)(EMTriggers.ProgressBar | EMTriggers.Eclipse);
                // 1 is CheckMin alone, so only the minimum boundary box is checked.
                settings.CheckBoundaries = 1;
                settings.Fadeout = 300;
                settings.UpdateInterval = 700;
                settings.Volume = 60;
                // As the asserts below show, the second entry is listed, and later saved, as
                // music.mp3.
                settings.MusicPlaylist = new StringCollection { "a.mp3", "iem://default-music" };
                // An ignore entry is a program and a window class joined by a newline, and the
                // form shows them in two columns.
                settings.IgnoreList = new StringCollection { "notepad\nNotepad" };
                settings.AutoUpdate = false;
                settings.SoundEffects = false;
                settings.PipeEnabled = false;
                settings.SilentWhenMusicPlaying = true;
            });
            Form form = OpenSettings();
            Assert.True(Find<CheckBox>(form, "chkProgressBar").Checked);
            Assert.True(Find<CheckBox>(form, "chkEclipse").Checked);
            Assert.False(Find<CheckBox>(form, "chkFirefox").Checked);
            Assert.True(Find<CheckBox>(form, "chkBoundaryMinCheck").Checked);
            Assert.False(Find<CheckBox>(form, "chkBoundaryMaxCheck").Checked);
            Assert.Equal("300", Find<TextBox>(form, "txtFadeoutLength").Text);
            Assert.Equal("700", Find<TextBox>(form, "txtUpdateInterval").Text);
            Assert.Equal(60, Find<TrackBar>(form, "tkbVolume").Value);
            Assert.Equal(new[] { "a.mp3", "music.mp3" }, Find<ListBox>(form, "lstPlaylist").Items.Cast<string>());
            Assert.Equal(new[] { "notepad", "Notepad" }, Find<ListView>(form, "lsvIgnoreList").Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.False(Find<CheckBox>(form, "chkAutomaticUpdates").Checked);
            Assert.False(Find<CheckBox>(form, "chkSoundEffects").Checked);
            Assert.False(Find<CheckBox>(form, "chkPipeEnabled").Checked);
            Assert.True(Find<CheckBox>(form, "chkDontPlayWhenMediaPlaying").Checked);

            Check(form, "chkFirefox", true);
            Check(form, "chkEclipse", false);
            Check(form, "chkBoundaryMaxCheck", true);
            Type(form, "txtFadeoutLength", "250");
            Type(form, "txtUpdateInterval", "30");
            form.Invoke((MethodInvoker)(() => Find<TrackBar>(form, "tkbVolume").Value = 80));
            Check(form, "chkAutomaticUpdates", true);
            Check(form, "chkSoundEffects", true);
            Check(form, "chkPipeEnabled", true);
            Check(form, "chkDontPlayWhenMediaPlaying", false);
            // Run with Windows is not checked among the saved settings. After OK it appears in the
            // current user's Run key, which is tested below.
            Check(form, "chkRunWithWindows", true);
            Press(form, "btnOK");
            // Because Press used Invoke, OK's handler has already validated, saved and closed the
            // form.
            Assert.True(form.IsDisposed);

            Settings saved = Saved();
            // ProgressBar | Firefox is 1 | 2 = 3.
            Assert.Equal((int)(EMTriggers.ProgressBar | EMTriggers.Firefox), saved.EnabledTriggers);
            // Checking both boundary boxes gives CheckMin | CheckMax = 1 | 2 = 3.
            Assert.Equal(3, saved.CheckBoundaries);
            Assert.Equal(250, saved.Fadeout);
            Assert.Equal(30, saved.UpdateInterval);
            Assert.Equal(80, saved.Volume);
            Assert.Equal(new[] { "a.mp3", "music.mp3" }, Items(saved.MusicPlaylist));
            Assert.Equal(new[] { "notepad\nNotepad" }, Items(saved.IgnoreList));
            Assert.True(saved.AutoUpdate && saved.SoundEffects && saved.PipeEnabled);
            Assert.False(saved.SilentWhenMusicPlaying);
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                Assert.Equal("\"" + Application.ExecutablePath + "\"", run.GetValue("Instant Elevator Music"));

            // The running program took them: the pipe is on again and the fade-out is longer.
            ExternalSignal("build", true);
            // LogDuring returns the log lines written during the action. Stopping the music must
            // show a slide with the new 250 ms fade-out.
            string[] stopped = LogDuring(() => ExternalSignal("build", false));
            Assert.Contains(stopped, l => l.Contains(" slide ") && l.Contains("in=250ms"));
        }

        [Fact]
        public void TheSettingsFormRefusesBadNumbersAndCancelSavesNothing()
        {
            Form form = OpenSettings();
            // A negative number is refused with the same message as text that is not a number.
            Type(form, "txtFadeoutLength", "-5");
            // This change must survive neither the refused OK nor Cancel.
            Check(form, "chkPipeEnabled", false);
            PressLater(form, "btnOK");
            Form box = WaitForMessageBox("Instant Elevator Music");
            Assert.Equal("Please enter a number for the fade-out time.", MessageText(box));
            Answer(box, DialogResult.OK);
            Type(form, "txtFadeoutLength", "100");
            Type(form, "txtUpdateInterval", "fast");
            PressLater(form, "btnOK");
            box = WaitForMessageBox("Instant Elevator Music");
            Assert.Equal("Please enter a number for the update interval.", MessageText(box));
            Answer(box, DialogResult.OK);
            // A refused OK saves nothing. PipeEnabled stays on, and Fadeout keeps 10 rather than
            // the 100 typed after the first refusal.
            Assert.True(Saved().PipeEnabled);
            Assert.Equal(10, Saved().Fadeout);

            Press(form, "btnCancel");
            Assert.True(form.IsDisposed);
            Assert.True(Saved().PipeEnabled);
        }

        [Fact]
        public void ThePlaylistAndIgnoreListAreEditedInTheSettingsForm()
        {
            // The file is never played here. Only its path goes into the playlist.
            string song = Path.Combine(Folder, "song.mp3");
            File.WriteAllText(song, "not really music");
            int notepad = NextHandle();
            // Puts a window of class Notepad on the desktop, so the ignore dialog has a row to
            // pick.
            SetDesktop(Window(notepad, 0, "Notepad", "Untitled - Notepad"));
            Form form = OpenSettings();

            PressLater(form, "btnPlaylistAdd");
            Form files = WaitForForm(f => f.Text == "Open" && f.Visible);
            files.Invoke((MethodInvoker)(() =>
            {
                // The file name box is the plain ComboBox with an editable drop-down. The exact
                // type check passes over derived combo box classes.
                All(files).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = song;
                All(files).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }));
            ListBox playlist = Find<ListBox>(form, "lstPlaylist");
            // The add completes on the UI thread after the dialog closes, so the test polls until
            // the list holds the existing entry and the new song.
            WaitFor(() => playlist.Items.Count == 2);
            form.Invoke((MethodInvoker)(() => playlist.SelectedIndex = 0));
            Press(form, "btnPlaylistRemove");
            Assert.Equal(new[] { song }, playlist.Items.Cast<string>());

            PressLater(form, "btnIgnoreAdd");
            Form select = WaitForForm(f => f.Text == "Select a window to ignore" && f.Visible);
            ListView windows = All(select).OfType<ListView>().Single();
            select.Invoke((MethodInvoker)(() =>
            {
                windows.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "Notepad").Selected = true;
                All(select).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }));
            ListView ignores = Find<ListView>(form, "lsvIgnoreList");
            WaitFor(() => ignores.Items.Count == 1);
            // The program column holds the owning process's name, which here is ProcessName.
            Assert.Equal(ProcessName, ignores.Items[0].SubItems[0].Text);
            Press(form, "btnOK");
            Assert.Equal(new[] { song }, Items(Saved().MusicPlaylist));
            Assert.Equal(new[] { ProcessName + "\nNotepad" }, Items(Saved().IgnoreList));

            // A fresh form loads the saved ignore entry, which can then be selected and removed.
            form = OpenSettings();
            ignores = Find<ListView>(form, "lsvIgnoreList");
            form.Invoke((MethodInvoker)(() => ignores.Items[0].Selected = true));
            Press(form, "btnIgnoreRemove");
            Press(form, "btnOK");
            Assert.Empty(Items(Saved().IgnoreList));
        }

        [Fact]
        public void TheVolumeSliderClearAndTheNoteLinksWork()
        {
            // Starts the music so the volume change has a playing stream to act on. The same item
            // is clicked again after the checks.
            Click(Menu("PlayEvNowItem"));
            Form form = OpenSettings();
            TrackBar volume = Find<TrackBar>(form, "tkbVolume");
            string[] heard = LogDuring(() =>
            {
                form.Invoke((MethodInvoker)(() => volume.Value = 30));
                // Setting Value does not raise Scroll, so OnScroll and OnMouseUp are raised by
                // hand to act as a drag.
                Raise(form, volume, "OnScroll", EventArgs.Empty);
                Raise(form, volume, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            });
            // The slider's 30 reaches BASS as 0.30, both for the music and for a stream played
            // from memory.
            Assert.Contains(heard, l => l.Contains(" volume ") && l.Contains("music.mp3 volume=0.30"));
            Assert.Contains(heard, l => l.Contains(" play (memory:") && l.EndsWith("volume=0.30"));
            Click(Menu("PlayEvNowItem"));

            // Gives the counter two hours, so clearing it has something to reset.
            BetweenPasses(() => Settings.Default.WaitingTotal = TimeSpan.FromHours(2));
            PressLater(form, "btnClearCounter");
            Answer(WaitForMessageBox("Instant Elevator Music"), DialogResult.OK);
            Assert.Equal(TimeSpan.Zero, Settings.Default.WaitingTotal);
            // Clearing also updates the label to zero seconds.
            Assert.Equal("You've been stuck in an elevator for 0 seconds.", Find<Label>(form, "lblStuckFor").Text);

            LinkLabel firefox = Find<LinkLabel>(form, "lnkFFNote");
            // A LinkLabel click needs OnLinkClicked raised with one of its links. BeginInvoke is
            // used because the handler shows a message box.
            form.BeginInvoke((MethodInvoker)(() => Call(firefox, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(firefox.Links[0]))));
            Form box = WaitForMessageBox("Instant Elevator Music");
            Assert.Contains("Show the Downloads window when downloading a file", MessageText(box));
            Answer(box, DialogResult.OK);
            LinkLabel foobar = Find<LinkLabel>(form, "lnkFoobarNote");
            form.BeginInvoke((MethodInvoker)(() => Call(foobar, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(foobar.Links[0]))));
            // After Yes, the test waits until OpenedFile holds the forum address.
            Answer(WaitForMessageBox("Instant Elevator Music"), DialogResult.Yes);
            WaitFor(() => File.Exists(OpenedFile) && File.ReadAllText(OpenedFile).Contains("hydrogenaudio.org/forums/index.php?showtopic=42941"));
            Press(form, "btnCancel");
        }

        [Fact]
        public void AboutShowsTheVersionWhyTheMusicStartedAndThePlugins()
        {
            // Puts a copy dialog on the desktop. Once the program reports Playing, the About text
            // must name ProgressBar as the trigger.
            SetDesktop(CopyDialog(NextHandle(), 40));
            WaitForState(EMState.Playing);
            Click(MenuAt(6));
            Form about = WaitForForm(f => f.Text == "About Instant Elevator Music" && f.Visible);
            // The label shows the assembly version.
            Assert.Contains(All(about), c => c.Text == "Instant Elevator Music 2.0.0.0");
            Assert.Contains(All(about), c => c is TextBox && c.Text.StartsWith("Triggered by: ProgressBar"));
            // The engine's "file|version" entry is listed with a space in place of the bar.
            Assert.Equal(new[] { "bass.dll 2.4.0.0" }, All(about).OfType<ListBox>().Single().Items.Cast<string>());
            about.Invoke((MethodInvoker)about.Close);
        }

        [Fact]
        public void TheUpdateItemOffersTheNewerVersionAndOpensItsAddress()
        {
            // The test waits until the update item has become visible before clicking it.
            WaitFor(() => Menu("DownloadUpdateItem").Visible);
            // OnUiLater does not wait for the click, which opens a message box.
            OnUiLater(Menu("DownloadUpdateItem").PerformClick);
            Form box = WaitForMessageBox("Instant Elevator Music");
            Assert.Equal("There is a newer version of Instant Elevator Music available.\nVersion: 99.1 (released 24/12/2030)\n\n"
                + "Changes:\nFaster\nLouder\n\nWould you like to download the new version now?", MessageText(box));
            Answer(box, DialogResult.Yes);
            WaitFor(() => File.Exists(OpenedFile) && File.ReadAllText(OpenedFile).Contains("http://downloads.example/iem.exe"));
        }

        [Fact]
        public void ABrokenUpdateFileOrAnUnreachableServerGivesTheWarning()
        {
            // A LoopbackProxy that serves only a version line makes the update file count as
            // broken.
            using (new LoopbackProxy("VERSION 99.1\n"))
            {
                OnUiLater(Menu("DownloadUpdateItem").PerformClick);
                Form box = WaitForMessageBox("Instant Elevator Music updater");
                Assert.StartsWith("An error occured while checking for updates. Updates file is broken.", MessageText(box));
                Answer(box, DialogResult.OK);
            }
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Nothing listens on port 1.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1/");
            try
            {
                OnUiLater(Menu("DownloadUpdateItem").PerformClick);
                // For an unreachable server, only the warning's appearance is checked, not its
                // text.
                Answer(WaitForMessageBox("Instant Elevator Music updater"), DialogResult.OK);
            }
            finally
            {
                // Restored in finally, so a failed wait cannot leave the dead proxy in place for
                // later tests.
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
