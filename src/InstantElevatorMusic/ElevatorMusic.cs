/*
 * Watches the foreground window on a background thread and starts or pauses the music player when
 * that window looks busy: a splash screen, a download or copy dialog matched by class and title,
 * or a visible progress bar among its child windows. MainLoop calls LoadSettings once, then
 * repeats a pass every _RefreshTimeout milliseconds. In Monitoring, each pass looks for a trigger
 * and records the matching window. In Playing, it checks whether that same trigger still holds.
 * The tray, ignore-list and named-pipe entry points change the same state fields from other
 * threads, so they take _Turnstile just as each loop pass does.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

using ConcurrencyUtilities;
using InstantElevatorMusic.External;
using InstantElevatorMusic.Audio;
using InstantElevatorMusic.Music;
using InstantElevatorMusic.Tools;

namespace InstantElevatorMusic
{
    /// <summary>
    /// Single shared controller reached through Instance. Its State moves between Monitoring,
    /// Playing and Silenced, and _Trigger records why it is playing.
    /// </summary>
    public class ElevatorMusic
    {
        /// <summary>
        /// Used as the class half of an ignore-list key for pipe-driven apps, so those keys look
        /// like "appname\nExternal Program" beside the "process\nclass" keys of real windows.
        /// </summary>
        public const String PIPE_CLASS_NAME = "External Program";

        /// <summary>
        /// Built when the type is first used. The protected constructor only sets up the debug
        /// text; the player and settings arrive later, in MainLoop.
        /// </summary>
        private static readonly ElevatorMusic _Instance = new ElevatorMusic();
        /// <summary>
        /// Held for a whole MainLoop pass and by every public method that reads or changes state,
        /// so a pipe or tray call waits for a pass to finish and never sees a half-made trigger
        /// change.
        /// </summary>
        private ConcurrencyUtilities.Mutex _Turnstile = new ConcurrencyUtilities.Mutex(false);

        private Thread _Thread;

        private EMState _State;
        /// <summary>
        /// The foreground window captured in the latest Monitoring pass. While Playing, the trigger
        /// checks keep reading this window even if focus moves elsewhere.
        /// </summary>
        private IntPtr _ParentWindow;
        /// <summary>
        /// The foreground window from the previous Monitoring pass. Comparing it with _ParentWindow
        /// lets the costly child-window search run only when focus changes or _ForceRefresh is set.
        /// </summary>
        private IntPtr _PrevParentWindow;
        /// <summary>
        /// Written by EnumProc when it accepts a progress bar. It is reset to zero before each
        /// enumeration, so a nonzero value means this search found one.
        /// </summary>
        private IntPtr _ProgressBar;
        private IElevatorMusicPlayer _EvPlayer;
        public EMState State
        {
            get { return _State; }
            // Each assignment raises StateChanged with null event data, even when the value does
            // not change.
            private set 
            { 
                _State = value; 
                if (StateChanged != null)
                    StateChanged(this, null); 
            }
        }
        public IElevatorMusicPlayer ElevatorMusicPlayer
        {
            get { return _EvPlayer;  }
        }
        
        /// <summary>
        /// Queried only when _SilentWhenMediaPlaying is on, to hold the music back while other
        /// media plays.
        /// </summary>
        private MediaPlayer _MediaPlayer = new MediaPlayer();
        private EMTriggers _Trigger;
        public EMTriggers Trigger { get { return _Trigger; } }

        // Settings
        private EMTriggers _EnabledTriggers;
        /// <summary>
        /// Milliseconds slept between loop passes. Each Playing pass also adds this amount to
        /// Settings.Default.WaitingTotal, so the total counts passes, not measured time.
        /// </summary>
        private Int32 _RefreshTimeout = 500;
        /// <summary>
        /// Read only at the top of the while loop, so after Stop the current pass and its sleep
        /// still finish.
        /// </summary>
        private Boolean _Stop;
        /// <summary>
        /// Makes the next Monitoring pass rerun the window checks even though the foreground window
        /// has not changed. Several checks set it when a window looks close to a match but is not
        /// one yet.
        /// </summary>
        private Boolean _ForceRefresh;
        private Boolean _SilentWhenMediaPlaying;
        private Boolean _PipeEnabled = true;

        // Ignore list
        // Used by ignore list
        private Dictionary<String, bool> _IgnoreList;
        // Used by ignore list
        // Holds HWNDs that are not ignored by the ignore list.
        // These HWNDs are "always okay".
        private Set<IntPtr> _OkayWindows;

        /// <summary>
        /// The label shown for the current trigger. For External triggers it is the pipe's app
        /// name, and ExternalTrigger compares against it to decide which app may stop the music.
        /// </summary>
        private String _CurrentWindowTitle;
        public String CurrentWindowTitle { get { return _CurrentWindowTitle; } }

        /// <summary>
        /// Replaced by a fresh builder on most triggers, so DebugInfo usually describes only the
        /// latest trigger.
        /// </summary>
        private StringBuilder _Debug;
        public String DebugInfo { get { return _Debug.ToString(); } }

        /// <summary>
        /// Created once in MainLoop and kept in a field, so every EnumChildWindows call passes the
        /// same delegate instance.
        /// </summary>
        private Native.WNDENUMPROC _EnumProc;

        // Event handlers
        public event StateChangedHandler StateChanged;

        public static ElevatorMusic Instance { get { return _Instance; } }

        protected ElevatorMusic()
        {
            _Stop = false;
            _Debug = new StringBuilder();
            _Debug.Append("Elevator Music hasn't activated yet.");
        }

        /// <summary>
        /// Runs MainLoop on a new thread. The player and settings are created on that thread, so
        /// State and ElevatorMusicPlayer are not ready the moment this returns.
        /// </summary>
        public void Start()
        {
            _Thread = new Thread(MainLoop);
            _Thread.Start();
        }

        public void Stop()
        {
            _Stop = true;
        }

        /// <summary>
        /// True when the parent's window class is exactly "Address Band Root"; EnumProc skips any
        /// progress bar inside such a parent.
        /// </summary>
        private Boolean CheckIgnoreParents(IntPtr hWnd)
        {
            IntPtr parent = Native.GetParent(hWnd);
            return (Native.GetWndClassName(parent) == "Address Band Root");
        }

        /// <summary>
        /// Needs _EvPlayer, which MainLoop creates just before calling this, so it must not run
        /// before the loop thread has started. Later calls come from other threads and reapply the
        /// settings while music may be playing.
        /// </summary>
        public void LoadSettings()
        {
            _Turnstile.Acquire();
            _EnabledTriggers = (EMTriggers) Settings.Default.EnabledTriggers;
            _RefreshTimeout = Settings.Default.UpdateInterval;
            _SilentWhenMediaPlaying = Settings.Default.SilentWhenMusicPlaying;
            _PipeEnabled = Settings.Default.PipeEnabled;

            // Fill out ignore lists from Settings.Default.IgnoreList
            _OkayWindows = new Set<IntPtr>();
            // Case-insensitive keys let process names match however they were capitalised.
            _IgnoreList = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            // Add all the ignore list ignores to the _IgnoreList dictionary.
            if (Settings.Default.IgnoreList != null)
            {
                foreach (String ignore in Settings.Default.IgnoreList)
                {
                    // The indexer, so an entry saved twice (one window picked twice in the
                    // settings form) counts once.
                    _IgnoreList[ignore] = true;
                }
            }

            // Resets the player before the new settings apply; the Playing branch below calls Play
            // again so the music resumes.
            _EvPlayer.Reset();

            // If we are currently playing music,
            if (State == EMState.Playing)
            {
                // and we are playing music because something beeped,
                if ((Trigger == EMTriggers.ProgressBar || Trigger == EMTriggers.External) && 
                    CheckIgnoreList(Native.GetWindowInfo(_ParentWindow)))
                {
                    // there must be a problem because that application was just added to the 
                    // ignore list. Stop playing music!
                    State = EMState.Monitoring;
                    _EvPlayer.Pause();
                }
                else // Otherwise, play it because we meet the trigger criteria.
                {
                    _EvPlayer.Play();
                }
            }
            // Applied last, so the volume holds whichever way the state check above went.
            _EvPlayer.SetVolume(Settings.Default.Volume);

            _Turnstile.Release();
        }

        /// <summary>
        /// Toggles playback by hand. Music started here has Trigger None, which the Playing pass
        /// keeps under its default case, so only another double-click, Silence, or IgnoreThisApp
        /// ends it.
        /// </summary>
        public void TrayDoubleClick()
        {
            // Behavior:
            // Playing because of the user -> Monitoring (pause).
            // Playing because of a trigger -> Silenced.
            // Anything else -> Playing.
            // The turnstile keeps this from changing state in the middle of a MainLoop pass.
            _Turnstile.Acquire();
            if (State == EMState.Playing)
            {
                if (Trigger == EMTriggers.None)
                {
                    State = EMState.Monitoring;
                    _EvPlayer.Pause();
                }
                else
                {
                    // Pauses and sets Silenced. MainLoop has no Silenced case, so no trigger fires
                    // until Silence(false) or another double-click.
                    Silence(true);
                }
            }
            else
            {
                // Cleared so the Playing pass treats this as user playback and never checks a
                // window for it.
                _Trigger = EMTriggers.None;
                _Debug = new StringBuilder();
                _Debug.Append("Triggered by: user double-clicking the tray icon");
                State = EMState.Playing;
                _EvPlayer.Play();
            }
            _Turnstile.Release();
        }

        /// <summary>
        /// Matches the trigger's window class when its title starts with "Move ", "Copy " or "Test
        /// ". If the given snapshot fails, it reads the title again from the live handle, since the
        /// title may have changed since the snapshot.
        /// </summary>
        private Boolean IsTeraCopying(Native.WindowInfo wi)
        {
            string RegExString = "^(Move |Copy |Test )";
            if (wi.Class == "CSTeraCopyW")
            {
                if (Regex.Match(wi.Title, RegExString).Success) return true;
                else if (Regex.Match(Native.GetWindowInfo(wi.Handle).Title, RegExString).Success) return true;
                else
                {
                    //Only want to loop this once. TeraCopy seems to doing some weird thing where it copies every file
                    //Twice, so the window appeared and disappeared at such a fast pace it confused the app.
                    _ForceRefresh = true;
                    // The class matched but the title did not yet, so _ForceRefresh makes the next
                    // Monitoring pass check this window again even if it stays in the foreground.
                    return false;
                }
                
            }
            else return false;
        }

        /// <summary>
        /// Needs the standard dialog class "#32770", a title beginning with a one-to-three-digit
        /// percent in brackets, and an owning process named "fdm" in any case. For example "[42%] -
        /// file" passes the title test, while "[1000%] -" fails it.
        /// </summary>
        private Boolean IsFreeDownloadManager(Native.WindowInfo wi)
        {
            String RegExString = "^\\[\\d\\d?\\d?\\%\\] -";
            if (wi.Class == "#32770")
            {
                if (Regex.Match(wi.Title, RegExString).Success)
                {
                    // Additional check: make sure the window belongs to the fdm process
                    if (Native.GetProcessNameFromWindow(wi.Handle).ToLower() == "fdm")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Static because it reads only the given window. A window with the right class and title
        /// counts only when it measures exactly 617 by 393 pixels, so the same title at any other
        /// size is ignored.
        /// </summary>
        private static Boolean IsPhotoshopCS5Splash(Native.WindowInfo psWindow)
        {
            if ((psWindow.Class == "PSFloatC")
                && (psWindow.Title == "Adobe Photoshop CS5"))
            {
                int width = psWindow.Rect.Right - psWindow.Rect.Left;
                int height = psWindow.Rect.Bottom - psWindow.Rect.Top;
                int splashWidth = 617;
                int splashHeight = 393;
                return (width == splashWidth && height == splashHeight);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The title must be the whole pattern: a percent, a single-digit "n/m" count, and a speed
        /// such as "2.5 KB/s" before the fixed suffix. A count like "12/30" does not match, because
        /// each side allows one digit.
        /// </summary>
        private Boolean IsDowningThemAll(Native.WindowInfo wi)
        {
            string RegExString = "^\\d+% - \\d/\\d - \\d+(\\.\\d+)? [A-Z]B/s - DownThemAll!$";
            if (wi.Class == "MozillaUIWindowClass")
            {
                if (Regex.Match(wi.Title, RegExString).Success) return true;
                else
                {
                    //Only want to loop this once. DownThemAll seems to doing some weird thing where it copies every file
                    //Twice, so the window appeared and disappeared at such a fast pace it confused the app.
                    _ForceRefresh = true;
                    return false;
                }
                
            }
            else return false;
        }

        private Boolean IsTortoiseSVNWorking(Native.WindowInfo wi)
        {
            // Not anchored at the start, so any dialog title ending in " - Commit - " plus the
            // fixed suffix matches, and the same holds for the other four verbs.
            string RegExString = " - (Import|Checkout|Update|Commit|Add) - TortoiseSVN$";
            if (wi.Class == "#32770")
            {
                if (Regex.Match(wi.Title, RegExString).Success) return true;
                else return false;
                
            }
            else return false;
        }

        /// <summary>
        /// Accepts either window class with a whole title such as "3% of 1 file - Downloads" or
        /// "50% of 12 files - Downloads".
        /// </summary>
        Boolean IsFirefoxDownloading(Native.WindowInfo wi)
        {
            return ((wi.Class == "MozillaUIWindowClass" || wi.Class == "MozillaWindowClass")
                    && Regex.Match(wi.Title, @"^\d+% of \d+ file[s]? - Downloads$").Success);
        }

        private static Boolean IsMSOSplash()
        {
            // Checks for any top-level window of this class anywhere, not the foreground window,
            // so the splash counts even when it is not focused.
            return Native.FindWindowW("MsoSplash", null) != IntPtr.Zero;
        }

        private static Boolean IsVSSplash()
        {
            // Like IsMSOSplash, it searches all top-level windows for the class; only the window
            // name argument differs.
            return Native.FindWindowW("VSSplash", "") != IntPtr.Zero;
        }

        private Boolean IsEclipseSplash(Native.WindowInfo wi)
        {
            return ((wi.Class == "Static") && (wi.Title == "Eclipse"));
        }

        /// <summary>
        /// Runs on the thread made by Start until _Stop is set. Every pass holds _Turnstile for its
        /// whole body and releases it before sleeping, so other threads get the lock only between
        /// passes.
        /// </summary>
        private void MainLoop()
        {
            // Made before LoadSettings because the child-window search below needs it on every
            // progress-bar pass.
            _EnumProc = new Native.WNDENUMPROC(this.EnumProc);
            _EvPlayer = new PlaylistElevatorMusicPlayer();
            LoadSettings();
            String appPath = Util.GetAppPath();

            while (!_Stop)
            {
                _Turnstile.Acquire();

                // Stop if the drive has been removed.
                if (PortableSettingsProvider.IsPortable  && !System.IO.Directory.Exists(appPath))
                {
                    _EvPlayer.Pause();
                    SoundEffects.Whirrp();
                    Thread.Sleep(500);
                    External.Pipe.IEMPipe.Instance.Stop();
                    System.Windows.Forms.Application.Exit();
                    Stop();
                }

                // Start of refreshing code
                switch (State)
                {
                    // The checks in this case are not exclusive. When two match in one pass, the
                    // later one overwrites _Trigger and the debug text, so the last match wins.
                    case EMState.Monitoring:
                        _ParentWindow = Native.GetForegroundWindow();
                        Native.WindowInfo ParentWindowInfo = Native.GetWindowInfo(_ParentWindow);
                        // Forces the window checks below on every pass while this window has the
                        // foreground, instead of once per focus change.
                        if (UseTrigger(EMTriggers.ProgressBar) && ParentWindowInfo.Title == "Search Results" &&
                            ParentWindowInfo.Class == "CabinetWClass")
                        {
                            //This is some freak fucking search result thing that just has a stupid progress bar somewhere in there
                            _ForceRefresh = true;
                        }
                        
                        // Eclipse check
                        if (UseTrigger(EMTriggers.Eclipse))
                        {
                            if (IsEclipseSplash(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.Eclipse;
                                // Unlike the other triggers, this appends to the existing debug
                                // text instead of starting a new builder.
                                _Debug.Append("Triggered by: Eclipse Splash Screen\n");
                                _Debug.Append(Native.FormatWindowInfo("Eclipse Splash Screen: ", ParentWindowInfo));
                                _CurrentWindowTitle = "Eclipse";
                                State = EMState.Playing;
                            }
                        }
                        
                        // MSO check
                        if (UseTrigger(EMTriggers.MsoSplash))
                        {
                            if (IsMSOSplash())
                            {
                                _Trigger = EMTriggers.MsoSplash;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: Office Splash Screen\n");
                                _Debug.Append(Native.FormatWindowInfo("Office Splash Screen", Native.GetWindowInfo(Native.FindWindowW("MsoSplash", null))));
                                _CurrentWindowTitle = "Microsoft Office";
                                State = EMState.Playing;
                            }
                        }
                        // C++/C# Express -- checking 
                        if (UseTrigger(EMTriggers.VSSplash))
                        {
                            if (IsVSSplash())
                            {
                                _Trigger = EMTriggers.VSSplash;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: Visual Studio Splash Screen\n");
                                _Debug.Append(Native.FormatWindowInfo("Visual Studio Splash Screen", Native.GetWindowInfo(Native.FindWindowW("VSSplash", null))));
                                _CurrentWindowTitle = "Microsoft Visual Studio";
                                State = EMState.Playing;
                            }
                        }

                        // Firefox
                        if (UseTrigger(EMTriggers.Firefox))
                        {
                            if (IsFirefoxDownloading(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.Firefox;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: Firefox Download\n");
                                _Debug.Append(Native.FormatWindowInfo("Download Window", ParentWindowInfo));
                                _CurrentWindowTitle = "Mozilla Firefox";
                                State = EMState.Playing;
                            }
                        }

                        // If we haven't found anything, try to find a progress bar or TeraCopy.
                        if ((State != EMState.Playing && (_ParentWindow != _PrevParentWindow)) || (_ForceRefresh == true))
                        {
                            // Cleared before the checks, because each check may set it again for
                            // the next pass.
                            _ForceRefresh = false;
                            // TeraCopy
                            if (UseTrigger(EMTriggers.TeraCopy) && IsTeraCopying(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.TeraCopy;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: TeraCopy\n");
                                //Don't care about parent window, not a progress or move/copy bar
                                _Debug.Append(Native.FormatWindowInfo("TeraCopy", ParentWindowInfo));
                                _CurrentWindowTitle = "TeraCopy";
                                State = EMState.Playing;
                            }
                            else if (UseTrigger(EMTriggers.DownThemAll) && IsDowningThemAll(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.DownThemAll;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: DownThemAll!\n");
                                _Debug.Append(Native.FormatWindowInfo("DownThemAll", ParentWindowInfo));
                                _CurrentWindowTitle = "DownThemAll!";
                                State = EMState.Playing;
                            }
                            else if (UseTrigger(EMTriggers.TortoiseSVN) && IsTortoiseSVNWorking(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.TortoiseSVN;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: TortoiseSVN\n");
                                _Debug.Append(Native.FormatWindowInfo("TortoiseSVN", ParentWindowInfo));
                                _CurrentWindowTitle = "TortoiseSVN";
                                State = EMState.Playing;
                            }
                            else if (UseTrigger(EMTriggers.Photoshop) && IsPhotoshopCS5Splash(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.Photoshop;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: Adobe Photoshop CS5\n");
                                _Debug.Append(Native.FormatWindowInfo("Photoshop", ParentWindowInfo));
                                _CurrentWindowTitle = "Photoshop CS5";
                                State = EMState.Playing;
                            }
                            else if (UseTrigger(EMTriggers.FreeDownloadManager) && IsFreeDownloadManager(ParentWindowInfo))
                            {
                                _Trigger = EMTriggers.FreeDownloadManager;
                                _Debug = new StringBuilder();
                                _Debug.Append("Triggered by: Free Download Manager\n");
                                _Debug.Append(Native.FormatWindowInfo("FDM", ParentWindowInfo));
                                _CurrentWindowTitle = "Free Download Manager";
                                State = EMState.Playing;
                            }
                            // Look for a progress bar
                            else if (UseTrigger(EMTriggers.ProgressBar))
                            {
                                // Ignore list
                                if (CheckIgnoreList(ParentWindowInfo))
                                {
                                    // Leaves the whole switch, skipping MusicTriggered and the
                                    // _PrevParentWindow update. The window still differs from
                                    // _PrevParentWindow, so every pass repeats this check while it
                                    // keeps the foreground.
                                    break;
                                }

                                // Cleared so a handle left from an earlier search cannot count as
                                // a new find.
                                _ProgressBar = IntPtr.Zero;

                                // Search for a progress bar.
                                Native.EnumChildWindows(_ParentWindow, _EnumProc, IntPtr.Zero);
                                // If we find one...
                                if (_ProgressBar != IntPtr.Zero)
                                {
                                    // We found progress bar code.
                                    _Trigger = EMTriggers.ProgressBar;
                                    _Debug = new StringBuilder();
                                    _Debug.Append("Triggered by: ProgressBar\n");
                                    _Debug.Append(Native.FormatWindowInfo("Top-Level Window", ParentWindowInfo));
                                    // Writes the bar's progress value into the debug text with the
                                    // "f" format, two decimals by default.
                                    _Debug.AppendFormat("Progress Bar Value: {0:f}\n", Native.GetProgressBarProgress(_ProgressBar));
                                    IntPtr ParentHwnd = Native.GetParent(_ProgressBar);
                                    Native.WindowInfo ParentInfo = Native.GetWindowInfo(ParentHwnd);
                                    _Debug.Append(Native.FormatWindowInfo("Parent Window", ParentInfo));
                                    _Debug.Append(Native.FormatWindowInfo("Progress Bar", Native.GetWindowInfo(_ProgressBar)));
                                    _CurrentWindowTitle = ParentWindowInfo.Title;
                                    State = EMState.Playing;
                                }
                            }
                        }
                        // If we have a reason to play music...
                        if (State == EMState.Playing)
                        {
                            // May undo the Playing state set above when other media is playing.
                            MusicTriggered();
                        }
                        
                        // Updated even when nothing triggered, so the same unfocused-change window
                        // is not searched again until focus moves or _ForceRefresh is set.
                        _PrevParentWindow = _ParentWindow;
                        
                        break;
                    case EMState.Playing:
                        // Adds one refresh interval per Playing pass. With the default 500 ms, ten
                        // passes add five seconds.
                        Settings.Default.WaitingTotal = Settings.Default.WaitingTotal.Add(new TimeSpan(0, 0, 0, 0, _RefreshTimeout));
                        // Is the window still going?
                        ParentWindowInfo = Native.GetWindowInfo(_ParentWindow);
                        Boolean keepPlaying = false;
                        switch (_Trigger)
                        {
                            // TeraCopy
                            case EMTriggers.TeraCopy:
                                if (IsTeraCopying(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // Firefox
                            case EMTriggers.Firefox:
                                if (IsFirefoxDownloading(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // DownThemAll
                            case EMTriggers.DownThemAll:
                                if (IsDowningThemAll(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // MSO splash screen
                            case EMTriggers.MsoSplash:
                                if (IsMSOSplash())
                                {
                                    keepPlaying = true;
                                }
                                break;

                            // VS splash
                            case EMTriggers.VSSplash:
                                if (IsVSSplash())
                                {
                                    keepPlaying = true;
                                }
                                break;

                            // Eclipse splash
                            case EMTriggers.Eclipse:
                                if (IsEclipseSplash(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // TortoiseSVN
                            case EMTriggers.TortoiseSVN:
                                if (IsTortoiseSVNWorking(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // Photoshop CS5
                            case EMTriggers.Photoshop:
                                if (IsPhotoshopCS5Splash(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;
                                
                            // FDM
                            case EMTriggers.FreeDownloadManager:
                                if (IsFreeDownloadManager(ParentWindowInfo))
                                {
                                    keepPlaying = true;
                                }
                                break;

                            // Progress bar trigger
                            case EMTriggers.ProgressBar:
                                // Search for a progress bar.
                                _ProgressBar = IntPtr.Zero;
                                // Enumerates the children of the original trigger window again.
                                // The music keeps playing while that window still holds an
                                // accepted, visible bar, even if it is no longer focused.
                                Native.EnumChildWindows(_ParentWindow, _EnumProc, IntPtr.Zero);
                                // If we find one, keep playing or go back to
                                // looking.
                                if (_ProgressBar != IntPtr.Zero &&
                                    // Parent and progress bar windows must be visible
                                    Native.IsWindowVisible(_ProgressBar) &&
                                    Native.IsWindowVisible(Native.GetParent(_ProgressBar)))
                                {
                                    keepPlaying = true;
                                }
                                break;

                            // User and external triggers are stopped elsewhere
                            default:
                                keepPlaying = true;
                                break;
                        }

                        if (!keepPlaying)
                        {
                            State = EMState.Monitoring;
                        }

                        // Also true when State was already Monitoring, and then the player is
                        // paused and settings saved. Saving here persists the WaitingTotal built
                        // up while playing.
                        if (State == EMState.Monitoring)
                        {
                            _EvPlayer.Pause();
                            Settings.Default.Save();
                        }

                        break;
                }
                _Turnstile.Release();
                // Sleeps without the lock, so tray, pipe and settings calls run between passes.
                Thread.Sleep(_RefreshTimeout);
            }
        }

        /// <summary>
        /// Starts the player unless the media-player check says other audio is playing. In that
        /// case it falls back to Monitoring without playing, and _PrevParentWindow stops the same
        /// window from being searched again until focus changes.
        /// </summary>
        private void MusicTriggered()
        {
            if (_SilentWhenMediaPlaying && _MediaPlayer.IsPlaying())
            {
                _Debug.Append("Not playing music because media is playing.");
                State = EMState.Monitoring;
            }
            else
            {
                _EvPlayer.Play();
            }
        }

        /// <summary>
        /// Returns true when the window's "process\nclass" key is on the ignore list.
        /// </summary>
        private Boolean CheckIgnoreList(Native.WindowInfo windowInfo)
        {
            // If this window is okay because it wasn't on the ignore list at startup, 
            // always return false;
            if (_OkayWindows.Has(windowInfo.Handle))
            {
                // Handles cached here skip both the process-name lookup and the dictionary test. A
                // window approved once stays playable until LoadSettings makes a new set, and
                // IgnoreThisApp removes only the handle being ignored.
                return false;
            }

            // The key joins the process name and window class with a newline, the same format
            // IgnoreThisApp writes, so both sides must keep this exact shape.
            String windowString = String.Format("{0}\n{1}", 
                Native.GetProcessNameFromWindow(windowInfo.Handle), 
                windowInfo.Class);
            if (_IgnoreList.ContainsKey(windowString))
            {
                return true;
            }
            
            // Top-level window not on the ignore list.
            // Add this to the list of always okay windows.
            _OkayWindows.Put(windowInfo.Handle);
            // We returned false.
            return false;
        }

        /// <summary>
        /// True when any bit of the given trigger is set in the enabled mask. For example, with
        /// only ProgressBar and Firefox enabled, UseTrigger(EMTriggers.VSSplash) is false.
        /// </summary>
        private Boolean UseTrigger(EMTriggers trigger)
        {
            return ((_EnabledTriggers & trigger) > 0);
        }

        /// <summary>
        /// Callback for EnumChildWindows, called once per child window. Returning false stops the
        /// enumeration after the first bar accepted into _ProgressBar; returning true keeps it
        /// searching.
        /// </summary>
        public Boolean EnumProc(IntPtr hWnd, IntPtr lParam)
        {
            String Class = Native.GetWndClassName(hWnd);
            // Known progress-bar window classes. Any class beginning with the
            // WindowsForms10.msctls_progress32 prefix is accepted too, since those names carry a
            // suffix that varies.
            if (Class == "msctls_progress32" ||
                Class == "OWL_Gauge" ||
                Class == "ProgressBarWndClass" ||
                Class == "ProgressBar20WndClass" ||
                Class == "TNewProgressBar" ||
                Class == "TProgressBar" ||
                Class.StartsWith("WindowsForms10.msctls_progress32") ||
                Class == "SA_Progress")
            {
                // Stop if this has an invalid parent
                if (!CheckIgnoreParents(hWnd))
                {
                    // Parent and progress bar windows must be visible
                    if (Native.IsWindowVisible(hWnd) && 
                        Native.IsWindowVisible(Native.GetParent(hWnd)))
                    {
                        // CheckBoundaries is a bit mask: CheckMin rejects a bar at exactly 0,
                        // CheckMax rejects a bar at exactly 1. With 0 no value check is made and
                        // any visible bar counts.
                        if (Settings.Default.CheckBoundaries > 0)
                        {
                            // A fraction from 0 to 1. For example, with CheckMin set, a bar at 0.0
                            // is rejected and 0.4 is accepted.
                            float val = Native.GetProgressBarProgress(hWnd);
                            Boolean result = true;
                            if ((Settings.Default.CheckBoundaries & (int)EMCheckBoundaries.CheckMin) != 0)
                                result = result && (val != 0.0f);
                            if ((Settings.Default.CheckBoundaries & (int)EMCheckBoundaries.CheckMax) != 0)
                                result = result && (val != 1.0f);
                            if (result)
                            {
                                // We found good progress bar handle
                                _ProgressBar = hWnd;
                                return false;
                            }
                            else
                            {
                                // A rejected bar keeps the search going among the other children,
                                // and makes the next Monitoring pass search this window again even
                                // without a focus change.
                                _ForceRefresh = true;
                                //Just loop again until the window closes, this is some spash screen
                            }
                        }
                        else
                        {
                            // We found good progress bar handle
                            _ProgressBar = hWnd;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Silence(true) pauses only if music is playing, then always sets Silenced. Silence(false)
        /// always returns to Monitoring. It does not take _Turnstile.
        /// </summary>
        public void Silence(Boolean silence)
        {
            if (silence)
            {
                if (State == EMState.Playing)
                {
                    _EvPlayer.Pause();
                }
                State = EMState.Silenced;
            }
            else
            {
                State = EMState.Monitoring;
            }
        }

        /// <summary>
        /// Stops the current music and makes its cause never trigger again. Bar and pipe triggers
        /// add an ignore-list key; every other trigger type is turned off in the saved settings.
        /// Returns false, with no change, when nothing is playing.
        /// </summary>
        public Boolean IgnoreThisApp()
        {
            // The ignore list and state are changed between MainLoop passes only.
            _Turnstile.Acquire();
            // If not playing, don't add.
            if (State != EMState.Playing)
            {
                _Turnstile.Release();
                return false;
            }
            SoundEffects.Whirrp();
            _EvPlayer.Pause();
            if (Trigger == EMTriggers.ProgressBar || Trigger == EMTriggers.External)
            {
                String processName, className;
                if (Trigger == EMTriggers.External)
                {
                    // Pipe triggers have no window, so the key is built from the app name and the
                    // fixed pipe class, the same key ExternalTrigger looks up.
                    className = PIPE_CLASS_NAME;
                    processName = _CurrentWindowTitle;
                }
                else
                {
                    processName = Native.GetProcessNameFromWindow(_ParentWindow);
                    className = Native.GetWindowInfo(_ParentWindow).Class;
                }
                String reference = String.Format("{0}\n{1}", processName, className);
                // Another window of an app already ignored may still be "always okay" and play,
                // so the key can already be present.
                _IgnoreList[reference] = true;
                // Never check this app and class again.
                _OkayWindows.Remove(_ParentWindow);

                // Rebuilds the whole saved list from the dictionary keys, so the saved list and
                // the in-memory list stay the same.
                StringCollection Ignores = new StringCollection();
                foreach (String name in _IgnoreList.Keys)
                {
                    Ignores.Add(name);
                }
                Settings.Default.IgnoreList = Ignores;
            }
            else
            {
                // Clears only this trigger's bit. For example, ignoring while Trigger is Firefox
                // turns that trigger off, and UseTrigger(EMTriggers.Firefox) then returns false.
                _EnabledTriggers = _EnabledTriggers & ~Trigger;
                Settings.Default.EnabledTriggers = (Int32) _EnabledTriggers;
            }
            Settings.Default.Save();
            State = EMState.Monitoring;
            _Turnstile.Release();
            return true;
        }

        /// <summary>
        /// Handles a start or stop signal from the named pipe. It does nothing at all when the pipe
        /// is turned off in the settings.
        /// </summary>
        public void ExternalTrigger(string appName, bool playing)
        {
            if (!_PipeEnabled)
            {
                return;
            }
            // Signals come on the pipe's thread and wait for the end of a MainLoop pass.
            _Turnstile.Acquire();
            if (playing)
            {
                // A start signal acts only from Monitoring, so it never replaces music that is
                // already playing or breaks a Silenced state.
                if (State == EMState.Monitoring)
                {
                    if (_IgnoreList.ContainsKey(appName + "\n" + PIPE_CLASS_NAME))
                    {
                        // In ignore list, don't trigger.
                        _Turnstile.Release();
                        return;
                    }
                    _Trigger = EMTriggers.External;
                    _Debug = new StringBuilder();
                    _Debug.Append("Triggered by: External (Named Pipe API)\n");
                    _Debug.AppendFormat("App Name: {0}\n", appName);
                    _CurrentWindowTitle = appName;
                    State = EMState.Playing;

                    MusicTriggered();
                }
            }
            
            if (!playing)
            {
                // A stop signal ends the music only when it names the app that _CurrentWindowTitle
                // holds, so one app cannot stop music that another started.
                if ((State == EMState.Playing) && _CurrentWindowTitle == appName)
                {
                    State = EMState.Monitoring;
                    _EvPlayer.Pause();
                    Settings.Default.Save();
                }
            }
            _Turnstile.Release();
        }

        /// <summary>
        /// Sets the player and the sound effects to the same volume. It does not take _Turnstile.
        /// </summary>
        internal void ChangeVolume(int volume)
        {
            _EvPlayer.SetVolume(volume);
            SoundEffects.SetVolume(volume);
        }
    }
}
