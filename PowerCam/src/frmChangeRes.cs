/*
 * Shows a fixed, centred dialog that, on Load, formats two screen sizes as width x height into
 * labels above a fixed instruction line. OK or Escape closes it with an OK result.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Shows the recording monitor's current screen size beside the recommended one, from
    /// Global.ScrnInfo (filled by Global.GetScrnInfo before the dialog opens). It changes no
    /// display setting itself.
    /// </summary>
    public class frmChangeRes : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lCurrent;
        private Label lRecommended;
        private Label lMsg;
        private Button cmdOK;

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
            this.lCurrent = new System.Windows.Forms.Label();
            this.lRecommended = new System.Windows.Forms.Label();
            this.lMsg = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lCurrent
            // 
            this.lCurrent.Location = new System.Drawing.Point(12, 12);
            this.lCurrent.Name = "lCurrent";
            this.lCurrent.Size = new System.Drawing.Size(296, 18);
            this.lCurrent.TabIndex = 0;
            // 
            // lRecommended
            // 
            this.lRecommended.Location = new System.Drawing.Point(12, 34);
            this.lRecommended.Name = "lRecommended";
            this.lRecommended.Size = new System.Drawing.Size(296, 18);
            this.lRecommended.TabIndex = 1;
            // 
            // lMsg
            // 
            this.lMsg.Location = new System.Drawing.Point(12, 58);
            this.lMsg.Name = "lMsg";
            this.lMsg.Size = new System.Drawing.Size(296, 36);
            this.lMsg.TabIndex = 2;
            this.lMsg.Text = "Set the screen to the recommended size in the display settings before recording.";
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(233, 100);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 25);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // frmChangeRes
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdOK;
            this.ClientSize = new System.Drawing.Size(320, 137);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lMsg);
            this.Controls.Add(this.lRecommended);
            this.Controls.Add(this.lCurrent);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangeRes";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmChangeRes";
            this.Load += new System.EventHandler(this.frmChangeRes_Load);
            this.ResumeLayout(false);
        }

        public frmChangeRes()
        {
            InitializeComponent();
        }

        private void frmChangeRes_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            this.Text = Global.MsgTitle;
            // The current size is read live from the recording monitor's handle, while the
            // recommended size comes from stored fields. For example, a monitor of 1920 by 1080
            // shows "Current size: 1920x1080".
            lCurrent.Text = Lang.GetResource(this.Name, "msgCurrent", "Current size: %s").Replace("%s",
                Global.GetScrnWidth(Global.hRecMonitor).ToString() + "x" + Global.GetScrnHeight(Global.hRecMonitor).ToString());
            lRecommended.Text = Lang.GetResource(this.Name, "msgRecommended", "Recommended size: %s").Replace("%s",
                Global.ScrnInfo.rcmdWidth.ToString() + "x" + Global.ScrnInfo.rcmdHeight.ToString());
        }
    }
}
