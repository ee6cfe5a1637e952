/*
 * Shows a fixed, centred dialog that fills its labels on Load from language resources, each with
 * an English default text, substituting the values for %s. OK or Escape closes it.
 */
using System;
using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Program name, the version of this library and the licence state.
    /// </summary>
    public class frmAbout : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lName;
        private Label lVersion;
        private Label lLicence;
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
            this.lName = new System.Windows.Forms.Label();
            this.lVersion = new System.Windows.Forms.Label();
            this.lLicence = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lName
            // 
            this.lName.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 12F, System.Drawing.FontStyle.Bold);
            this.lName.Location = new System.Drawing.Point(12, 12);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(276, 24);
            this.lName.TabIndex = 0;
            // 
            // lVersion
            // 
            this.lVersion.Location = new System.Drawing.Point(12, 44);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(276, 18);
            this.lVersion.TabIndex = 1;
            // 
            // lLicence
            // 
            this.lLicence.Location = new System.Drawing.Point(12, 66);
            this.lLicence.Name = "lLicence";
            this.lLicence.Size = new System.Drawing.Size(276, 18);
            this.lLicence.TabIndex = 2;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(213, 94);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 25);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // frmAbout
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdOK;
            this.ClientSize = new System.Drawing.Size(300, 131);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lLicence);
            this.Controls.Add(this.lVersion);
            this.Controls.Add(this.lName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmAbout";
            this.Load += new System.EventHandler(this.frmAbout_Load);
            this.ResumeLayout(false);
        }

        public frmAbout()
        {
            InitializeComponent();
        }

        private void frmAbout_Load(object sender, EventArgs e)
        {
            Lang.FormCultureLanguage(this);
            this.Text = Global.MsgTitle;
            lName.Text = Global.MsgTitle;
            lVersion.Text = Lang.GetResource(this.Name, "msgVersion", "Version %s").Replace("%s", typeof(frmAbout).Assembly.GetName().Version.ToString(3));

            // A result of 9999 selects the registered text. Any other value from 0 up is shown as
            // days left, so 0 gives "Trial version, 0 days left". Negative values select the
            // expired text.
            int nExpireDate = Register.CheckExpireDate();
            if (nExpireDate == 9999)
                lLicence.Text = Lang.GetResource(this.Name, "msgRegistered", "Registered");
            else if (nExpireDate >= 0)
                lLicence.Text = Lang.GetResource(this.Name, "msgTrial", "Trial version, %s days left").Replace("%s", nExpireDate.ToString());
            else
                lLicence.Text = Lang.GetResource(this.Name, "msgExpired", "Trial version, expired");
        }
    }
}
