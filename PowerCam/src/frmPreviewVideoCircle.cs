/*
 * Sizes itself to a square on the shorter of the given width and height. Whenever its size
 * changes, it clips the window to the ellipse inscribed in the client area, so the square shows as
 * a circle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Borderless topmost window cut to a circle, the recorder draws the camera preview into it
    /// (through its Handle). It starts as a square on the video's shorter side.
    /// </summary>
    public class frmPreviewVideoCircle : Form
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmPreviewVideoCircle
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 240);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmPreviewVideoCircle";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmPreviewVideoCircle";
            this.TopMost = true;
            this.SizeChanged += new System.EventHandler(this.frmPreviewVideoCircle_SizeChanged);
            this.ResumeLayout(false);
        }

        public frmPreviewVideoCircle(int width, int height)
        {
            InitializeComponent();
            // For a 640 x 480 video, this gives 480 x 480, and the clip becomes a circle of
            // diameter 480.
            int nMinLen = Math.Min(width, height);
            this.ClientSize = new Size(nMinLen, nMinLen);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        private void frmPreviewVideoCircle_SizeChanged(object sender, EventArgs e)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(this.ClientRectangle);
                // The old region is released only after the new one has been assigned, never while
                // the window is still using it.
                Region rgnOld = this.Region;
                this.Region = new Region(path);
                if (rgnOld != null)
                    rgnOld.Dispose();
            }
        }
    }
}
