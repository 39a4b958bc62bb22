/*
 * Shows the application's settings in a dialog and writes them back. On Load, ConfigForm_Load
 * copies values from Settings.Default, and the Windows Run key in the registry, into the
 * checkboxes, sliders, playlist and ignore list. btnOK_Click checks the two numeric text boxes
 * first and saves nothing if either check fails. It then packs the checkboxes into flag integers,
 * calls Settings.Default.Save, updates the Run key, and asks ElevatorMusic.Instance to reload. The
 * volume slider is the one control that acts straight away: ChangeVolume is called while it is
 * dragged, before OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Collections.Specialized;
using InstantElevatorMusic.Music;
using System.Diagnostics;
using InstantElevatorMusic.Audio;
namespace InstantElevatorMusic.UI
{
    public partial class ConfigForm : Form
    {
        #region Public methods

        /// <summary>
        /// InitializeComponent only builds the controls with their fixed values. Saved settings are
        /// copied in later, by ConfigForm_Load.
        /// </summary>
        public ConfigForm()
        {
            InitializeComponent();
        }

        #endregion
        #region Form event handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The text box is what gets saved, not the slider. Typing a value above the slider's
            // 5000 maximum is accepted, but text that int.TryParse rejects (non-numeric or too
            // large for an int) or a negative number stops the save before any setting is written.
            int FadeOutMilliseconds = 0;
            if (!int.TryParse(txtFadeoutLength.Text, out FadeOutMilliseconds) || FadeOutMilliseconds < 0)
            {
                MessageBox.Show("Please enter a number for the fade-out time.", "Instant Elevator Music");
                return;
            }
            int UpdateInterval = 0;
            if (!int.TryParse(txtUpdateInterval.Text, out UpdateInterval) || UpdateInterval < 0)
            {
                MessageBox.Show("Please enter a number for the update interval.", "Instant Elevator Music");
                return;
            }
            // An empty playlist gets the default track added before saving, so the saved playlist
            // always has at least one entry.
            if (lstPlaylist.Items.Count == 0)
            {
                lstPlaylist.Items.Add(Util.GetDefaultMusic());
            }
            Settings.Default.Fadeout = FadeOutMilliseconds;
            Settings.Default.UpdateInterval = UpdateInterval;
            // The literal 0 converts to any enum and stands for no triggers. Each ticked box ORs
            // in its own flag; ticking only the progress-bar and splash-screen boxes, for example,
            // stores just those two bits as an int.
            EMTriggers NewTrigger = 0;
            if (chkProgressBar.Checked)
            {
                NewTrigger |= EMTriggers.ProgressBar;
            }
            if (chkFirefox.Checked)
            {
                NewTrigger |= EMTriggers.Firefox;
            }
            if (chkOffice.Checked)
            {
                NewTrigger |= EMTriggers.MsoSplash;
            }
            if (chkTeraCopy.Checked)
            {
                NewTrigger |= EMTriggers.TeraCopy;
            }
            if (chkVisualStudio.Checked)
            {
                NewTrigger |= EMTriggers.VSSplash;
            }
            if (chkEclipse.Checked)
            {
                NewTrigger |= EMTriggers.Eclipse;
            }
            if (chkDownThemAll.Checked)
            {
                NewTrigger |= EMTriggers.DownThemAll;
            }
            if (chkTortoiseSVN.Checked)
            {
                NewTrigger |= EMTriggers.TortoiseSVN;
            }
            if (chkPhotoshop.Checked)
            {
                NewTrigger |= EMTriggers.Photoshop;
            }
            if (chkFDM.Checked)
            {
                NewTrigger |= EMTriggers.FreeDownloadManager;
            }
            Settings.Default.EnabledTriggers = (int)NewTrigger;
            // Built the same way as the trigger flags: None plus CheckMax and/or CheckMin, stored
            // as an int.
            EMCheckBoundaries NewBoundsCheck = EMCheckBoundaries.None;
            if (chkBoundaryMaxCheck.Checked)
            {
                NewBoundsCheck |= EMCheckBoundaries.CheckMax;
            }
            if (chkBoundaryMinCheck.Checked)
            {
                NewBoundsCheck |= EMCheckBoundaries.CheckMin;
            }
            Settings.Default.CheckBoundaries = (int)NewBoundsCheck;
            Settings.Default.AutoUpdate = chkAutomaticUpdates.Checked;
            Settings.Default.SoundEffects = chkSoundEffects.Checked;
            Settings.Default.Volume = tkbVolume.Value;
            Settings.Default.SilentWhenMusicPlaying = chkDontPlayWhenMediaPlaying.Checked;
            Settings.Default.PipeEnabled = chkPipeEnabled.Checked;

            StringCollection ignoreList = new StringCollection();
            // Each row is stored as one string, process name and window class joined by a newline.
            // ConfigForm_Load splits on that newline and keeps only entries that produce exactly
            // two parts.
            foreach (ListViewItem item in lsvIgnoreList.Items) {
                ignoreList.Add(String.Format("{0}\n{1}", item.SubItems[0].Text,
                    item.SubItems[1].Text));
            }
            Settings.Default.IgnoreList = ignoreList;
            StringCollection MusicList = new StringCollection();
            foreach (string song in lstPlaylist.Items)
            {
                MusicList.Add(song);
            }
            Settings.Default.MusicPlaylist = MusicList;
            // Settings are stored before the registry is updated and before the running
            // ElevatorMusic instance is told to reload.
            Settings.Default.Save();
            this.SetRunOnStartup(chkRunWithWindows.Checked);
            ElevatorMusic.Instance.LoadSettings();
            this.Close();
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ConfigForm_Load(object sender, EventArgs e)
        {
            // The file dialog only offers the formats that the player reports it can open.
            openFileDialog.Filter = ElevatorMusic.Instance.ElevatorMusicPlayer.GetSupportedFormats();
            EMTriggers TriggerList = (EMTriggers)Settings.Default.EnabledTriggers;
            
            // A box is ticked when its flag bit is set in the stored integer. Bits with no
            // matching checkbox are ignored here and are lost the next time OK is pressed.
            chkProgressBar.Checked = (TriggerList & EMTriggers.ProgressBar) > 0;
            chkFirefox.Checked = (TriggerList & EMTriggers.Firefox) > 0;
            chkOffice.Checked = (TriggerList & EMTriggers.MsoSplash) > 0;
            chkTeraCopy.Checked = (TriggerList & EMTriggers.TeraCopy) > 0;
            chkEclipse.Checked = (TriggerList & EMTriggers.Eclipse) > 0;
            chkVisualStudio.Checked = (TriggerList & EMTriggers.VSSplash) > 0;
            chkDownThemAll.Checked = (TriggerList & EMTriggers.DownThemAll) > 0;
            chkTortoiseSVN.Checked = (TriggerList & EMTriggers.TortoiseSVN) > 0;
            chkPhotoshop.Checked = (TriggerList & EMTriggers.Photoshop) > 0;
            chkFDM.Checked = (TriggerList & EMTriggers.FreeDownloadManager) > 0;

            EMCheckBoundaries BoundaryCheck = (EMCheckBoundaries)Settings.Default.CheckBoundaries;
            chkBoundaryMinCheck.Checked = (BoundaryCheck & EMCheckBoundaries.CheckMin) > 0;
            chkBoundaryMaxCheck.Checked = (BoundaryCheck & EMCheckBoundaries.CheckMax) > 0;

            chkDontPlayWhenMediaPlaying.Checked = Settings.Default.SilentWhenMusicPlaying;
            chkPipeEnabled.Checked = Settings.Default.PipeEnabled;
            chkSoundEffects.Checked = Settings.Default.SoundEffects;

            // The slider only goes up to Maximum (5000 in the designer). A stored value of 5000 or
            // more leaves the slider at its right-hand end.
            this.txtFadeoutLength.Text = Settings.Default.Fadeout.ToString();
            if (Settings.Default.Fadeout < this.tkbFadeoutLength.Maximum)
            {
                this.tkbFadeoutLength.Value = Settings.Default.Fadeout;
            }
            else
            {
                this.tkbFadeoutLength.Value = this.tkbFadeoutLength.Maximum;
            }

            this.txtUpdateInterval.Text = Settings.Default.UpdateInterval.ToString();
            if (Settings.Default.UpdateInterval < this.tkbUpdateInterval.Maximum)
            {
                this.tkbUpdateInterval.Value = Settings.Default.UpdateInterval;
            }
            else
            {
                this.tkbUpdateInterval.Value = this.tkbUpdateInterval.Maximum;
            }
            // Volume above 100 is shown as 100, the slider's maximum.
            if (Settings.Default.Volume <= 100)
            {
                tkbVolume.Value = Settings.Default.Volume;
            }
            else
            {
                tkbVolume.Value = 100;
            }
            foreach (string file in Settings.Default.MusicPlaylist)
            {
                // This marker string in the saved playlist is replaced by whatever
                // Util.GetDefaultMusic returns, so the list shows that value rather than the
                // marker.
                if (file == "iem://default-music")
                {
                    lstPlaylist.Items.Add(Util.GetDefaultMusic());
                }
                else
                {
                    lstPlaylist.Items.Add(file);
                }
            }
            // The ignore list can be null in the settings, for example before it has ever been
            // saved, so it is read only when present.
            if (Settings.Default.IgnoreList != null) {
                foreach (string item in Settings.Default.IgnoreList) {
                    string[] items = item.Split('\n');
                    if (items.Length == 2) {
                        lsvIgnoreList.Items.Add(new ListViewItem(items));
                    }
                }
            }
            // This box reflects the registry, not Settings, so it also shows a Run entry created
            // outside this form.
            chkRunWithWindows.Checked = this.RunsOnStartup();
            chkAutomaticUpdates.Checked = Settings.Default.AutoUpdate;
            // Called directly so the waiting-time label is filled at once instead of after the
            // timer's first 1000 ms tick.
            tmrStuck_Tick(null, null);
        }
        private void lnkFFNote_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show(this, 
                "For this to work, you must ensure that " +
                "\"Show the Downloads window when downloading a file\" " +
                "is ticked in Firefox's options. (It's checked by default)",
                "Instant Elevator Music",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion
        /// <summary>
        /// Opens the current user's Run key, creating it if it is missing. The app counts as
        /// starting with Windows when a value named after the product exists there, whatever that
        /// value contains.
        /// </summary>
        private bool RunsOnStartup()
        {
            string AppName = System.Windows.Forms.Application.ProductName;
            Microsoft.Win32.RegistryKey RunPath = Microsoft.Win32.Registry.
                CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            bool runs = (RunPath.GetValue(AppName) != null);
            RunPath.Close();
            return runs;
        }
        private void SetRunOnStartup(bool RunOnStartup)
        {
            string AppName = System.Windows.Forms.Application.ProductName;
            Microsoft.Win32.RegistryKey RunPath = Microsoft.Win32.Registry.
			    CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            if (RunOnStartup)
            {
                // The executable path is wrapped in quotes so that a path containing spaces is
                // read as one command.
                RunPath.SetValue(AppName, "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
            }
            else
            {
                // DeleteValue throws ArgumentException when no such value exists. Swallowing it
                // lets the box be unticked when no Run entry is present.
                try
                {
                    RunPath.DeleteValue(AppName);
                }
                catch(ArgumentException)
                {
                    // Ignore Argument Exception!
                }
            }
            RunPath.Close();
        }
        private void tmrStuck_Tick(object sender, EventArgs e)
        {
            // Called every timer tick and once from ConfigForm_Load, so the label keeps up with
            // the running total.
            lblStuckFor.Text = Util.WaitingFor();
        }
        private void btnClearCounter_Click(object sender, EventArgs e)
        {
            // Only the in-memory setting is zeroed here; this handler does not call Save.
            Settings.Default.WaitingTotal = new TimeSpan(0);
            lblStuckFor.Text = Util.WaitingFor();
            MessageBox.Show("Your elevator time has been reset to zero.", "Instant Elevator Music", MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }
        private void tkbUpdateInterval_ValueChanged(object sender, EventArgs e)
        {
            // The slider writes into the text box, and btnOK_Click reads the text box.
            this.txtUpdateInterval.Text = this.tkbUpdateInterval.Value.ToString();
        }
        private void tkbFadeoutLength_ValueChanged(object sender, EventArgs e)
        {
            this.txtFadeoutLength.Text = this.tkbFadeoutLength.Value.ToString();
        }
        private void tkbVolume_ValueChanged(object sender, EventArgs e)
        {
            ElevatorMusic.Instance.ChangeVolume(this.tkbVolume.Value);
        }

        private void btnIgnoreDelete_Click(object sender, EventArgs e) {
            foreach (ListViewItem item in lsvIgnoreList.SelectedItems) {
                lsvIgnoreList.Items.Remove(item);
            }
        }

        private void btnPlaylistAdd_Click(object sender, EventArgs e) {
            // The dialog allows several files at once, so each chosen file is added in turn. A
            // file already in the list is not checked for and can appear twice.
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                foreach (string filename in openFileDialog.FileNames) {
                    string appPath = Util.GetAppPath();
                    // Files under the application folder are stored relative to it. The comparison
                    // ignores case and takes the separator too, so "C:\App2" is not under "C:\App";
                    // the +1 skips it: "C:\App\music\a.mp3" under "C:\App" becomes "music\a.mp3".
                    if (filename.ToLower().StartsWith((appPath + System.IO.Path.DirectorySeparatorChar).ToLower())) {
                        lstPlaylist.Items.Add(filename.Substring(appPath.Length + 1));
                    } else {
                        // Files outside the application folder keep their full path.
                        lstPlaylist.Items.Add(filename);
                    }
                }
            }
        }

        private void btnPlaylistRemove_Click(object sender, EventArgs e) {
            // Each pass removes the first selected item. Removing it also clears its selection, so
            // the count drops by one each time until none remain.
            while (lstPlaylist.SelectedItems.Count > 0) {
                lstPlaylist.Items.Remove(lstPlaylist.SelectedItem);
            }
        }

        private void tkbVolume_Scroll(object sender, EventArgs e) {
            // Volume changes are applied live while dragging. They reach Settings only when OK is
            // pressed.
            ElevatorMusic.Instance.ChangeVolume(this.tkbVolume.Value);
        }

        private void btnIgnoreAdd_Click(object sender, EventArgs e) {
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed
            // explicitly below. The new row's columns follow the ignore-list order: process first,
            // then window class.
            SelectWindow selectWindow = new SelectWindow();
            if (selectWindow.ShowDialog(this) == DialogResult.OK) {
                string[] item = new string[] { 
                    selectWindow.SelectedWindowProcess, selectWindow.SelectedWindowClass 
                };
                lsvIgnoreList.Items.Add(new ListViewItem(item));
            }
            selectWindow.Dispose();
        }

        private void tkbVolume_MouseUp(object sender, MouseEventArgs e) {
            // A ding plays each time the mouse is released over the volume slider.
            SoundEffects.Ding();
        }

        private void lnkFoobarNote_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Asks a yes/no question and, on Yes, passes a web address to Process.Start, which
            // hands it to the system's default handler.
            if (MessageBox.Show(this, "If you are using Foobar2000, you will "
                +"need to install the foo_winamp_spam component. Would you "
                +"like to download this now?", "Instant Elevator Music", MessageBoxButtons.YesNo,
                MessageBoxIcon.Information) == DialogResult.Yes) {
                Process.Start("http://www.hydrogenaudio.org/forums/index.php?showtopic=42941");
            }
        }
    }
}
