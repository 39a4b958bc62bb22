/*
 * Runs the program from the system tray. Main handles command-line switches, allows only one
 * instance through a named system mutex, migrates settings after an upgrade, starts the music
 * monitor and the pipe, and runs the message loop until exit. A NotificationIcon owns the tray
 * icon and its context menu, and keeps both in line with the ElevatorMusic singleton's state
 * through its StateChanged event. Menu handlers pass work to that singleton, to Util, or open
 * forms. Balloon tips share one static click handler that opens the help page.
 */
#region Using directives

using System;
using System.Threading;
using System.Windows.Forms;
using InstantElevatorMusic.External.Pipe;
using InstantElevatorMusic.Properties;
using InstantElevatorMusic.UI;

#endregion

namespace InstantElevatorMusic
{
    public sealed class NotificationIcon
    {
        #region Private members

        private NotifyIcon notifyIcon;
        private ContextMenu notificationMenu;
        private ConfigForm configForm;
        private AboutDialog aboutDialog;
        /// <summary>
        /// These menu items are kept in fields so that EVMStateChanged and Main can change them
        /// after the menu is built.
        /// </summary>
        private MenuItem PlayEvNowItem;
        private MenuItem SilenceEvItem;
        private MenuItem DownloadUpdateItem;
        private MenuItem IgnoreItem;

        #endregion

        #region Initialize icon and menu

        public NotificationIcon()
        {
            notifyIcon = new NotifyIcon();
            notificationMenu = new ContextMenu(InitializeMenu());
            notificationMenu.MenuItems[0].DefaultItem = true; // make play DefaultItem to enable doubleclick
            // Double-clicking the icon and the play menu item reach the same TrayDoubleClick call.
            notifyIcon.DoubleClick += IconDoubleClick;
            notifyIcon.Icon = Properties.Resources.trayicon;
            notifyIcon.ContextMenu = notificationMenu;
            notifyIcon.Text = "Instant Elevator Music";

            // Subscribed before Main calls Start, so state changes raised during startup already
            // update the icon. It is never unsubscribed.
            ElevatorMusic.Instance.StateChanged += EVMStateChanged;
        }

        private MenuItem[] InitializeMenu()
        {
            PlayEvNowItem = new MenuItem(Properties.Resources.PLAY_ELEVATOR_MUSIC_NOW_MENU, menuPlayNowClick);
            SilenceEvItem = new MenuItem(Properties.Resources.SILENCE_MENU, menuSilenceClick);
            IgnoreItem = new MenuItem(Properties.Resources.IGNORE_THIS_PROGRAM_MENU, menuIgnoreClick);
            // The Ignore item is shown only during automatic playback, as set in EVMStateChanged.
            IgnoreItem.Visible = false;
            // Starts hidden, disabled and with no text. Main hands it to the update thread.
            DownloadUpdateItem = new MenuItem("", menuDownloadUpdateClick);
            DownloadUpdateItem.Visible = false;
            DownloadUpdateItem.Enabled = false;

            // Order matters: the constructor marks index 0 as the default item, so PlayEvNowItem
            // must stay first.
            MenuItem[] menu = new MenuItem[]
            {
                PlayEvNowItem,
                IgnoreItem,
                SilenceEvItem,
                new MenuItem("-"),
                new MenuItem(Properties.Resources.HELP_MENU, menuHelpClick),
                new MenuItem(Properties.Resources.SETTINGS_MENU, menuSettingsClick),
                new MenuItem(Properties.Resources.ABOUT_MENU, menuAboutClick),
                new MenuItem("-"),
                DownloadUpdateItem,
                new MenuItem(Properties.Resources.EXIT_MENU, menuExitClick)
            };

            return menu;
        }

        #endregion

        #region State logic

        private void EVMStateChanged(object sender, EventArgs args)
        {
            if (ElevatorMusic.Instance.State == EMState.Silenced)
            {
                notifyIcon.Icon = Properties.Resources.trayicon_disabled;
            }
            else
            {
                notifyIcon.Icon = Properties.Resources.trayicon;
            }

            // Visibility is reset first, and then each state turns on what it needs. A state
            // without a case leaves the play item hidden and disabled.
            IgnoreItem.Visible = false;
            PlayEvNowItem.Visible = false;
            PlayEvNowItem.Enabled = false;
            // The Silence item shows a check mark exactly while the state is Silenced.
            SilenceEvItem.Checked = ElevatorMusic.Instance.State == EMState.Silenced;
            switch (ElevatorMusic.Instance.State)
            {
                case EMState.Monitoring:
                    PlayEvNowItem.Visible = true;
                    PlayEvNowItem.Enabled = true;
                    PlayEvNowItem.Text = Properties.Resources.PLAY_ELEVATOR_MUSIC_NOW_MENU;
                    break;
                case EMState.Playing:
                    PlayEvNowItem.Visible = true;
                    // Playback the user started (no trigger) can be stopped from the menu. Automatic
                    // playback cannot be stopped here, but the program causing it can be ignored
                    // instead.
                    if (ElevatorMusic.Instance.Trigger == EMTriggers.None)
                    {
                        PlayEvNowItem.Enabled = true;
                        PlayEvNowItem.Text = Properties.Resources.STOP_ELEVATOR_MUSIC_MENU;
                    }
                    else
                    {
                        PlayEvNowItem.Enabled = false;
                        PlayEvNowItem.Text = Properties.Resources.PLAYING_ELEVATOR_MUSIC_MENU;
                        // The resource text is a format string that receives the title of the
                        // window that triggered playback.
                        IgnoreItem.Text = String.Format(Properties.Resources.IGNORE_APP_MENU, ElevatorMusic.Instance.CurrentWindowTitle);
                        IgnoreItem.Visible = true;
                    }
                    break;
                case EMState.Silenced:
                    PlayEvNowItem.Visible = true;
                    PlayEvNowItem.Enabled = true;
                    PlayEvNowItem.Text = Properties.Resources.PLAY_ELEVATOR_MUSIC_NOW_MENU;
                    break;
            }
        }

        #endregion

        #region Main - Program entry point

        /// <summary>Program entry point.</summary>
        /// <param name="args">Command Line Arguments</param>
        [STAThread]
        public static void Main(string[] args)
        {
            // A false result means the command was forwarded or the usage text was shown, so no
            // tray instance starts.
            if (!ProcessCmdArgs(args))
                return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool isFirstInstance;
            bool upgraded = false;

            // The name globally identifies the mutex container, and can be used by
            // multiple processes to share the mutex.
            using (Mutex mutex = new Mutex(true, "InstantElevatorMusic", out isFirstInstance))
            {   // only allow 1 instance of the app
                // The mutex is created already owned and held until the using block ends, that is,
                // for the whole run. A later process gets isFirstInstance false.
                if (isFirstInstance)
                {
                    NotificationIcon notificationIcon = new NotificationIcon();
                    notificationIcon.notifyIcon.Visible = true;

                    // FirstRun is true both on a real first run and when a new version starts with
                    // fresh defaults. Upgrade copies the previous version's values, so if FirstRun
                    // turns false, an earlier install existed and its settings are migrated.
                    if (Settings.Default.FirstRun)
                    {
                        Settings.Default.Upgrade();
                        Settings.Default.Save();

                        if (!Settings.Default.FirstRun)
                        {
                            Util.MigrateSettingsV2();
                            upgraded = true;
                        }
                    }

                    ElevatorMusic.Instance.Start();
                    IEMPipe.Instance.Start();

                    // After an upgrade FirstRun is already false, so only a new user sees the help
                    // balloon. The flag is saved as false so the balloon appears only once.
                    if (Settings.Default.FirstRun)
                    {
                        ShowHelpBalloon(notificationIcon);
                        Settings.Default.FirstRun = false;
                        Settings.Default.Save();
                    }

                    if (upgraded)
                    {
                        ShowUpgradedVersion(notificationIcon);
                    }

                    if (Settings.Default.AutoUpdate)
                    {
                        // The update check runs off the UI thread and receives the update menu
                        // item as its parameter.
                        System.Threading.Thread t = new System.Threading.Thread(Util.UpdateAsync);
                        t.Start(notificationIcon.DownloadUpdateItem);
                    }

                    // Runs without a form until Application.Exit is called from
                    // KillElevatorMusicForever. Then the icon is disposed so it leaves the tray.
                    Application.Run();
                    notificationIcon.notifyIcon.Dispose();
                }
                else
                {
                    // A second instance only shows this message and ends, releasing its handle to
                    // the mutex.
                    MessageBox.Show(Properties.Resources.ALREADY_RUNNING,
                                    "Instant Elevator Music",
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private static void ShowUpgradedVersion(NotificationIcon notificationIcon)
        {
            // Clicking the balloon opens the help page through the shared handler.
            notificationIcon.notifyIcon.BalloonTipClicked += notifyIcon_BalloonTipClicked;
            notificationIcon.notifyIcon.ShowBalloonTip(30, Properties.Resources.UPGRADED_BALLOON_TITLE, Properties.Resources.UPGRADED_BALLOON_TEXT, ToolTipIcon.Info);
        }

        private static bool ProcessCmdArgs(string[] args)
        {
            // An executable with the portable name switches settings to portable storage even when
            // no arguments are given.
            if (Application.ExecutablePath.ToLower().EndsWith("instantelevatormusicportable.exe"))
            {
                MakePortable(Settings.Default);
            }

            if (args.Length == 0)
            {
                return true;
            }

            // Only the first argument selects a command. A trailing name is read only by -play and
            // -stop.
            string cmd = args[0];

            if (cmd.Equals("-p", StringComparison.CurrentCultureIgnoreCase)
                || cmd.Equals("--portable", StringComparison.CurrentCultureIgnoreCase))
            {
                MakePortable(Settings.Default);
            }

            // If -play has no name, every test fails and the method returns true, so the program
            // starts normally.
            if (cmd.Equals("-play", StringComparison.CurrentCultureIgnoreCase) && args.Length >= 2)
            {
                string appName = args[1];
                // The name is forwarded as typed, without parsing.
                IEMPipe.SendCommand(String.Format("play {0}", appName));
                return false;
            }

            if (cmd.Equals("-stop", StringComparison.CurrentCultureIgnoreCase) && args.Length >= 2)
            {
                string appName = args[1];
                // Works like -play but sends "stop", so the running instance gets the request and
                // this process exits.
                IEMPipe.SendCommand(String.Format("stop {0}", appName));
                return false;
            }

            if (cmd.Equals("-?", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(Properties.Resources.CMDLINE_USAGE);
                return false;
            }

            return true;
        }

        private static void MakePortable(System.Configuration.ApplicationSettingsBase settings)
        {
            // A portable-named copy started with -p comes here twice; the provider is added once.
            if (PortableSettingsProvider.IsPortable)
                return;
            System.Configuration.SettingsProvider provider = new PortableSettingsProvider();
            // The new provider is registered and assigned to every property, and Reload then
            // re-reads every value through it.
            settings.Providers.Add(provider);

            foreach (System.Configuration.SettingsProperty prop
                     in settings.Properties)
                prop.Provider = provider;

            settings.Reload();
            // Set only after the switch is complete, so the early return skips only a finished
            // setup.
            PortableSettingsProvider.IsPortable = true;
        }

        private static void ShowHelpBalloon(NotificationIcon notificationIcon)
        {
            // Dropped first, so showing help again doesn't open the page once more per click.
            notificationIcon.notifyIcon.BalloonTipClicked -= notifyIcon_BalloonTipClicked;
            notificationIcon.notifyIcon.BalloonTipClicked += notifyIcon_BalloonTipClicked;
            notificationIcon.notifyIcon.ShowBalloonTip(30, Properties.Resources.NOWRUNNING_BALLOON_TITLE, Properties.Resources.NOWRUNNING_BALLOON_TEXT, ToolTipIcon.Info);
        }

        /// <summary>
        /// Shared by every balloon, so while it is attached, any balloon click opens the help page.
        /// </summary>
        private static void notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.music-app.example/help");
        }

        #endregion

        #region Event Handlers

        private void menuAboutClick(Object sender, EventArgs e)
        {
            // Each click creates a new dialog, and the field refers only to the most recent one.
            aboutDialog = new AboutDialog();
            aboutDialog.Show();
        }

        private void menuIgnoreClick(Object sender, EventArgs e)
        {
            // The balloon shows only when IgnoreThisApp reports success. The click handler is
            // removed so that this balloon doesn't open the help page.
            if (ElevatorMusic.Instance.IgnoreThisApp())
            {
                notifyIcon.BalloonTipClicked -= notifyIcon_BalloonTipClicked;
                notifyIcon.ShowBalloonTip(20, String.Format(Properties.Resources.NOWIGNORING_BALLOON_TITLE, ElevatorMusic.Instance.CurrentWindowTitle), String.Format(Properties.Resources.NOWIGNORING_BALLOON_TEXT, ElevatorMusic.Instance.CurrentWindowTitle), ToolTipIcon.Info);
            }
        }

        private void menuHelpClick(Object sender, EventArgs e)
        {
            ShowHelpBalloon(this);
        }

        private void menuDownloadUpdateClick(Object sender, EventArgs e)
        {
            Util.UpdateDownloadUI();
        }

        private void menuSilenceClick(Object sender, EventArgs e)
        {
            // Toggles silence: a Silenced state is lifted, and any other state becomes Silenced.
            if (ElevatorMusic.Instance.State == EMState.Silenced)
            {
                ElevatorMusic.Instance.Silence(false);
            }
            else
            {
                ElevatorMusic.Instance.Silence(true);
            }
        }

        private void menuSettingsClick(Object sender, EventArgs e)
        {
            configForm = new ConfigForm();
            configForm.Show();
        }

        private void menuPlayNowClick(object sender, EventArgs e)
        {
            IconDoubleClick(sender, e);
        }

        private void menuExitClick(Object sender, EventArgs e)
        {
            KillElevatorMusicForever();
        }

        private static void KillElevatorMusicForever()
        {
            // Music and pipe are stopped before the message loop ends, so Main's cleanup runs
            // after both have stopped.
            ElevatorMusic.Instance.Stop();
            IEMPipe.Instance.Stop();
            Application.Exit();
        }

        private void IconDoubleClick(Object sender, EventArgs e)
        {
            ElevatorMusic.Instance.TrayDoubleClick();
        }
        #endregion
    }
}
