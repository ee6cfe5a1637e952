/*
 * A small volume dialog that shows the starting percentage on load, then raises OnSetVol with the
 * chosen volume and scope when Set is clicked or Enter pressed. Subscribers decide what happens,
 * and the form closes with OK only if a handler sets bWantCloseForm; otherwise it stays open.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    public partial class frmSetVol : Form
    {
        private int m_nInitVolumeInPercent;
        public event EventHandler<SetVolEventArgs> OnSetVol;
        private int SMALL_HEIGHT = 66;
  
        public frmSetVol(int nInitVolumeInPercent, bool bHideApplyAll)
        {
            InitializeComponent();
            m_nInitVolumeInPercent = nInitVolumeInPercent;

            // The scope options keep their designer defaults, with the current slide checked, so
            // ApplyAll is false unless the user changes it.
            if (bHideApplyAll == true)
            {
                this.Height = SMALL_HEIGHT;
            }

        }

        private void frmSetVol_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            VolUpDown.SetVolume(m_nInitVolumeInPercent);
        }


        private void cmdSet_Click(object sender, EventArgs e)
        {
            SetVolEventArgs ev = new SetVolEventArgs(VolUpDown.GetVolume(), optApplyAllSlide.Checked, m_nInitVolumeInPercent);
            if (OnSetVol != null)
            {
                OnSetVol(this, ev);
            }

            // With no handler, or none asking to close, the dialog stays open for another try.
            if (ev.bWantCloseForm == true)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #region "Keboard Handle"
        private void frmSetVol_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (char 13) is routed through the Set button so keyboard and mouse follow one
            // path; KeyPreview lets the form see the key first.
            if (e.KeyChar == Convert.ToChar(13))
            {
                e.Handled = true;
                cmdSet.PerformClick();
            }
        }
        #endregion

    }
}
