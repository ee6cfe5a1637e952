/*
 * A borderless, topmost status popup showing a message, with an optional Cancel button and a text
 * spinner. Layout heights are captured in the constructor so the cancel button can be shown or
 * hidden just by resizing the form and its background panel. Clicking Cancel disables the button
 * and raises ClickCancel. While the timer runs, each tick appends the next spinner character to
 * the saved message text.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    public partial class frmStatus : Form
    {
        public event EventHandler ClickCancel;

        private int m_nHideCancelBtnHeight=0;
        private int m_nPanelBG_Offset = 0;
        private int m_nAnimeIndex = 0;
        private string m_strAnime = "－＼｜／－＼｜／－＊";
        private string m_strText = "";
        public frmStatus(string statusText)
        {
            InitializeComponent();

            // Set the Layered Windows
            WinApi.SetWindowLong(this.Handle, (int)WinApi.GWL.EXSTYLE, (int)WinApi.WindowStylesEx.WS_EX_LAYERED | WinApi.GetWindowLong(this.Handle, (int)WinApi.GWL.EXSTYLE));
            // Marks the window as layered and sets it fully opaque with alpha 255.
            WinApi.SetLayeredWindowAttributes(this.Handle, 0, 255, (byte)WinApi.LWA.LWA_ALPHA);

            lStatus.Text = statusText;
            // m_strText keeps the message without any spinner character, so ticks never stack
            // characters onto it.
            m_strText = lStatus.Text;
            // Captured while the button is still hidden by its designer default, giving the height
            // HideCancelBtn restores.
            m_nHideCancelBtnHeight = this.Height;
            m_nPanelBG_Offset = this.Height - panelBg.Height;
            btnCancel.Text = Lang.GetResource(this.Name, btnCancel.Name, "");
        }

        public void SetStatus(string strStatus)
        {
            lStatus.Text = strStatus;
            m_strText = lStatus.Text;
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Disabled at once so repeated clicks cannot raise ClickCancel again; ShowCancelBtn
            // re-enables it only after the button has been hidden.
            btnCancel.Enabled = false;
            btnCancel.Text = Lang.GetResource(this.Name, "Canceling", "");
            if (ClickCancel != null)
            {
                ClickCancel(this, new EventArgs());
            }
        }


        public void ShowCancelBtn()
        {
            if (btnCancel.Visible == true) return;

            btnCancel.Enabled = true;
            btnCancel.Text = Lang.GetResource(this.Name, btnCancel.Name, "");
            btnCancel.Visible = true;
            // Leaves the same gap below the button as between the status text and the button: with
            // designer sizes top 40, bottom 63 and status bottom 32, height becomes 63 + 40 − 32 =
            // 71.
            this.Height = btnCancel.Bottom + btnCancel.Top - lStatus.Bottom;
            panelBg.Height = this.Height - m_nPanelBG_Offset;

        }

        public void HideCancelBtn()
        {
            if (btnCancel.Visible == false) return;

            btnCancel.Visible = false;
            this.Height = m_nHideCancelBtnHeight;
            panelBg.Height = this.Height - m_nPanelBG_Offset;
        }

        public void EnableAnime(bool bEnable)
        {
            tmrAnime.Enabled = bEnable;
            // The spinner restarts from its first character each time, and is taken off the text
            // when it stops.
            m_nAnimeIndex = 0;
            if (!bEnable)
                lStatus.Text = m_strText;
        }

        private void tmrAnime_Tick(object sender, EventArgs e)
        {
            lStatus.Text = m_strText + m_strAnime[m_nAnimeIndex];
            m_nAnimeIndex++;
            // Wraps back to 0 after the last of the 10 spinner characters.
            if (m_nAnimeIndex >= m_strAnime.Length) m_nAnimeIndex = 0;
        }

    }
}
