/*
 * Flips the Visible state of whichever window is linked into m_frmPreview and renames the button
 * to the next action, so one click hides the preview and the next click shows it again.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Small topmost button window beside the rectangular camera preview; it hides the preview
    /// and shows it again. frmPreviewVideoRectangle links itself in and places it.
    /// </summary>
    public class frmHidePreviewVideo : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button btnHide;
        /// <summary>
        /// Stays null until a preview window assigns itself here, and clicks do nothing until then.
        /// </summary>
        internal Form m_frmPreview = null;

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
            this.btnHide = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnHide
            // 
            this.btnHide.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHide.Name = "btnHide";
            this.btnHide.TabIndex = 0;
            this.btnHide.Text = "Hide video";
            this.btnHide.UseVisualStyleBackColor = true;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // frmHidePreviewVideo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(80, 22);
            this.Controls.Add(this.btnHide);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmHidePreviewVideo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmHidePreviewVideo";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        public frmHidePreviewVideo()
        {
            InitializeComponent();
            Lang.FormCultureLanguage(this);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        private void btnHide_Click(object sender, EventArgs e)
        {
            if (m_frmPreview == null)
                return;
            m_frmPreview.Visible = !m_frmPreview.Visible;
            // After hiding, the caption reads Show video under the key msgShowVideo. After
            // showing, it goes back to the text under the button's own name.
            btnHide.Text = m_frmPreview.Visible ? Lang.GetResource(this.Name, btnHide.Name, "Hide video") : Lang.GetResource(this.Name, "msgShowVideo", "Show video");
        }
    }
}
