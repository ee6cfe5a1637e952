/*
 * Sizes itself to the given video size and links the hide button window in both directions. On
 * every move, resize or visibility change, one handler moves that window to the preview's
 * top-right corner and shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Borderless topmost window the recorder draws the camera preview into (through its
    /// Handle). Its hide button window sits on its top-right corner, just above it.
    /// </summary>
    public class frmPreviewVideoRectangle : Form
    {
        private System.ComponentModel.IContainer components = null;
        private frmHidePreviewVideo m_frmHide;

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
            this.SuspendLayout();
            // 
            // frmPreviewVideoRectangle
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(320, 240);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmPreviewVideoRectangle";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmPreviewVideoRectangle";
            this.TopMost = true;
            this.LocationChanged += new System.EventHandler(this.frmPreviewVideoRectangle_LayoutChanged);
            this.SizeChanged += new System.EventHandler(this.frmPreviewVideoRectangle_LayoutChanged);
            this.VisibleChanged += new System.EventHandler(this.frmPreviewVideoRectangle_LayoutChanged);
            this.ResumeLayout(false);
        }

        public frmPreviewVideoRectangle(int width, int height, frmHidePreviewVideo hide)
        {
            InitializeComponent();
            this.ClientSize = new Size(width, height);
            m_frmHide = hide;
            if (m_frmHide != null)
                m_frmHide.m_frmPreview = this;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        private void frmPreviewVideoRectangle_LayoutChanged(object sender, EventArgs e)
        {
            // While the preview is hidden, nothing moves, so the button window stays where it was
            // and remains visible to show the preview again.
            if (m_frmHide == null || m_frmHide.IsDisposed || !this.Visible)
                return;
            // A 320 x 240 preview at (500, 300) puts an 80 x 22 button at (740, 278). Near the top
            // of the screen, Y is held at 0.
            m_frmHide.Location = new Point(this.Right - m_frmHide.Width, Math.Max(0, this.Top - m_frmHide.Height));
            if (!m_frmHide.Visible)
                m_frmHide.Show();
        }
    }
}
