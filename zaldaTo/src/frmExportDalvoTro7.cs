namespace zaldaTo
{
    using PowerCam;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// A dialog that runs the DalvoTro7 export once, shortly after it opens, into the package
    /// folder "&lt;project file&gt;.e7" (or ".e7(1)", ".e7(2)" ... when that exists).
    /// </summary>
    public class frmExportDalvoTro7 : Form
    {
        private bool m_bCancel = false;
        private IContainer components;
        private Label lPath;
        private Label txtConvert;
        private ProgressBar ProgressBar1;
        private Button cmdCancel;
        private Timer Timer1;
        private string m_strCancel = "";
        private string m_strExit = "";
        private string m_strDalvoTro7Folder = "";
        private string m_strConvertDalvoTro7 = "";

        public frmExportDalvoTro7()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lPath = new System.Windows.Forms.Label();
            this.txtConvert = new System.Windows.Forms.Label();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.lPath.Location = new System.Drawing.Point(17, 7);
            this.lPath.Name = "lPath";
            this.lPath.Size = new System.Drawing.Size(425, 25);
            this.lPath.Text = "Publish Path:";
            this.txtConvert.Location = new System.Drawing.Point(17, 39);
            this.txtConvert.Name = "txtConvert";
            this.txtConvert.Size = new System.Drawing.Size(425, 25);
            this.txtConvert.Text = "Convert to DalvoTro7.";
            this.ProgressBar1.Location = new System.Drawing.Point(9, 79);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(425, 17);
            this.cmdCancel.Location = new System.Drawing.Point(369, 111);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(65, 25);
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            this.Timer1.Interval = 300;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 146);
            this.Controls.Add(this.lPath);
            this.Controls.Add(this.txtConvert);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmExportDalvoTro7";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Convert to DalvoTro7";
            this.Load += new System.EventHandler(this.frmExportDalvoTro7_Load);
            this.ResumeLayout(false);
        }

        private void frmExportDalvoTro7_Load(object sender, EventArgs e)
        {
            // With no control box, the Cancel/Exit button is the only way to close the dialog.
            this.ControlBox = false;
            this.m_strDalvoTro7Folder = Global.SingleProjectFile + ".e7";
            int nSuffix = 0;
            // The first free name among ".e7", ".e7(1)", ".e7(2)" and so on is used, so an
            // existing package is never written into.
            while (Directory.Exists(this.m_strDalvoTro7Folder))
            {
                nSuffix++;
                this.m_strDalvoTro7Folder = Global.SingleProjectFile + ".e7(" + nSuffix.ToString() + ")";
            }
            this.m_strCancel = Lang.GetResource("frmCommon", "msgCancel", "");
            this.m_strExit = Lang.GetResource("frmCommon", "btnExit", "");
            this.m_strConvertDalvoTro7 = Lang.GetResource(this.Name, "txtConvertDalvoTro7", "");
            Lang.FormCultureLanguage(this);
            // The path is appended after FormCultureLanguage so that it follows the translated
            // caption.
            this.lPath.Text += " " + this.m_strDalvoTro7Folder;
            // As in frmExportDalvoTro9: the conversion holds the UI thread, so it starts from the
            // timer once the form is shown.
            this.Timer1.Enabled = true;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // The button text doubles as state. Before the conversion ends, a click sets the
            // cancel flag. Once the text reads Exit, a click closes the dialog.
            if (this.cmdCancel.Text != this.m_strExit)
            {
                this.m_bCancel = true;
            }
            else
            {
                base.Close();
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so the conversion starts only once.
            this.Timer1.Enabled = false;

            // The flag is passed by ref so the helper reads the value set by cmdCancel_Click.
            bool bSuccess = CZaldaToHelper.ConvertToDalvoTro7(this, this.txtConvert, this.ProgressBar1, this.m_strCancel, this.m_strConvertDalvoTro7, this.m_strDalvoTro7Folder, ref this.m_bCancel, CZaldaToHelper.MSG_TYPE.EXPORT);

            this.cmdCancel.Text = this.m_strExit;
            if (bSuccess)
            {
                MessageBox.Show(this, Lang.GetResource(this.Name, "msgExportDalvoTro7Success", ""));
                base.Close();
            }
            else
            {
                // On failure or cancel the dialog stays open with its status greyed out, until
                // Exit is clicked.
                this.txtConvert.ForeColor = Color.FromArgb(0x60, 0x60, 0x60);
            }
        }
    }
}
