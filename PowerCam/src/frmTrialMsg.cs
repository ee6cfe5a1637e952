/*
 * Loads its text on Load and offers one action: cmdRegister_Click picks a registration route and
 * then reads the licence state again. Only a registered state closes it with OK and clears
 * Global.IsExpired; otherwise it stays open for another try.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Trial notice shown before recording when the trial is over. Register runs the registration
    /// and ends with OK once the copy is registered; every other way out is Cancel.
    /// </summary>
    public class frmTrialMsg : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lMsg;
        private Button cmdRegister;
        private Button cmdCancel;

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
            this.cmdRegister = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lMsg
            // 
            this.lMsg.Location = new System.Drawing.Point(12, 12);
            this.lMsg.Name = "lMsg";
            this.lMsg.Size = new System.Drawing.Size(336, 60);
            this.lMsg.TabIndex = 0;
            // 
            // cmdRegister
            // 
            this.cmdRegister.Location = new System.Drawing.Point(142, 78);
            this.cmdRegister.Name = "cmdRegister";
            this.cmdRegister.Size = new System.Drawing.Size(100, 25);
            this.cmdRegister.TabIndex = 1;
            this.cmdRegister.Text = "Register";
            this.cmdRegister.UseVisualStyleBackColor = true;
            this.cmdRegister.Click += new System.EventHandler(this.cmdRegister_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(248, 78);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 25);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmTrialMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(360, 115);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdRegister);
            this.Controls.Add(this.lMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTrialMsg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmTrialMsg";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmTrialMsg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public frmTrialMsg()
        {
            InitializeComponent();
        }

        private void frmTrialMsg_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            this.Text = Global.MsgTitle;
            lMsg.Text = Lang.GetResource(this.Name, "msgExpired", "The trial period is over. Please register to go on recording.");
        }

        /// <summary>
        /// The same path as the add-in's Register command: the registration program, or the
        /// registration dialog where HKLM can be written.
        /// </summary>
        private void cmdRegister_Click(object sender, EventArgs e)
        {
            // RegisterTest picks the route: false runs the program directly, and true shows
            // frmRegister modally over this window. The registration dialog's own result is
            // ignored, and the check below decides instead.
            if (!Register.RegisterTest())
            {
                Global.ShExecAndWait(Global.AppPath + "\\register.exe", "register", true);
            }
            else
            {
                using (frmRegister frmRegisterObj = new frmRegister())
                {
                    frmRegisterObj.ShowDialog(this);
                }
            }

            if (Register.CheckExpireDate() == 9999)
            {
                // Cleared so the shared expired flag matches the registered state just read.
                Global.IsExpired = false;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
