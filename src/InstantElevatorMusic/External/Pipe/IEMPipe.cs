/*
 * Runs a named-pipe command server on a background thread and lets any process send it one text
 * command per connection. The listener loop creates a pipe instance, waits for a client, reads
 * until the client stops sending, passes the text to ProcessCommand and writes back only a
 * non-null reply. Commands report the version, forward play or stop requests to ElevatorMusic,
 * record the media-player state, or end the listener thread. Start must be called before commands
 * are served; SendCommand returns silently when no server pipe is open.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using Microsoft.Win32.SafeHandles;
using System.Threading;

namespace InstantElevatorMusic.External.Pipe
{
    public class IEMPipe
    {
        /// <summary>
        /// Shared by the server loop and SendCommand so both open the same local pipe.
        /// </summary>
        const string PIPE_NAME = @"\\.\pipe\instantelevatormusic";
        /// <summary>
        /// Used for the pipe's in and out buffers, the read chunk size and the client stream
        /// buffer.
        /// </summary>
        const int BUFFER_SIZE = 1024;

        private Regex DIE_CMD;
        private Regex VERSION_CMD;
        private Regex PLAY_MUSIC_CMD;
        private Regex STOP_MUSIC_CMD;
        private Regex MP_PLAYING;

        private SafeFileHandle hPipe;
        /// <summary>
        /// Created on first access to Instance.
        /// </summary>
        private static IEMPipe _Instance;
        private Thread _Thread;
        public static IEMPipe Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new IEMPipe();
                }
                return _Instance;
            }
        }

        protected IEMPipe()
        {
            // Each pattern matches the whole command string.
            DIE_CMD = new Regex("^DIE!$");
            VERSION_CMD = new Regex("^version$", RegexOptions.IgnoreCase);
            PLAY_MUSIC_CMD = new Regex("^play (.*)$", RegexOptions.IgnoreCase);
            STOP_MUSIC_CMD = new Regex("^stop (.*)$", RegexOptions.IgnoreCase);
            MP_PLAYING = new Regex("^media_playing (true|false)$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Written by the listener thread when a media_playing command arrives and read through
        /// MediaPlayerPlaying by other code.
        /// </summary>
        private bool _MediaPlayerPlaying;
        public bool MediaPlayerPlaying
        {
            get
            {
                return _MediaPlayerPlaying;
            }
            private set
            {
                _MediaPlayerPlaying = value;
            }
        }

        /// <summary>
        /// The thread runs until a DIE! command aborts it or creating a pipe instance fails.
        /// </summary>
        public void Start()
        {
            _Thread = new Thread(PipeListener);
            _Thread.Name = "NamedPipeListener";
            _Thread.Start();
        }

        // Sends the DIE! command to the named pipe to stop this instance
        public void Stop()
        {
            SendCommand("DIE!");
        }

        public static void SendCommand(string cmd)
        {
            // Opens an existing server instance; the handle is invalid when no listener has a pipe
            // instance open.
            SafeFileHandle hPipe = NamedPipes.CreateFile(IEMPipe.PIPE_NAME, 0xC0000000, 0, IntPtr.Zero, NamedPipes.OPEN_EXISTING, NamedPipes.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            // pipe does not exist
            if (hPipe.IsInvalid)
            {
                return;
            }
            // The stream is opened asynchronously to match the overlapped flag used to open the
            // handle.
            FileStream fs = new FileStream(hPipe, FileAccess.ReadWrite, IEMPipe.BUFFER_SIZE, true);
            // ASCII encoding turns non-ASCII characters into '?', so commands are expected to be
            // plain ASCII.
            byte[] sBuff = Encoding.ASCII.GetBytes(cmd);
            fs.Write(sBuff, 0, sBuff.Length);
            fs.Flush();
            fs.Close();
        }

        private void PipeListener()
        {
            while (true)
            {
                // A fresh instance is created for every client, in message mode, with up to 255
                // instances allowed.
                hPipe = NamedPipes.CreateNamedPipeW(PIPE_NAME, NamedPipes.DUPLEX, NamedPipes.PIPE_TYPE_MESSAGE | NamedPipes.PIPE_READMODE_MESSAGE | NamedPipes.PIPE_WAIT, 255, IEMPipe.BUFFER_SIZE, IEMPipe.BUFFER_SIZE, 0, IntPtr.Zero);
                if (hPipe.IsInvalid)
                {
                    break;
                }
                // ERROR_PIPE_CONNECTED means a client connected between creation and
                // ConnectNamedPipe, which also counts as connected.
                bool fConnected = NamedPipes.ConnectNamedPipe(hPipe, IntPtr.Zero) || NamedPipes.GetLastError() == NamedPipes.ERROR_PIPE_CONNECTED;
                if (fConnected)
                {
                    FileStream pipeData = new FileStream(hPipe, FileAccess.ReadWrite, 255, false);
                    byte[] cmdBuff = new byte[BUFFER_SIZE];
                    int rbytes = 0;
                    StringBuilder cmd = new StringBuilder();
                    // Chunks are appended until Read returns 0, which happens once the client
                    // closes its end, so commands longer than BUFFER_SIZE are joined whole.
                    while ((rbytes = pipeData.Read(cmdBuff, 0, BUFFER_SIZE)) > 0)
                    {
                        cmd.Append(Encoding.ASCII.GetString(cmdBuff, 0, rbytes));
                    }
                    // For example "play lobby" calls ExternalTrigger("lobby", true) and returns
                    // null, so no reply is written.
                    string ret = ProcessCommand(cmd.ToString());
                    // null => don't respond
                    if (ret != null)
                    {
                        byte[] respBuff = Encoding.ASCII.GetBytes(ret);
                        pipeData.Write(respBuff, 0, respBuff.Length);
                    }
                    pipeData.Close();
                }
                else
                {
                    hPipe.Close();
                    // Waits before looping to create a new instance, so repeated failed
                    // connections do not spin.
                    Thread.Sleep(Settings.Default.UpdateInterval);
                }
            }
        }

        private string ProcessCommand(string cmd)
        {
            if (VERSION_CMD.Match(cmd).Success)
            {
                return "Instant Elevator Music " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            if (DIE_CMD.Match(cmd).Success)
            {
                // This runs on the listener thread itself, so the abort unwinds out of
                // ProcessCommand and PipeListener, and nothing is written back to the client. The
                // pipe is closed first, as the unwinding skips pipeData.Close.
                hPipe.Close();
                _Thread.Abort();
                return null;
            }
            Match m;
            if ((m = PLAY_MUSIC_CMD.Match(cmd)).Success)
            {
                // Group 1 is everything after "play ", and is empty for the command "play ".
                string arg = m.Groups[1].Value;
                ElevatorMusic.Instance.ExternalTrigger(arg, true);
                return null;
            }
            if ((m = STOP_MUSIC_CMD.Match(cmd)).Success)
            {
                string arg = m.Groups[1].Value;
                ElevatorMusic.Instance.ExternalTrigger(arg, false);
                return null;
            }
            if ((m = MP_PLAYING.Match(cmd)).Success )
            {
                bool mediaPlaying = false;
                // TryParse ignores case, so "media_playing TRUE" sets MediaPlayerPlaying to true.
                if (Boolean.TryParse(m.Groups[1].Value, out mediaPlaying))
                {
                    MediaPlayerPlaying = mediaPlaying;
                }
                return null;
            }
            // Reached only by unrecognised commands.
            return "invalid command";
        }
    }
}
