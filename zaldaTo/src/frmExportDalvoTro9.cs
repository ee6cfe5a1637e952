/*
 * Dialog that exports the current project to a DalvoTro9 file beside the project file. Load reads
 * the text strings and enables the timer. The first tick turns the timer off, picks a free file
 * name and runs CZaldaToHelper.ConvertToDalvoTro9 on the UI thread. While that runs, the Cancel
 * button sets m_bCancel, which the helper reads by ref. Afterwards the button becomes Exit and
 * closes the dialog.
 */
namespace zaldaTo
{
    using PowerCam;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// A dialog that runs the DalvoTro9 export once, shortly after it opens.
    /// </summary>
    public class frmExportDalvoTro9 : Form
    {
        /// <summary>
        /// Passed by ref to the helper, which resets it to false before converting.
        /// </summary>
        private bool m_bCancel = false;
        private Button cmdCancel;
        private IContainer components;
        private Label lNote;
        private Label lPath;
        private ProgressBar ProgressBar1;
        private string m_strFinish = "";
        private string m_strCancel = "";
        private string m_strExit = "";

        private string m_strDalvoTro9File = "";
        private string m_strConvertDalvoTro9 = "";

        private Label txtConvert;
        private Timer Timer1;

        public frmExportDalvoTro9()
        {
            this.InitializeComponent();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // The button shows m_strExit only after the export ends, so until then a click
            // requests a cancel instead of closing.
            if (this.cmdCancel.Text != this.m_strExit)
            {
                this.m_bCancel = true;
            }
            else
            {
                base.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmExportDalvoTro9_Load(object sender, EventArgs e)
        {
            // With the control box hidden the title bar offers no close, leaving the button as the
            // way out.
            this.ControlBox = false;
            this.m_strDalvoTro9File = Global.SingleProjectFile + ".ecm";
            this.m_strFinish = Lang.GetResource("frmCommon", "msgFinish", "");
            this.m_strCancel = Lang.GetResource("frmCommon", "msgCancel", "");
            this.m_strExit = Lang.GetResource("frmCommon", "btnExit", "");
            this.m_strConvertDalvoTro9 = Lang.GetResource(this.Name, "txtConvertDalvoTro9", "");

            Lang.FormCultureLanguage(this);
            this.Timer1.Enabled = true;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lNote = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.txtConvert = new System.Windows.Forms.Label();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.lPath = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lNote
            // 
            this.lNote.ForeColor = System.Drawing.Color.Teal;
            this.lNote.Location = new System.Drawing.Point(9, 151);
            this.lNote.Name = "lNote";
            this.lNote.Size = new System.Drawing.Size(425, 89);
            this.lNote.TabIndex = 9;
            this.lNote.Text = "1. fill URL, account, password";
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(377, 111);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(65, 25);
            this.cmdCancel.TabIndex = 8;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(9, 79);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(425, 17);
            this.ProgressBar1.TabIndex = 7;
            // 
            // txtConvert
            // 
            this.txtConvert.Location = new System.Drawing.Point(17, 39);
            this.txtConvert.Name = "txtConvert";
            this.txtConvert.Size = new System.Drawing.Size(425, 25);
            this.txtConvert.TabIndex = 6;
            this.txtConvert.Text = "Convert to DalvoTro9.";
            // 
            // Timer1
            // 
            this.Timer1.Interval = 300;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // lPath
            // 
            this.lPath.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lPath.Location = new System.Drawing.Point(17, 7);
            this.lPath.Name = "lPath";
            this.lPath.Size = new System.Drawing.Size(425, 25);
            this.lPath.TabIndex = 5;
            this.lPath.Text = "Publish Path:";
            // 
            // frmExportDalvoTro9
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 246);
            this.Controls.Add(this.lNote);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.txtConvert);
            this.Controls.Add(this.lPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmExportDalvoTro9";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmExportDalvoTro9";
            this.Load += new System.EventHandler(this.frmExportDalvoTro9_Load);
            this.ResumeLayout(false);

        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            // Disabled first so the export runs only once.
            this.Timer1.Enabled = false;

            int nSuffix = 0;
            // Adds a counter until the name is free: if P.ecm exists it tries P(1).ecm, then
            // P(2).ecm, and so on.
            while (File.Exists(this.m_strDalvoTro9File))
            {
                nSuffix++;
                this.m_strDalvoTro9File = Global.SingleProjectFile + "(" + nSuffix.ToString() + ").ecm";
            }
            this.lPath.Text += " " + this.m_strDalvoTro9File;

            bool bSuccess = CZaldaToHelper.ConvertToDalvoTro9(this, this.txtConvert, this.ProgressBar1, this.m_strCancel, this.m_strConvertDalvoTro9, this.m_strDalvoTro9File, ref this.m_bCancel, CZaldaToHelper.MSG_TYPE.EXPORT);

            // Set after the helper returns, so the next click closes the dialog.
            this.cmdCancel.Text = this.m_strExit;
            if (bSuccess)
            {
                MessageBox.Show(this, Lang.GetResource(this.Name, "msgExportDalvoTro9Success", ""));
                base.Close();
            }
            else
            {
                // On failure the dialog stays open, showing the helper's last message in gray.
                this.txtConvert.ForeColor = Color.FromArgb(0x60, 0x60, 0x60);
            }
        }

    }
}
