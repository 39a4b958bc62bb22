/*
 * Builds the About window entirely in code: a version label, a read-only box of ElevatorMusic's
 * debug text, a list of the audio engine and plug-ins, and an OK button. The constructor reads all
 * of this content once from ElevatorMusic.Instance. The dialog therefore shows a snapshot, and
 * that instance and its player must exist before the dialog is created.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace InstantElevatorMusic.UI
{
    /// <summary>
    /// The About menu's dialog: the program's version, why the music last started, and the audio
    /// engine and plug-ins that are loaded.
    /// </summary>
    public class AboutDialog : Form
    {
        public AboutDialog()
        {
            Text = "About Instant Elevator Music";
            Icon = Properties.Resources.appicon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 330);

            Label lblVersion = new Label();
            lblVersion.Text = "Instant Elevator Music " + Assembly.GetExecutingAssembly().GetName().Version;
            lblVersion.Location = new Point(10, 10);
            lblVersion.AutoSize = true;

            Label lblDebug = new Label();
            lblDebug.Text = "Last started by:";
            lblDebug.Location = new Point(10, 35);
            lblDebug.AutoSize = true;

            TextBox txtDebug = new TextBox();
            txtDebug.Multiline = true;
            txtDebug.ReadOnly = true;
            txtDebug.ScrollBars = ScrollBars.Vertical;
            txtDebug.Location = new Point(10, 55);
            txtDebug.Size = new Size(400, 130);
            // The debug text breaks lines with \n. A multiline TextBox needs Environment.NewLine
            // to break lines.
            txtDebug.Text = ElevatorMusic.Instance.DebugInfo.Replace("\n", Environment.NewLine);

            Label lblPlugins = new Label();
            lblPlugins.Text = "Audio engine and plug-ins:";
            lblPlugins.Location = new Point(10, 195);
            lblPlugins.AutoSize = true;

            ListBox lstPlugins = new ListBox();
            lstPlugins.Location = new Point(10, 215);
            lstPlugins.Size = new Size(400, 70);
            foreach (string plugin in ElevatorMusic.Instance.ElevatorMusicPlayer.GetPlugins())
            {
                // Each entry is "file|version".
                lstPlugins.Items.Add(plugin.Replace("|", " "));
            }

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(335, 295);
            btnOK.Click += delegate { Close(); };
            // OK is the target for both Enter and Escape, and its Click closes the form, so either
            // key dismisses the dialog.
            AcceptButton = btnOK;
            CancelButton = btnOK;

            Controls.AddRange(new Control[] { lblVersion, lblDebug, txtDebug, lblPlugins, lstPlugins, btnOK });
        }
    }
}
