/*
 * Full-screen black window that shows a centred "starting slide show" message above other windows.
 * It then closes itself when tmrUnload first ticks, which is 3000 ms after load.
 */
using System;
using System.Windows.Forms;
using PowerCam;

namespace SymeRex
{
  public partial class frmTopmost : Form
  {
    public frmTopmost()
    {
      InitializeComponent();
    }

    private void frmTopmost_Load(object sender, EventArgs e)
    {
      // A handle of -1 places the window above all non-topmost windows; the flags keep its current
      // size and position.
      // SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED
      WinApi.SetWindowPos(Handle, WinApi.HWND_TOPMOST, 0, 0, 0, 0, WinApi.SWP_NOSIZE | WinApi.SWP_NOMOVE | 0x0020u);

      // Centring uses the primary monitor's size, matching the maximized form on that monitor.
      label1.Top = SystemInformation.PrimaryMonitorSize.Height / 2 - label1.Height / 2;
      label1.Left = SystemInformation.PrimaryMonitorSize.Width / 2 - label1.Width / 2;

      if (System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "CHT")
        label1.Text = "開始播放投影片 ...";
      else
        label1.Text = "Starting Slide Show ...";

      // WS_EX_LAYERED is ORed into the existing extended style so other style bits are kept. It
      // must be set before SetLayeredWindowAttributes, where alpha 255 means fully opaque.
      WinApi.SetWindowLong(Handle, WinApi.GWL_EXSTYLE, WinApi.WS_EX_LAYERED | WinApi.GetWindowLong(Handle, WinApi.GWL_EXSTYLE));
      WinApi.SetLayeredWindowAttributes(Handle, 0, 255, WinApi.LWA_ALPHA);

      tmrUnload.Enabled = true;
    }

    private void tmrUnload_Tick(object sender, EventArgs e)
    {
      // The timer is disabled first so the form closes after a single tick.
      tmrUnload.Enabled = false;
      this.Close();
    }

    private void frmTopmost_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The timer is also stopped when the form is closed another way, so it cannot fire
      // afterward.
      tmrUnload.Enabled = false;
    }
  }
}
