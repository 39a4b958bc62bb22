using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using InstantElevatorMusic.External.Pipe;
using InstantElevatorMusic.Properties;
using Xunit;
using static InstantElevatorMusic.Tests.TrayProgram;

namespace InstantElevatorMusic.Tests
{
    /// <summary>The program's command line, and the jobs that end its process, each in a process of its own.</summary>
    public class ProgramRunTests
    {
        // The test output, where the build copied the program with all it needs.
        private static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;

        private static readonly string RunLog = Path.Combine(TrayProgram.Folder, "run-bass.log");

        /// <summary>
        /// Runs the program under Mono with a home of its own and no way out to the network. Its
        /// pipe is in its home unless a folder is given.
        /// </summary>
        private static Process Run(string exe, string args, string proxy = "http://127.0.0.1:1/", string noSoundDevice = null, string pipeFolder = null)
        {
            string home = Path.Combine(TrayProgram.Folder, "home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, ".local/share");
            start.EnvironmentVariables["http_proxy"] = proxy;
            start.EnvironmentVariables["IEM_BASS_LOG"] = RunLog;
            start.EnvironmentVariables["IEM_PIPE_DIR"] = pipeFolder ?? home;
            if (noSoundDevice != null)
                start.EnvironmentVariables["IEM_NO_SOUND_DEVICE"] = noSoundDevice;
            return Process.Start(start);
        }

        private static string Xdotool(string args)
        {
            Process xdotool = Process.Start(new ProcessStartInfo("timeout", "20 xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = xdotool.StandardOutput.ReadToEnd();
            xdotool.WaitForExit();
            return output.Split('\n')[0];
        }

        /// <summary>Answers the process's message box of that title with the Enter key, as a user would.</summary>
        private static void PressEnterIn(Process run, string title)
        {
            string search = "search --onlyvisible --pid " + run.Id + " --name \"" + title + "\"";
            WaitFor(() => Xdotool(search) != "", 30000);
            WaitFor(() =>
            {
                string window = Xdotool(search);
                if (window == "")
                    return true;
                Xdotool("windowfocus --sync " + window);
                Xdotool("key Return");
                Thread.Sleep(500);
                return false;
            }, 30000);
        }

        [Fact]
        public void QuestionMarkShowsTheUsageAndStartsNothing()
        {
            Start();
            Thread main = new Thread(() => NotificationIcon.Main(new[] { "-?" }));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            Form usage = WaitForForm(f => f.GetType().Name == "MessageBoxForm" && MessageText(f) == Resources.CMDLINE_USAGE);
            Answer(usage, DialogResult.OK);
            Assert.True(main.Join(5000));
        }

        /// <summary>Runs the program's command line against the program whose pipe is in that folder.</summary>
        private static void Command(string args, string pipeFolder)
        {
            Process run = Run(Path.Combine(Built, "InstantElevatorMusic.exe"), args, pipeFolder: pipeFolder);
            Assert.True(run.WaitForExit(30000));
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void PlayAndStopReachTheRunningProgramThroughItsPipeAndEndQuietlyWithoutOne()
        {
            string pipes = Path.Combine(TrayProgram.Folder, "pipes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pipes);
            Process program = Run(Path.Combine(Built, "InstantElevatorMusic.exe"), "", pipeFolder: pipes);
            try
            {
                WaitFor(() => File.Exists(Path.Combine(pipes, "instantelevatormusic")), 30000);
                // The listener made the pipe; let it reach the wait for a client.
                Thread.Sleep(1000);
                LogDuring(() => Command("-play build", pipes), lines => lines.Any(l => l.Contains(" play ") && l.Contains("music.mp3")), RunLog);
                string[] stopped = LogDuring(() => Command("-stop build", pipes), lines => lines.Any(l => l.Contains(" stop ")), RunLog);
                Assert.Contains(stopped, l => l.Contains(" slide ") && l.Contains("to=-1.00"));
            }
            finally
            {
                program.Kill();
            }
            Assert.True(program.WaitForExit(30000));
            // The pipe is still there, but no program listens to it.
            Command("-play build", pipes);
        }

        /// <summary>A copy of the program in a folder of its own, as on a removable drive.</summary>
        private static string Drive(string exeName)
        {
            string folder = Path.Combine(TrayProgram.Folder, "drive-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Built).Where(f => f.EndsWith(".dll") || f.EndsWith(".mp3")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.Copy(Path.Combine(Built, "InstantElevatorMusic.exe"), Path.Combine(folder, exeName));
            File.Copy(Path.Combine(Built, "InstantElevatorMusic.exe.config"), Path.Combine(folder, exeName + ".config"));
            return folder;
        }

        [Fact]
        public void APortableProgramKeepsItsSettingsBesideItAndStopsWhenItsFolderGoes()
        {
            foreach (string[] portable in new[] { new[] { "InstantElevatorMusic.exe", "-p" }, new[] { "InstantElevatorMusicPortable.exe", "" }, new[] { "InstantElevatorMusicPortable.exe", "-p" } })
            {
                string folder = Drive(portable[0]);
                Process run = Run(Path.Combine(folder, portable[0]), portable[1]);
                string settings = Path.Combine(folder, "InstantElevatorMusic.settings");
                WaitFor(() => File.Exists(settings) && File.ReadAllText(settings).Contains("<setting name=\"FirstRun\">False</setting>"), 30000);
                Directory.Delete(folder, true);
                // It stops; Mono itself sometimes crashes on the way out of a vanished folder.
                Assert.True(run.WaitForExit(30000));
            }
        }

        [Fact]
        public void WithoutASoundDeviceTheErrorOffersABugReportAndTheProgramExits()
        {
            // Not the first run: Mono's tray icon crashes the exit while the help balloon shows.
            string folder = Drive("InstantElevatorMusic.exe");
            File.WriteAllText(Path.Combine(folder, "InstantElevatorMusic.settings"), "<settings><setting name=\"FirstRun\">False</setting></settings>");
            using (LoopbackProxy server = new LoopbackProxy("OK"))
            {
                Process run = Run(Path.Combine(folder, "InstantElevatorMusic.exe"), "-p", server.Address, "1");
                PressEnterIn(run, "can't continue");
                PressEnterIn(run, "^Instant Elevator Music$");
                Assert.True(run.WaitForExit(30000));
                Assert.Equal(1, run.ExitCode);
                string report = server.Requests.Single(r => r.StartsWith("POST http://updates.example/bugreport"));
                Assert.Contains("title=Initialise+Error", report);
                Assert.Contains("description=BASS+error+initialising+MainLoop()%3a+23", report);
            }
        }
    }

    [Collection("Exit")]
    public class ExitTests
    {
        [Fact]
        public void ExitStopsMonitoringAndThePipeAndEndsTheProgram()
        {
            Idle();
            Thread loop = Field<Thread>(ElevatorMusic.Instance, "_Thread");
            Click(MenuAt(9));
            Assert.True(MainThread.Join(10000), "Main returns");
            Assert.True(loop.Join(10000), "monitoring stops");
            Assert.False(Field<Thread>(IEMPipe.Instance, "_Thread").IsAlive, "the pipe stops");
            Assert.False(Field<bool>(TrayIcon, "systray_active"), "the tray icon goes");
        }
    }

    /// <summary>Exit ends the program the other tests share, so its test runs last.</summary>
    public class ExitLastOrderer : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(
            System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName == "Exit");
        }
    }
}
