/*
 * Collects static helpers for the tray application: text for the total time spent waiting, the
 * executable's folder, update checks that either show dialogs or reveal a menu item, and a
 * one-time move of settings to config version 2.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace InstantElevatorMusic
{
    public static class Util
    {
        public static bool NonEnglish()
        {
            return true;
        }

        public static string WaitingFor()
        {
            StringBuilder sb = new StringBuilder();

            // Each unit uses the TimeSpan component, not the total, and a zero unit is skipped.
            // For example, 1 day, 0 hours, 5 minutes and 1 second gives "1 day, 5 minutes and 1
            // second".
            if (Settings.Default.WaitingTotal.Days > 0)
                sb.AppendFormat("{0} day{1}, ", Settings.Default.WaitingTotal.Days, Settings.Default.WaitingTotal.Days != 1 ? "s" : "");

            if (Settings.Default.WaitingTotal.Hours > 0)
                sb.AppendFormat("{0} hour{1}, ", Settings.Default.WaitingTotal.Hours, Settings.Default.WaitingTotal.Hours != 1 ? "s" : "");

            if (Settings.Default.WaitingTotal.Minutes > 0)
                sb.AppendFormat("{0} minute{1} and ", Settings.Default.WaitingTotal.Minutes, Settings.Default.WaitingTotal.Minutes != 1 ? "s" : "");

            // Seconds are always written, even when zero, so the sentence never ends empty.
            sb.AppendFormat("{0} second{1}", Settings.Default.WaitingTotal.Seconds, Settings.Default.WaitingTotal.Seconds != 1 ? "s" : "");

            return String.Format("You've been stuck in an elevator for {0}.", sb);
        }

        public static string GetDefaultMusic()
        {
            return "music.mp3";
        }

        public static string GetAppPath()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        public static void UpdateDownloadUI()
        {
            try
            {
                if (Updater.Instance.CheckForUpdates())
                {
                    // The escaped "\n" sequences in the change notes become real line breaks. Only
                    // Yes opens the download link; No and Cancel do nothing.
                    if (MessageBox.Show("There is a newer version of Instant Elevator Music available.\n" +
                        "Version: " + Updater.Instance.LatestVersion +
                        " (released " + Updater.Instance.LatestReleaseDate.ToString("dd/MM/yyyy") + ")" +
                        "\n\nChanges:\n" + Updater.Instance.Changes.Replace("\\n","\n") +
                        "\n\nWould you like to download the new version now?",
                        "Instant Elevator Music", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        Process.Start(Updater.Instance.URL);
                    }
                }
                else
                {
                    MessageBox.Show("You have the latest version of Instant Elevator Music",
                        "Instant Elevator Music", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                // Any failure of the check is reported as a warning that includes the exception
                // text, instead of being thrown.
                MessageBox.Show("An error occured while checking for updates. " + exc.Message + ". To check for updates, visit http://www.liftsounds.example",
                    "Instant Elevator Music updater", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The single object parameter lets this run as a background callback; param must be the
        /// menu item to reveal.
        /// </summary>
        public static void UpdateAsync(object param)
        {
            try
            {
                // A wrong parameter type throws here and is silently swallowed by the empty catch,
                // along with any update-check error.
                MenuItem item = (MenuItem)param;
                if (Updater.Instance.CheckForUpdates())
                {
                    lock (item)
                    {
                        item.Text = "A newer version is available...";
                        item.Visible = true;
                        item.Enabled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void MigrateSettingsV2()
        {
            var col = new System.Collections.Specialized.StringCollection();
            // The old single music file becomes a one-entry playlist, and an empty setting falls
            // back to the default-music entry.
            if (Settings.Default.MusicFile != "")
                col.Add(Settings.Default.MusicFile);
            else
                col.Add("iem://default-music");

            Settings.Default.MusicPlaylist = col;
            Settings.Default.FirstRun = false;
            Settings.Default.ConfigVersion = 2;
            // The settings are saved only after FirstRun and ConfigVersion are set, so the
            // migration is persisted together with its version marker.
            Settings.Default.Save();
        }
    }
}
