/*
 * Lets the user pick a running window so that its program and window class can go on the ignore
 * list. The constructor fills a list view through EnumWindows, which calls AddWindow once for each
 * top-level window. On OK or a double-click, the chosen row's two columns become
 * SelectedWindowProcess and SelectedWindowClass, and the dialog returns OK. The list is filled
 * only once, so windows opened later do not appear.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InstantElevatorMusic.External;

namespace InstantElevatorMusic.UI
{
    /// <summary>
    /// Lists the visible top-level windows by program and window class, for the ignore list's
    /// Add button.
    /// </summary>
    public class SelectWindow : Form
    {
        private ListView lsvWindows;

        /// <summary>
        /// Null until a row is confirmed. Read it only after the dialog has returned OK.
        /// </summary>
        public string SelectedWindowProcess { get; private set; }
        public string SelectedWindowClass { get; private set; }

        public SelectWindow()
        {
            Text = "Select a window to ignore";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 300);

            lsvWindows = new ListView();
            lsvWindows.View = View.Details;
            lsvWindows.FullRowSelect = true;
            lsvWindows.MultiSelect = false;
            lsvWindows.Location = new Point(10, 10);
            lsvWindows.Size = new Size(400, 245);
            lsvWindows.Columns.Add("Program", 150);
            lsvWindows.Columns.Add("Window class", 230);
            lsvWindows.DoubleClick += btnOK_Click;
            // This runs synchronously, before the buttons are made, so the list is complete when
            // the form first shows. lsvWindows must already exist, because AddWindow writes into
            // it.
            Native.EnumWindows(AddWindow, IntPtr.Zero);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(254, 265);
            btnOK.Click += btnOK_Click;

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(335, 265);
            btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            Controls.AddRange(new Control[] { lsvWindows, btnOK, btnCancel });
        }

        private bool AddWindow(IntPtr hWnd, IntPtr lParam)
        {
            // Hidden windows are skipped. One program and class can fill several rows, one for
            // each visible window.
            if (Native.IsWindowVisible(hWnd))
            {
                lsvWindows.Items.Add(new ListViewItem(new string[] {
                    Native.GetProcessNameFromWindow(hWnd), Native.GetWndClassName(hWnd) }));
            }
            // Returning true keeps EnumWindows going until it has visited every window.
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With no row selected, OK does nothing and the dialog stays open, so Cancel is the
            // only way out.
            if (lsvWindows.SelectedItems.Count == 1)
            {
                SelectedWindowProcess = lsvWindows.SelectedItems[0].SubItems[0].Text;
                SelectedWindowClass = lsvWindows.SelectedItems[0].SubItems[1].Text;
                DialogResult = DialogResult.OK;
            }
        }
    }
}
