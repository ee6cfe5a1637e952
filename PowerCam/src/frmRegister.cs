/*
 * On load it reads the licence state from Register.CheckExpireDate and shows it. Register runs the
 * external program; if the copy is still not registered afterwards, it refreshes the text and
 * stays open for another try. Cancel closes the dialog through the button's own DialogResult.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Registration dialog, shown where HKLM can be written. It shows the licence state; Register
    /// runs the registration program, which checks the licence and writes it. This dialog writes no
    /// key: it ends with OK only when CheckExpireDate afterwards reports a registered copy.
    /// </summary>
    public class frmRegister : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lState;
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

        private void InitializeComponent()
        {
            this.lState = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lState
            // 
            this.lState.Location = new System.Drawing.Point(12, 12);
            this.lState.Name = "lState";
            this.lState.Size = new System.Drawing.Size(316, 36);
            this.lState.TabIndex = 0;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(172, 56);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 25);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "Register";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(253, 56);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmRegister
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(340, 93);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lState);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRegister";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmRegister";
            this.Load += new System.EventHandler(this.frmRegister_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public frmRegister()
        {
            InitializeComponent();
        }

        private void frmRegister_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            // This is set after the language pass, so Global.MsgTitle is the caption that stays.
            this.Text = Global.MsgTitle;
            ShowState();
        }

        private void ShowState()
        {
            int nExpireDate = Register.CheckExpireDate();
            // 9999 is taken as registered, 0 or more as trial days left, and anything negative as
            // expired. For example, 12 shows "12 days are left in the trial."
            if (nExpireDate == 9999)
                lState.Text = Lang.GetResource(this.Name, "msgRegistered", "This copy is registered.");
            else if (nExpireDate >= 0)
                lState.Text = Lang.GetResource(this.Name, "msgDaysLeft", "%s days are left in the trial.").Replace("%s", nExpireDate.ToString());
            else
                lState.Text = Lang.GetResource(this.Name, "msgExpired", "The trial period is over.");
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            Global.ShExecAndWait(Global.AppPath + "\\register.exe", "register", true);

            // Only the state read after the program has returned decides the result. Nothing the
            // program itself reports is used.
            if (Register.CheckExpireDate() == 9999)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            ShowState();
        }
    }
}
