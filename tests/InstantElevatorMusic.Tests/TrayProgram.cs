using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InstantElevatorMusic.External.Pipe;
using Xunit;

namespace InstantElevatorMusic.Tests
{
    /// <summary>
    /// The tray program, started once for the test run by its own Main on the stand-ins in stubs/:
    /// user32 reads the desktop file, BASS writes what it plays to the log. Tests drive it through
    /// its tray menu and dialogs, as a user would.
    /// </summary>
    static class TrayProgram
    {
        public const string NewerVersion = "VERSION 99.1\nURL http://downloads.example/iem.exe\nDATE 24/12/2030\nCHANGES Faster\\nLouder\n";
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "iem-tests-" + Process.GetCurrentProcess().Id);
        public static readonly string DesktopFile = Path.Combine(Folder, "desktop");
        public static readonly string BassLog = Path.Combine(Folder, "bass.log");
        // The folder of the FIFO that stands for the program's named pipe.
        public static readonly string PipeFolder = Path.Combine(Folder, "pipe");
        // Addresses the program opens with Process.Start.
        public static readonly string OpenedFile = Path.Combine(Folder, "opened");
        public static readonly int Pid = Process.GetCurrentProcess().Id;
        public static readonly string ProcessName = Process.GetCurrentProcess().ProcessName;
        public static Thread MainThread;
        public static NotificationIcon Icon;
        public static string FirstBalloon;
        private static Control _Ui;
        private static int _NextHandle = 1000;

        public static void Start()
        {
            if (MainThread != null)
                return;
            Directory.CreateDirectory(PipeFolder);
            File.WriteAllText(DesktopFile, "");
            // Mono runs an address given to Process.Start as a program found on PATH, so a
            // recorder at each address's path stands in for the browser.
            foreach (string address in new[] { "http://downloads.example/iem.exe", "http://www.hydrogenaudio.org/forums/index.php?showtopic=42941" })
            {
                string opener = Path.Combine(Folder, address);
                Directory.CreateDirectory(Path.GetDirectoryName(opener));
                File.WriteAllText(opener, "#!/bin/sh\necho '" + address + "' >> " + OpenedFile + "\n");
                Process.Start("chmod", "+x " + opener).WaitForExit();
            }
            Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("IEM_DESKTOP", DesktopFile);
            Environment.SetEnvironmentVariable("IEM_BASS_LOG", BassLog);
            Environment.SetEnvironmentVariable("IEM_PIPE_DIR", PipeFolder);
            // A fresh install, with a short pass and fade-out so the tests run quickly.
            ResetSettings();
            Settings.Default.UpdateInterval = 20;
            Settings.Default.Fadeout = 10;
            Settings.Default.Save();
            new LoopbackProxy(NewerVersion);

            MainThread = new Thread(() => NotificationIcon.Main(new string[0]));
            MainThread.SetApartmentState(ApartmentState.STA);
            MainThread.IsBackground = true;
            MainThread.Start();
            Form balloon = WaitForForm(f => f.GetType().Name == "BalloonWindow");
            FirstBalloon = balloon.Text;
            Delegate handlers = (Delegate)typeof(ElevatorMusic).GetField("StateChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(ElevatorMusic.Instance);
            Icon = (NotificationIcon)handlers.GetInvocationList()[0].Target;
            _Ui = Field<Control>(TrayIcon, "window");
            // Main saves FirstRun after the balloon; wait for that on its own thread.
            WaitFor(() =>
            {
                bool saved = false;
                OnUi(() => saved = !Settings.Default.FirstRun);
                return saved;
            });
            WaitFor(() => ElevatorMusic.Instance.ElevatorMusicPlayer != null);
            // A test run that fails before the Exit test still ends.
            Field<Thread>(ElevatorMusic.Instance, "_Thread").IsBackground = true;
            Field<Thread>(IEMPipe.Instance, "_Thread").IsBackground = true;
        }

        /// <summary>
        /// Runs the action between two passes of the monitoring loop. Mono's settings are not
        /// safe to use from two threads at once, and the loop reads and saves them each pass.
        /// </summary>
        public static void BetweenPasses(Action action)
        {
            ConcurrencyUtilities.Mutex turnstile = Field<ConcurrencyUtilities.Mutex>(ElevatorMusic.Instance, "_Turnstile");
            turnstile.Acquire();
            try
            {
                action();
            }
            finally
            {
                turnstile.Release();
            }
        }

        /// <summary>Changes settings and has the running program take them, as the settings form does.</summary>
        public static void Apply(Action<Settings> change)
        {
            BetweenPasses(() => change(Settings.Default));
            ElevatorMusic.Instance.LoadSettings();
        }

        /// <summary>The settings as saved.</summary>
        public static Settings Saved()
        {
            BetweenPasses(Settings.Default.Reload);
            return Settings.Default;
        }

        public static void ExternalSignal(string name, bool playing)
        {
            ElevatorMusic.Instance.ExternalTrigger(name, playing);
        }

        /// <summary>
        /// Default settings, as on a fresh install. Mono's Reset saves the values in memory before
        /// it reloads, so the saved file is dropped instead.
        /// </summary>
        public static void ResetSettings()
        {
            Type provider = typeof(System.Configuration.SettingsProvider).Assembly.GetType("System.Configuration.CustomizableFileSettingsProvider");
            try
            {
                Settings.Default.Reload();
                Settings.Default.FirstRun.ToString();
            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                // A run that ended in the middle of a save left it unreadable.
            }
            foreach (string path in new[] { "UserLocalFullPath", "UserRoamingFullPath" })
                File.Delete((string)provider.GetProperty(path, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            Settings.Default.Reload();
        }

        public static NotifyIcon TrayIcon { get { return Field<NotifyIcon>(Icon, "notifyIcon"); } }

        public static MenuItem Menu(string name)
        {
            return Field<MenuItem>(Icon, name);
        }

        public static MenuItem MenuAt(int index)
        {
            return Field<ContextMenu>(Icon, "notificationMenu").MenuItems[index];
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>Runs the action on the program's UI thread and waits for it.</summary>
        public static void OnUi(Action action)
        {
            _Ui.Invoke((MethodInvoker)(() => action()));
        }

        /// <summary>Runs the action on the UI thread without waiting, for one that opens a dialog.</summary>
        public static void OnUiLater(Action action)
        {
            _Ui.BeginInvoke((MethodInvoker)(() => action()));
        }

        public static void Click(MenuItem item)
        {
            OnUi(item.PerformClick);
        }

        public static void DoubleClickTrayIcon()
        {
            OnUi(() => Call(TrayIcon, "OnDoubleClick", EventArgs.Empty));
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            Assert.True(condition(), "timed out waiting");
        }

        public static void WaitForState(EMState state)
        {
            WaitFor(() => ElevatorMusic.Instance.State == state);
        }

        /// <summary>Waits some passes of the monitoring loop and checks the state held.</summary>
        public static void StaysIn(EMState state)
        {
            Thread.Sleep(300);
            Assert.Equal(state, ElevatorMusic.Instance.State);
        }

        public static Form WaitForForm(Func<Form, bool> match)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => !f.IsDisposed && match(f))) != null);
            return found;
        }

        public static Form WaitForMessageBox(string caption)
        {
            return WaitForForm(f => f.GetType().Name == "MessageBoxForm" && f.Text == caption);
        }

        public static string MessageText(Form box)
        {
            return Field<string>(box, "msgbox_text");
        }

        public static void Answer(Form form, DialogResult result)
        {
            form.Invoke((MethodInvoker)(() => form.DialogResult = result));
            WaitFor(() => !Application.OpenForms.Cast<Form>().ToArray().Contains(form));
        }

        public static int NextHandle()
        {
            return Interlocked.Add(ref _NextHandle, 10);
        }

        /// <summary>A window line of the desktop file, owned by this process unless a pid is given.</summary>
        public static string Window(int handle, int parent, string cls, string title, string rect = "0,0,400,300", string progress = "", int pid = 0, int visible = 1)
        {
            return String.Join("|", handle, parent, pid == 0 ? Pid : pid, visible, cls, title, rect, progress);
        }

        /// <summary>A copy dialog with a progress bar at the given position out of 100.</summary>
        public static string[] CopyDialog(int handle, int position, string title = "Copying 3 items")
        {
            return new[] { Window(handle, 0, "#32770", title), Window(handle + 1, handle, "msctls_progress32", "", "10,150,390,170", position + ",0,100") };
        }

        public static void SetDesktop(params string[] windows)
        {
            File.WriteAllLines(DesktopFile, windows);
        }

        public static string[] Log(string file = null)
        {
            file = file ?? BassLog;
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>The log lines written while the action ran, and until the condition on them holds.</summary>
        public static string[] LogDuring(Action action, Func<string[], bool> until = null, string file = null)
        {
            int before = Log(file).Length;
            action();
            if (until != null)
                WaitFor(() => until(Log(file).Skip(before).ToArray()));
            return Log(file).Skip(before).ToArray();
        }

        /// <summary>Writes a command into the program's pipe, as another program would.</summary>
        public static void WriteToPipe(string command)
        {
            Process.Start("sh", "-c \"printf '" + command + "' > " + Path.Combine(PipeFolder, "instantelevatormusic") + "\"").WaitForExit();
        }

        public static string[] Items(StringCollection items)
        {
            return items == null ? new string[0] : items.Cast<string>().ToArray();
        }

        /// <summary>
        /// Back to monitoring an empty desktop with the default settings, the test run's short
        /// intervals and nothing playing.
        /// </summary>
        public static void Idle()
        {
            Start();
            // Dialogs a failed test left open.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (form.Modal)
                    form.Invoke((MethodInvoker)(() => form.DialogResult = DialogResult.Cancel));
                else if (form is UI.ConfigForm || form is UI.AboutDialog)
                    form.Invoke((MethodInvoker)form.Close);
            }
            SetDesktop();
            Apply(settings =>
            {
                ResetSettings();
                settings.FirstRun = false;
                settings.UpdateInterval = 20;
                settings.Fadeout = 10;
                settings.Save();
            });
            if (ElevatorMusic.Instance.State == EMState.Silenced)
                ElevatorMusic.Instance.Silence(false);
            ExternalSignal(ElevatorMusic.Instance.CurrentWindowTitle, false);
            if (ElevatorMusic.Instance.State == EMState.Playing && ElevatorMusic.Instance.Trigger == EMTriggers.None)
                ElevatorMusic.Instance.TrayDoubleClick();
            WaitForState(EMState.Monitoring);
            // The pass that ends the music saves the settings; let it finish.
            BetweenPasses(() => { });
        }
    }
}
