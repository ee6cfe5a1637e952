/*
 * Each button carries its own DialogResult, so a click closes the modal dialog with Yes, No or
 * Cancel without any handler, and Enter answers Yes.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Asks a question with three buttons whose texts the caller gives; returns Yes, No or
    /// Cancel (closing the window or Esc is Cancel).
    /// </summary>
    public class frmYesNoCancel : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lMsg;
        private Button btnYes;
        private Button btnNo;
        private Button btnCancel;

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
            this.lMsg = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lMsg
            // 
            this.lMsg.Location = new System.Drawing.Point(12, 12);
            this.lMsg.Name = "lMsg";
            this.lMsg.Size = new System.Drawing.Size(376, 72);
            this.lMsg.TabIndex = 0;
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(60, 94);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(100, 25);
            this.btnYes.TabIndex = 1;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(170, 94);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(100, 25);
            this.btnNo.TabIndex = 2;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(280, 94);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmYesNoCancel
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 131);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.lMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmYesNoCancel";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmYesNoCancel";
            this.ResumeLayout(false);
        }

        public frmYesNoCancel(string msg, string yesText, string noText, string cancelText)
        {
            InitializeComponent();
            Lang.FormCultureLanguage(this);
            // After the language pass, Global.MsgTitle replaces the caption and the caller's
            // message replaces the label text.
            this.Text = Global.MsgTitle;
            lMsg.Text = msg;
            // An empty text keeps the button's own (localised) caption.
            if (!string.IsNullOrEmpty(yesText)) btnYes.Text = yesText;
            if (!string.IsNullOrEmpty(noText)) btnNo.Text = noText;
            if (!string.IsNullOrEmpty(cancelText)) btnCancel.Text = cancelText;
        }
    }
}
