/*
 * Drives the MP4 publishing dialog. It reads the open project's size, webcam and duration from
 * Global.Fsp to fill the resolution, quality and webcam choices, and lets the user set a custom
 * output size or bitrate. Publish only starts a one-shot timer, and that timer's tick does the
 * whole export on the UI thread: it copies a template folder, runs the native fs2mp4 conversion
 * while polling its status, extracts a cover frame with ffmpeg and a keyframe list, and writes
 * config.js and config_quiz.js for the player page, with chapter times shifted by pause-video
 * notes and snapped to keyframes. The cancel button's text doubles as state: unless it reads the
 * exit text, a click only sets m_bCancel, which the polling loops check between DoEvents calls.
 * When the target folder already exists, the output is built under a fresh name and swapped in at
 * the end through a .bak folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices; 
using System.Diagnostics;
using System.Threading;
using System.Xml;
using PowerCam;
using Newtonsoft.Json;
using System.Text;

namespace zaldaTo
{
    public class frmExportMp4 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Receives the webcam overlay rectangle as width, height, top and left in output pixels;
        /// SetSubVideoArea passes it only when the scaled overlay fits inside the output frame.
        /// </summary>
        [DllImport("fsOptimize.dll")]
        private static extern void SetVideoAreaInMp4(int nWidth, int nHeight, int nTop, int nLeft);
        /// <summary>
        /// Receives the bitrate in kbps chosen from the quality setting: the interpolated
        /// CalculateVbps value for Default and High, or the custom box value for Custom.
        /// </summary>
        [DllImport("fsOptimize.dll")]
        private static extern void SetCustomBitrate(int nCustomBitrate);
        /// <summary>
        /// ConvertToMp4 passes 1 for the Custom quality choice and 0 for Default and High, as an
        /// int flag rather than a bool.
        /// </summary>
        [DllImport("fsOptimize.dll")]
        private static extern void SetForceCustomBitrate(int bForceCustomBitrate);
        
        /// <summary>
        /// Bounds in kbps shared by the custom bitrate box when it loses focus and by the suggested
        /// value from GetHighQualityBitrate.
        /// </summary>
        private const int CUSTOM_BITRATE_MIN = 300;
        private const int CUSTOM_BITRATE_MAX = 12000;
        /// <summary>
        /// Bitrate per output pixel used for the suggested custom value; for 1920x1080 it gives
        /// 2073600 * 0.00058 = 1202.7, rounded to 1203 kbps.
        /// </summary>
        private const double HIGH_QUALITY_BITRATE_FACTOR = 0.00058; // 720p : 540 kbps
        
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lPath;
        private System.Windows.Forms.Label lResolution;
        private System.Windows.Forms.ComboBox cmbResolution;
        private System.Windows.Forms.Label lWidth;
        private System.Windows.Forms.TextBox txtWidth;
        private System.Windows.Forms.Label lHeight;
        private System.Windows.Forms.TextBox txtHeight;
        private System.Windows.Forms.CheckBox chkKeepRatio;
        private System.Windows.Forms.Label lCurRes;
        private System.Windows.Forms.Label lTip;
        private System.Windows.Forms.Label lQuality;
        private System.Windows.Forms.ComboBox cmbQuality;
        private System.Windows.Forms.TextBox TxtCustomBitrate;
        private System.Windows.Forms.Label lBitrateUnit;
        private System.Windows.Forms.Label lWebcam;
        private System.Windows.Forms.ComboBox cmbWebcamPos;
        private System.Windows.Forms.Label lWebcamSize;
        private System.Windows.Forms.ComboBox cmbWebcamSize;
        private System.Windows.Forms.ProgressBar ProgressBar1;
        private System.Windows.Forms.Label txtConvert;
        private System.Windows.Forms.Button cmdPublish;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Timer Timer1;
        private System.Windows.Forms.Label lNoVideoPromote;

        /// <summary>
        /// Output folder path. It starts as the project file name plus .mp4 and may be replaced by
        /// the Save As choice; during the timer tick it temporarily points at a numbered folder
        /// while the target already exists.
        /// </summary>
        private string          m_strMp4Folder;        
        private string          m_strFinish;        
        private string          m_strCancel;        
        /// <summary>
        /// Besides being the button caption, m_strExit is the value cmdCancel_Click compares the
        /// button text against to decide between closing and cancelling.
        /// </summary>
        private string          m_strExit;        
        private string          m_str2GB;
        private string          m_strGetKeyframeError;
        private string          m_strGetCoverError;
        private string          m_strConvertMp4;
        private string          m_strExport;
        
        /// <summary>
        /// Set by cmdCancel_Click and polled by the conversion loops; each conversion method resets
        /// it to false before starting, so an earlier cancel does not carry over.
        /// </summary>
        private bool            m_bCancel;
        /// <summary>
        /// Output size in pixels. Load sets it to the project size rounded down to a multiple of 4,
        /// the Apply methods use it as the aspect ratio, and cmdPublish_Click overwrites it with
        /// the box values when Custom is chosen.
        /// </summary>
        private int             m_nFsWidth;
        private int             m_nFsHeight;
        /// <summary>
        /// Last width and height applied to the custom boxes; the TextChanged handlers compare the
        /// box text with these to decide whether to show the Enter hint.
        /// </summary>
        private int             m_nOldFsWidth;
        private int             m_nOldFsHeight;
        /// <summary>
        /// Rounded project size captured in Load and not changed afterwards; SetSubVideoArea
        /// compares the output size against it to scale the webcam overlay.
        /// </summary>
        private int             m_nSrcFsWidth;
        private int             m_nSrcFsHeight;
        /// <summary>
        /// Set at publish to true when the webcam position list is enabled and not on the none
        /// entry.
        /// </summary>
        private bool            m_bHasExportVideo;

        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        static extern void DrawImageToFit(string strDstFileName, string strSrcFileName);		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, not on the
			// finalizer path where disposing is false.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.lPath = new System.Windows.Forms.Label();
            this.lResolution = new System.Windows.Forms.Label();
            this.cmbResolution = new System.Windows.Forms.ComboBox();
            this.lWidth = new System.Windows.Forms.Label();
            this.txtWidth = new System.Windows.Forms.TextBox();
            this.lHeight = new System.Windows.Forms.Label();
            this.txtHeight = new System.Windows.Forms.TextBox();
            this.chkKeepRatio = new System.Windows.Forms.CheckBox();
            this.lCurRes = new System.Windows.Forms.Label();
            this.lTip = new System.Windows.Forms.Label();
            this.lQuality = new System.Windows.Forms.Label();
            this.cmbQuality = new System.Windows.Forms.ComboBox();
            this.TxtCustomBitrate = new System.Windows.Forms.TextBox();
            this.lBitrateUnit = new System.Windows.Forms.Label();
            this.lWebcam = new System.Windows.Forms.Label();
            this.cmbWebcamPos = new System.Windows.Forms.ComboBox();
            this.lWebcamSize = new System.Windows.Forms.Label();
            this.cmbWebcamSize = new System.Windows.Forms.ComboBox();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.txtConvert = new System.Windows.Forms.Label();
            this.cmdPublish = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.lNoVideoPromote = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lPath
            // 
            this.lPath.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lPath.Location = new System.Drawing.Point(16, 8);
            this.lPath.Name = "lPath";
            this.lPath.Size = new System.Drawing.Size(425, 25);
            this.lPath.TabIndex = 0;
            this.lPath.Text = "Publish Path:";
            // 
            // lResolution
            // 
            this.lResolution.Location = new System.Drawing.Point(8, 42);
            this.lResolution.Name = "lResolution";
            this.lResolution.Size = new System.Drawing.Size(73, 17);
            this.lResolution.TabIndex = 1;
            this.lResolution.Text = "Output size:";
            this.lResolution.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbResolution
            // 
            this.cmbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResolution.FormattingEnabled = true;
            this.cmbResolution.Location = new System.Drawing.Point(88, 40);
            this.cmbResolution.Name = "cmbResolution";
            this.cmbResolution.Size = new System.Drawing.Size(81, 20);
            this.cmbResolution.TabIndex = 2;
            this.cmbResolution.SelectedIndexChanged += new System.EventHandler(this.cmbResolution_SelectedIndexChanged);
            // 
            // lWidth
            // 
            this.lWidth.Location = new System.Drawing.Point(176, 42);
            this.lWidth.Name = "lWidth";
            this.lWidth.Size = new System.Drawing.Size(31, 17);
            this.lWidth.TabIndex = 3;
            this.lWidth.Text = "width";
            this.lWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lWidth.Visible = false;
            // 
            // txtWidth
            // 
            this.txtWidth.Location = new System.Drawing.Point(208, 41);
            this.txtWidth.MaxLength = 4;
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.Size = new System.Drawing.Size(41, 22);
            this.txtWidth.TabIndex = 4;
            this.txtWidth.Text = "1920";
            this.txtWidth.Visible = false;
            this.txtWidth.WordWrap = false;
            this.txtWidth.TextChanged += new System.EventHandler(this.txtWidth_TextChanged);
            this.txtWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtWidth_KeyPress);
            this.txtWidth.Leave += new System.EventHandler(this.txtWidth_Leave);
            // 
            // lHeight
            // 
            this.lHeight.Location = new System.Drawing.Point(256, 42);
            this.lHeight.Name = "lHeight";
            this.lHeight.Size = new System.Drawing.Size(34, 17);
            this.lHeight.TabIndex = 5;
            this.lHeight.Text = "height";
            this.lHeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lHeight.Visible = false;
            // 
            // txtHeight
            // 
            this.txtHeight.Location = new System.Drawing.Point(296, 41);
            this.txtHeight.MaxLength = 4;
            this.txtHeight.Name = "txtHeight";
            this.txtHeight.Size = new System.Drawing.Size(41, 22);
            this.txtHeight.TabIndex = 6;
            this.txtHeight.Text = "1080";
            this.txtHeight.Visible = false;
            this.txtHeight.WordWrap = false;
            this.txtHeight.TextChanged += new System.EventHandler(this.txtHeight_TextChanged);
            this.txtHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtHeight_KeyPress);
            this.txtHeight.Leave += new System.EventHandler(this.txtHeight_Leave);
            // 
            // chkKeepRatio
            // 
            this.chkKeepRatio.AutoSize = true;
            this.chkKeepRatio.Checked = true;
            this.chkKeepRatio.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkKeepRatio.Location = new System.Drawing.Point(352, 41);
            this.chkKeepRatio.Name = "chkKeepRatio";
            this.chkKeepRatio.Size = new System.Drawing.Size(76, 16);
            this.chkKeepRatio.TabIndex = 7;
            this.chkKeepRatio.Text = "Keep Ratio";
            this.chkKeepRatio.UseVisualStyleBackColor = true;
            this.chkKeepRatio.Visible = false;
            // 
            // lCurRes
            // 
            this.lCurRes.AutoSize = true;
            this.lCurRes.Location = new System.Drawing.Point(88, 72);
            this.lCurRes.Name = "lCurRes";
            this.lCurRes.Size = new System.Drawing.Size(167, 12);
            this.lCurRes.TabIndex = 8;
            this.lCurRes.Text = "目前的教材解析度：1920x1080";
            // 
            // lTip
            // 
            this.lTip.AutoSize = true;
            this.lTip.ForeColor = System.Drawing.Color.Red;
            this.lTip.Location = new System.Drawing.Point(256, 65);
            this.lTip.Name = "lTip";
            this.lTip.Size = new System.Drawing.Size(117, 12);
            this.lTip.TabIndex = 9;
            this.lTip.Text = "* 請按 Enter 套用變更";
            this.lTip.Visible = false;
            // 
            // lQuality
            // 
            this.lQuality.Location = new System.Drawing.Point(8, 98);
            this.lQuality.Name = "lQuality";
            this.lQuality.Size = new System.Drawing.Size(73, 17);
            this.lQuality.TabIndex = 10;
            this.lQuality.Text = "Quality:";
            this.lQuality.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbQuality
            // 
            this.cmbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbQuality.FormattingEnabled = true;
            this.cmbQuality.Location = new System.Drawing.Point(88, 96);
            this.cmbQuality.Name = "cmbQuality";
            this.cmbQuality.Size = new System.Drawing.Size(81, 20);
            this.cmbQuality.TabIndex = 11;
            this.cmbQuality.SelectedIndexChanged += new System.EventHandler(this.cmbQuality_SelectedIndexChanged);
            // 
            // TxtCustomBitrate
            // 
            this.TxtCustomBitrate.Location = new System.Drawing.Point(184, 97);
            this.TxtCustomBitrate.MaxLength = 5;
            this.TxtCustomBitrate.Name = "TxtCustomBitrate";
            this.TxtCustomBitrate.Size = new System.Drawing.Size(41, 22);
            this.TxtCustomBitrate.TabIndex = 12;
            this.TxtCustomBitrate.Text = "0";
            this.TxtCustomBitrate.Visible = false;
            this.TxtCustomBitrate.WordWrap = false;
            this.TxtCustomBitrate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtCustomBitrate_KeyPress);
            this.TxtCustomBitrate.Leave += new System.EventHandler(this.TxtCustomBitrate_Leave);
            // 
            // lBitrateUnit
            // 
            this.lBitrateUnit.Location = new System.Drawing.Point(232, 98);
            this.lBitrateUnit.Name = "lBitrateUnit";
            this.lBitrateUnit.Size = new System.Drawing.Size(49, 17);
            this.lBitrateUnit.TabIndex = 13;
            this.lBitrateUnit.Text = "kbps";
            this.lBitrateUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lBitrateUnit.Visible = false;
            // 
            // lWebcam
            // 
            this.lWebcam.Location = new System.Drawing.Point(8, 130);
            this.lWebcam.Name = "lWebcam";
            this.lWebcam.Size = new System.Drawing.Size(73, 17);
            this.lWebcam.TabIndex = 14;
            this.lWebcam.Text = "Webcam:";
            this.lWebcam.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbWebcamPos
            // 
            this.cmbWebcamPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebcamPos.FormattingEnabled = true;
            this.cmbWebcamPos.Location = new System.Drawing.Point(88, 128);
            this.cmbWebcamPos.Name = "cmbWebcamPos";
            this.cmbWebcamPos.Size = new System.Drawing.Size(81, 20);
            this.cmbWebcamPos.TabIndex = 15;
            this.cmbWebcamPos.SelectedIndexChanged += new System.EventHandler(this.cmbWebcamPos_SelectedIndexChanged);
            // 
            // lWebcamSize
            // 
            this.lWebcamSize.Location = new System.Drawing.Point(176, 130);
            this.lWebcamSize.Name = "lWebcamSize";
            this.lWebcamSize.Size = new System.Drawing.Size(41, 17);
            this.lWebcamSize.TabIndex = 16;
            this.lWebcamSize.Text = "Size:";
            this.lWebcamSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbWebcamSize
            // 
            this.cmbWebcamSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebcamSize.FormattingEnabled = true;
            this.cmbWebcamSize.Location = new System.Drawing.Point(224, 128);
            this.cmbWebcamSize.Name = "cmbWebcamSize";
            this.cmbWebcamSize.Size = new System.Drawing.Size(100, 20);
            this.cmbWebcamSize.TabIndex = 17;
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(16, 160);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(425, 17);
            this.ProgressBar1.TabIndex = 18;
            // 
            // txtConvert
            // 
            this.txtConvert.Location = new System.Drawing.Point(16, 192);
            this.txtConvert.Name = "txtConvert";
            this.txtConvert.Size = new System.Drawing.Size(273, 25);
            this.txtConvert.TabIndex = 19;
            this.txtConvert.Text = "Convert video to mp4.";
            // 
            // cmdPublish
            // 
            this.cmdPublish.Location = new System.Drawing.Point(304, 191);
            this.cmdPublish.Name = "cmdPublish";
            this.cmdPublish.Size = new System.Drawing.Size(65, 25);
            this.cmdPublish.TabIndex = 20;
            this.cmdPublish.Text = "Publish";
            this.cmdPublish.UseVisualStyleBackColor = true;
            this.cmdPublish.Click += new System.EventHandler(this.cmdPublish_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(376, 191);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(65, 25);
            this.cmdCancel.TabIndex = 21;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // Timer1
            // 
            this.Timer1.Interval = 300;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // lNoVideoPromote
            // 
            this.lNoVideoPromote.AutoSize = true;
            this.lNoVideoPromote.Location = new System.Drawing.Point(330, 131);
            this.lNoVideoPromote.Name = "lNoVideoPromote";
            this.lNoVideoPromote.Size = new System.Drawing.Size(50, 12);
            this.lNoVideoPromote.TabIndex = 22;
            this.lNoVideoPromote.Text = "No Video";
            this.lNoVideoPromote.Visible = false;
            // 
            // frmExportMp4
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 230);
            this.Controls.Add(this.lNoVideoPromote);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdPublish);
            this.Controls.Add(this.txtConvert);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.cmbWebcamSize);
            this.Controls.Add(this.lWebcamSize);
            this.Controls.Add(this.cmbWebcamPos);
            this.Controls.Add(this.lWebcam);
            this.Controls.Add(this.lBitrateUnit);
            this.Controls.Add(this.TxtCustomBitrate);
            this.Controls.Add(this.cmbQuality);
            this.Controls.Add(this.lQuality);
            this.Controls.Add(this.lTip);
            this.Controls.Add(this.lCurRes);
            this.Controls.Add(this.chkKeepRatio);
            this.Controls.Add(this.txtHeight);
            this.Controls.Add(this.lHeight);
            this.Controls.Add(this.txtWidth);
            this.Controls.Add(this.lWidth);
            this.Controls.Add(this.cmbResolution);
            this.Controls.Add(this.lResolution);
            this.Controls.Add(this.lPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmExportMp4";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Convert to Mp4 Movies";
            this.Load += new System.EventHandler(this.frmExportMp4_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        public frmExportMp4()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Index 2 is the Custom entry, added third in Load, so only that choice shows the bitrate
        /// box and its unit label.
        /// </summary>
        private void cmbQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bShow = (cmbQuality.SelectedIndex == 2);
            TxtCustomBitrate.Visible = bShow;
            lBitrateUnit.Visible = bShow;
        }
        
        /// <summary>
        /// Index 0 is the project's own size and index 1 is Custom; any non-zero index reveals the
        /// width, height and keep-ratio inputs.
        /// </summary>
        private void cmbResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bShow = (cmbResolution.SelectedIndex != 0);
            
            lWidth.Visible = bShow;
            txtWidth.Visible = bShow;
            lHeight.Visible = bShow;
            txtHeight.Visible = bShow;
            chkKeepRatio.Visible = bShow;
        }

        private void cmbWebcamPos_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 4 is the none entry; an overlay size has no meaning for it, so the size list
            // is disabled.
            cmbWebcamSize.Enabled = ! (cmbWebcamPos.SelectedIndex == 4);
        }
        /// <summary>
        /// Fills every choice from the open project before the dialog is shown. Hiding the control
        /// box leaves the cancel button as the only way to close the dialog, which lets its text
        /// act as the exit-or-cancel switch.
        /// </summary>
        private void frmExportMp4_Load(object sender, EventArgs e)
        {           
            ControlBox = false;

            m_strMp4Folder = Global.SingleProjectFile + ".mp4";
            m_strFinish = PowerCam.Lang.GetResource("frmCommon", "msgFinish", "");
            m_strCancel = PowerCam.Lang.GetResource("frmCommon", "msgCancel", "");
            m_strExit = PowerCam.Lang.GetResource("frmCommon", "btnExit", "");
            m_str2GB = Lang.GetResource(Name, "msg2GB", "");            
            m_strGetKeyframeError = Lang.GetResource(Name, "msgGetKeyframeError", "");
            m_strGetCoverError = Lang.GetResource(Name, "msgGetCoverError", "");
            m_strConvertMp4 = Lang.GetResource(Name, "txtConvertMp4", "");
            m_strExport = Lang.GetResource(Name, "msgExport", "Publish");
            Lang.FormCultureLanguage(this);

            lBitrateUnit.Text = "kbps";

            int nExpireDay = Register.CheckExpireDate();
            // Any value other than 9999 is shown as a remaining day count, substituted for %s in
            // the evaluation suffix appended to the caption.
            if (nExpireDay != 9999)
            {
                this.Text += (" " + Lang.GetResource(Name, "msgEval", "").Replace("%s", nExpireDay.ToString()));
            }
            cmdPublish.Text = m_strExport;
            cmdCancel.Text = m_strExit;
            int i = 0;
            
            lPath.Text = Lang.GetResource(Name, "lPath", "Path:") + " " + m_strMp4Folder;            
            //改成讀取教材的解析度
            Global.Fsp.GetFileHeaderDim(ref m_nFsWidth, ref m_nFsHeight);
            
            // 強制調整為 4 的倍數
            m_nFsWidth -= (m_nFsWidth % 4);
            m_nFsHeight -= (m_nFsHeight % 4);
            
            // With a 1366x768 project the width loses 1366 % 4 = 2 and becomes 1364, so the label
            // and the first resolution entry read 1364x768.
            lCurRes.Text += (m_nFsWidth.ToString() + "x" + m_nFsHeight.ToString());

            // The order of these two entries fixes the meaning of SelectedIndex 0 and 1, which
            // cmbResolution_SelectedIndexChanged and cmdPublish_Click rely on.
            cmbResolution.Items.Add(m_nFsWidth.ToString() + "x" + m_nFsHeight.ToString());
            cmbResolution.Items.Add(Lang.GetResource(Name, "msgCustom", "Custom"));
            cmbResolution.SelectedIndex = 0;

            // Order fixes the indexes read elsewhere: 0 Default, 1 High Quality, 2 Custom.
            cmbQuality.Items.Add(Lang.GetResource("frmExportMp4", "msgDefault", "Default"));
            cmbQuality.Items.Add(Lang.GetResource("frmExportMp4", "msgHigh", "High Quality"));
            cmbQuality.Items.Add(Lang.GetResource("frmExportMp4", "msgCustom", "Custom"));
            cmbQuality.SelectedIndex = 0;

            // Order fixes the positions SetSubVideoArea maps to corners: 0 top-right, 1
            // bottom-right, 2 top-left, 3 bottom-left, 4 none.
            cmbWebcamPos.Items.Add(Lang.GetResource("frmExportMp4", "msgRT", "top-right"));
            cmbWebcamPos.Items.Add(Lang.GetResource("frmExportMp4", "msgRB", "bottom-right"));
            cmbWebcamPos.Items.Add(Lang.GetResource("frmExportMp4", "msgLT", "top-left"));
            cmbWebcamPos.Items.Add(Lang.GetResource("frmExportMp4", "msgLB", "bottom-left"));
            cmbWebcamPos.Items.Add(Lang.GetResource("frmExportMp4", "msgNoVideo", "none"));
            try
            {
                // If the stored position cannot be converted, or is outside 0 to 4, the conversion
                // or the SelectedIndex setter throws, and the catch falls back to top-right.
                cmbWebcamPos.SelectedIndex = Convert.ToInt32(Global.Fsp.VideoPosition);
            }
            catch
            {
                cmbWebcamPos.SelectedIndex = 0;
            }
            
            int nWebCamWidth = 0, nWebCamHeight = 0;
            Global.Fsp.GetVideoResolution(ref nWebCamWidth, ref nWebCamHeight);
            bool IsNoVideo = false;
            
            // A zero width or height means the project reports no webcam. A 160x120 size still
            // fills the size list so it has entries, and the webcam controls are hidden below.
            if( nWebCamWidth * nWebCamHeight == 0 )
            {
                nWebCamWidth = 160;
                nWebCamHeight = 120;
                IsNoVideo = true;
            }
            cmbWebcamSize.Items.Clear();
            // Builds six entries from 100% down to 50% in steps of 10 with integer division; a
            // 320x240 webcam gives 320x240(100%), 288x216(90%) and so on down to 160x120(50%).
            // SetSubVideoArea parses this exact text back into numbers.
            for (i = 100; i >= 50; i = i - 10)
            {
                cmbWebcamSize.Items.Add((nWebCamWidth * i / 100).ToString() + "x" + (nWebCamHeight * i / 100).ToString() + "(" + i.ToString() + "%)");
            }
            
            int nSel = 0;
            try
            {
                int nVideoRatio = Convert.ToInt32(Global.Fsp.VideoRatio);
                // The stored ratio maps to a list index: 80 gives (100 - 80) / 10 = 2, the 80%
                // entry. A non-numeric value is caught and leaves index 0, the 100% entry.
                nSel = (100 - nVideoRatio) / 10;
            }
            catch
            {
            }
            cmbWebcamSize.SelectedIndex = nSel;
            // With no webcam, the position is reset to the first entry and the controls are
            // disabled and hidden, and the No Video label takes the position list's place; the
            // disabled list also makes m_bHasExportVideo false at publish.
            if(IsNoVideo == true)
            {
                cmbWebcamPos.SelectedIndex = 0;
                
                cmbWebcamPos.Enabled = false;
                cmbWebcamSize.Enabled = false;
                lNoVideoPromote.Location = new Point(cmbWebcamPos.Left, lNoVideoPromote.Top);
                lNoVideoPromote.Visible = true;
                cmbWebcamPos.Visible = false;
                cmbWebcamSize.Visible = false;
                lWebcamSize.Visible = false;
            }

            // The applied and source sizes both start as the rounded project size, so the Enter
            // hint stays hidden until the user edits a box.
            m_nOldFsWidth = m_nFsWidth;
            m_nOldFsHeight = m_nFsHeight;
            
            m_nSrcFsWidth = m_nFsWidth;
            m_nSrcFsHeight = m_nFsHeight;
            txtWidth.Text = m_nFsWidth.ToString();
            txtHeight.Text = m_nFsHeight.ToString();
            lTip.Visible = false;
            
            int nTotalSeconds = Global.Fsp.Duration / 1000;
            
            // Prefills the custom box from the rounded project size; 640x360 gives 230400 *
            // 0.00058 = 133.6, which the lower bound raises to 300.
            TxtCustomBitrate.Text = GetHighQualityBitrate(m_nFsWidth, m_nFsHeight, nTotalSeconds).ToString();
        }
        
        /// <summary>
        /// Builds config.js for the player page from the exported copy of the project. The keyframe
        /// file holds one time in seconds per line, converted to milliseconds; reading stops at end
        /// of file or at the first empty line. Chapter positions are then snapped to those
        /// keyframes and written, together with the title, author, output size and duration, as one
        /// JSON object.
        /// </summary>
        private void GenerateConfigJS(ProjectFsp tmpFsp, string strKeyFrameFile)
        {            
            List<int> keyframePTS = new List<int>();
            using (StreamReader sr = new StreamReader(strKeyFrameFile))
            {
                String line;
                while(true)
                {
                    line = sr.ReadLine();
                    if(line == null || line == "")
                    {
                        break;
                    }
                    // Seconds become whole milliseconds with truncation: 2.0853 becomes 2085.
                    int keyPts = (int)(float.Parse(line) * 1000);
                    keyframePTS.Add(keyPts);
                }
                sr.Close();
            }
            
            // The first chapter keeps its position. For each later chapter, the inner loop walks
            // consecutive keyframe pairs and stops at the first pair whose later keyframe is at or
            // after the chapter time; if the time is past every keyframe, it ends on the last
            // pair.
            for(int i = 1;i < tmpFsp.IndexList.Count; i++)
            {
                int pos = tmpFsp.IndexList[i].Pos;
                                
                int keyPre = 0;
                int keyNext = 0;
                for(int j = 0; j < keyframePTS.Count - 1; j++)
                {
                    keyPre = keyframePTS[j];
                    keyNext = keyframePTS[j + 1];
                    if(pos <= keyNext)
                    {
                        break;
                    }
                }
                
                // A chapter up to 200 ms before the next keyframe moves forward to it; otherwise
                // it moves back to the previous one. With keyframes 0, 2000 and 4000, a chapter at
                // 3850 becomes 4000 and one at 3000 becomes 2000. Past the last keyframe the
                // difference is negative, so the chapter moves to the last keyframe. With fewer
                // than two keyframes, both values stay 0 and the position becomes 0.
                if(keyNext - pos <= 200)
                {
                    pos = keyNext;
                }
                else
                {
                    pos = keyPre;
                }
                
                tmpFsp.IndexList[i].Pos = pos;
            }
            
            {                
                StringBuilder sb = new StringBuilder();
                using(StringWriter sw = new StringWriter(sb))
                {
                    // Width, height and every index field are written as strings, while hideSN and
                    // duration are numbers.
                    JsonWriter writer = new JsonTextWriter(sw);
                    writer.Formatting = Newtonsoft.Json.Formatting.None;
                    
                    writer.WriteStartObject();
                    
                    writer.WritePropertyName("title");
                    writer.WriteValue(tmpFsp.Title);
                    
                    writer.WritePropertyName("poster");
                    writer.WriteValue("cover.jpg");
                    
                    writer.WritePropertyName("author");
                    writer.WriteStartObject();
                    
                    writer.WritePropertyName("name");
                    writer.WriteValue(tmpFsp.Author);
                    
                    writer.WritePropertyName("photo");
                    // The photo name comes from the open project, not from tmpFsp; Timer1_Tick
                    // copies that file into the output folder under the same name.
                    writer.WriteValue(Global.Fsp.PhotoFile.ToString());
                    
                    writer.WriteEndObject();
                    
                    writer.WritePropertyName("date");
                    writer.WriteValue("");
                    
                    writer.WritePropertyName("width");
                    writer.WriteValue(m_nFsWidth.ToString());
                    
                    writer.WritePropertyName("height");
                    writer.WriteValue(m_nFsHeight.ToString());
                    
                    writer.WritePropertyName("hideSN");
                    // Written raw so it appears as an unquoted number: 0 when the project index
                    // type is OL, 1 for any other type.
                    writer.WriteRawValue(Global.Fsp.IndexType == "OL" ? "0" : "1");
                    
                    writer.WritePropertyName("duration");
                    // Integer division to whole seconds; tmpFsp.Duration already includes the
                    // pause-video time added by UpdateProjectFspTimeForPauseVideo.
                    writer.WriteValue(tmpFsp.Duration / 1000);
                    
                    
                    writer.WritePropertyName("src");
                    writer.WriteStartArray();
                    
                    writer.WriteStartObject();
                    
                    writer.WritePropertyName("src");
                    writer.WriteValue("media.mp4");
                    
                    writer.WritePropertyName("size");
                    writer.WriteStartObject();
                    writer.WritePropertyName("width");
                    writer.WriteValue(m_nFsWidth.ToString());
                    
                    writer.WritePropertyName("height");
                    writer.WriteValue(m_nFsHeight.ToString());
                    writer.WriteEndObject();
                    
                    writer.WriteEndObject();
                    
                    writer.WriteEndArray();
                    
                    
                    writer.WritePropertyName("index");
                    writer.WriteStartArray();
                    
                    // id and sn are both the 1-based position in the list left after Timer1_Tick
                    // removed the entries that have a Url.
                    for(int i = 0;i < tmpFsp.IndexList.Count; i++)
                    {
                        writer.WriteStartObject();
                        
                        writer.WritePropertyName("id");
                        writer.WriteValue((i + 1).ToString());
                        
                        writer.WritePropertyName("time");
                        writer.WriteValue(tmpFsp.IndexList[i].Pos.ToString());
                        
                        string title = tmpFsp.IndexList[i].Title;
                        
                        // A title starting with three dots marks a child chapter: the dots are
                        // removed and indent becomes 1, so ...Setup is written as Setup with
                        // indent 1.
                        bool isChild = (title.Length >= 3 && title.Substring(0, 3) == "...");
                        
                        if (isChild)
                	    {
            			    title = title.Substring(3);                			    
                	    }
                        
                        writer.WritePropertyName("title");
                        writer.WriteValue(title);
                        
                        writer.WritePropertyName("indent");
                        writer.WriteValue(isChild ? "1" : "0");
                        
                        writer.WritePropertyName("sn");
                        writer.WriteValue((i + 1).ToString());
                        
                        writer.WriteEndObject();
                    }
                    
                    writer.WriteEndArray();
                    
                    writer.WriteEndObject();
                    writer.Flush();
                    
                    try
                    {
                        using(StreamWriter configWriter = new StreamWriter(m_strMp4Folder + "\\config.js"))
                        {
                            // The JSON is passed through StringToUnicode and prefixed with var
                            // config = so the page can load it as a script. A write error is
                            // caught here, and the export continues.
                            configWriter.Write("var config = " + Global.StringToUnicode(sb.ToString()));
                            configWriter.Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the small per-quiz config object, for example {"bypass":"true"} when the quiz can
        /// be passed; GenerateQuesJS stores the result as a string value, not as a nested object.
        /// </summary>
        private string GenerateExamConfig(QuizInfo quizInfo)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);

            JsonWriter writer = new JsonTextWriter(sw);
            writer.Formatting = Newtonsoft.Json.Formatting.None;
            writer.WriteStartObject();
            writer.WritePropertyName("bypass");
            writer.WriteValue(quizInfo.m_bCanPass ? "true" : "false");
            writer.WriteEndObject();
            
            return sb.ToString();
        }

        /// <summary>
        /// Builds the detailed question object, which GenerateQuesJS also embeds as a string.
        /// Answer options become ques_sel_opt1, ques_sel_opt2 and so on in list order, followed by
        /// the answer string and the option count as a number.
        /// </summary>
        private string GenerateExamJson(QuizInfo quizInfo)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                JsonWriter writer = new JsonTextWriter(sw);
                writer.Formatting = Newtonsoft.Json.Formatting.None;
                writer.WriteStartObject();
                
                writer.WritePropertyName("ques_sel_type");
                // The value is single for single-choice quizzes and multi for multiple-choice
                // quizzes.
                if(quizInfo.m_qtQuizType == QuizType.SingleChoice)
                {
                    writer.WriteValue("single");
                }
                else if(quizInfo.m_qtQuizType == QuizType.MultiChoice)
                {
                    writer.WriteValue("multi");
                }
                
                writer.WritePropertyName("ques_sel_multiline");
                writer.WriteValue(quizInfo.m_bMultiLine ? "1" : "0");
                
                writer.WritePropertyName("ques_sel_title");
                writer.WriteValue(quizInfo.GetTitle());
                
                writer.WritePropertyName("ques_notes");
                writer.WriteValue(quizInfo.GetComment());
                
                for(int i = 0; i < quizInfo.m_listStrAnswer.Count; i++)
                {
                    writer.WritePropertyName("ques_sel_opt" + (i + 1).ToString());
                    writer.WriteValue(quizInfo.m_listStrAnswer[i]);
                }
                
                writer.WritePropertyName("ques_ans");
                writer.WriteValue(quizInfo.GetAnswerString());
                
                writer.WritePropertyName("ques_sel_opt_cnt");
                writer.WriteValue(quizInfo.m_listStrAnswer.Count);
                
                writer.WriteEndObject();
                writer.Flush();
            }
            
            return sb.ToString();
        }
        
        /// <summary>
        /// Collects every quiz under powercam/project/quiz in the open project into one object
        /// keyed by a random mapId, which is repeated inside each entry, while id counts up from 1
        /// in list order. With no quiz node the result is an empty object.
        /// </summary>
        private string GenerateQuesJS()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                JsonWriter writer = new JsonTextWriter(sw);
                writer.Formatting = Newtonsoft.Json.Formatting.None;
                
                writer.WriteStartObject();
                
                int iExamID = 1;
                
                /* generate quizs */
                Random r = new Random(DateTime.Now.Millisecond);
                XmlElement xeQuize = (XmlElement)Global.Fsp.XmlDoc.SelectSingleNode("powercam/project/quiz");
                if (xeQuize != null)
                {
            		List<QuizInfo> listInfo = new List<QuizInfo>();
            		Helper.ParseXmlToQuiz(xeQuize, Global.Fsp.XmlDoc, listInfo);
            		int nMapId;
                    foreach (QuizInfo item in listInfo)
                    {
                        // Keys are drawn from 1 to Int32.MaxValue - 1 by a generator seeded with
                        // the current millisecond, so they change from one export to the next.
                        nMapId = r.Next(1, Int32.MaxValue);
                        
                        writer.WritePropertyName(nMapId.ToString());
                        
                        writer.WriteStartObject();
                        
                        writer.WritePropertyName("mapId");
                        writer.WriteValue(nMapId.ToString());
                        
                        writer.WritePropertyName("time");
                        writer.WriteValue(item.m_nQuizTime.ToString());
                        
                        writer.WritePropertyName("cust_pos");
                        writer.WriteValue(item.m_bCustomPos ? "1" : "0");
                        
                        writer.WritePropertyName("posX");
                        writer.WriteValue(item.m_fCustomPosX.ToString());
                        
                        writer.WritePropertyName("posY");
                        writer.WriteValue(item.m_fCustomPosY.ToString());
                        
                        writer.WritePropertyName("direction");
                        writer.WriteValue(item.m_nQuizDirection.ToString());
                        
                        writer.WritePropertyName("config");
                        // config and json hold serialized JSON text, so they appear as escaped
                        // strings inside this object.
                        writer.WriteValue(GenerateExamConfig(item));
                        
                        writer.WritePropertyName("id");
                        writer.WriteValue(iExamID.ToString());
                        
                        writer.WritePropertyName("examID");
                        writer.WriteValue("0");
                        
                        writer.WritePropertyName("sn");
                        writer.WriteValue("0");
                        
                        writer.WritePropertyName("question");
                        writer.WriteValue(item.GetTitle());
                               
                        writer.WritePropertyName("answer");
                        writer.WriteValue(item.GetAnswerString());
                        
                        writer.WritePropertyName("score");
                        writer.WriteValue("0");
                        
                        writer.WritePropertyName("notes");
                        writer.WriteValue(item.GetComment());
                        
                        writer.WritePropertyName("type");
                        writer.WriteValue("selection");
                        
                        writer.WritePropertyName("json");
                        writer.WriteValue(GenerateExamJson(item));
                        
                        writer.WriteEndObject();
                               
                        iExamID++;
                    }
                }
                
                writer.WriteEndObject();
                writer.Flush();
                
                return sb.ToString();
            }
        }
        
        /// <summary>
        /// Writes config_quiz.js as four script statements: an empty quizConfig object, its quiz
        /// data from GenerateQuesJS, the localized player texts built here, and fixed empty
        /// parameters. No catch surrounds this write, so an I/O exception propagates to
        /// Timer1_Tick.
        /// </summary>
        private void GenerateQuesConfigJS()
        {
            using (StreamWriter quizWriter = new StreamWriter(m_strMp4Folder + "\\config_quiz.js"))
            {
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                {
                    JsonWriter writer = new JsonTextWriter(sw);
                    writer.Formatting = Newtonsoft.Json.Formatting.None;
                    
                    writer.WriteStartObject();
                    
                    writer.WritePropertyName("submit");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_submit", ""));
                    
                    writer.WritePropertyName("continue");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_continue", ""));
                    
                    writer.WritePropertyName("bypass");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_bypass", ""));
                    
                    writer.WritePropertyName("right");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_right", ""));
                    
                    writer.WritePropertyName("choose");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_choose", ""));
                    
                    writer.WritePropertyName("hide");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_hide", ""));                    
                    
                    writer.WritePropertyName("quizResizer");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_quizResizer", ""));

                    writer.WritePropertyName("wrongAnswer");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_wrongAnswer", ""));
                    
                    writer.WritePropertyName("showAnswer");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_showAnswer", ""));

                    writer.WritePropertyName("quizNeedHTML5PlayerPS");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_NeedHTML5PlayerPS", ""));

                    writer.WritePropertyName("quizNoSupFlashPS");
                    writer.WriteValue(Lang.GetResource(Name, "quiz_NoSupFlashPS", ""));

                    writer.WriteEndObject();
                    writer.Flush();
                    
                    // Both JSON texts pass through StringToUnicode before being embedded, the same
                    // treatment config.js gets.
                    quizWriter.Write("var quizConfig = {};");
                    quizWriter.Write("quizConfig.quiz = " + Global.StringToUnicode(GenerateQuesJS()) + ";");
                    quizWriter.Write("quizConfig.lang = " + Global.StringToUnicode(sb.ToString()) + ";");
                    quizWriter.Write("quizConfig.param = {\"videoQuesSubmitUrl\": \"\", \"answeredQId\": {}, \"sessionID\": \"\"};");
                    quizWriter.Close();
                }
            }
        }
        
        /// <summary>
        /// Finds the earliest pause-video note that starts strictly after nCurTime and returns its
        /// start and length; when several notes share that start, the longest length wins.
        /// Non-pause notes are skipped, and Int32.MaxValue with length 0 means none is left. With
        /// notes 5000-8000 and 5000-6000, a search from -1 returns 5000 and 3000 in either list
        /// order.
        /// </summary>
        private void GetNextPauseVideoTime(List<NotePauseVideoInfo> listInfo, int nCurTime, ref int nNextTime, ref int nDuration)
        {
        	nNextTime = Int32.MaxValue;
        	nDuration = 0;
        	foreach (NotePauseVideoInfo item in listInfo)
        	{
				if (item.m_nBeginTime > nCurTime)
				{
					// An equal start only keeps the longer duration; an earlier start, checked
					// only when the start is not equal, replaces both values.
					if (item.m_bPauseVideo && 
						item.m_nBeginTime == nNextTime)
					{
					    nDuration = Math.Max(item.m_nEndTime - item.m_nBeginTime, nDuration);
					}
					else if (item.m_bPauseVideo &&
						item.m_nBeginTime < nNextTime)
					{
						nNextTime = item.m_nBeginTime;
						nDuration = item.m_nEndTime - item.m_nBeginTime;
					}
				}
        	}
        }
        
        /// <summary>
        /// Stretches the project timeline for pauses. Each pause, taken in ascending start order,
        /// adds its length to the total duration and to every chapter that starts strictly after
        /// it. Shifts collect in listIndexAdjust and are applied at the end, so every comparison
        /// uses the original positions. Chapters at 0, 6000 and 15000 with pauses at 5000 for 3000
        /// and at 12000 for 1000 become 0, 9000 and 19000, and the duration grows by 4000.
        /// </summary>
        private void UpdateProjectFspTimeForPauseVideo(ProjectFsp fsp, List<NotePauseVideoInfo> listInfo)
        {
        	int nTime = 0;
        	int nDuration = 0;
        	
        	List<int> listIndexAdjust = new List<int>();
        	for (int i=0; i<fsp.IndexList.Count; i++)
        	{
        		listIndexAdjust.Add(0);
        	}
        	
			// Starting from -1 lets a pause at time 0 be found, because the search needs a start
			// strictly greater than the current time.
			GetNextPauseVideoTime(listInfo, -1, ref nTime, ref nDuration);
			while (nTime != Int32.MaxValue)
			{
				fsp.Duration += nDuration;
				for (int i=0; i<fsp.IndexList.Count; i++)
				{
					FspIndex fspIndex = fsp.IndexList[i];
					if (nTime < fspIndex.Pos)
					{
						listIndexAdjust[i] += nDuration;
					}
				}
				// Passing the current pause time moves the search past it; all notes starting at
				// that time were already merged into this step.
				GetNextPauseVideoTime(listInfo, nTime, ref nTime, ref nDuration);
			}
			
			for (int i=0; i<fsp.IndexList.Count; i++)
			{
				FspIndex fspIndex = fsp.IndexList[i];
				fspIndex.Pos += listIndexAdjust[i];
			}
        }
        
        /// <summary>
        /// Runs the whole export once on the UI thread, after cmdPublish_Click has returned. Each
        /// failing step gives the cancel button its exit text back, so the next click closes the
        /// dialog.
        /// </summary>
        private void Timer1_Tick(object sender, System.EventArgs e)
        {
            // Disabled first because the conversion pumps messages through DoEvents, and an
            // enabled timer would tick again during that time.
            Timer1.Enabled = false;
            
            // An existing target is remembered, and the build goes to the first free name
            // X.mp4(1), X.mp4(2) and so on; the folders are swapped only after every step
            // succeeded.
            String strTagetFolderName = "";
            if (Directory.Exists(m_strMp4Folder))
            {
                strTagetFolderName = m_strMp4Folder;
            }
            
            int i = 0;
            while (Directory.Exists(m_strMp4Folder))
            {
                i++;
                m_strMp4Folder = Global.SingleProjectFile + ".mp4(" + i.ToString() + ")";
            }

            // The output starts as a copy of the mp4 template folder beside the application, plus
            // the project's photo file.
            Global.FsCopyFolder(Global.AppPath + "\\mp4", m_strMp4Folder, true);
            File.Copy(Global.ProjectFolder + "\\" + Global.Fsp.PhotoFile, m_strMp4Folder + "\\" + Global.Fsp.PhotoFile);
            
            if( ConvertToMp4() == false )
            {
                cmdCancel.Text = m_strExit;
                return;
            }
            
            File.Copy(Global.ProjectFolder + "\\project.fsp", m_strMp4Folder + "\\project.xml");
            
            // The copied project file is loaded into tmpFsp, so the chapter removals and time
            // shifts below change only the copy and never Global.Fsp.
            ProjectFsp tmpFsp = new ProjectFsp();
            tmpFsp.Load(m_strMp4Folder + "\\project.xml", false, "project/");
            
            string strInputFile = Global.AppPath + "\\ffmpeg.exe";
            // ffmpeg grabs one frame at 0.1 s, scaled to the output size, as cover.jpg; success is
            // judged only by whether that file exists afterwards.
            string strParam = "-i \"" + m_strMp4Folder + "\\media.mp4\" -ss 0.1 -vframes 1 -s " + m_nFsWidth.ToString() + "x" + m_nFsHeight.ToString() + " -f image2 \"" + m_strMp4Folder + "\\cover.jpg\"";
            Global.ShExecAndWait(strInputFile, strParam, true);
            
            if (!File.Exists(m_strMp4Folder + "\\cover.jpg"))
            {
                txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
                txtConvert.Text = m_strGetCoverError;
                cmdCancel.Text = m_strExit;
                return;
            }
            
            String strKeyframeFile = m_strMp4Folder + "\\keyframe.txt";
            // A non-zero return from the keyframe extraction is treated as failure.
            if (FsApi.mp4GetKeyframeW(m_strMp4Folder + "\\media.mp4", strKeyframeFile) != 0)
            {
                txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
                txtConvert.Text = m_strGetKeyframeError;
                cmdCancel.Text = m_strExit;
                return;
            }
            
            // Chapters with a non-empty Url are dropped before timing; walking backwards keeps
            // RemoveAt from shifting entries not yet visited.
            for (i = tmpFsp.IndexList.Count - 1; i >= 0; i--)
            {
                if (tmpFsp.IndexList[i].Url != "")
                {
                    tmpFsp.IndexList.RemoveAt(i);
                }
            }
            
            List<NotePauseVideoInfo> listInfo = new List<NotePauseVideoInfo>();
			tmpFsp.ExportNotePauseVideoInfo(listInfo);
			
			// Pause shifts are applied before GenerateConfigJS, so keyframe snapping works on the
			// shifted chapter times.
			UpdateProjectFspTimeForPauseVideo(tmpFsp, listInfo);
            
            GenerateConfigJS(tmpFsp, strKeyframeFile);
            
            GenerateQuesConfigJS();
            
            // The project copy and the keyframe list are working files only and are removed from
            // the published folder.
            Global.FsDeleteFile(m_strMp4Folder + "\\project.xml");
            Global.FsDeleteFile(m_strMp4Folder + "\\keyframe.txt");
            
            cmdCancel.Text = m_strExit;
            
            // HTML 版本記錄
            StreamWriter htmlWriter = new StreamWriter(m_strMp4Folder + "\\index.html", true);

            // The second argument opens index.html in append mode, so this version comment, read
            // from default.fsp, is added after the template content.
            htmlWriter.WriteLine("\n" + "<!-- DalvoTro " + ProjectFsp.GetFspVer(Global.AppPath + "\\default.fsp") + " --!>");
            htmlWriter.Close();
            
            // Swap for an existing target: the old folder moves to a free .bak name, the new one
            // takes the original name, and the backup is deleted. m_strMp4Folder then points back
            // at the original name for opening index.html.
            if( strTagetFolderName != "" )
            {
                String strBackupFolderName = strTagetFolderName + ".bak";
                i = 0;
                while( Directory.Exists(strBackupFolderName) )
                {
                    i++;
                    strBackupFolderName = strTagetFolderName + ".bak(" + i.ToString() + ")";
                }
                
                Global.FsMoveFolder(strTagetFolderName, strBackupFolderName);
                Global.FsMoveFolder(m_strMp4Folder, strTagetFolderName);
                Global.FsDeleteFolder(strBackupFolderName);
                m_strMp4Folder = strTagetFolderName;
            }
            
            //問題: 如果轉成功了, 但是使用者無法順利看到, 會跳出不清楚到底成功了沒, 所以才有提示訊息
            
            if (System.Windows.Forms.MessageBox.Show(this, Lang.GetResource(Name, "msgExportMp4Success", ""),
                Global.MsgTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Starting the .html path through Process opens it with the program associated
                // with that file type.
                Process openIndexHtmlProcess = new Process();
                openIndexHtmlProcess.StartInfo.FileName = m_strMp4Folder + "\\index.html";
                openIndexHtmlProcess.Start();
            }
            
            Close();
        }
        
        /// <summary>
        /// Refuses a name that already exists as a file by cancelling the dialog's OK, which keeps
        /// the dialog open for another choice.
        /// </summary>
        private void dlgSave_FileOk(object sender, CancelEventArgs e)
        {
            SaveFileDialog dlg = (SaveFileDialog)sender;            
            if (System.IO.File.Exists(dlg.FileName))
            {
                System.Windows.Forms.MessageBox.Show("無法選擇已存在的檔案");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Confirms the target, records the chosen size and locks the inputs, then only enables
        /// Timer1; the export itself runs in Timer1_Tick.
        /// </summary>
        private void cmdPublish_Click(object sender, System.EventArgs e)
        {
            if (Directory.Exists(m_strMp4Folder))
            {
                string strMsg = Lang.GetResource(Name, "msgExportOverwrite", "");
                strMsg = strMsg.Replace("%s", m_strMp4Folder);
                frmYesNoCancel frmOverwrite = new frmYesNoCancel(strMsg,
                    Lang.GetResource(Name, "msgOverwrite", ""),
                    Lang.GetResource(Name, "msgSaveAs", ""),
                    Lang.GetResource(Name, "msgCancel", ""));
                
                // Yes keeps the path, and Timer1_Tick builds beside the existing folder and swaps
                // it in; No offers Save As; Cancel or closing the dialog aborts the publish.
                switch (frmOverwrite.ShowDialog(this))
                {
                    case System.Windows.Forms.DialogResult.Yes:
                        break;
                    case System.Windows.Forms.DialogResult.No:
                        System.Windows.Forms.SaveFileDialog dlgPublish = new System.Windows.Forms.SaveFileDialog();
                        int i = 0;
                        string strFileName = m_strMp4Folder;
                        // Suggests the first free name of the form Project(1).mp4, Project(2).mp4
                        // and so on, built from the project file name.
                        while (Directory.Exists(strFileName))
                        {
                            i = i + 1;
                            strFileName = Global.SingleProjectFile + "(" + i.ToString() + ").mp4";
                        }
                        
                        dlgPublish.AddExtension = false;
                        dlgPublish.FileName = strFileName;
                        dlgPublish.Filter = "mp4 folder (*.mp4)|*.mp4";
                        dlgPublish.FileOk += new CancelEventHandler(dlgSave_FileOk);
                        dlgPublish.OverwritePrompt = false;
                        if (dlgPublish.ShowDialog(this) == DialogResult.OK)
                        {
                            m_strMp4Folder = dlgPublish.FileName;
                        }
                        else
                        {
                            return;
                        }

                        lPath.Text = Lang.GetResource(Name, "lPath", "Path:") + " " + m_strMp4Folder;
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        return;
                    default:
                        return;
                }
            }

            // Giving the button any text other than m_strExit switches cmdCancel_Click from
            // closing the dialog to requesting cancellation.
            cmdCancel.Text = Lang.GetResource(Name, "cmdCancel", "Cancel");
            
            // Custom sizes are read straight from the boxes, whose Leave and Enter handlers round
            // and clamp them.
            if( cmbResolution.SelectedIndex == 1 )
            {
                m_nFsWidth = Convert.ToInt32(txtWidth.Text);
                m_nFsHeight = Convert.ToInt32(txtHeight.Text);
            }
            
            
            // This is also false when the webcam controls were disabled in Load for a project
            // without video.
            m_bHasExportVideo = (cmbWebcamPos.Enabled && cmbWebcamPos.SelectedIndex != 4);// 4 means no Video
            
            // Enabling the timer lets this click handler return before the blocking export starts
            // in Timer1_Tick.
            Timer1.Enabled = true;
            
            cmdPublish.Enabled = false;
            cmbResolution.Enabled = false;
            txtWidth.Enabled = false;
            txtHeight.Enabled = false;
            chkKeepRatio.Enabled = false;
            cmbQuality.Enabled = false;
            TxtCustomBitrate.Enabled = false;
            cmbWebcamPos.Enabled = false;
            cmbWebcamSize.Enabled = false;
        }

        /// <summary>
        /// The button text serves as state. While it reads the exit text, a click closes the
        /// dialog; otherwise the click only sets m_bCancel, which the polling loops see on their
        /// next pass.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            if( cmdCancel.Text != m_strExit )
            {
                m_bCancel = true;
            }
            else
            {
                Close();
            }
        }
        
        /// <summary>
        /// Returns a piecewise-linear bitrate in kbps from the output pixel count, interpolated
        /// between the anchor sizes 320x240, 640x360, 1280x720 and 1920x1080; at or below 320x240
        /// it is fixed at 336.
        /// </summary>
        private int CalculateVbps()
        {
            int nVbps = 0;
            
            int nPixelCount = m_nFsWidth * m_nFsHeight;
            if (nPixelCount <= 76800)//320x240
            {
            	nVbps = 336;
            }
            else
            {
                double nBaseBitrate;
                double nHighBitrate;
                double nBasePixelCount;
                double nHighPixelCount;
                if (nPixelCount <= 230400)//320x240~640x360
                {
                    nBaseBitrate = 336;
                    nHighBitrate = 586;
                    nBasePixelCount = 76800;
                    nHighPixelCount = 230400;
                }
                else if (nPixelCount <= 921600)//640x360~1280x720
                {
                    nBaseBitrate = 586;
                    nHighBitrate = 2004;
                    nBasePixelCount = 230400;
                    nHighPixelCount = 921600;
                }
                else //1280x720~1920x1080
                {
                    nBaseBitrate = 2004;
                    nHighBitrate = 4072;
                    nBasePixelCount = 921600;
                    nHighPixelCount = 2073600;
                }
                
                // Each range's slope meets the anchor values exactly: 640x360 gives 586, 1280x720
                // gives 2004 and 1920x1080 gives 4072. For 1024x576 (589824 pixels), (589824 -
                // 230400) / 691200 = 0.52 of the range, so the result is 586 + 0.52 * 1418 = 1323.
                // The last range has no upper bound, so larger sizes extrapolate beyond 4072.
                double coef = ((nHighBitrate - nBaseBitrate) / (nHighPixelCount - nBasePixelCount));
                nVbps = (int)(nBaseBitrate + ((nPixelCount - nBasePixelCount) * coef));
            }
            
            return nVbps;
        }
        
        /// <summary>
        /// Exports through CExportMp4Handler into the output folder and blocks, polling its
        /// progress every 100 ms and pumping messages between polls; it returns true once the
        /// handler reports that it has finished.
        /// </summary>
        private bool RemuxToMp4()
        {
            m_bCancel = false;

            CExportMp4Handler ceh = new CExportMp4Handler();
            ceh.ExportMp4(m_strMp4Folder);

            while (!ceh.IsExportFinished())
            {
                double fPercent = ceh.GetProgress();
                ProgressBar1.Value = Convert.ToInt32(fPercent);

                txtConvert.Text = m_strConvertMp4 + " ... " + fPercent.ToString("00.00") + "%";

                Application.DoEvents();
                Thread.Sleep(100);
            }
            ProgressBar1.Value = 100;
            txtConvert.Text = m_strConvertMp4 + " ... 100.00%";
            Application.DoEvents();
            return true;
        }
        
        /// <summary>
        /// Resize variant of the export: the same webcam area, CRF and bitrate setup as
        /// ConvertToMp4 but without the force flag. It then polls CExportMp4Handler2 and, on
        /// cancel, stops the export and deletes the output folder.
        /// </summary>
        private bool ResizeMp4AndRemux()
        {
            m_bCancel = false;

            SetSubVideoArea(m_nFsWidth, m_nFsHeight);
            // CRF is 25 for High Quality and 30 for Default and Custom. High also raises the
            // interpolated bitrate by 20% with truncation, so 2004 becomes 2404.
            int nCRF = (cmbQuality.SelectedIndex == 1) ? 25 : 30;//0: Default, 1: High Quality, 2: Custom
            if(cmbQuality.SelectedIndex == 0 || cmbQuality.SelectedIndex == 1)
            {
                int nVbps = CalculateVbps();
                if(cmbQuality.SelectedIndex == 1)
                {
                    nVbps = (int)(nVbps * 1.2);
                }
                SetCustomBitrate(nVbps);
            }
            else
            {
                SetCustomBitrate(Convert.ToInt32(TxtCustomBitrate.Text));
            }
            
            // This call and DoRecoverCursor_64099 after the loop bracket the export, both using
            // the same cursor.gif path.
            Global.DoTcsuWant_64099(Global.ProjectFolder + "\\icons\\cursor.gif", m_nFsWidth, m_nFsHeight, Global.Fsp);

            FsApi.SetLanguageInFsOptimize(Lang.GetResource("frmCommon", "lang", ""));

            CExportMp4Handler2 ceh2 = new CExportMp4Handler2();
            ceh2.ExportMp4(m_strMp4Folder, m_nFsWidth, m_nFsHeight, nCRF);
            
            while (!ceh2.IsExportFinished())
            {
                double fPercent = ceh2.GetProgress();
                ProgressBar1.Value = Convert.ToInt32(fPercent);
                txtConvert.Text = m_strConvertMp4 + " ... " + fPercent.ToString("00.00") + "%";
                
                if (m_bCancel)
                {
                    ceh2.CancelExport();
                    txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
                    txtConvert.Text = m_strConvertMp4 + " ... " + m_strCancel;
                    break;
                }

                Application.DoEvents();
                Thread.Sleep(100);
            }
            
            Global.DoRecoverCursor_64099(Global.ProjectFolder + "\\icons\\cursor.gif");
            
            // After a cancel, waits one second, then deletes the entire output folder, template
            // copy included, and reports failure.
            if (m_bCancel)
            {
                Thread.Sleep(1000);
                
                //delete mp4 file
                Global.FsDeleteFolder(m_strMp4Folder);
                
                return false;
            }
            
            ProgressBar1.Value = 100;
            txtConvert.Text = m_strConvertMp4 + " ... 100.00%";
            Application.DoEvents();
            
            return true;
        }

        /// <summary>
        /// Main conversion used by Timer1_Tick. It sets the webcam area and bitrate, starts the
        /// native fs2mp4 conversion of project.fsp into media.mp4, then polls the conversion status
        /// every 100 ms while pumping messages so Cancel can be clicked. It returns false for the
        /// -256 status, shown with the m_str2GB text, or after a cancel, in which case the output
        /// folder is deleted.
        /// </summary>
        private bool ConvertToMp4()
        {
            m_bCancel = false;
            int nTotalTime = Global.Fsp.Duration;
            SetSubVideoArea(m_nFsWidth, m_nFsHeight);
            
            int nCRF = (cmbQuality.SelectedIndex == 1) ? 25 : 30;//0: Default, 1: High Quality, 2: Custom
            // Default and High use the interpolated bitrate without forcing it; Custom passes the
            // box value with the force flag set to 1.
            if(cmbQuality.SelectedIndex == 0 || cmbQuality.SelectedIndex == 1)
            {
                int nVbps = CalculateVbps();
                if(cmbQuality.SelectedIndex == 1)
                {
                    nVbps = (int)(nVbps * 1.2);
                }
                SetCustomBitrate(nVbps);
                SetForceCustomBitrate(0);
            }
            else
            {
                SetCustomBitrate(Convert.ToInt32(TxtCustomBitrate.Text));
                SetForceCustomBitrate(1);
            }
            
            Global.DoTcsuWant_64099(Global.ProjectFolder + "\\icons\\cursor.gif", m_nFsWidth, m_nFsHeight, Global.Fsp);

            FsApi.SetLanguageInFsOptimize(Lang.GetResource("frmCommon", "lang", ""));

            int nThread = 5;
            // A zero return skips polling entirely, which leaves nStatus at 0, and the method
            // returns true.
            int nRet = FsApi.fs2mp4(
                Global.ProjectFolder + "\\project.fsp",
                m_strMp4Folder + "\\media.mp4",
                Global.AppPath + "\\ffmpeg.exe",
                m_nFsWidth,
                m_nFsHeight,
                nThread,
                1,
                Convert.ToInt32(Global.Fsp.RealCursor),
                Convert.ToInt32(Global.Fsp.CursorYellowBG),
                Convert.ToInt32(Global.Fsp.CursorClickRedBorder),
                Global.ProjectFolder + "\\BGM.mp3",
                Convert.ToInt32(Global.Fsp.SoundVolume),
                Convert.ToInt32(Global.Fsp.SoundRepeat),
                10,
                nCRF, 0);

            int nStatus = 0;
            if (nRet != 0)
            {
                nStatus = FsApi.getFs2mp4Status();
                while (nStatus >= 0)
                {
                    // The status is measured in the same unit as Fsp.Duration: with a duration of
                    // 60000, a status of 15000 shows 25.00%. A negative status ends the loop.
                    double fPercent = 100.0 * nStatus / nTotalTime;
                    // Reaching the full duration ends polling at once and shows the
                    // waiting-for-mux text, unless a cancel is pending.
                    if (nStatus == nTotalTime)
                    {
                        ProgressBar1.Value = 100;

                        if (m_bCancel)
                        {
                            break;
                        }
                        txtConvert.Text = Lang.GetResource(Name, "msgWaitingMuxAV", "");
                        break;
                    }

                    // Only values from 0 to 100 reach the progress bar, which keeps its default
                    // range; a reading outside that range leaves the previous display.
                    if( fPercent >= 0 && fPercent <= 100 )
                    {
                        ProgressBar1.Value = Convert.ToInt32(fPercent);
                        txtConvert.Text = m_strConvertMp4 + " ... " + fPercent.ToString("00.00") + "%";
                    }
                    
                    // After stopFs2mp4 the loop keeps polling until the status turns negative or
                    // reaches the total, and the cancel branch below then cleans up.
                    if (m_bCancel)
                    {
                        FsApi.stopFs2mp4();
                        txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
                        txtConvert.Text = m_strConvertMp4 + " ... " + m_strCancel;
                    }

                    Application.DoEvents();
                    Thread.Sleep(100);

                    nStatus = FsApi.getFs2mp4Status();
                }
            }
            
            Global.DoRecoverCursor_64099(Global.ProjectFolder + "\\icons\\cursor.gif");
            
            // The -256 status is checked before the cancel flag, so it takes precedence when both
            // apply, and in that case the output folder is not deleted.
            if( nStatus == -256 )
            {
                txtConvert.ForeColor = Color.FromArgb(96, 96, 96);
                txtConvert.Text = m_strConvertMp4 + " ... " + m_str2GB;
                return false;
            }
            else if (m_bCancel)
            {
                Thread.Sleep(1000);
                
                //delete mp4 file
                Global.FsDeleteFolder(m_strMp4Folder);
                
                return false;
            }
            
            ProgressBar1.Value = 100;
            return true;
        }
        
        /// <summary>
        /// Sends the webcam overlay rectangle for an output of nWidth x nHeight. GetVideoMinDim
        /// decides whether there is a webcam, and the overlay size is parsed from the selected list
        /// text: 256x192(80%) splits at the x into 256 and 192(80%), and the second part is cut at
        /// the parenthesis to 192.
        /// </summary>
        private void SetSubVideoArea(int nWidth, int nHeight)
        {
            int nSubVideoWidth = 0, nSubVideoHeight = 0;
            bool bHasVideo = Global.Fsp.GetVideoMinDim(ref nSubVideoWidth, ref nSubVideoHeight);
            if (bHasVideo)
            {
                string strVideoSize = cmbWebcamSize.Text;
                string[] strAry = strVideoSize.Split('x');
                strAry[1] = strAry[1].Substring(0, strAry[1].IndexOf('('));
                nSubVideoWidth = Convert.ToInt32(strAry[0]);
                nSubVideoHeight = Convert.ToInt32(strAry[1]);

                // When the output size differs from the project, the overlay scales by the smaller
                // axis ratio: 1920x1080 to 960x540 gives 0.5, so 256x192 becomes 128x96.
                if( m_nSrcFsWidth != nWidth || m_nSrcFsHeight != nHeight )
                {
                    float fScale = Math.Min((float)nWidth / m_nSrcFsWidth, (float)nHeight / m_nSrcFsHeight);
                    nSubVideoWidth = (int)(nSubVideoWidth * fScale);
                    nSubVideoHeight = (int)(nSubVideoHeight * fScale);
                }
                
                // An overlay larger than the output skips the call entirely.
                if (nSubVideoHeight <= nHeight && nSubVideoWidth <= nWidth)
                {
                    // Offsets are top then left. Right placements use nWidth minus the overlay
                    // width as left, and bottom placements use nHeight minus the overlay height as
                    // top; for 960x540 with a 128x96 overlay, bottom-right is top 444, left 832.
                    switch (cmbWebcamPos.SelectedIndex)
                    {
                        case 0: //Right-Top
                            SetVideoAreaInMp4(nSubVideoWidth, nSubVideoHeight, 0, nWidth - nSubVideoWidth);
                            break;
                        case 1: //Right-Bottom
                            SetVideoAreaInMp4(nSubVideoWidth, nSubVideoHeight, (nHeight - nSubVideoHeight), (nWidth - nSubVideoWidth));
                            break;
                        case 2: //Left-Top
                            SetVideoAreaInMp4(nSubVideoWidth, nSubVideoHeight, 0, 0);
                            break;
                        case 3: //Left-Bottom
                            SetVideoAreaInMp4(nSubVideoWidth, nSubVideoHeight, (nHeight - nSubVideoHeight), 0);
                            break;
                        case 4: //None
                            SetVideoAreaInMp4(0, 0, 0, 0);
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Clamps the custom bitrate to the 300 to 12000 kbps range and writes it back; an empty
        /// box counts as 0 and becomes 300, and 99999 becomes 12000. Also called on Enter from
        /// TxtCustomBitrate_KeyPress.
        /// </summary>
        private void TxtCustomBitrate_Leave(object sender, EventArgs e)
        {
            int nCustomBitrate = 0;            
            if(TxtCustomBitrate.Text != "")
            {
                nCustomBitrate = Convert.ToInt32(TxtCustomBitrate.Text);
            }

            nCustomBitrate = Math.Min(nCustomBitrate, CUSTOM_BITRATE_MAX);
            nCustomBitrate = Math.Max(nCustomBitrate, CUSTOM_BITRATE_MIN);
            
            TxtCustomBitrate.Text = nCustomBitrate.ToString();
        }
        
        /// <summary>
        /// Shows the Enter hint while either box differs from the last applied size; restoring both
        /// values hides it again.
        /// </summary>
        private void txtHeight_TextChanged(object sender, EventArgs e)
        {
            if (txtHeight.Text.Trim() != m_nOldFsHeight.ToString() || txtWidth.Text.Trim() != m_nOldFsWidth.ToString())
            {
                this.lTip.Visible = true;
            }
            else
            {
                this.lTip.Visible = false;
            }
        }

        /// <summary>
        /// Rounds the typed height down to a multiple of 4 and clamps it to 180 to 4096. With Keep
        /// Ratio, the width follows from the m_nFsWidth / m_nFsHeight ratio, is rounded down to a
        /// multiple of 4 and held to 240 to 4096, and the height is recomputed when a width bound
        /// is hit. For 1920x1080, a height of 700 gives a width of 700 * 1920 / 1080 = 1244.
        /// </summary>
        private void ApplyMp4Height()
        {
            int nHeight = 0;
            
            // Empty text counts as 0, which the lower clamp turns into 180.
            if (txtHeight.Text != "")
            {
                nHeight = Convert.ToInt32(txtHeight.Text);
            }
            
            nHeight -= (nHeight % 4);

            nHeight = Math.Min(nHeight, 4096);
            nHeight = Math.Max(nHeight, 180);
            
            if (chkKeepRatio.Checked == true)
            {
                int nWidth = (nHeight * m_nFsWidth) / m_nFsHeight;
                nWidth -= nWidth % 4;
                
                if( nWidth > 4096 )
                {
                    nWidth = 4096;
                    nHeight = (nWidth * m_nFsHeight) / m_nFsWidth;
                    nHeight -= nHeight % 4;
                }

                // The width floor is checked after the ceiling, so when both apply the floor
                // decides, and the height is derived from 240.
                if( nWidth < 240 )
                {
                    nWidth = 240;
                    nHeight = (nWidth * m_nFsHeight) / m_nFsWidth;
                    nHeight -= nHeight % 4;
                }

                // The applied values are stored before each box is written, because those writes
                // fire the TextChanged handlers that compare against them; the final hide covers a
                // handler that showed the hint partway through the update.
                m_nOldFsWidth = nWidth;
                txtWidth.Text = nWidth.ToString();
            }
            
            m_nOldFsHeight = nHeight;
            txtHeight.Text = nHeight.ToString();
            txtHeight.SelectAll();
            lTip.Visible = false;
        }

        /// <summary>
        /// Enter applies the height and is consumed. Digits and control keys such as Backspace pass
        /// through, and every other character is dropped.
        /// </summary>
        private void txtHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;

                ApplyMp4Height();
            }
            else if (('0' <= e.KeyChar && e.KeyChar <= '9') || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus loss applies the same rounding and clamping as Enter.
        /// </summary>
        private void txtHeight_Leave(object sender, EventArgs e)
        {
            ApplyMp4Height();
        }

        private void txtWidth_TextChanged(object sender, EventArgs e)
        {
            if (txtWidth.Text.Trim() != m_nOldFsWidth.ToString() || txtHeight.Text.Trim() != m_nOldFsHeight.ToString())
            {
                this.lTip.Visible = true;
            }
            else
            {
                this.lTip.Visible = false;
            }
        }

        /// <summary>
        /// Mirrors ApplyMp4Height with width as the driving value: the width is rounded down to a
        /// multiple of 4 and held to 240 to 4096, and the height is derived and held to 180 to
        /// 4096. For 1920x1080, a width of 1000 gives a height of 1000 * 1080 / 1920 = 562, rounded
        /// down to 560.
        /// </summary>
        private void ApplyMp4Width()
        {
            int nWidth = 0;

            if (txtWidth.Text != "")
            {
                nWidth = Convert.ToInt32(txtWidth.Text);
            }
            
            nWidth -= (nWidth % 4);

            nWidth = Math.Min(nWidth, 4096);
            nWidth = Math.Max(nWidth, 240);
            
            if (chkKeepRatio.Checked == true)
            {
                int nHeight = (nWidth * m_nFsHeight) / m_nFsWidth;
                nHeight -= nHeight % 4;
                
                if( nHeight > 4096 )
                {
                    nHeight = 4096;
                    nWidth = (nHeight * m_nFsWidth) / m_nFsHeight;
                    nWidth -= nWidth % 4;
                }
                
                // Example of the floor on 1920x1080: a width of 240 gives a height of 135, rounded
                // down to 132, which is raised to 180; the width then becomes 180 * 1920 / 1080 =
                // 320.
                if( nHeight < 180 )
                {
                    nHeight = 180;
                    nWidth = (nHeight * m_nFsWidth) / m_nFsHeight;
                    nWidth -= nWidth % 4;
                }

                m_nOldFsHeight = nHeight;
                txtHeight.Text = nHeight.ToString();
            }
            
            m_nOldFsWidth = nWidth;
            txtWidth.Text = nWidth.ToString();
            txtWidth.SelectAll();
            lTip.Visible = false;
        }

        /// <summary>
        /// Same key filter as the height box: Enter applies the width, digits and control keys
        /// pass, and other characters are dropped.
        /// </summary>
        private void txtWidth_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;

                ApplyMp4Width();
            }
            else if (('0' <= e.KeyChar && e.KeyChar <= '9') || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void txtWidth_Leave(object sender, EventArgs e)
        {
            ApplyMp4Width();
        }

        /// <summary>
        /// Returns a suggested bitrate proportional to the output pixel count, rounded to the
        /// nearest integer by Convert.ToInt32 and clamped to 300 to 12000 kbps; Load uses it to
        /// prefill the custom box.
        /// </summary>
        private int GetHighQualityBitrate(int nWidth, int nHeight, int nTotalSeconds)
        {
            int nRet = Convert.ToInt32(nWidth * nHeight * HIGH_QUALITY_BITRATE_FACTOR); 
            nRet = Math.Max(nRet, CUSTOM_BITRATE_MIN);
            nRet = Math.Min(nRet, CUSTOM_BITRATE_MAX);
            return nRet;
        }

        /// <summary>
        /// Enter applies the clamp by calling the Leave handler directly; only digits and control
        /// characters are accepted as input.
        /// </summary>
        private void TxtCustomBitrate_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;

                TxtCustomBitrate_Leave(this, new EventArgs());
            }
            else if (('0' <= e.KeyChar && e.KeyChar <= '9') || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
	}    
}
