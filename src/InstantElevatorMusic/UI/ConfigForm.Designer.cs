namespace InstantElevatorMusic.UI
{
    partial class ConfigForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblPlayWhile = new System.Windows.Forms.Label();
            this.chkProgressBar = new System.Windows.Forms.CheckBox();
            this.chkFirefox = new System.Windows.Forms.CheckBox();
            this.chkTeraCopy = new System.Windows.Forms.CheckBox();
            this.lnkFFNote = new System.Windows.Forms.LinkLabel();
            this.chkOffice = new System.Windows.Forms.CheckBox();
            this.chkVisualStudio = new System.Windows.Forms.CheckBox();
            this.chkEclipse = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.gbxWaiting = new System.Windows.Forms.GroupBox();
            this.chkFDM = new System.Windows.Forms.CheckBox();
            this.chkTortoiseSVN = new System.Windows.Forms.CheckBox();
            this.chkDownThemAll = new System.Windows.Forms.CheckBox();
            this.lblWindowsEtc = new System.Windows.Forms.Label();
            this.gbxSplashScreens = new System.Windows.Forms.GroupBox();
            this.chkPhotoshop = new System.Windows.Forms.CheckBox();
            this.chkRunWithWindows = new System.Windows.Forms.CheckBox();
            this.tabs = new System.Windows.Forms.TabControl();
            this.SettingsPage = new System.Windows.Forms.TabPage();
            this.chkAutomaticUpdates = new System.Windows.Forms.CheckBox();
            this.lblStuckFor = new System.Windows.Forms.Label();
            this.btnClearCounter = new System.Windows.Forms.Button();
            this.PlaylistPage = new System.Windows.Forms.TabPage();
            this.lnkFoobarNote = new System.Windows.Forms.LinkLabel();
            this.lblDontPlayWhenMusic = new System.Windows.Forms.Label();
            this.chkDontPlayWhenMediaPlaying = new System.Windows.Forms.CheckBox();
            this.btnPlaylistRemove = new System.Windows.Forms.Button();
            this.btnPlaylistAdd = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lstPlaylist = new System.Windows.Forms.ListBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblVolume = new System.Windows.Forms.Label();
            this.tkbVolume = new System.Windows.Forms.TrackBar();
            this.IgnoreListPage = new System.Windows.Forms.TabPage();
            this.btnIgnoreAdd = new System.Windows.Forms.Button();
            this.btnIgnoreRemove = new System.Windows.Forms.Button();
            this.lsvIgnoreList = new System.Windows.Forms.ListView();
            this.clhName = new System.Windows.Forms.ColumnHeader();
            this.clhWindowClass = new System.Windows.Forms.ColumnHeader();
            this.lblIgnoreList = new System.Windows.Forms.Label();
            this.AdvancedPage = new System.Windows.Forms.TabPage();
            this.gbxProgressBars = new System.Windows.Forms.GroupBox();
            this.chkBoundaryMaxCheck = new System.Windows.Forms.CheckBox();
            this.chkBoundaryMinCheck = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.gbxOtherSettings = new System.Windows.Forms.GroupBox();
            this.chkPipeEnabled = new System.Windows.Forms.CheckBox();
            this.chkSoundEffects = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tkbUpdateInterval = new System.Windows.Forms.TrackBar();
            this.txtUpdateInterval = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tkbFadeoutLength = new System.Windows.Forms.TrackBar();
            this.txtFadeoutLength = new System.Windows.Forms.TextBox();
            this.lblFadeoutLength = new System.Windows.Forms.Label();
            this.tmrStuck = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbxWaiting.SuspendLayout();
            this.gbxSplashScreens.SuspendLayout();
            this.tabs.SuspendLayout();
            this.SettingsPage.SuspendLayout();
            this.PlaylistPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tkbVolume)).BeginInit();
            this.IgnoreListPage.SuspendLayout();
            this.AdvancedPage.SuspendLayout();
            this.gbxProgressBars.SuspendLayout();
            this.gbxOtherSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tkbUpdateInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tkbFadeoutLength)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.btnCancel);
            this.flowLayoutPanel1.Controls.Add(this.btnOK);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "music.mp3";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            this.openFileDialog.Multiselect = true;
            // 
            // lblPlayWhile
            // 
            resources.ApplyResources(this.lblPlayWhile, "lblPlayWhile");
            this.lblPlayWhile.Name = "lblPlayWhile";
            // 
            // chkProgressBar
            // 
            resources.ApplyResources(this.chkProgressBar, "chkProgressBar");
            this.chkProgressBar.Name = "chkProgressBar";
            this.chkProgressBar.UseVisualStyleBackColor = true;
            // 
            // chkFirefox
            // 
            resources.ApplyResources(this.chkFirefox, "chkFirefox");
            this.chkFirefox.Name = "chkFirefox";
            this.chkFirefox.UseVisualStyleBackColor = true;
            // 
            // chkTeraCopy
            // 
            resources.ApplyResources(this.chkTeraCopy, "chkTeraCopy");
            this.chkTeraCopy.Name = "chkTeraCopy";
            this.chkTeraCopy.UseVisualStyleBackColor = true;
            // 
            // lnkFFNote
            // 
            resources.ApplyResources(this.lnkFFNote, "lnkFFNote");
            this.lnkFFNote.Name = "lnkFFNote";
            this.lnkFFNote.TabStop = true;
            this.lnkFFNote.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkFFNote_LinkClicked);
            // 
            // chkOffice
            // 
            resources.ApplyResources(this.chkOffice, "chkOffice");
            this.chkOffice.Name = "chkOffice";
            this.chkOffice.UseVisualStyleBackColor = true;
            // 
            // chkVisualStudio
            // 
            resources.ApplyResources(this.chkVisualStudio, "chkVisualStudio");
            this.chkVisualStudio.Name = "chkVisualStudio";
            this.chkVisualStudio.UseVisualStyleBackColor = true;
            // 
            // chkEclipse
            // 
            resources.ApplyResources(this.chkEclipse, "chkEclipse");
            this.chkEclipse.Name = "chkEclipse";
            this.chkEclipse.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.gbxWaiting);
            this.panel1.Controls.Add(this.gbxSplashScreens);
            this.panel1.Controls.Add(this.lblPlayWhile);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // gbxWaiting
            // 
            this.gbxWaiting.Controls.Add(this.chkFDM);
            this.gbxWaiting.Controls.Add(this.chkTortoiseSVN);
            this.gbxWaiting.Controls.Add(this.chkDownThemAll);
            this.gbxWaiting.Controls.Add(this.chkProgressBar);
            this.gbxWaiting.Controls.Add(this.lblWindowsEtc);
            this.gbxWaiting.Controls.Add(this.lnkFFNote);
            this.gbxWaiting.Controls.Add(this.chkTeraCopy);
            this.gbxWaiting.Controls.Add(this.chkFirefox);
            resources.ApplyResources(this.gbxWaiting, "gbxWaiting");
            this.gbxWaiting.Name = "gbxWaiting";
            this.gbxWaiting.TabStop = false;
            // 
            // chkFDM
            // 
            resources.ApplyResources(this.chkFDM, "chkFDM");
            this.chkFDM.Name = "chkFDM";
            this.chkFDM.UseVisualStyleBackColor = true;
            // 
            // chkTortoiseSVN
            // 
            resources.ApplyResources(this.chkTortoiseSVN, "chkTortoiseSVN");
            this.chkTortoiseSVN.Name = "chkTortoiseSVN";
            this.chkTortoiseSVN.UseVisualStyleBackColor = true;
            // 
            // chkDownThemAll
            // 
            resources.ApplyResources(this.chkDownThemAll, "chkDownThemAll");
            this.chkDownThemAll.Name = "chkDownThemAll";
            this.chkDownThemAll.UseVisualStyleBackColor = true;
            // 
            // lblWindowsEtc
            // 
            resources.ApplyResources(this.lblWindowsEtc, "lblWindowsEtc");
            this.lblWindowsEtc.Name = "lblWindowsEtc";
            // 
            // gbxSplashScreens
            // 
            this.gbxSplashScreens.Controls.Add(this.chkPhotoshop);
            this.gbxSplashScreens.Controls.Add(this.chkOffice);
            this.gbxSplashScreens.Controls.Add(this.chkVisualStudio);
            this.gbxSplashScreens.Controls.Add(this.chkEclipse);
            resources.ApplyResources(this.gbxSplashScreens, "gbxSplashScreens");
            this.gbxSplashScreens.Name = "gbxSplashScreens";
            this.gbxSplashScreens.TabStop = false;
            // 
            // chkPhotoshop
            // 
            resources.ApplyResources(this.chkPhotoshop, "chkPhotoshop");
            this.chkPhotoshop.Name = "chkPhotoshop";
            this.chkPhotoshop.UseVisualStyleBackColor = true;
            // 
            // chkRunWithWindows
            // 
            resources.ApplyResources(this.chkRunWithWindows, "chkRunWithWindows");
            this.chkRunWithWindows.Name = "chkRunWithWindows";
            this.chkRunWithWindows.UseVisualStyleBackColor = true;
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.SettingsPage);
            this.tabs.Controls.Add(this.PlaylistPage);
            this.tabs.Controls.Add(this.IgnoreListPage);
            this.tabs.Controls.Add(this.AdvancedPage);
            resources.ApplyResources(this.tabs, "tabs");
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            // 
            // SettingsPage
            // 
            this.SettingsPage.BackColor = System.Drawing.SystemColors.Control;
            this.SettingsPage.Controls.Add(this.chkAutomaticUpdates);
            this.SettingsPage.Controls.Add(this.chkRunWithWindows);
            this.SettingsPage.Controls.Add(this.lblStuckFor);
            this.SettingsPage.Controls.Add(this.btnClearCounter);
            this.SettingsPage.Controls.Add(this.panel1);
            resources.ApplyResources(this.SettingsPage, "SettingsPage");
            this.SettingsPage.Name = "SettingsPage";
            // 
            // chkAutomaticUpdates
            // 
            resources.ApplyResources(this.chkAutomaticUpdates, "chkAutomaticUpdates");
            this.chkAutomaticUpdates.Name = "chkAutomaticUpdates";
            this.chkAutomaticUpdates.UseVisualStyleBackColor = true;
            // 
            // lblStuckFor
            // 
            resources.ApplyResources(this.lblStuckFor, "lblStuckFor");
            this.lblStuckFor.Name = "lblStuckFor";
            // 
            // btnClearCounter
            // 
            resources.ApplyResources(this.btnClearCounter, "btnClearCounter");
            this.btnClearCounter.Name = "btnClearCounter";
            this.btnClearCounter.UseVisualStyleBackColor = true;
            this.btnClearCounter.Click += new System.EventHandler(this.btnClearCounter_Click);
            // 
            // PlaylistPage
            // 
            this.PlaylistPage.BackColor = System.Drawing.SystemColors.Control;
            this.PlaylistPage.Controls.Add(this.lnkFoobarNote);
            this.PlaylistPage.Controls.Add(this.lblDontPlayWhenMusic);
            this.PlaylistPage.Controls.Add(this.chkDontPlayWhenMediaPlaying);
            this.PlaylistPage.Controls.Add(this.btnPlaylistRemove);
            this.PlaylistPage.Controls.Add(this.btnPlaylistAdd);
            this.PlaylistPage.Controls.Add(this.label1);
            this.PlaylistPage.Controls.Add(this.lstPlaylist);
            this.PlaylistPage.Controls.Add(this.pictureBox2);
            this.PlaylistPage.Controls.Add(this.pictureBox1);
            this.PlaylistPage.Controls.Add(this.lblVolume);
            this.PlaylistPage.Controls.Add(this.tkbVolume);
            resources.ApplyResources(this.PlaylistPage, "PlaylistPage");
            this.PlaylistPage.Name = "PlaylistPage";
            // 
            // lnkFoobarNote
            // 
            resources.ApplyResources(this.lnkFoobarNote, "lnkFoobarNote");
            this.lnkFoobarNote.Name = "lnkFoobarNote";
            this.lnkFoobarNote.TabStop = true;
            this.lnkFoobarNote.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkFoobarNote_LinkClicked);
            // 
            // lblDontPlayWhenMusic
            // 
            resources.ApplyResources(this.lblDontPlayWhenMusic, "lblDontPlayWhenMusic");
            this.lblDontPlayWhenMusic.Name = "lblDontPlayWhenMusic";
            // 
            // chkDontPlayWhenMediaPlaying
            // 
            resources.ApplyResources(this.chkDontPlayWhenMediaPlaying, "chkDontPlayWhenMediaPlaying");
            this.chkDontPlayWhenMediaPlaying.Name = "chkDontPlayWhenMediaPlaying";
            this.chkDontPlayWhenMediaPlaying.UseVisualStyleBackColor = true;
            // 
            // btnPlaylistRemove
            // 
            resources.ApplyResources(this.btnPlaylistRemove, "btnPlaylistRemove");
            this.btnPlaylistRemove.Name = "btnPlaylistRemove";
            this.btnPlaylistRemove.UseVisualStyleBackColor = true;
            this.btnPlaylistRemove.Click += new System.EventHandler(this.btnPlaylistRemove_Click);
            // 
            // btnPlaylistAdd
            // 
            resources.ApplyResources(this.btnPlaylistAdd, "btnPlaylistAdd");
            this.btnPlaylistAdd.Name = "btnPlaylistAdd";
            this.btnPlaylistAdd.UseVisualStyleBackColor = true;
            this.btnPlaylistAdd.Click += new System.EventHandler(this.btnPlaylistAdd_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lstPlaylist
            // 
            this.lstPlaylist.FormattingEnabled = true;
            resources.ApplyResources(this.lstPlaylist, "lstPlaylist");
            this.lstPlaylist.Name = "lstPlaylist";
            this.lstPlaylist.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = global::InstantElevatorMusic.Properties.Resources.icon;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::InstantElevatorMusic.Properties.Resources.icon;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // lblVolume
            // 
            resources.ApplyResources(this.lblVolume, "lblVolume");
            this.lblVolume.Name = "lblVolume";
            // 
            // tkbVolume
            // 
            this.tkbVolume.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tkbVolume, "tkbVolume");
            this.tkbVolume.LargeChange = 20;
            this.tkbVolume.Maximum = 100;
            this.tkbVolume.Name = "tkbVolume";
            this.tkbVolume.SmallChange = 5;
            this.tkbVolume.TickFrequency = 10;
            this.tkbVolume.Value = 100;
            this.tkbVolume.Scroll += new System.EventHandler(this.tkbVolume_Scroll);
            this.tkbVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tkbVolume_MouseUp);
            // 
            // IgnoreListPage
            // 
            this.IgnoreListPage.BackColor = System.Drawing.SystemColors.Control;
            this.IgnoreListPage.Controls.Add(this.btnIgnoreAdd);
            this.IgnoreListPage.Controls.Add(this.btnIgnoreRemove);
            this.IgnoreListPage.Controls.Add(this.lsvIgnoreList);
            this.IgnoreListPage.Controls.Add(this.lblIgnoreList);
            resources.ApplyResources(this.IgnoreListPage, "IgnoreListPage");
            this.IgnoreListPage.Name = "IgnoreListPage";
            // 
            // btnIgnoreAdd
            // 
            resources.ApplyResources(this.btnIgnoreAdd, "btnIgnoreAdd");
            this.btnIgnoreAdd.Name = "btnIgnoreAdd";
            this.btnIgnoreAdd.UseVisualStyleBackColor = true;
            this.btnIgnoreAdd.Click += new System.EventHandler(this.btnIgnoreAdd_Click);
            // 
            // btnIgnoreRemove
            // 
            resources.ApplyResources(this.btnIgnoreRemove, "btnIgnoreRemove");
            this.btnIgnoreRemove.Name = "btnIgnoreRemove";
            this.btnIgnoreRemove.UseVisualStyleBackColor = true;
            this.btnIgnoreRemove.Click += new System.EventHandler(this.btnIgnoreDelete_Click);
            // 
            // lsvIgnoreList
            // 
            this.lsvIgnoreList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clhName,
            this.clhWindowClass});
            this.lsvIgnoreList.FullRowSelect = true;
            this.lsvIgnoreList.GridLines = true;
            resources.ApplyResources(this.lsvIgnoreList, "lsvIgnoreList");
            this.lsvIgnoreList.Name = "lsvIgnoreList";
            this.lsvIgnoreList.UseCompatibleStateImageBehavior = false;
            this.lsvIgnoreList.View = System.Windows.Forms.View.Details;
            // 
            // clhName
            // 
            resources.ApplyResources(this.clhName, "clhName");
            // 
            // clhWindowClass
            // 
            resources.ApplyResources(this.clhWindowClass, "clhWindowClass");
            // 
            // lblIgnoreList
            // 
            resources.ApplyResources(this.lblIgnoreList, "lblIgnoreList");
            this.lblIgnoreList.Name = "lblIgnoreList";
            // 
            // AdvancedPage
            // 
            this.AdvancedPage.BackColor = System.Drawing.SystemColors.Control;
            this.AdvancedPage.Controls.Add(this.gbxProgressBars);
            this.AdvancedPage.Controls.Add(this.gbxOtherSettings);
            this.AdvancedPage.Controls.Add(this.label2);
            this.AdvancedPage.Controls.Add(this.tkbUpdateInterval);
            this.AdvancedPage.Controls.Add(this.txtUpdateInterval);
            this.AdvancedPage.Controls.Add(this.label3);
            this.AdvancedPage.Controls.Add(this.label4);
            this.AdvancedPage.Controls.Add(this.tkbFadeoutLength);
            this.AdvancedPage.Controls.Add(this.txtFadeoutLength);
            this.AdvancedPage.Controls.Add(this.lblFadeoutLength);
            resources.ApplyResources(this.AdvancedPage, "AdvancedPage");
            this.AdvancedPage.Name = "AdvancedPage";
            // 
            // gbxProgressBars
            // 
            this.gbxProgressBars.Controls.Add(this.chkBoundaryMaxCheck);
            this.gbxProgressBars.Controls.Add(this.chkBoundaryMinCheck);
            this.gbxProgressBars.Controls.Add(this.label5);
            resources.ApplyResources(this.gbxProgressBars, "gbxProgressBars");
            this.gbxProgressBars.Name = "gbxProgressBars";
            this.gbxProgressBars.TabStop = false;
            // 
            // chkBoundaryMaxCheck
            // 
            resources.ApplyResources(this.chkBoundaryMaxCheck, "chkBoundaryMaxCheck");
            this.chkBoundaryMaxCheck.Name = "chkBoundaryMaxCheck";
            this.chkBoundaryMaxCheck.UseVisualStyleBackColor = true;
            // 
            // chkBoundaryMinCheck
            // 
            resources.ApplyResources(this.chkBoundaryMinCheck, "chkBoundaryMinCheck");
            this.chkBoundaryMinCheck.Name = "chkBoundaryMinCheck";
            this.chkBoundaryMinCheck.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // gbxOtherSettings
            // 
            this.gbxOtherSettings.Controls.Add(this.chkPipeEnabled);
            this.gbxOtherSettings.Controls.Add(this.chkSoundEffects);
            resources.ApplyResources(this.gbxOtherSettings, "gbxOtherSettings");
            this.gbxOtherSettings.Name = "gbxOtherSettings";
            this.gbxOtherSettings.TabStop = false;
            // 
            // chkPipeEnabled
            // 
            resources.ApplyResources(this.chkPipeEnabled, "chkPipeEnabled");
            this.chkPipeEnabled.Name = "chkPipeEnabled";
            this.chkPipeEnabled.UseVisualStyleBackColor = true;
            // 
            // chkSoundEffects
            // 
            resources.ApplyResources(this.chkSoundEffects, "chkSoundEffects");
            this.chkSoundEffects.Name = "chkSoundEffects";
            this.chkSoundEffects.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tkbUpdateInterval
            // 
            this.tkbUpdateInterval.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tkbUpdateInterval, "tkbUpdateInterval");
            this.tkbUpdateInterval.Maximum = 5000;
            this.tkbUpdateInterval.Name = "tkbUpdateInterval";
            this.tkbUpdateInterval.TickFrequency = 500;
            this.tkbUpdateInterval.Value = 450;
            this.tkbUpdateInterval.ValueChanged += new System.EventHandler(this.tkbUpdateInterval_ValueChanged);
            // 
            // txtUpdateInterval
            // 
            resources.ApplyResources(this.txtUpdateInterval, "txtUpdateInterval");
            this.txtUpdateInterval.Name = "txtUpdateInterval";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tkbFadeoutLength
            // 
            this.tkbFadeoutLength.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tkbFadeoutLength, "tkbFadeoutLength");
            this.tkbFadeoutLength.Maximum = 5000;
            this.tkbFadeoutLength.Name = "tkbFadeoutLength";
            this.tkbFadeoutLength.TickFrequency = 500;
            this.tkbFadeoutLength.Value = 450;
            this.tkbFadeoutLength.ValueChanged += new System.EventHandler(this.tkbFadeoutLength_ValueChanged);
            // 
            // txtFadeoutLength
            // 
            resources.ApplyResources(this.txtFadeoutLength, "txtFadeoutLength");
            this.txtFadeoutLength.Name = "txtFadeoutLength";
            // 
            // lblFadeoutLength
            // 
            resources.ApplyResources(this.lblFadeoutLength, "lblFadeoutLength");
            this.lblFadeoutLength.Name = "lblFadeoutLength";
            // 
            // tmrStuck
            // 
            this.tmrStuck.Enabled = true;
            this.tmrStuck.Interval = 1000;
            this.tmrStuck.Tick += new System.EventHandler(this.tmrStuck_Tick);
            // 
            // ConfigForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbxWaiting.ResumeLayout(false);
            this.gbxWaiting.PerformLayout();
            this.gbxSplashScreens.ResumeLayout(false);
            this.gbxSplashScreens.PerformLayout();
            this.tabs.ResumeLayout(false);
            this.SettingsPage.ResumeLayout(false);
            this.SettingsPage.PerformLayout();
            this.PlaylistPage.ResumeLayout(false);
            this.PlaylistPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tkbVolume)).EndInit();
            this.IgnoreListPage.ResumeLayout(false);
            this.AdvancedPage.ResumeLayout(false);
            this.AdvancedPage.PerformLayout();
            this.gbxProgressBars.ResumeLayout(false);
            this.gbxProgressBars.PerformLayout();
            this.gbxOtherSettings.ResumeLayout(false);
            this.gbxOtherSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tkbUpdateInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tkbFadeoutLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Label lblPlayWhile;
        private System.Windows.Forms.CheckBox chkProgressBar;
        private System.Windows.Forms.CheckBox chkFirefox;
        private System.Windows.Forms.CheckBox chkTeraCopy;
        private System.Windows.Forms.LinkLabel lnkFFNote;
        private System.Windows.Forms.CheckBox chkOffice;
        private System.Windows.Forms.CheckBox chkVisualStudio;
        private System.Windows.Forms.CheckBox chkEclipse;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkRunWithWindows;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage SettingsPage;
        private System.Windows.Forms.TabPage AdvancedPage;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar tkbFadeoutLength;
        private System.Windows.Forms.TextBox txtFadeoutLength;
        private System.Windows.Forms.Label lblFadeoutLength;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TrackBar tkbUpdateInterval;
        private System.Windows.Forms.TextBox txtUpdateInterval;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkAutomaticUpdates;
        private System.Windows.Forms.Timer tmrStuck;
        private System.Windows.Forms.GroupBox gbxWaiting;
        private System.Windows.Forms.Label lblWindowsEtc;
        private System.Windows.Forms.GroupBox gbxSplashScreens;
        private System.Windows.Forms.CheckBox chkDownThemAll;
        private System.Windows.Forms.CheckBox chkTortoiseSVN;
        private System.Windows.Forms.TabPage IgnoreListPage;
        private System.Windows.Forms.Label lblIgnoreList;
        private System.Windows.Forms.CheckBox chkPipeEnabled;
        private System.Windows.Forms.ListView lsvIgnoreList;
        private System.Windows.Forms.ColumnHeader clhName;
        private System.Windows.Forms.ColumnHeader clhWindowClass;
        private System.Windows.Forms.Button btnIgnoreRemove;
        private System.Windows.Forms.CheckBox chkPhotoshop;
        private System.Windows.Forms.TabPage PlaylistPage;
        private System.Windows.Forms.Label lblStuckFor;
        private System.Windows.Forms.Button btnClearCounter;
        private System.Windows.Forms.Label lblDontPlayWhenMusic;
        private System.Windows.Forms.CheckBox chkDontPlayWhenMediaPlaying;
        private System.Windows.Forms.Button btnPlaylistRemove;
        private System.Windows.Forms.Button btnPlaylistAdd;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lstPlaylist;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblVolume;
        private System.Windows.Forms.TrackBar tkbVolume;
        private System.Windows.Forms.Button btnIgnoreAdd;
        private System.Windows.Forms.CheckBox chkFDM;
        private System.Windows.Forms.GroupBox gbxProgressBars;
        private System.Windows.Forms.CheckBox chkBoundaryMaxCheck;
        private System.Windows.Forms.CheckBox chkBoundaryMinCheck;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox gbxOtherSettings;
        private System.Windows.Forms.CheckBox chkSoundEffects;
        private System.Windows.Forms.LinkLabel lnkFoobarNote;
    }
}
