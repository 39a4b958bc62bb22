using System.Windows.Forms;
using System.ComponentModel;

namespace InstantElevatorMusic
{
    /// <summary>
    /// Invisible form with no taskbar entry or icon and a zero-height client area. It gives the
    /// application a window without showing one.
    /// </summary>
    public class IEMHiddenWindow : System.Windows.Forms.Form
    {
        IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="IEMHiddenWindow"/> class.
        /// </summary>
        public IEMHiddenWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the wndow is closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void IEMHiddenWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing this window ends the whole application, whatever started the close.
            Application.Exit();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Form"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so it may be null here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IEMHiddenWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(115, 0);
            this.Name = "IEMHiddenWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Instant Elevator Music Hidden Window";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IEMHiddenWindow_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
