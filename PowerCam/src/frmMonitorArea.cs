/*
 * Borderless, topmost red window cut down by a window region to an 8-pixel frame around a screen
 * rectangle, so only the outline is drawn and the inside is left open. SetWndRect positions the
 * window and rebuilds the region on each call. ClearRgn releases region handles this class still
 * owns, both on the next rebuild and in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;

namespace PowerCam
{
    public class frmMonitorArea : Form
    {
        /// <summary>
        /// Frame thickness in pixels on every side.
        /// </summary>
        private const int OUTLINE_PIXELS = 8;
        private IContainer components;
        private IntPtr m_hRgn = IntPtr.Zero;
        /// <summary>
        /// Inner rectangle subtracted from the outer one; it stays owned here until ClearRgn
        /// deletes it.
        /// </summary>
        private IntPtr m_hCutOutRgn = IntPtr.Zero;

        public frmMonitorArea()
        {            
            InitializeComponent();
        }
        /// <summary>
        /// Region coordinates are relative to the window. For example, (100,100,500,400) gives a
        /// 400×300 window, an outer region of (0,0,400,300), an inner region of (8,8,392,292), and
        /// an 8-pixel red border.
        /// </summary>
        public bool SetWndRect(int nWndLeft, int nWndTop, int nWndRight, int nWndBottom)
        {
            //定義窗口區域
            this.Location = new Point(nWndLeft, nWndTop);
            this.Size = new Size(nWndRight - nWndLeft, nWndBottom - nWndTop);
            // Frees the cut-out left over from a previous call before the fields are overwritten.
            this.ClearRgn();
            this.m_hRgn = WinApi.CreateRectRgn(0, 0, nWndRight - nWndLeft, nWndBottom - nWndTop);
            this.m_hCutOutRgn = WinApi.CreateRectRgn(OUTLINE_PIXELS, OUTLINE_PIXELS, nWndRight - nWndLeft - OUTLINE_PIXELS, nWndBottom - nWndTop - OUTLINE_PIXELS);
            // 从m_hRgn区域中剔除内部区域m_hCutOutRgn，留下就是四周的矩形框区域
            WinApi.CombineRgn(this.m_hRgn, this.m_hRgn, this.m_hCutOutRgn, 4);
            //设置窗口区域
            WinApi.SetWindowRgn(this.Handle, this.m_hRgn, true);
            // The system owns the window region from here on and deletes it itself.
            this.m_hRgn = IntPtr.Zero;
            return true;
        }

        private void ClearRgn()
        {
            if (this.m_hRgn != IntPtr.Zero)
            {
                WinApi.DeleteObject(this.m_hRgn);
                this.m_hRgn = IntPtr.Zero;
            }
            if (this.m_hCutOutRgn != IntPtr.Zero)
            {
                WinApi.DeleteObject(this.m_hCutOutRgn);
                this.m_hCutOutRgn = IntPtr.Zero;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            // Runs whether or not disposing is true, because region handles are native resources.
            this.ClearRgn();
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoScaleMode.None keeps the size exactly as SetWndRect sets it; the red back color is
        /// the colour of the frame.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Red;
            this.ClientSize = new Size(284, 262);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmMonitorArea";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "frmMonitorArea";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
