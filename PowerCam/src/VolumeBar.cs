using System;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Draws an input level meter (0..100) into a host panel: a bar from the left whose length is
    /// the level, green up to 70, yellow up to 90, red above.
    /// </summary>
    public class VolumeBar
    {
        private Panel m_panelHost;
        private int m_nVolume = 0;

        public VolumeBar(Panel host)
        {
            m_panelHost = host;
            m_panelHost.Paint += new PaintEventHandler(panelHost_Paint);
        }

        public void SetVolume(int volume)
        {
            volume = Math.Max(0, Math.Min(100, volume));
            if (volume == m_nVolume)
                return;
            m_nVolume = volume;
            m_panelHost.Invalidate();
        }

        private void panelHost_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rc = m_panelHost.ClientRectangle;
            int nWidth = rc.Width * m_nVolume / 100;
            Color color = (m_nVolume > 90) ? Color.Red : (m_nVolume > 70) ? Color.Yellow : Color.LimeGreen;
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.FillRectangle(brush, rc.Left, rc.Top, nWidth, rc.Height);
            }
        }
    }
}
