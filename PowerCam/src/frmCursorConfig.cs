/*
 * Dialog that picks one of three recording-cursor styles and stores the choice as two registry
 * flags, chkSymeRexCursor and chkCursorYellowBG, under "configure". Load maps the flags to a radio
 * button. OK writes both flags and returns DialogResult.OK, while Cancel writes nothing and
 * returns DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PowerCam
{
    public class frmCursorConfig : Form
    {
        private System.ComponentModel.IContainer components;
        private RadioButton rdoBrinoliaCursor;
        private RadioButton rdoRealCursorWithYellowBG;
        private RadioButton rdoRealCursor;
        private Button cmdOK;
        private Button cmdCancel;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The buttons have no DialogResult of their own; the click handlers set it before closing.
        /// </summary>
        private void InitializeComponent()
        {
            this.rdoBrinoliaCursor = new System.Windows.Forms.RadioButton();
            this.rdoRealCursorWithYellowBG = new System.Windows.Forms.RadioButton();
            this.rdoRealCursor = new System.Windows.Forms.RadioButton();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rdoBrinoliaCursor
            // 
            this.rdoBrinoliaCursor.AutoSize = true;
            this.rdoBrinoliaCursor.Location = new System.Drawing.Point(12, 12);
            this.rdoBrinoliaCursor.Name = "rdoBrinoliaCursor";
            this.rdoBrinoliaCursor.Size = new System.Drawing.Size(218, 16);
            this.rdoBrinoliaCursor.TabIndex = 0;
            this.rdoBrinoliaCursor.TabStop = true;
            this.rdoBrinoliaCursor.Text = "大游標顯示，更清楚指引講解的重點 ";
            this.rdoBrinoliaCursor.UseVisualStyleBackColor = true;
            // 
            // rdoRealCursorWithYellowBG
            // 
            this.rdoRealCursorWithYellowBG.AutoSize = true;
            this.rdoRealCursorWithYellowBG.Location = new System.Drawing.Point(12, 34);
            this.rdoRealCursorWithYellowBG.Name = "rdoRealCursorWithYellowBG";
            this.rdoRealCursorWithYellowBG.Size = new System.Drawing.Size(251, 16);
            this.rdoRealCursorWithYellowBG.TabIndex = 1;
            this.rdoRealCursorWithYellowBG.TabStop = true;
            this.rdoRealCursorWithYellowBG.Text = "半透明光源，提醒但比較不會阻擋畫面資訊";
            this.rdoRealCursorWithYellowBG.UseVisualStyleBackColor = true;
            // 
            // rdoRealCursor
            // 
            this.rdoRealCursor.AutoSize = true;
            this.rdoRealCursor.Location = new System.Drawing.Point(12, 56);
            this.rdoRealCursor.Name = "rdoRealCursor";
            this.rdoRealCursor.Size = new System.Drawing.Size(71, 16);
            this.rdoRealCursor.TabIndex = 2;
            this.rdoRealCursor.TabStop = true;
            this.rdoRealCursor.Text = "標準游標";
            this.rdoRealCursor.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(107, 78);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "確定";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(188, 78);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "取消";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // frmCursorConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 111);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.rdoRealCursor);
            this.Controls.Add(this.rdoRealCursorWithYellowBG);
            this.Controls.Add(this.rdoBrinoliaCursor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCursorConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "錄影游標設定";
            this.Load += new System.EventHandler(this.frmCursorConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public frmCursorConfig()
        {
            InitializeComponent();
        }

        private void frmCursorConfig_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            // chkSymeRexCursor takes precedence and defaults to "1", so a fresh install selects
            // the large cursor. If both flags are "1", the first radio still wins; the yellow
            // background is chosen only when the first flag is not "1" and the second is.
            if (FsRegistry.GetSetting("configure", "chkSymeRexCursor", "1") == "1")
            {
                this.rdoBrinoliaCursor.Checked = true;
            }
            else if (FsRegistry.GetSetting("configure", "chkCursorYellowBG", "0") == "1")
            {
                this.rdoRealCursorWithYellowBG.Checked = true;
            }
            else
            {
                this.rdoRealCursor.Checked = true;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Both flags are always written together, so at most one of them is "1" after OK. If
            // no radio is checked, neither flag changes.
            if (this.rdoBrinoliaCursor.Checked)
            {
                FsRegistry.SaveSetting("configure", "chkSymeRexCursor", "1");
                FsRegistry.SaveSetting("configure", "chkCursorYellowBG", "0");
            }
            else if (this.rdoRealCursorWithYellowBG.Checked)
            {
                FsRegistry.SaveSetting("configure", "chkSymeRexCursor", "0");
                FsRegistry.SaveSetting("configure", "chkCursorYellowBG", "1");
            }
            else if (this.rdoRealCursor.Checked)
            {
                FsRegistry.SaveSetting("configure", "chkSymeRexCursor", "0");
                FsRegistry.SaveSetting("configure", "chkCursorYellowBG", "0");
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
    }
}
