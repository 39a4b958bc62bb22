/*
 * Plays a playlist of music files taken from settings, in random order, through the BASS audio
 * library. The constructor sets up the output device on a hidden window and loads plugin DLLs from
 * the program folder, adding their file patterns to a file-dialog filter string. Reset reloads the
 * playlist and chooses a stream. NextTrack picks a random index other than the current one, and
 * LoadCurrentSong opens that file and registers an end-of-stream callback that calls NextTrack
 * again, so tracks follow each other without outside help. A file that fails to open is marked bad
 * and skipped; once every item is bad, the default playlist plays as a looping single song. Play,
 * Pause and SetVolume act on the current stream handle, and the state field decides whether a
 * newly loaded track starts at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using InstantElevatorMusic.BugReporting;
using InstantElevatorMusic.External;
using InstantElevatorMusic.Properties;
using InstantElevatorMusic.Tools;

namespace InstantElevatorMusic.Audio
{
    class PlaylistElevatorMusicPlayer : IElevatorMusicPlayer, IDisposable
    {
        /// <summary>
        /// BASS identifiers: the attribute id for channel volume, passed to the set and slide
        /// calls.
        /// </summary>
        private const uint BASS_ATTRIB_VOL = 2;
        /// <summary>
        /// Sync type given to BASS_ChannelSetSync so that OnChannelEnd runs when a stream reaches
        /// its end.
        /// </summary>
        private const uint BASS_SYNC_END = 2;
        /// <summary>
        /// Stream-creation flag that makes BASS repeat the file, used only by LoadSingleSong.
        /// </summary>
        private const uint BASS_SAMPLE_LOOP = 4;

        /// <summary>
        /// Volume as 0–100, turned into BASS's 0–1 scale by dividing by 100: 100 gives 1.0, 45
        /// gives 0.45.
        /// </summary>
        private  int _Volume = 100;
        /// <summary>
        /// Fade-out length in milliseconds. Pause uses it both as the slide duration and as its
        /// sleep, and Reset overwrites it from settings.
        /// </summary>
        private  int _Fadeout = 400;
        /// <summary>
        /// Handle of the current BASS stream. A value of 0 means no stream, and that is also what a
        /// failed creation returns. The old stream is freed before a new one is stored.
        /// </summary>
        private uint _Stream;
        /// <summary>
        /// Index into PlaylistItems. LoadPlaylist sets it back to 0 when the list shrinks below it.
        /// </summary>
        private int _CurrentItem;
        private Random _Random = new Random();
        /// <summary>
        /// Display entries in the form "file|version". The first entry is for bass.dll itself, and
        /// each loaded plugin adds one more.
        /// </summary>
        private List<string> _Plugins = new List<string>();
        private List<uint> _PluginHandles = new List<uint>();
        private PlayerState _State;
        private bool _IsLoopLoaded;
        private IEMHiddenWindow _HiddenWindow;
        /// <summary>
        /// Alternating description|pattern pairs. Plugins append more pairs, and
        /// GetSupportedFormats depends on every odd position holding a pattern.
        /// </summary>
        private String _SupportedFormats = "MP3 files|*.mp3|Ogg Vorbis|*.ogg|Wave files|*.wav";
        /// <summary>
        /// Indexes that failed to open since the last LoadPlaylist. When their count equals the
        /// playlist length, the player falls back to the default playlist.
        /// </summary>
        private Set<int> _BadItems;
        /// <summary>
        /// The delegate is kept in a field so it stays referenced, and is not garbage collected,
        /// while BASS holds it as a native callback.
        /// </summary>
        private Bass.SyncProc _NextTrackSyncProc;

        /// <summary>
        /// Null until the first Reset loads the playlist.
        /// </summary>
        public  List<string> PlaylistItems { get; private set; }

        public PlaylistElevatorMusicPlayer()
        {
            _NextTrackSyncProc = OnChannelEnd;

            _HiddenWindow = new IEMHiddenWindow();
            // Uses device -1 (the default output) at 44100 Hz, bound to the hidden window's
            // handle. If this fails, the user is offered a bug report and the process exits with
            // code 1, so the constructor never returns a half-initialised player.
            if (!Bass.BASS_Init(-1, 44100, 0, _HiddenWindow.Handle, IntPtr.Zero))
            {
                DialogResult result = MessageBox.Show(
                        "An unexpected error #" + Bass.BASS_ErrorGetCode()
                        + " occured, so unfortunately Instant Elevator Music can't start. Please try starting Instant Elevator Music again.\n"
                        + "\nWould you like to submit a bug report?",
                        "Instant Elevator Music can't continue",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Error);
                if (result == DialogResult.Yes)
                {
                    BugReporter reporter = new BugReporter();
                    reporter.ReportBug("BASS error initialising MainLoop(): " + Bass.BASS_ErrorGetCode(), "Initialise Error");
                }
                Environment.Exit(1);
            }

            // Runs only after BASS_Init has succeeded, because plugin loading needs an initialised
            // library.
            LoadPlugins();
        }

        private void LoadPlugins()
        {
            _Plugins.Add("bass.dll|" + Bass.DecodeVersion(Bass.BASS_GetVersion()));
            string appDir = Path.GetDirectoryName(Application.ExecutablePath);

            // Every file matching bass_*.dll in the executable's folder is tried as a plugin.
            string[] plugins = Directory.GetFiles(appDir, "bass_*.dll");
            foreach (string plugin in plugins)
            {
                uint pluginHandle;
                // A handle of 0 means BASS refused the file, and that file is skipped without any
                // message.
                if ((pluginHandle = Bass.BASS_PluginLoad(plugin, 0)) != 0)
                {
                    _PluginHandles.Add(pluginHandle);
                    IntPtr pinfoPtr = Bass.BASS_PluginGetInfo(pluginHandle);
                    Bass.BASS_PluginInfo plugininfo = (Bass.BASS_PluginInfo)Marshal.PtrToStructure(pinfoPtr, typeof(Bass.BASS_PluginInfo));
                    // Removes the folder and its separator so that only the DLL file name is
                    // shown.
                    string fileName = plugin.Substring(appDir.Length + 1);
                    _Plugins.Add(fileName + "|" + Bass.DecodeVersion(plugininfo.version));
                    // Each format is already a "description|pattern" pair, so appending it with a
                    // leading separator keeps the pairing intact.
                    foreach (string format in Bass.GetPluginFormats(plugininfo))
                    {
                        _SupportedFormats += "|" + format;
                    }
                }
            }
        }

        #region IElevatorMusicPlayer Members
        public void Play()
        {
            // The state is set first, so that NextTrack and SetVolume see Playing from this point
            // on.
            _State = PlayerState.Playing;
            Bass.BASS_ChannelPlay(_Stream, false);
            // Volume is set again after playing, because Pause slid it down and Play must bring it
            // back to the stored level.
            Bass.BASS_ChannelSetAttribute(_Stream, BASS_ATTRIB_VOL, (float)_Volume / 100);
        }

        public void Pause()
        {
            _State = PlayerState.Paused;
            Bass.BASS_ChannelSlideAttribute(_Stream, BASS_ATTRIB_VOL, -1, (uint)_Fadeout);
            // Blocks the caller for the whole fade, so Pause returns only once the slide has had
            // its full time.
            Thread.Sleep(_Fadeout);
        }

        /// <summary>
        /// Reloads the playlist and the fade-out time from settings. While playing or paused, the
        /// current track keeps playing if it is still in the list.
        /// </summary>
        public void Reset()
        {
            // The new fade-out length takes effect from the next Pause.
            _Fadeout = Settings.Default.Fadeout;
            string oldItem = null;
            if (PlaylistItems != null && PlaylistItems.Count > 0)
            {
                // The path is remembered instead of the index, because after the reload the same
                // index may name a different file.
                oldItem = PlaylistItems[_CurrentItem];
            }

            LoadPlaylist();

            // Only an active player tries to stay on its current song. In any other state, the
            // index stays where LoadPlaylist left it.
            if (_State == PlayerState.Playing || _State == PlayerState.Paused)
            {
                // Matching is by exact string. If the old path is gone, _CurrentItem keeps its
                // value, which is in range or already 0.
                for (int i = 0; i < PlaylistItems.Count; i++)
                {
                    if (PlaylistItems[i] == oldItem)
                    {
                        _CurrentItem = i;
                        break;
                    }
                }
            }

            // A new stream is loaded when the track changed, when the looping single-song stream
            // is loaded and needs replacing, or when a one-item playlist needs that looping
            // stream (NextTrack can't move on from its only song).
            if (oldItem != PlaylistItems[_CurrentItem] || _IsLoopLoaded || PlaylistItems.Count == 1)
            {
                // For example, if a looping single song was loaded and the list now has 3 items,
                // _IsLoopLoaded forces this branch and NextTrack moves to one of the other two
                // indexes.
                if (PlaylistItems.Count == 1)
                {
                    LoadSingleSong();
                }
                else
                {
                    NextTrack();
                }
            }
        }
        #endregion

        private void LoadPlaylist()
        {
            PlaylistItems = new List<string>();
            // Bad indexes belong to the old list, so they are cleared along with it.
            _BadItems = new Set<int>();
            foreach (string item in Settings.Default.MusicPlaylist)
            {
                // The marker entry is replaced by the default music path that Util supplies.
                if (item == "iem://default-music")
                {
                    PlaylistItems.Add(Util.GetDefaultMusic());
                }
                else
                {
                    PlaylistItems.Add(item);
                }
            }

            // Keeps the index in range. For example, index 4 with a new list of 3 items becomes 0.
            if (_CurrentItem >= PlaylistItems.Count)
            {
                _CurrentItem = 0;
            }
        }

        private void LoadDefaultPlaylist()
        {
            System.Collections.Specialized.StringCollection playlist = new System.Collections.Specialized.StringCollection();
            playlist.Add("iem://default-music");
            // Replaces the setting in memory only. Nothing here calls Save.
            Settings.Default.MusicPlaylist = playlist;

            LoadPlaylist();
        }

        /// <summary>
        /// Returns the path unchanged if a file exists there. Otherwise the path is joined to the
        /// program folder, and the result is not checked for existence.
        /// </summary>
        private string ResolveFullPath(string path)
        {
            if (File.Exists(path))
            {
                return path;
            }

            return Path.Combine(Util.GetAppPath(), path);
        }

        private void LoadSingleSong()
        {
            if (_Stream != 0)
            {
                Bass.BASS_StreamFree(_Stream);
            }
            // Always plays item 0 with the loop flag, and registers no end sync, so OnChannelEnd
            // never fires for this stream.
            _Stream = Bass.BASS_StreamCreateFile(false, ResolveFullPath(PlaylistItems[0]), 0, 0, BASS_SAMPLE_LOOP);
            _IsLoopLoaded = true;
        }

        private void LoadCurrentSong()
        {
            if (_Stream != 0)
            {
                Bass.BASS_StreamFree(_Stream);
            }
            // Cleared before creation, so that a fallback to LoadSingleSong further down sets it
            // again.
            _IsLoopLoaded = false;

            _Stream = Bass.BASS_StreamCreateFile(false, ResolveFullPath(PlaylistItems[_CurrentItem]), 0, 0, 0);
            if (_Stream == 0)
            {
                if (!_BadItems.Has(_CurrentItem))
                {
                    // The Has check keeps each index in the set at most once, so the count can be
                    // compared with the playlist length.
                    _BadItems.Put(_CurrentItem);
                }

                // For example, with 3 items, once indexes 0, 1 and 2 have all failed, the default
                // playlist is loaded and looped.
                if (_BadItems.Count() == PlaylistItems.Count)
                {
                    LoadDefaultPlaylist();
                    LoadSingleSong();
                }
                else
                {
                    // Tries another random index. This repeats through NextTrack and
                    // LoadCurrentSong until a file opens or every index is marked bad.
                    NextTrack();
                }
            }
            else
            {
                // Did create so register the function
                Bass.BASS_ChannelSetSync(_Stream, BASS_SYNC_END, 0, _NextTrackSyncProc, 0);
            }
        }

        /// <summary>
        /// Matches the Bass.SyncProc signature; all the arguments are ignored.
        /// </summary>
        void OnChannelEnd(uint handle, uint channel, uint data, uint userData)
        {
            NextTrack();
        }

        private void NextTrack()
        {
            int oldTrack = _CurrentItem;
            // Random.Next excludes its upper bound, so draws fall in 0 to Count−1. For example,
            // with 3 items and current index 1, a draw of 1 is retried until it gives 0 or 2.
            while (oldTrack == _CurrentItem)
            {
                _CurrentItem = _Random.Next(0, PlaylistItems.Count);
            }

            LoadCurrentSong();

            // A Paused player loads the new stream but leaves it stopped until Play is called.
            if (_State == PlayerState.Playing)
            {
                Play();
            }
        }

        public void SetVolume(int newVolume)
        {
            // The accepted range is 0 to 100 inclusive. Anything outside it throws and leaves the
            // stored volume unchanged.
            if (newVolume < 0 || newVolume > 100)
            {
                throw new InvalidOperationException("Volume must be between 0 and 100");
            }

            _Volume = newVolume;
            // When not playing, the value is only stored, and the next Play applies it.
            if (_State == PlayerState.Playing)
            {
                Bass.BASS_ChannelSetAttribute(_Stream, BASS_ATTRIB_VOL, (float)_Volume / 100);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Frees the stream, then the plugins, and calls BASS_Free last, since the other frees
            // need the library still initialised.
            if (_Stream != 0) Bass.BASS_StreamFree(_Stream);
            foreach (uint plugin in _PluginHandles)
            {
                Bass.BASS_PluginFree(plugin);
            }
            Bass.BASS_Free();
        }

        #endregion

        #region Plugin info

        public List<string> GetPlugins()
        {
            // Returns the internal list itself, not a copy.
            return _Plugins;
        }

        public string GetSupportedFormats()
        {
            // With the built-in string, positions 1, 3 and 5 give "*.mp3;*.ogg;*.wav;". The
            // trailing ";" is cut off, and a combined "Music files" entry is placed before all the
            // pairs.
            string[] parts = _SupportedFormats.Split('|');
            string patterns = "";
            for (int i = 1; i < parts.Length; i += 2)
            {
                patterns += parts[i] + ";";
            }
            patterns = patterns.Substring(0, patterns.Length - 1);
            return String.Format("Music files|{0}|{1}", patterns, _SupportedFormats);
        }

        #endregion
    }
}
