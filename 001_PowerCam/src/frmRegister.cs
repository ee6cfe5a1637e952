using System;
using System.Globalization;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Registration dialog. It shows the machine code and takes the serial number (four groups
    /// of four hex digits); the registration program checks the serial and writes the licence.
    /// This dialog writes no key: it ends with OK only when CheckExpireDate afterwards reports a
    /// registered copy, otherwise the registration is refused.
    /// </summary>
    public class frmRegister : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lState;
        private Label lMachineKey;
        private TextBox txtMachineKey;
        private Label lSN;
        private TextBox txtSN;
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
            this.lMachineKey = new System.Windows.Forms.Label();
            this.txtMachineKey = new System.Windows.Forms.TextBox();
            this.lSN = new System.Windows.Forms.Label();
            this.txtSN = new System.Windows.Forms.TextBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lState
            // 
            this.lState.Location = new System.Drawing.Point(12, 12);
            this.lState.Name = "lState";
            this.lState.Size = new System.Drawing.Size(316, 18);
            this.lState.TabIndex = 0;
            // 
            // lMachineKey
            // 
            this.lMachineKey.AutoSize = true;
            this.lMachineKey.Location = new System.Drawing.Point(12, 42);
            this.lMachineKey.Name = "lMachineKey";
            this.lMachineKey.TabIndex = 1;
            this.lMachineKey.Text = "Machine code";
            // 
            // txtMachineKey
            // 
            this.txtMachineKey.Location = new System.Drawing.Point(120, 39);
            this.txtMachineKey.Name = "txtMachineKey";
            this.txtMachineKey.ReadOnly = true;
            this.txtMachineKey.Size = new System.Drawing.Size(208, 21);
            this.txtMachineKey.TabIndex = 2;
            this.txtMachineKey.TabStop = false;
            // 
            // lSN
            // 
            this.lSN.AutoSize = true;
            this.lSN.Location = new System.Drawing.Point(12, 72);
            this.lSN.Name = "lSN";
            this.lSN.TabIndex = 3;
            this.lSN.Text = "Serial number";
            // 
            // txtSN
            // 
            this.txtSN.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtSN.Location = new System.Drawing.Point(120, 69);
            this.txtSN.MaxLength = 19;
            this.txtSN.Name = "txtSN";
            this.txtSN.Size = new System.Drawing.Size(208, 21);
            this.txtSN.TabIndex = 4;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(172, 104);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 25);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.Text = "Register";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(253, 104);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmRegister
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(340, 141);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.txtSN);
            this.Controls.Add(this.lSN);
            this.Controls.Add(this.txtMachineKey);
            this.Controls.Add(this.lMachineKey);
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
            this.Text = Global.MsgTitle;

            int nExpireDate = Register.CheckExpireDate();
            if (nExpireDate == 9999)
                lState.Text = Lang.GetResource(this.Name, "msgRegistered", "This copy is registered.");
            else if (nExpireDate >= 0)
                lState.Text = Lang.GetResource(this.Name, "msgDaysLeft", "%s days are left in the trial.").Replace("%s", nExpireDate.ToString());
            else
                lState.Text = Lang.GetResource(this.Name, "msgExpired", "The trial period is over.");

            try
            {
                txtMachineKey.Text = Register.GetMachineKey();
            }
            catch
            {
                // No network interface: no machine code to show.
                txtMachineKey.Text = "";
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // "XXXX-XXXX-XXXX-XXXX" or the 16 digits run together.
            string strSN = txtSN.Text.Replace("-", "").Trim();
            long nDummy;
            if (strSN.Length != 16 || !long.TryParse(strSN, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out nDummy))
            {
                MessageBox.Show(Lang.GetResource(this.Name, "msgSNFormat", "Please enter the serial number as XXXX-XXXX-XXXX-XXXX."), Global.MsgTitle);
                txtSN.Focus();
                return;
            }

            Global.ShExecAndWait(Global.AppPath + "\\register.exe", "register " + strSN, true);

            if (Register.CheckExpireDate() == 9999)
            {
                MessageBox.Show(Lang.GetResource(this.Name, "msgRegOK", "Registration succeeded."), Global.MsgTitle);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show(Lang.GetResource(this.Name, "msgRegFail", "Registration failed. The serial number was not accepted."), Global.MsgTitle);
            }
        }
    }
}
