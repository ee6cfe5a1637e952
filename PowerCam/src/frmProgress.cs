/*
 * The constructor sets the title and status text, and the owner then calls SetProgress and
 * SetStatus as the work goes on. The window has no close box, so the owner must close it.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Modeless progress window: a status text over a 0..100 progress bar. The owner drives it
    /// and closes it.
    /// </summary>
    public class frmProgress : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lStatus;
        private ProgressBar progressBar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lStatus
            // 
            this.lStatus.Location = new System.Drawing.Point(12, 12);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(336, 18);
            this.lStatus.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 36);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(336, 20);
            this.progressBar.TabIndex = 1;
            // 
            // frmProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 68);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmProgress";
            this.ResumeLayout(false);
        }

        public frmProgress(string title, string msg)
        {
            InitializeComponent();
            Lang.FormCultureLanguage(this);
            this.Text = title;
            lStatus.Text = msg;
        }

        public void SetProgress(int value)
        {
            // Clamps the value into the bar's range, because an out-of-range Value throws. With
            // the range 0..100, 150 becomes 100 and -5 becomes 0.
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
        }

        public void SetStatus(string msg)
        {
            lStatus.Text = msg;
        }
    }
}
