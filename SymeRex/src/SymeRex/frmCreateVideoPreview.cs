/*
 * Confirmation dialog for placing a camera preview before recording. On load it sizes a rectangle
 * to the configured video resolution and anchors it to the parent rectangle's bottom-right corner.
 * It then opens a circular or rectangular preview window there and calls CheckAVDevice with that
 * window's handle. OK and Cancel each call CloseAVDevice with different arguments. Only Cancel
 * closes the preview windows; OK leaves them referenced in the public fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PowerCam;

namespace SymeRex
{
  public partial class frmCreateVideoPreview : Form
  {
    public frmCreateVideoPreview(Rectangle rcParent)
    {
      InitializeComponent();

      m_rcParent = rcParent;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      // DialogResult is set before Close so a ShowDialog caller reads the choice.
      this.DialogResult = DialogResult.OK;
      PowerCam.FsApi.CloseAVDevice(1);

      this.Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;

      PowerCam.FsApi.CloseAVDevice(0);

      // The fields are set to null after disposal so no later code reaches a disposed form.
      if (m_frmPreviewVideo != null)
      {
        m_frmPreviewVideo.Close();
        m_frmPreviewVideo.Dispose();
        m_frmPreviewVideo = null;
      }

      if (m_frmHidePreviewVideo != null)
      {
        m_frmHidePreviewVideo.Close();
        m_frmHidePreviewVideo.Dispose();
        m_frmHidePreviewVideo = null;
      }

      this.Close();
    }

    private void frmCreateVideoPreview_Load(object sender, EventArgs e)
    {
      {
        int iWidth = 0, iHeight = 0;
        ProjectFsp.GetResolution(Global.Fsp.VideoSize, ref iWidth, ref iHeight);

        // For a parent of (0,0,1280,720) and a resolution of 320x240, the rectangle is
        // (960,480,320,240).
        Rectangle rcVideo = new Rectangle(m_rcParent.Right - iWidth, m_rcParent.Bottom - iHeight, iWidth, iHeight);

        // A registry value of "1" selects the circle; a missing value defaults to "0", which
        // selects the rectangle.
        bool bShowCircle = (FsRegistry.GetSetting("configure", "videoPreviewSetting", "0") == "1");

        if (bShowCircle == true)
        {
          m_frmPreviewVideo = new PowerCam.frmPreviewVideoCircle(iWidth, iHeight);

          int iMinLen = Math.Min(rcVideo.Width, rcVideo.Height);

          // Continuing the example, the square side is 240 and is centred horizontally at
          // (1000,480,240,240). The next steps move it 2 px up-left and add 5 px, giving
          // (998,478,245,245).
          rcVideo.X += (rcVideo.Width - iMinLen) / 2;
          rcVideo.Y += (rcVideo.Height - iMinLen) / 2;
          rcVideo.Width = iMinLen;
          rcVideo.Height = iMinLen;

          rcVideo.X -= 2;
          rcVideo.Y -= 2;
          rcVideo.Width += 5;
          rcVideo.Height += 5;
        }
        else
        {
          m_frmHidePreviewVideo = new PowerCam.frmHidePreviewVideo();
          m_frmPreviewVideo = new PowerCam.frmPreviewVideoRectangle(iWidth, iHeight, m_frmHidePreviewVideo);
        }

        m_frmPreviewVideo.Location = rcVideo.Location;
        m_frmPreviewVideo.ClientSize = rcVideo.Size;
        m_frmPreviewVideo.Show();

        // Called before CheckAVDevice, which depends on the device settings being applied first.
        PowerCam.Global.SetDeviceFromReg(false);

        char[] szPath = new char[1024];
        for (int iBuff = 0; iBuff < szPath.Length; iBuff++)
        {
          szPath[iBuff] = ' ';
        }

        PowerCam.FsApi.CheckAVDevice(m_frmPreviewVideo != null ? m_frmPreviewVideo.Handle : IntPtr.Zero, iWidth, iHeight, szPath);
      }
    }
  }
}
