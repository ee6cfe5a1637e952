/*
 * Settings dialog that reads recording preferences from the registry and the current project,
 * probes the audio and video devices, and writes the choices back when Save is clicked.
 * frmConfig_Load only builds the localized lists and locks the form; tmrInitDevice_Tick then calls
 * LoadConfigure and SetDevice once the form is on screen. SetDevice resets the native device
 * layer, refills the device and size combos, sizes the preview and starts the level meter. The
 * preset combo and the frame-rate and keyframe combos drive each other through UpdateBandWidth and
 * UpdateFrameRateAndKeyFrameInterval, and guard flags stop their change handlers from re-entering.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PowerCam
{
    /// <summary>
    /// State is kept in the controls and in a few fields. The device names, _curVideoSize and the
    /// photo path move from LoadConfigure through SetDevice and the combo handlers into
    /// SaveConfigure.
    /// </summary>
    public class frmConfig : System.Windows.Forms.Form
	{
        /// <summary>
        /// These are preset pairs of frame rate (fps) and keyframe interval (seconds). Each frame
        /// rate must equal one of the five values that UpdateBandWidth maps frame-rate indexes to,
        /// and each interval must appear in the keyframe list. Otherwise the preset can never be
        /// selected from the combos.
        /// </summary>
        const int MATERIAL_FRAMERATE = 20;
        const int MATERIAL_KEYFRAMEINTERVAL = 5;
        /// <summary>
        /// The video conference preset is 4 fps, which is frame-rate index 3, with a keyframe every
        /// 60 seconds, which matches the "60 sec" entry.
        /// </summary>
        const int VIDEOCONFERENCE_FRAMERATE = 4;
        const int VIDEOCONFERENCE_KEYFRAMEINTERVAL = 60;
        /// <summary>
        /// The meeting record preset is 1 fps, which is frame-rate index 4, with a keyframe every
        /// 120 seconds, which matches the "120 sec" entry.
        /// </summary>
        const int MEETINGRECORD_FRAMERATE = 1;
        const int MEETINGRECORD_KEYFRAMEINTERVAL = 120;
        /// <summary>
        /// This container owns the four timers created in InitializeComponent, and Dispose releases
        /// it along with them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private GroupBox frameEXE;
        private CheckBox chkHideTool;
        private CheckBox chkEnableHotKey;
        private CheckBox chkEditTitle;
        private Label lEXE;
        private GroupBox framePPT;
        private CheckBox chkAutoRecord;
        private Label lPPT;
        private CheckBox chkSkipPres;
        private CheckBox chkShowRecStatus;
        private CheckBox chkStartPen;
        private GroupBox framePhoto;
        private ComboBox cmbVideoSize;
        private CheckBox chkVideo;
        private PictureBox picPhoto;
        private Label lPhoto;
        private GroupBox frameVolume;
        private CheckBox chkLowVolDetect;
        private TrackBar trackBarVolume;
        private Label lVolume;
        private Button cmdSave;
        private Button cmdCancel;
        private Label lFrameRate;
        private ComboBox cmbFrameRate;
        /// <summary>
        /// The timer has a 500 ms interval, and its handler turns it off on the first tick, so it
        /// acts as a one-shot delay after Load.
        /// </summary>
        private Timer tmrInitDevice;
        private PictureBox picVideo;
        /// <summary>
        /// This flag becomes true once SetDevice has run with video on. It decides whether
        /// chkVideo_Click probes the devices again or only toggles controls.
        /// </summary>
        private bool _hasSetVidDevice = false;
        /// <summary>
        /// The bar draws into panelVolume. tmrGetVol feeds it the native audio level every 200 ms.
        /// </summary>
        private VolumeBar _volBar;
        private Timer tmrGetVol;

        private OpenFileDialog dlgPhoto;
        /// <summary>
        /// Only Name is written in this file: from the registry at load and from cmbAudioDevice
        /// when the choice changes. SaveConfigure stores that name back.
        /// </summary>
        private AVDevice _curAudioDevice = new AVDevice();
        /// <summary>
        /// Category is read in SetDevice, where "DV" makes one device serve both the video and
        /// audio combos.
        /// </summary>
        private AVDevice _curVideoDevice = new AVDevice();
        private CheckBox chkSetVolBefRec;
        private Panel panelVolume;
        private Label lCheckVideo;
        private ComboBox cmbAudioQuality;
        private Label lAudioQuality;
        private CheckBox chkSldRgnOnly;
        private LinkLabel lAudioQualityHelp;
        private CheckBox chkShowToolBarIndicator;
        private Button cmdRecord;
        private Button cmdStop;
        private Button cmdPlay;
        private Button cmdStopRecord;
        private Timer tmrGetRecTime;
        private Timer tmrGetPlayTime;
        private Label lTimeString;
        private CheckBox chkSilentMode;
        private ComboBox cmbAudioDevice;

        /// <summary>
        /// This stays empty until the first test recording. File.Exists returns false for an empty
        /// path, so closing without a test deletes nothing.
        /// </summary>
        private String m_strTestingAudioFile = "";
        /// <summary>
        /// Holds the project's stored resolution as "WxH", or an empty string when the project
        /// stores none. cmbVideoSize_DropDownClosed uses it to refuse size changes.
        /// </summary>
        private String m_strVideoSizeInFile = "";
        /// <summary>
        /// The size the device is opened at and later saved to the project. An empty value means
        /// video is off.
        /// </summary>
        private String _curVideoSize = "";
        private Label lAudioNoiseSuppressionLevel;
        private ComboBox cmbAudioNoiseSuppressionLevel;
        private ComboBox cmbKeyframeInterval;
        private Label lKeyframeInterval;
        private ComboBox cmbVideoMethod;
        private Label lVideoShape;
        private Label lVideoMethod;
        private ComboBox cmbVideoPreviewSetting;
        private PictureBox picVideoPreview;
        private Label label1;   
        private ComboBox cmbBandWidth;
        private Label lBandWidth;
        private ComboBox cmbVideoDevice;
        private GroupBox frameBandWidth;

        /// <summary>
        /// Both readonly fields are captured once in the constructor, so later changes to the
        /// globals do not reach this dialog.
        /// </summary>
        private readonly ProjectFsp _fsp;
        private readonly string _projectFolder;
        /// <summary>
        /// This is true only while cmbAudioDevice_DropDownClosed runs ResetDevice. It switches
        /// SetDevice to the direct device check.
        /// </summary>
        private bool _changeAudioDev;
        /// <summary>
        /// This is the original preview rectangle in framePhoto coordinates, and it is set once in
        /// frmConfig_Load.
        /// </summary>
        private Rectangle m_rcVideoPreviewClient;


        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            // That is when it is safe to touch other objects.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires every control. picPhoto, picVideo and picVideoPreview start at
        /// the same spot and size, so visibility decides which one shows. frmConfig_Load later
        /// moves and resizes several controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.frameEXE = new System.Windows.Forms.GroupBox();
            this.chkShowToolBarIndicator = new System.Windows.Forms.CheckBox();
            this.chkSetVolBefRec = new System.Windows.Forms.CheckBox();
            this.chkLowVolDetect = new System.Windows.Forms.CheckBox();
            this.chkHideTool = new System.Windows.Forms.CheckBox();
            this.chkEnableHotKey = new System.Windows.Forms.CheckBox();
            this.chkEditTitle = new System.Windows.Forms.CheckBox();
            this.lEXE = new System.Windows.Forms.Label();
            this.framePPT = new System.Windows.Forms.GroupBox();
            this.chkSldRgnOnly = new System.Windows.Forms.CheckBox();
            this.chkAutoRecord = new System.Windows.Forms.CheckBox();
            this.lPPT = new System.Windows.Forms.Label();
            this.chkSkipPres = new System.Windows.Forms.CheckBox();
            this.chkShowRecStatus = new System.Windows.Forms.CheckBox();
            this.chkStartPen = new System.Windows.Forms.CheckBox();
            this.framePhoto = new System.Windows.Forms.GroupBox();
            this.cmbVideoDevice = new System.Windows.Forms.ComboBox();
            this.cmbVideoMethod = new System.Windows.Forms.ComboBox();
            this.lVideoShape = new System.Windows.Forms.Label();
            this.lVideoMethod = new System.Windows.Forms.Label();
            this.cmbVideoPreviewSetting = new System.Windows.Forms.ComboBox();
            this.picPhoto = new System.Windows.Forms.PictureBox();
            this.picVideo = new System.Windows.Forms.PictureBox();
            this.cmbVideoSize = new System.Windows.Forms.ComboBox();
            this.chkVideo = new System.Windows.Forms.CheckBox();
            this.lPhoto = new System.Windows.Forms.Label();
            this.frameVolume = new System.Windows.Forms.GroupBox();
            this.lAudioNoiseSuppressionLevel = new System.Windows.Forms.Label();
            this.cmbAudioNoiseSuppressionLevel = new System.Windows.Forms.ComboBox();
            this.cmbAudioDevice = new System.Windows.Forms.ComboBox();
            this.chkSilentMode = new System.Windows.Forms.CheckBox();
            this.lTimeString = new System.Windows.Forms.Label();
            this.cmdStop = new System.Windows.Forms.Button();
            this.cmdPlay = new System.Windows.Forms.Button();
            this.cmdStopRecord = new System.Windows.Forms.Button();
            this.cmdRecord = new System.Windows.Forms.Button();
            this.panelVolume = new System.Windows.Forms.Panel();
            this.trackBarVolume = new System.Windows.Forms.TrackBar();
            this.lVolume = new System.Windows.Forms.Label();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lFrameRate = new System.Windows.Forms.Label();
            this.cmbFrameRate = new System.Windows.Forms.ComboBox();
            this.tmrInitDevice = new System.Windows.Forms.Timer(this.components);
            this.tmrGetVol = new System.Windows.Forms.Timer(this.components);
            this.dlgPhoto = new System.Windows.Forms.OpenFileDialog();
            this.lCheckVideo = new System.Windows.Forms.Label();
            this.cmbAudioQuality = new System.Windows.Forms.ComboBox();
            this.lAudioQuality = new System.Windows.Forms.Label();
            this.lAudioQualityHelp = new System.Windows.Forms.LinkLabel();
            this.tmrGetRecTime = new System.Windows.Forms.Timer(this.components);
            this.tmrGetPlayTime = new System.Windows.Forms.Timer(this.components);
            this.cmbKeyframeInterval = new System.Windows.Forms.ComboBox();
            this.lKeyframeInterval = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbBandWidth = new System.Windows.Forms.ComboBox();
            this.lBandWidth = new System.Windows.Forms.Label();
            this.frameBandWidth = new System.Windows.Forms.GroupBox();
            this.picVideoPreview = new System.Windows.Forms.PictureBox();
            this.frameEXE.SuspendLayout();
            this.framePPT.SuspendLayout();
            this.framePhoto.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPhoto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideo)).BeginInit();
            this.frameVolume.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
            this.frameBandWidth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picVideoPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // frameEXE
            // 
            this.frameEXE.Controls.Add(this.chkShowToolBarIndicator);
            this.frameEXE.Controls.Add(this.chkSetVolBefRec);
            this.frameEXE.Controls.Add(this.chkLowVolDetect);
            this.frameEXE.Controls.Add(this.chkHideTool);
            this.frameEXE.Controls.Add(this.chkEnableHotKey);
            this.frameEXE.Controls.Add(this.chkEditTitle);
            this.frameEXE.Controls.Add(this.lEXE);
            this.frameEXE.Location = new System.Drawing.Point(237, 13);
            this.frameEXE.Name = "frameEXE";
            this.frameEXE.Size = new System.Drawing.Size(421, 213);
            this.frameEXE.TabIndex = 0;
            this.frameEXE.TabStop = false;
            this.frameEXE.Text = "Program";
            // 
            // chkShowToolBarIndicator
            // 
            this.chkShowToolBarIndicator.AutoSize = true;
            this.chkShowToolBarIndicator.ForeColor = System.Drawing.Color.Teal;
            this.chkShowToolBarIndicator.Location = new System.Drawing.Point(33, 124);
            this.chkShowToolBarIndicator.Name = "chkShowToolBarIndicator";
            this.chkShowToolBarIndicator.Size = new System.Drawing.Size(134, 16);
            this.chkShowToolBarIndicator.TabIndex = 10;
            this.chkShowToolBarIndicator.Text = "Show Toolbar indicator";
            this.chkShowToolBarIndicator.UseVisualStyleBackColor = true;
            // 
            // chkSetVolBefRec
            // 
            this.chkSetVolBefRec.AutoSize = true;
            this.chkSetVolBefRec.ForeColor = System.Drawing.Color.Teal;
            this.chkSetVolBefRec.Location = new System.Drawing.Point(15, 150);
            this.chkSetVolBefRec.Name = "chkSetVolBefRec";
            this.chkSetVolBefRec.Size = new System.Drawing.Size(280, 16);
            this.chkSetVolBefRec.TabIndex = 9;
            this.chkSetVolBefRec.Text = "Show volume setting before recording of a new project";
            this.chkSetVolBefRec.UseVisualStyleBackColor = true;
            // 
            // chkLowVolDetect
            // 
            this.chkLowVolDetect.AutoSize = true;
            this.chkLowVolDetect.ForeColor = System.Drawing.Color.Teal;
            this.chkLowVolDetect.Location = new System.Drawing.Point(15, 176);
            this.chkLowVolDetect.Name = "chkLowVolDetect";
            this.chkLowVolDetect.Size = new System.Drawing.Size(159, 16);
            this.chkLowVolDetect.TabIndex = 2;
            this.chkLowVolDetect.Text = "Enable low volume detection";
            this.chkLowVolDetect.UseVisualStyleBackColor = true;
            // 
            // chkHideTool
            // 
            this.chkHideTool.AutoSize = true;
            this.chkHideTool.ForeColor = System.Drawing.Color.Teal;
            this.chkHideTool.Location = new System.Drawing.Point(15, 98);
            this.chkHideTool.Name = "chkHideTool";
            this.chkHideTool.Size = new System.Drawing.Size(359, 16);
            this.chkHideTool.TabIndex = 3;
            this.chkHideTool.Text = "Hide toolbar when recording (reappear when pointer moving to the top)";
            this.chkHideTool.UseVisualStyleBackColor = true;
            this.chkHideTool.Click += new System.EventHandler(this.chkHideTool_Click);
            // 
            // chkEnableHotKey
            // 
            this.chkEnableHotKey.AutoSize = true;
            this.chkEnableHotKey.ForeColor = System.Drawing.Color.Teal;
            this.chkEnableHotKey.Location = new System.Drawing.Point(15, 72);
            this.chkEnableHotKey.Name = "chkEnableHotKey";
            this.chkEnableHotKey.Size = new System.Drawing.Size(186, 16);
            this.chkEnableHotKey.TabIndex = 2;
            this.chkEnableHotKey.Text = "Enable hotkey (F9, F10, F11, F12)";
            this.chkEnableHotKey.UseVisualStyleBackColor = true;
            // 
            // chkEditTitle
            // 
            this.chkEditTitle.AutoSize = true;
            this.chkEditTitle.ForeColor = System.Drawing.Color.Teal;
            this.chkEditTitle.Location = new System.Drawing.Point(15, 46);
            this.chkEditTitle.Name = "chkEditTitle";
            this.chkEditTitle.Size = new System.Drawing.Size(190, 16);
            this.chkEditTitle.TabIndex = 1;
            this.chkEditTitle.Text = "Input title after recording is stopped";
            this.chkEditTitle.UseVisualStyleBackColor = true;
            // 
            // lEXE
            // 
            this.lEXE.AutoSize = true;
            this.lEXE.ForeColor = System.Drawing.Color.Teal;
            this.lEXE.Location = new System.Drawing.Point(6, 23);
            this.lEXE.Name = "lEXE";

            this.lEXE.Size = new System.Drawing.Size(320, 12);
            this.lEXE.TabIndex = 0;
            this.lEXE.Text = "F10 to switch Cursor/Pen mode. F11 to open and close white board.";
            // 
            // framePPT
            // 
            this.framePPT.Controls.Add(this.chkSldRgnOnly);
            this.framePPT.Controls.Add(this.chkAutoRecord);
            this.framePPT.Controls.Add(this.lPPT);
            this.framePPT.Controls.Add(this.chkSkipPres);
            this.framePPT.Controls.Add(this.chkShowRecStatus);
            this.framePPT.Controls.Add(this.chkStartPen);
            this.framePPT.Location = new System.Drawing.Point(237, 324);
            this.framePPT.Name = "framePPT";
            this.framePPT.Size = new System.Drawing.Size(421, 159);
            this.framePPT.TabIndex = 1;
            this.framePPT.TabStop = false;
            this.framePPT.Text = "PowerPoint";
            // 
            // chkSldRgnOnly
            // 
            this.chkSldRgnOnly.AutoSize = true;
            this.chkSldRgnOnly.ForeColor = System.Drawing.Color.Teal;
            this.chkSldRgnOnly.Location = new System.Drawing.Point(15, 134);
            this.chkSldRgnOnly.Name = "chkSldRgnOnly";
            this.chkSldRgnOnly.Size = new System.Drawing.Size(186, 16);
            this.chkSldRgnOnly.TabIndex = 5;
            this.chkSldRgnOnly.Text = "Record only the region of the slide";
            this.chkSldRgnOnly.UseVisualStyleBackColor = true;
            // 
            // chkAutoRecord
            // 
            this.chkAutoRecord.AutoSize = true;
            this.chkAutoRecord.ForeColor = System.Drawing.Color.Teal;
            this.chkAutoRecord.Location = new System.Drawing.Point(15, 111);
            this.chkAutoRecord.Name = "chkAutoRecord";
            this.chkAutoRecord.Size = new System.Drawing.Size(215, 16);
            this.chkAutoRecord.TabIndex = 4;
            this.chkAutoRecord.Text = "Auto recording after starting presentation";
            this.chkAutoRecord.UseVisualStyleBackColor = true;
            // 
            // lPPT
            // 
            this.lPPT.AutoSize = true;
            this.lPPT.ForeColor = System.Drawing.Color.Teal;
            this.lPPT.Location = new System.Drawing.Point(6, 23);
            this.lPPT.Name = "lPPT";
            this.lPPT.Size = new System.Drawing.Size(259, 12);
            this.lPPT.TabIndex = 0;
            this.lPPT.Text = "The following setting is only for Microsoft PowerPoint";
            // 
            // chkSkipPres
            // 
            this.chkSkipPres.AutoSize = true;
            this.chkSkipPres.ForeColor = System.Drawing.Color.Teal;
            this.chkSkipPres.Location = new System.Drawing.Point(15, 89);
            this.chkSkipPres.Name = "chkSkipPres";
            this.chkSkipPres.Size = new System.Drawing.Size(187, 16);
            this.chkSkipPres.TabIndex = 3;
            this.chkSkipPres.Text = "Skip index when slide changed fast";
            this.chkSkipPres.UseVisualStyleBackColor = true;
            // 
            // chkShowRecStatus
            // 
            this.chkShowRecStatus.AutoSize = true;
            this.chkShowRecStatus.ForeColor = System.Drawing.Color.Teal;
            this.chkShowRecStatus.Location = new System.Drawing.Point(15, 67);
            this.chkShowRecStatus.Name = "chkShowRecStatus";
            this.chkShowRecStatus.Size = new System.Drawing.Size(132, 16);
            this.chkShowRecStatus.TabIndex = 2;
            this.chkShowRecStatus.Text = "Show Recording Status";
            this.chkShowRecStatus.UseVisualStyleBackColor = true;
            // 
            // chkStartPen
            // 
            this.chkStartPen.AutoSize = true;
            this.chkStartPen.ForeColor = System.Drawing.Color.Teal;
            this.chkStartPen.Location = new System.Drawing.Point(15, 45);
            this.chkStartPen.Name = "chkStartPen";
            this.chkStartPen.Size = new System.Drawing.Size(132, 16);
            this.chkStartPen.TabIndex = 1;
            this.chkStartPen.Text = "Start at PowerPoint Pen";
            this.chkStartPen.UseVisualStyleBackColor = true;
            // 
            // framePhoto
            // 
            this.framePhoto.Controls.Add(this.cmbVideoDevice);
            this.framePhoto.Controls.Add(this.cmbVideoMethod);
            this.framePhoto.Controls.Add(this.lVideoShape);
            this.framePhoto.Controls.Add(this.lVideoMethod);
            this.framePhoto.Controls.Add(this.cmbVideoPreviewSetting);
            this.framePhoto.Controls.Add(this.picPhoto);
            this.framePhoto.Controls.Add(this.picVideoPreview);
            this.framePhoto.Controls.Add(this.picVideo);
            this.framePhoto.Controls.Add(this.cmbVideoSize);
            this.framePhoto.Controls.Add(this.chkVideo);
            this.framePhoto.Controls.Add(this.lPhoto);
            this.framePhoto.Location = new System.Drawing.Point(12, 13);
            this.framePhoto.Name = "framePhoto";
            this.framePhoto.Size = new System.Drawing.Size(216, 256);
            this.framePhoto.TabIndex = 2;
            this.framePhoto.TabStop = false;
            this.framePhoto.Text = "Photo / Video Setting";
            // 
            // cmbVideoDevice
            // 
            this.cmbVideoDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoDevice.FormattingEnabled = true;
            this.cmbVideoDevice.Location = new System.Drawing.Point(24, 147);
            this.cmbVideoDevice.Name = "cmbVideoDevice";
            this.cmbVideoDevice.Size = new System.Drawing.Size(165, 20);
            this.cmbVideoDevice.TabIndex = 21;
            this.cmbVideoDevice.DropDownClosed += new System.EventHandler(this.cmbVideoDevice_DropDownClosed);

            // 
            // cmbVideoMethod
            // 
            this.cmbVideoMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoMethod.FormattingEnabled = true;
            this.cmbVideoMethod.Location = new System.Drawing.Point(78, 199);
            this.cmbVideoMethod.Name = "cmbVideoMethod";
            this.cmbVideoMethod.Size = new System.Drawing.Size(111, 20);
            this.cmbVideoMethod.TabIndex = 20;
            this.cmbVideoMethod.SelectedIndexChanged += new System.EventHandler(this.cmbVideoMethod_SelectedIndexChanged);
            // 
            // lVideoShape
            // 
            this.lVideoShape.ForeColor = System.Drawing.Color.Teal;
            this.lVideoShape.Location = new System.Drawing.Point(28, 226);
            this.lVideoShape.Name = "lVideoShape";
            this.lVideoShape.Size = new System.Drawing.Size(44, 12);
            this.lVideoShape.TabIndex = 19;
            this.lVideoShape.Text = "Shape:";
            this.lVideoShape.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lVideoMethod
            // 
            this.lVideoMethod.ForeColor = System.Drawing.Color.Teal;
            this.lVideoMethod.Location = new System.Drawing.Point(15, 202);
            this.lVideoMethod.Name = "lVideoMethod";
            this.lVideoMethod.Size = new System.Drawing.Size(58, 12);
            this.lVideoMethod.TabIndex = 18;
            this.lVideoMethod.Text = "Method:";
            this.lVideoMethod.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbVideoPreviewSetting
            // 
            this.cmbVideoPreviewSetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoPreviewSetting.FormattingEnabled = true;
            this.cmbVideoPreviewSetting.Location = new System.Drawing.Point(78, 225);
            this.cmbVideoPreviewSetting.Name = "cmbVideoPreviewSetting";
            this.cmbVideoPreviewSetting.Size = new System.Drawing.Size(111, 20);
            this.cmbVideoPreviewSetting.TabIndex = 17;
            // 
            // picPhoto
            // 
            this.picPhoto.Location = new System.Drawing.Point(27, 44);
            this.picPhoto.Name = "picPhoto";
            this.picPhoto.Size = new System.Drawing.Size(160, 90);
            this.picPhoto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picPhoto.TabIndex = 1;
            this.picPhoto.TabStop = false;
            this.picPhoto.Click += new System.EventHandler(this.picPhoto_Click);
            // 
            // picVideo
            // 
            this.picVideo.Location = new System.Drawing.Point(27, 44);
            this.picVideo.Name = "picVideo";
            this.picVideo.Size = new System.Drawing.Size(160, 90);
            this.picVideo.TabIndex = 4;
            this.picVideo.TabStop = false;
            // 
            // cmbVideoSize
            // 
            this.cmbVideoSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoSize.FormattingEnabled = true;
            this.cmbVideoSize.Items.AddRange(new object[] {
            "160x120"});
            this.cmbVideoSize.Location = new System.Drawing.Point(111, 173);
            this.cmbVideoSize.Name = "cmbVideoSize";
            this.cmbVideoSize.Size = new System.Drawing.Size(78, 20);
            this.cmbVideoSize.TabIndex = 3;
            this.cmbVideoSize.DropDownClosed += new System.EventHandler(this.cmbVideoSize_DropDownClosed);
            // 
            // chkVideo
            // 
            this.chkVideo.AutoSize = true;
            this.chkVideo.ForeColor = System.Drawing.Color.Teal;
            this.chkVideo.Location = new System.Drawing.Point(25, 175);
            this.chkVideo.Name = "chkVideo";
            this.chkVideo.Size = new System.Drawing.Size(52, 16);
            this.chkVideo.TabIndex = 2;
            this.chkVideo.Text = "Video";
            this.chkVideo.UseVisualStyleBackColor = true;
            this.chkVideo.Click += new System.EventHandler(this.chkVideo_Click);
            // 
            // lPhoto
            // 
            this.lPhoto.AutoSize = true;
            this.lPhoto.ForeColor = System.Drawing.Color.Teal;
            this.lPhoto.Location = new System.Drawing.Point(23, 23);
            this.lPhoto.Name = "lPhoto";
            this.lPhoto.Size = new System.Drawing.Size(143, 12);
            this.lPhoto.TabIndex = 0;
            this.lPhoto.Text = "Click to change photo picture";
            // 
            // frameVolume
            // 
            this.frameVolume.Controls.Add(this.lAudioNoiseSuppressionLevel);
            this.frameVolume.Controls.Add(this.cmbAudioNoiseSuppressionLevel);
            this.frameVolume.Controls.Add(this.cmbAudioDevice);
            this.frameVolume.Controls.Add(this.chkSilentMode);
            this.frameVolume.Controls.Add(this.lTimeString);
            this.frameVolume.Controls.Add(this.cmdStop);
            this.frameVolume.Controls.Add(this.cmdPlay);
            this.frameVolume.Controls.Add(this.cmdStopRecord);
            this.frameVolume.Controls.Add(this.cmdRecord);
            this.frameVolume.Controls.Add(this.panelVolume);
            this.frameVolume.Controls.Add(this.trackBarVolume);
            this.frameVolume.Controls.Add(this.lVolume);
            this.frameVolume.Location = new System.Drawing.Point(12, 276);
            this.frameVolume.Name = "frameVolume";
            this.frameVolume.Size = new System.Drawing.Size(216, 207);
            this.frameVolume.TabIndex = 0;
            this.frameVolume.TabStop = false;
            this.frameVolume.Text = "Volume";
            // 
            // lAudioNoiseSuppressionLevel
            // 
            this.lAudioNoiseSuppressionLevel.ForeColor = System.Drawing.Color.Teal;
            this.lAudioNoiseSuppressionLevel.Location = new System.Drawing.Point(22, 180);
            this.lAudioNoiseSuppressionLevel.Name = "lAudioNoiseSuppressionLevel";
            this.lAudioNoiseSuppressionLevel.Size = new System.Drawing.Size(49, 16);
            this.lAudioNoiseSuppressionLevel.TabIndex = 30;
            this.lAudioNoiseSuppressionLevel.Text = "降噪音:";
            this.lAudioNoiseSuppressionLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbAudioNoiseSuppressionLevel
            // 
            this.cmbAudioNoiseSuppressionLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioNoiseSuppressionLevel.FormattingEnabled = true;
            this.cmbAudioNoiseSuppressionLevel.Location = new System.Drawing.Point(76, 178);
            this.cmbAudioNoiseSuppressionLevel.Name = "cmbAudioNoiseSuppressionLevel";
            this.cmbAudioNoiseSuppressionLevel.Size = new System.Drawing.Size(115, 20);
            this.cmbAudioNoiseSuppressionLevel.TabIndex = 29;
            // 
            // cmbAudioDevice
            // 
            this.cmbAudioDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioDevice.FormattingEnabled = true;
            this.cmbAudioDevice.Location = new System.Drawing.Point(22, 88);
            this.cmbAudioDevice.Name = "cmbAudioDevice";
            this.cmbAudioDevice.Size = new System.Drawing.Size(169, 20);
            this.cmbAudioDevice.TabIndex = 16;
            this.cmbAudioDevice.DropDownClosed += new System.EventHandler(this.cmbAudioDevice_DropDownClosed);
            // 
            // chkSilentMode
            // 
            this.chkSilentMode.AutoSize = true;
            this.chkSilentMode.ForeColor = System.Drawing.Color.Teal;
            this.chkSilentMode.Location = new System.Drawing.Point(22, 114);
            this.chkSilentMode.Name = "chkSilentMode";
            this.chkSilentMode.Size = new System.Drawing.Size(80, 16);
            this.chkSilentMode.TabIndex = 15;
            this.chkSilentMode.Text = "Silent Mode";
            this.chkSilentMode.UseVisualStyleBackColor = true;
            // 
            // lTimeString
            // 
            this.lTimeString.AutoSize = true;
            this.lTimeString.Location = new System.Drawing.Point(173, 148);
            this.lTimeString.Name = "lTimeString";
            this.lTimeString.Size = new System.Drawing.Size(33, 12);
            this.lTimeString.TabIndex = 14;
            this.lTimeString.Text = "label1";
            // 
            // cmdStop
            // 
            this.cmdStop.Image = global::PowerCam.Properties.Resources.stop;
            this.cmdStop.Location = new System.Drawing.Point(135, 138);
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(32, 32);
            this.cmdStop.TabIndex = 13;
            this.cmdStop.UseVisualStyleBackColor = true;
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // cmdPlay
            // 
            this.cmdPlay.Image = global::PowerCam.Properties.Resources.play;
            this.cmdPlay.Location = new System.Drawing.Point(98, 138);
            this.cmdPlay.Name = "cmdPlay";
            this.cmdPlay.Size = new System.Drawing.Size(32, 32);
            this.cmdPlay.TabIndex = 12;
            this.cmdPlay.UseVisualStyleBackColor = true;
            this.cmdPlay.Click += new System.EventHandler(this.cmdPlay_Click);
            // 
            // cmdStopRecord
            // 
            this.cmdStopRecord.Image = global::PowerCam.Properties.Resources.stop;
            this.cmdStopRecord.Location = new System.Drawing.Point(60, 138);
            this.cmdStopRecord.Name = "cmdStopRecord";
            this.cmdStopRecord.Size = new System.Drawing.Size(32, 32);
            this.cmdStopRecord.TabIndex = 11;
            this.cmdStopRecord.UseVisualStyleBackColor = true;
            this.cmdStopRecord.Click += new System.EventHandler(this.cmdStopRecord_Click);
            // 
            // cmdRecord
            // 
            this.cmdRecord.FlatAppearance.BorderSize = 0;
            this.cmdRecord.Image = global::PowerCam.Properties.Resources.recorder;
            this.cmdRecord.Location = new System.Drawing.Point(22, 138);
            this.cmdRecord.Name = "cmdRecord";
            this.cmdRecord.Size = new System.Drawing.Size(32, 32);
            this.cmdRecord.TabIndex = 10;
            this.cmdRecord.UseVisualStyleBackColor = true;
            this.cmdRecord.Click += new System.EventHandler(this.cmdRecord_Click);
            // 
            // panelVolume
            // 
            this.panelVolume.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelVolume.Location = new System.Drawing.Point(22, 65);
            this.panelVolume.Name = "panelVolume";
            this.panelVolume.Size = new System.Drawing.Size(169, 17);
            this.panelVolume.TabIndex = 8;
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.Location = new System.Drawing.Point(15, 27);
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Size = new System.Drawing.Size(184, 45);
            this.trackBarVolume.TabIndex = 1;
            this.trackBarVolume.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarVolume.Scroll += new System.EventHandler(this.trackBarVolume_Scroll);
            // 
            // lVolume
            // 
            this.lVolume.AutoSize = true;
            this.lVolume.ForeColor = System.Drawing.Color.Teal;
            this.lVolume.Location = new System.Drawing.Point(5, 207);
            this.lVolume.Name = "lVolume";
            this.lVolume.Size = new System.Drawing.Size(144, 12);
            this.lVolume.TabIndex = 0;
            this.lVolume.Text = "1. using mic has better quality";
            this.lVolume.Visible = false;
            // 
            // cmdSave
            // 
            this.cmdSave.Location = new System.Drawing.Point(502, 489);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(75, 26);
            this.cmdSave.TabIndex = 3;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(583, 489);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 26);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // lFrameRate
            // 
            this.lFrameRate.AutoSize = true;
            this.lFrameRate.ForeColor = System.Drawing.Color.Teal;
            this.lFrameRate.Location = new System.Drawing.Point(6, 58);
            this.lFrameRate.Name = "lFrameRate";
            this.lFrameRate.Size = new System.Drawing.Size(57, 12);
            this.lFrameRate.TabIndex = 38;
            this.lFrameRate.Text = "Frame rate:";
            // 
            // cmbFrameRate
            // 
            this.cmbFrameRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFrameRate.FormattingEnabled = true;
            this.cmbFrameRate.Location = new System.Drawing.Point(69, 55);
            this.cmbFrameRate.Name = "cmbFrameRate";
            this.cmbFrameRate.Size = new System.Drawing.Size(132, 20);
            this.cmbFrameRate.TabIndex = 39;
            this.cmbFrameRate.SelectedIndexChanged += new System.EventHandler(this.cmbFrameRate_SelectedIndexChanged);
            // 
            // tmrInitDevice
            // 
            this.tmrInitDevice.Interval = 500;
            this.tmrInitDevice.Tick += new System.EventHandler(this.tmrInitDevice_Tick);
            // 
            // tmrGetVol
            // 
            this.tmrGetVol.Interval = 200;
            this.tmrGetVol.Tick += new System.EventHandler(this.tmrGetVol_Tick);
            // 
            // lCheckVideo
            // 
            this.lCheckVideo.BackColor = System.Drawing.Color.White;
            this.lCheckVideo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lCheckVideo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lCheckVideo.Location = new System.Drawing.Point(664, 147);
            this.lCheckVideo.Name = "lCheckVideo";
            this.lCheckVideo.Size = new System.Drawing.Size(393, 113);
            this.lCheckVideo.TabIndex = 8;
            this.lCheckVideo.Text = "Checking Audio / Video Devices ...";
            this.lCheckVideo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbAudioQuality
            // 
            this.cmbAudioQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioQuality.FormattingEnabled = true;
            this.cmbAudioQuality.Location = new System.Drawing.Point(270, 489);
            this.cmbAudioQuality.Name = "cmbAudioQuality";
            this.cmbAudioQuality.Size = new System.Drawing.Size(110, 20);
            this.cmbAudioQuality.TabIndex = 10;
            // 
            // lAudioQuality
            // 
            this.lAudioQuality.AutoSize = true;
            this.lAudioQuality.ForeColor = System.Drawing.Color.Teal;
            this.lAudioQuality.Location = new System.Drawing.Point(207, 492);
            this.lAudioQuality.Name = "lAudioQuality";
            this.lAudioQuality.Size = new System.Drawing.Size(57, 12);
            this.lAudioQuality.TabIndex = 9;
            this.lAudioQuality.Text = "Frame rate:";
            // 
            // lAudioQualityHelp
            // 
            this.lAudioQualityHelp.AutoSize = true;
            this.lAudioQualityHelp.Location = new System.Drawing.Point(386, 492);
            this.lAudioQualityHelp.Name = "lAudioQualityHelp";
            this.lAudioQualityHelp.Size = new System.Drawing.Size(43, 12);
            this.lAudioQualityHelp.TabIndex = 11;
            this.lAudioQualityHelp.TabStop = true;
            this.lAudioQualityHelp.Text = "( 說明 )";
            this.lAudioQualityHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lAudioQualityHelp_LinkClicked);
            // 
            // tmrGetRecTime
            // 
            this.tmrGetRecTime.Tick += new System.EventHandler(this.tmrGetRecTime_Tick);
            // 
            // tmrGetPlayTime
            // 
            this.tmrGetPlayTime.Tick += new System.EventHandler(this.tmrGetPlayTime_Tick);
            // 
            // cmbKeyframeInterval
            // 
            this.cmbKeyframeInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKeyframeInterval.FormattingEnabled = true;
            this.cmbKeyframeInterval.Location = new System.Drawing.Point(286, 55);
            this.cmbKeyframeInterval.Name = "cmbKeyframeInterval";
            this.cmbKeyframeInterval.Size = new System.Drawing.Size(132, 20);
            this.cmbKeyframeInterval.TabIndex = 41;
            this.cmbKeyframeInterval.SelectedIndexChanged += new System.EventHandler(this.cmbKeyframeInterval_SelectedIndexChanged);
            // 
            // lKeyframeInterval
            // 
            this.lKeyframeInterval.AutoSize = true;
            this.lKeyframeInterval.ForeColor = System.Drawing.Color.Teal;
            this.lKeyframeInterval.Location = new System.Drawing.Point(223, 58);
            this.lKeyframeInterval.Name = "lKeyframeInterval";
            this.lKeyframeInterval.Size = new System.Drawing.Size(57, 12);
            this.lKeyframeInterval.TabIndex = 40;
            this.lKeyframeInterval.Text = "Frame rate:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(460, 498);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 12);
            this.label1.TabIndex = 33;
            this.label1.Text = "label1";
            // 
            // cmbBandWidth
            // 
            this.cmbBandWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBandWidth.FormattingEnabled = true;
            this.cmbBandWidth.Location = new System.Drawing.Point(69, 22);
            this.cmbBandWidth.Name = "cmbBandWidth";
            this.cmbBandWidth.Size = new System.Drawing.Size(132, 20);
            this.cmbBandWidth.TabIndex = 37;
            this.cmbBandWidth.SelectedIndexChanged += new System.EventHandler(this.cmbBandWidth_SelectedIndexChanged);
            // 
            // lBandWidth
            // 
            this.lBandWidth.AutoSize = true;
            this.lBandWidth.ForeColor = System.Drawing.Color.Teal;
            this.lBandWidth.Location = new System.Drawing.Point(6, 25);
            this.lBandWidth.Name = "lBandWidth";
            this.lBandWidth.Size = new System.Drawing.Size(56, 12);
            this.lBandWidth.TabIndex = 36;
            this.lBandWidth.Text = "頻寬設定:";
            // 
            // frameBandWidth
            // 
            this.frameBandWidth.Controls.Add(this.cmbKeyframeInterval);
            this.frameBandWidth.Controls.Add(this.lKeyframeInterval);
            this.frameBandWidth.Controls.Add(this.cmbFrameRate);
            this.frameBandWidth.Controls.Add(this.lFrameRate);
            this.frameBandWidth.Controls.Add(this.cmbBandWidth);
            this.frameBandWidth.Controls.Add(this.lBandWidth);
            this.frameBandWidth.Location = new System.Drawing.Point(237, 232);
            this.frameBandWidth.Name = "frameBandWidth";
            this.frameBandWidth.Size = new System.Drawing.Size(421, 86);
            this.frameBandWidth.TabIndex = 36;
            this.frameBandWidth.TabStop = false;
            this.frameBandWidth.Text = "Program";
            // 
            // picVideoPreview
            // 
            this.picVideoPreview.Location = new System.Drawing.Point(27, 44);
            this.picVideoPreview.Name = "picVideoPreview";
            this.picVideoPreview.Size = new System.Drawing.Size(160, 90);
            this.picVideoPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picVideoPreview.TabIndex = 22;
            this.picVideoPreview.TabStop = false;
            // 
            // frmConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(669, 526);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lAudioQualityHelp);
            this.Controls.Add(this.cmbAudioQuality);
            this.Controls.Add(this.lAudioQuality);
            this.Controls.Add(this.lCheckVideo);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.frameBandWidth);
            this.Controls.Add(this.frameVolume);
            this.Controls.Add(this.framePhoto);
            this.Controls.Add(this.framePPT);
            this.Controls.Add(this.frameEXE);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configure General";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfig_FormClosing);
            this.Load += new System.EventHandler(this.frmConfig_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmConfig_KeyUp);
            this.frameEXE.ResumeLayout(false);
            this.frameEXE.PerformLayout();
            this.framePPT.ResumeLayout(false);
            this.framePPT.PerformLayout();
            this.framePhoto.ResumeLayout(false);
            this.framePhoto.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPhoto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideo)).EndInit();
            this.frameVolume.ResumeLayout(false);
            this.frameVolume.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
            this.frameBandWidth.ResumeLayout(false);
            this.frameBandWidth.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picVideoPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// InitializeComponent must run first, because the lines after it use panelVolume and
        /// lCheckVideo, which it creates.
        /// </summary>
        public frmConfig()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // SaveConfigure writes through these project references, which are taken once.
            _fsp = Global.Fsp;
            _projectFolder = Global.ProjectFolder;
            // VolumeBar is given panelVolume to draw into. It is needed before tmrGetVol first
            // fires.
            _volBar = new VolumeBar(panelVolume);
            // Centred horizontally in the client area.
            lCheckVideo.Left = (ClientSize.Width - lCheckVideo.Width) / 2;
        }

        /// <summary>
        /// Builds the localized lists, lays out the controls and locks the form. The device work is
        /// deferred to tmrInitDevice_Tick.
        /// </summary>
        private void frmConfig_Load(object sender, System.EventArgs e)
        {
            // This runs before the label-relative layout further down, which reads label positions
            // after localization.
            Lang.FormCultureLanguage(this);
            String strFrameRateList = Lang.GetResource(this.Name, "frameRateList", "best\nhigh\nmedium\nlow\nlowest");
            // RemoveEmptyEntries drops blank items, so a trailing newline in the resource does not
            // count toward the length check.
            String[] strFrameRateAry = strFrameRateList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Localized lists are mapped to settings by position, so a list with the wrong count
            // is replaced by the English defaults.
            if (strFrameRateAry.Length != 5)
            {
                strFrameRateAry = new String[] { "best", "high", "medium", "low", "lowest" };
            }
            // The position in this list is the meaning. Index 0 is best and index 4 is lowest,
            // both in the registry switch in LoadConfigure and in UpdateBandWidth.
            cmbFrameRate.Items.AddRange(strFrameRateAry);

            String strAudioQualityList = Lang.GetResource(this.Name, "audioQualityList", "best\ngood\nnormal");
            String[] strAudioQualityAry = strAudioQualityList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The three entries map by index to audio bitrates 96, 64 and 32 in SaveConfigure.
            if (strAudioQualityAry.Length != 3)
            {
                strAudioQualityAry = new String[] { "best", "good", "normal" };
            }
            cmbAudioQuality.Items.AddRange(strAudioQualityAry);

            String strKeyframeIntervalList = Lang.GetResource(this.Name, "keyframeIntervalList", "1 sec\n2 sec\n3 sec\n4 sec\n5 sec\n10 sec\n30 sec\n60 sec\n120 sec\n180 sec");
            String[] strKeyframeIntervalAry = strKeyframeIntervalList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Ten entries are expected. Entries are matched by their leading number rather than by
            // index, so the order does not matter to loading or saving.
            if (strKeyframeIntervalAry.Length != 10)
            {
                strKeyframeIntervalAry = new String[] { "1 sec", "2 sec", "3 sec", "4 sec", "5 sec", "10 sec", "30 sec", "60 sec", "120 sec", "180 sec" };
            }
            cmbKeyframeInterval.Items.AddRange(strKeyframeIntervalAry);

            String strVideoPreviewSettingList = Lang.GetResource(this.Name, "VideoPreviewSettingList", "rectangle\ncircle");
            String[] strVideoPreviewSettingAry = strVideoPreviewSettingList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Index 0 or 1 is what gets stored as videoPreviewSetting.
            if (strVideoPreviewSettingAry.Length != 2)
            {
                strVideoPreviewSettingAry = new String[] { "rectangle", "circle" };
            }
            cmbVideoPreviewSetting.Items.AddRange(strVideoPreviewSettingAry);

            // This uses the literal form name, which equals this.Name as set in
            // InitializeComponent.
            String strVideoMethodList = Lang.GetResource("frmConfig", "VideoMethodList", "separate\ninto screen");
            String[] strVideoMethodAry = strVideoMethodList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (strVideoMethodAry.Length != 2)
            {
                strVideoMethodAry = new String[] { "separate", "into screen" };
            }
            // The shape list must already be filled here. Selecting a method raises
            // cmbVideoMethod_SelectedIndexChanged, which can set the shape combo to index 0, and
            // that throws on an empty combo.
            cmbVideoMethod.Items.AddRange(strVideoMethodAry);
            // An unknown value shows method 0.
            switch (FsRegistry.GetSetting("configure", "VideoMethod", "0"))
            {
                case "0":
                default:
                    // Selecting the method already runs UpdateVideoSize. cmbVideoSize holds only
                    // the designer's "160x120" at this point, and LoadConfigure later replaces
                    // _curVideoSize from the project.
                    cmbVideoMethod.SelectedIndex = 0;
                    break;
                case "1":
                    // With method 1, UpdateVideoSize now picks "160x120" as _curVideoSize and
                    // hides the size combo before LoadConfigure runs.
                    cmbVideoMethod.SelectedIndex = 1;
                    break;
            }
                        
            // Index 3 is custom, and UpdateFrameRateAndKeyFrameInterval leaves the other two
            // combos alone for it.
            String strBandWidthList = Lang.GetResource("frmConfig", "BandWidthList", "material\nvideo conference\nmeeting record\ncustom");
            String[] strBandWidthAry = strBandWidthList.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (strBandWidthAry.Length != 4)
            {
                strBandWidthAry = new String[] { "material", "video conference", "meeting record", "custom" };
            }
            // No preset is selected yet. LoadConfigure's closing call to UpdateBandWidth picks
            // one.
            cmbBandWidth.Items.AddRange(strBandWidthAry);

            // Record/stop-record and play/stop each share one slot and swap visibility. cmdPlay
            // must take cmdStopRecord's old position before that position is overwritten, and
            // cmdStop then takes cmdPlay's new one.
            cmdPlay.Location = cmdStopRecord.Location;
            // The stop-record button now covers the record button, and only one of the two is
            // visible at a time.
            cmdStopRecord.Location = cmdRecord.Location;
            cmdStop.Location = cmdPlay.Location;
            // Both stop buttons stay hidden until their matching start button is clicked.
            cmdStopRecord.Visible = false;
            cmdStop.Visible = false;
            // Playback has nothing to play until cmdStopRecord_Click finds the test file.
            cmdPlay.Enabled = false;
            // The time text sits to the right of the second slot.
            lTimeString.Location = new Point(cmdStop.Right + 6, lTimeString.Location.Y);

            // Everything stays disabled until tmrInitDevice_Tick has probed the devices.
            framePhoto.Enabled = false;
            frameVolume.Enabled = false;
            frameEXE.Enabled = false;
            framePPT.Enabled = false;

            // Each combo starts 6 px right of its label's right edge, so a longer localized label
            // pushes it right.
            cmbAudioQuality.Location = new Point(lAudioQuality.Right + 6, cmbAudioQuality.Top);
            lAudioQualityHelp.Location = new Point(cmbAudioQuality.Right + 6, lAudioQualityHelp.Top);
            // The keyframe combo is placed the same way, 6 px right of its label.
            cmbKeyframeInterval.Location = new Point(lKeyframeInterval.Right + 6, cmbKeyframeInterval.Top);

            // In English the label sizes itself to its text. The noise-suppression combo shifts
            // right by the growth and is trimmed to end level with cmbAudioDevice.
            if (Lang.GetResource("frmCommon", "lang", "") == "en")
            {
                Size szAudioNoise = lAudioNoiseSuppressionLevel.ClientSize;
                lAudioNoiseSuppressionLevel.AutoSize = true;
                // With AutoSize on, Width now reflects the text. The offset is the growth over the
                // designer width.
                int nNewWidth = lAudioNoiseSuppressionLevel.Width;
                int nOffsetX = nNewWidth - szAudioNoise.Width;

                cmbAudioNoiseSuppressionLevel.Location = new Point(cmbAudioNoiseSuppressionLevel.Location.X + nOffsetX, cmbAudioNoiseSuppressionLevel.Location.Y);
                // Example with the designer coordinates: a label that grows from 49 to 80 px moves
                // the combo from 76 to 107. Its width becomes 191 − 107 = 84, so it still ends at
                // cmbAudioDevice's right edge.
                cmbAudioNoiseSuppressionLevel.Width = cmbAudioDevice.Right - cmbAudioNoiseSuppressionLevel.Left;
            }

            //hide save and cancle first
            cmdSave.Enabled = false;
            cmdCancel.Enabled = false;
            // Disabling the form itself blocks all input, including Escape handling, until
            // tmrInitDevice_Tick re-enables it.
            Enabled = false;


            //adjust the picPhoto
            Point ptOldCenter = new Point(picPhoto.Left + picPhoto.Width / 2, picPhoto.Top + picPhoto.Height / 2);
            picPhoto.BorderStyle = BorderStyle.Fixed3D;
            // Width is set to 16:9 of the height (90 gives 160). ClientSize = Size then grows the
            // outer box by the Fixed3D border so the client area gets those dimensions. The box is
            // then moved back to its old centre.
            picPhoto.Width = picPhoto.Height * 160 / 90;
            // Assigning ClientSize from the old Size keeps the inner 160x90 picture area while the
            // border enlarges the outer box.
            picPhoto.ClientSize = picPhoto.Size;
            Point ptNewCenter = new Point(picPhoto.Left + picPhoto.Width / 2, picPhoto.Top + picPhoto.Height / 2);
            // If the border adds 2 px per side, the box grows to 164x94, so Left moves from 27 to
            // 25 and Top from 44 to 42. That keeps the centre in place.
            picPhoto.Left = picPhoto.Left + (ptOldCenter.X - ptNewCenter.X);
            picPhoto.Top = picPhoto.Top + (ptOldCenter.Y - ptNewCenter.Y);
            //picVieo
            picVideo.BorderStyle = BorderStyle.Fixed3D;
            // picVideo copies picPhoto's client size and location, so the two overlap exactly and
            // SetDevice or chkVideo_Click only toggle visibility.
            picVideo.ClientSize = picPhoto.ClientSize;
            picVideo.Location = picPhoto.Location;
            
            // Preview bounds in framePhoto coordinates. SetDevice fits picVideoPreview into this
            // fixed rectangle each time, so repeated fits never shrink it.
            Rectangle rcVideoPreviewScreen = picVideo.RectangleToScreen(picVideo.ClientRectangle);
            // picVideo's client area is converted through screen coordinates into framePhoto's
            // client space, because picVideoPreview is also a child of framePhoto.
            m_rcVideoPreviewClient = framePhoto.RectangleToClient(rcVideoPreviewScreen);
            picVideoPreview.ClientSize = m_rcVideoPreviewClient.Size;
            picVideoPreview.Location = m_rcVideoPreviewClient.Location;

            // Probing starts from the timer, so the form is shown before the slow device work
            // begins.
            tmrInitDevice.Enabled = true;

            //hide audio quality
            lAudioQuality.Visible = false;
            // These stay hidden, but LoadConfigure still selects a quality and SaveConfigure still
            // writes the bitrate from the selected index.
            cmbAudioQuality.Visible = false;
            lAudioQualityHelp.Visible = false;
        }

        private void tmrInitDevice_Tick(object sender, System.EventArgs e)
        {
            // Fires once.
            tmrInitDevice.Enabled = false;
            try
            {
                // LoadConfigure must precede SetDevice. SetDevice reads chkVideo.Checked,
                // _curVideoSize and the device names that LoadConfigure sets.
                LoadConfigure();
                lCheckVideo.Visible = true;
                // Refresh paints the label now, because SetDevice blocks the message loop.
                lCheckVideo.Refresh();

                // SetDevice returns false when the device reset fails or the audio device fails,
                // and the dialog then closes without saving.
                if (!SetDevice())
                {
                    // Close raises FormClosing, which stops the meter, closes the device and
                    // deletes any test file.
                    Close();
                    return;
                }
                lCheckVideo.Visible = false;
                lCheckVideo.Refresh();

                framePhoto.Enabled = true;
                frameVolume.Enabled = true;
                frameEXE.Enabled = true;
                framePPT.Enabled = true;
                cmdSave.Enabled = true;
                cmdCancel.Enabled = true;
                Enabled = true;
                // This runs last, because it reads chkVideo.Enabled, which SetDevice turns off
                // when no video device exists.
                SetChkPreview();
            }
            catch (Exception ex)
            {
                // Only Save, Cancel and the form are re-enabled here; the group boxes stay
                // disabled.
                MessageBox.Show(ex.Message, "tmrInitDevice_Tick");
                // Re-enabling these lets the user leave a dialog whose load failed part way.
                cmdSave.Enabled = true;
                cmdCancel.Enabled = true;
                Enabled = true;
            }
        }

        /// <summary>
        /// Bitmap(string) keeps its file open for the bitmap's lifetime. Copying into a second
        /// Bitmap and disposing the first releases the file, so SaveConfigure can overwrite the
        /// project photo while it is shown. Returns null when the file is missing, which leaves
        /// picPhoto empty.
        /// </summary>
        private Bitmap LoadUnlockedBitmap(String strPath)
        {
            if (!File.Exists(strPath)) return null;
            // Read through a stream: under Mono, Bitmap(string) hands the path to libgdiplus, which takes no "\\" paths.
            Bitmap bmOrg = new Bitmap(new MemoryStream(File.ReadAllBytes(strPath)));
            // The copy constructor draws into a new bitmap that does not depend on the source
            // stream.
            Bitmap bmSave = new Bitmap(bmOrg);
            // Disposing the stream-based original leaves only the independent copy in use.
            bmOrg.Dispose();
            return bmSave;
        }
        
        private void LoadConfigure()
        {
            String strPhoto;

            // While this is set, the combo change handlers and cmbVideoSize_DropDownClosed return
            // at once.
            m_bLoadConfigure = true;

            // PhotoFile is a name relative to the project folder, joined with a backslash.
            strPhoto = _projectFolder + "\\" + _fsp.PhotoFile;
            if (!File.Exists(strPhoto))
            {
                // Falls back to the bundled default photo.
                strPhoto = Global.AppPath + "\\encfiles\\photo.gif";
            }
            // A null result leaves picPhoto blank, but the path below is still remembered.
            picPhoto.Image = LoadUnlockedBitmap(strPhoto);
            // dlgPhoto.FileName doubles as the current photo path. SaveConfigure copies it when it
            // differs from the project photo.
            dlgPhoto.FileName = strPhoto;

            //Device
            _curAudioDevice.Name = FsRegistry.GetSetting("configure", "audioDevice", "");
            // Missing registry values give empty names. SetDevice then selects the first listed
            // device.
            _curVideoDevice.Name = FsRegistry.GetSetting("configure", "videoDevice", "");
            // This is the project's VideoSize, where an empty string means the last save had video
            // off.
            _curVideoSize = Global.Fsp.VideoSize;

            //video
            cmbVideoSize.Items.Clear();
            cmbVideoSize.Items.Add("160x120");
            cmbVideoSize.Items.Add("240x180");
            // The three fixed sizes are always offered, whatever the device reports. SetDevice
            // rebuilds the same list later.
            cmbVideoSize.Items.Add("320x240");

            AVDevice[] vids = null;
            // The size list is built and selected only when this call returns true. Otherwise the
            // combo keeps just the three fixed sizes with nothing selected.
            bool bRes = Global.GetDeviceAry(ref vids, "video");            
            if (bRes)
            {
                foreach (var vdev in vids)
                {
                    // The device is matched by the name read from the registry, and only that
                    // device's resolutions are added.
                    if (_curVideoDevice.Name == vdev.Name)
                    {
                        // VideoResolution is read as space-separated "WxH" tokens. A token without
                        // an 'x' or with a non-numeric part throws here.
                        String[] resAry = vdev.VideoResolution.Split(' ');
                        List<Size> lstSupportSize = new List<Size>();
                        foreach (var res in resAry)
                        {
                            String[] wh = res.Split('x');
                            // A token like "640" with no second part throws
                            // IndexOutOfRangeException, which tmrInitDevice_Tick catches and
                            // reports.
                            Size size = new Size(Convert.ToInt32(wh[0]), Convert.ToInt32(wh[1]));
                            // Only sizes larger than 320x240 in both dimensions and no larger than
                            // 1280x720 are added after the three fixed entries. Example: "320x240
                            // 400x240 640x480 1920x1080 1280x720" adds 640x480 and 1280x720.
                            if (size.Width <= 320 || size.Height <= 240 || size.Width > 1280 || size.Height > 720) continue;
                            lstSupportSize.Add(size);
                        }
                        // Sorting by pixel area keeps the whole list ordered from small to large,
                        // since every added size exceeds the fixed ones. UpdateVideoSize depends
                        // on this order when it scans from the end.
                        lstSupportSize.Sort((Size x, Size y) => { return (x.Width * x.Height).CompareTo(y.Width * y.Height); });
                        foreach(var size in lstSupportSize)
                            cmbVideoSize.Items.Add(size.Width + "x" + size.Height);
                        // Once the stored device has been handled, the remaining devices are not
                        // examined.
                        break;
                    }
                }
                // Starts from the smallest size. SelectVideoSize keeps this selection when the
                // stored size is not listed.
                cmbVideoSize.SelectedIndex = 0;
                {
                    int nWidth = 0;
                    int nHeight = 0;
                    // Both values start at 0, so they stay 0 unless the project call writes them.
                    Global.Fsp.GetVideoResolution(ref nWidth, ref nHeight);
                    // A zero width or height means the project stores no resolution.
                    // m_strVideoSizeInFile then stays empty, and cmbVideoSize_DropDownClosed does
                    // not restrict size changes.
                    if (nWidth * nHeight > 0)
                    {
                        // Example: a stored 640x480 gives the text "640x480", which is compared
                        // with combo entries as plain text.
                        m_strVideoSizeInFile = nWidth.ToString() + "x" + nHeight.ToString();
                    }
                    else
                    {
                        m_strVideoSizeInFile = "";
                    }

                    // Video defaults to checked, and the branch below turns it off for audio-only
                    // projects.
                    chkVideo.Checked = true;
                    // An empty VideoSize means video was off. The combo then shows the project's
                    // stored resolution, so turning video on starts from it.
                    if (_curVideoSize == "")
                    {
                        chkVideo.Checked = false;
                        cmbVideoMethod.Enabled = false;
                        cmbVideoPreviewSetting.Enabled = false;
                        cmbVideoSize.Enabled = false;
                        SelectVideoSize(m_strVideoSizeInFile);
                        // Example: a stored 320x240 selects that entry, so _curVideoSize becomes
                        // "320x240" even while video is off. A size not listed leaves "160x120".
                        _curVideoSize = cmbVideoSize.Text;
                    }
                    else
                    {
                        // A stored size that the current device does not list keeps the smallest
                        // entry selected.
                        SelectVideoSize(_curVideoSize);
                    }
                }
            }

            // These stay off here, and SetDevice enables them once the devices have been probed.
            chkVideo.Enabled = false;
            cmbVideoSize.Enabled = false;

            // Each check box reads "1" as checked. The third argument is the default when the key
            // is missing, for example low-volume detection defaults to on.
            chkSilentMode.Checked = (FsRegistry.GetSetting("configure", "chkSilentMode", "0") == "1") ? true : false;
            chkLowVolDetect.Checked = (FsRegistry.GetSetting("configure", "chkLowVolDetect", "1") == "1") ? true : false;
            chkEditTitle.Checked = (FsRegistry.GetSetting("configure", "chkEditTitle", "1") == "1") ? true : false;
            chkEnableHotKey.Checked = (FsRegistry.GetSetting("configure", "chkEnableHotKey", "1") == "1") ? true : false;
            chkHideTool.Checked = (FsRegistry.GetSetting("configure", "chkHideTool", "0") == "1") ? true : false;
            chkShowToolBarIndicator.Checked = (FsRegistry.GetSetting("configure", "chkShowToolBarIndicator", "0") == "1") ? true : false;
            // The indicator applies only when the toolbar hides. chkHideTool_Click keeps this in
            // step afterwards.
            chkShowToolBarIndicator.Enabled = chkHideTool.Checked;
            // Showing the volume dialog before a new recording defaults to on.
            chkSetVolBefRec.Checked = (FsRegistry.GetSetting("configure", "chkSetVolBefRec", "1") == "1") ? true : false;
            //preview
            switch (FsRegistry.GetSetting("configure", "videoPreviewSetting", "0"))
            {
                // Only "1" selects the second shape. Anything else, including a missing key,
                // selects index 0.
                case "0":
                default:
                    cmbVideoPreviewSetting.SelectedIndex = 0;
                    break;
                case "1":
                    cmbVideoPreviewSetting.SelectedIndex = 1;
                    break;
            }
            //PowerPoint
            chkStartPen.Checked = (FsRegistry.GetSetting("configure", "chkStartPen", "0") == "1") ? true : false;
            chkShowRecStatus.Checked = (FsRegistry.GetSetting("configure", "chkShowRecStatus", "0") == "1") ? true : false;
            chkSkipPres.Checked = (FsRegistry.GetSetting("configure", "chkSkipPres", "0") == "1") ? true : false;
            chkAutoRecord.Checked = (FsRegistry.GetSetting("configure", "chkAutoRecord", "0") == "1") ? true : false;
            // Recording only the slide region defaults to on, unlike the other PowerPoint options.
            chkSldRgnOnly.Checked = (FsRegistry.GetSetting("configure", "chkSldRgnOnly", "1") == "1") ? true : false;
            // An unknown value leaves the combo unselected, and UpdateBandWidth then treats it as
            // 10 fps.
            switch (FsRegistry.GetSetting("configure", "frameRateLevel", "medium"))
            {
                // The registry holds English keywords, not display text, so the display language
                // can change without breaking this mapping.
                case "best":
                    cmbFrameRate.SelectedIndex = 0;
                    break;
                case "high":
                    cmbFrameRate.SelectedIndex = 1;
                    break;
                case "medium":
                    cmbFrameRate.SelectedIndex = 2;
                    break;
                case "low":
                    cmbFrameRate.SelectedIndex = 3;
                    break;
                case "lowest":
                    cmbFrameRate.SelectedIndex = 4;
                    break;
            }

            int nBitrate = 0;
            // A project with content keeps its recorded audio bitrate, and the combo is locked.
            // lAudioQualityHelp explains this to the user.
            if (!Global.Fsp.IsEmptyProject())
            {
                // The bitrate comes from the project's recorded content rather than from the
                // editable AudioBitrate field.
                nBitrate = Global.Fsp.GetAudioBitrate();
                // Disabling the label as well lets EnableForAudioTesting recover this lock later.
                lAudioQuality.Enabled = false;
                cmbAudioQuality.Enabled = false;
            }
            else
            {
                // Convert.ToInt32 throws on a non-numeric AudioBitrate, and tmrInitDevice_Tick
                // catches it.
                nBitrate = Convert.ToInt32(Global.Fsp.AudioBitrate);
            }
            // 96 shows best and 64 shows good. Any other value, including 32, shows normal.
            switch (nBitrate)
            {
                case 96:
                    cmbAudioQuality.SelectedIndex = 0;
                    break;
                case 64:
                    cmbAudioQuality.SelectedIndex = 1;
                    break;
                case 32:
                default:
                    cmbAudioQuality.SelectedIndex = 2;
                    break;
            }
            ///////////////////////////////////////////////////////////////////////////////////////////////////////
            // use mic setting
            // 0 : none
            // 1 : low
            // 2 : medium
            // 3 : height
            // 4 : very height
            String strListAudioNoiseSuppressionLev = Lang.GetResource(this.Name, "audioNoiseSuppressionList", "None\nLow\nMedium\nHigh\nVery High");
            String[] strAryAudioNoiseSuppressionLev = strListAudioNoiseSuppressionLev.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (strAryAudioNoiseSuppressionLev.Length != 5)
            {
                strAryAudioNoiseSuppressionLev = new String[] { "None", "Low", "Medium", "High", "Very High" };
            }
            // tmrInitDevice fires only once, so these items are added once per dialog.
            cmbAudioNoiseSuppressionLevel.Items.AddRange(strAryAudioNoiseSuppressionLev);

            int nNoiseSupLev = Global.GetAudioNoiseSuppressionLevel();
            // The stored level must be 0–4 to match the five list entries. Any other value throws
            // ArgumentOutOfRangeException.
            cmbAudioNoiseSuppressionLevel.SelectedIndex = nNoiseSupLev;
            ///////////////////////////////////////////////////////////////////////////////////////////////////////
            String strKeyframeInterval = FsRegistry.GetSetting("configure", "keyframeInterval", "1");
            // A non-numeric registry value throws here. A number missing from the list falls back
            // to index 0.
            int nKeyframeInterval = Convert.ToInt32(strKeyframeInterval);

            // Scans the ten entries for one whose leading number equals the stored value, for
            // example "10" matches "10 sec".
            for (int i = 0; i < cmbKeyframeInterval.Items.Count; ++i)
            {
                // Entries are matched on their leading number, so localized lists must keep the
                // "<number> <unit>" form.
                String[] tokens = cmbKeyframeInterval.Items[i].ToString().Split(' ');
                int val = 0;
                if (int.TryParse(tokens[0], out val) && val == nKeyframeInterval)
                {
                    cmbKeyframeInterval.SelectedIndex = i;
                    break;
                }
            }
            if (cmbKeyframeInterval.SelectedIndex < 0) 
                cmbKeyframeInterval.SelectedIndex = 0;

            // m_bLoadConfigure is still true here, so the preset change made inside is ignored by
            // cmbBandWidth's handler.
            UpdateBandWidth();
            // From here on, user changes to the combos drive each other again.
            m_bLoadConfigure = false;
        }

        /// <summary>
        /// Called only from cmdSave_Click, which shows any exception and closes the dialog anyway.
        /// </summary>
        private void SaveConfigure()
        {
            String strPhoto;
            String strExt;
            String[] sizes;

            // Project-file settings are written only when project.fsp exists. The registry
            // settings further down are always written.
            if (File.Exists(_projectFolder + "\\project.fsp"))
            {
                // The project's current photo path is built the same way as in LoadConfigure, so
                // an unchanged pick compares equal.
                strPhoto = _projectFolder + "\\" + _fsp.PhotoFile;
                // The photo is copied only when a different one was picked. The copy is named
                // "photo" plus the source extension and overwrites any file of that name.
                if (dlgPhoto.FileName != strPhoto)
                {
                    // The extension includes its dot, so a ".jpg" source becomes "photo.jpg" in
                    // the project folder.
                    strExt = Path.GetExtension(dlgPhoto.FileName);
                    File.Copy(dlgPhoto.FileName, _projectFolder + "\\photo" + strExt, true);
                    // The project now points at the copied file, so the next load finds it under
                    // the new name.
                    _fsp.PhotoFile = "photo" + strExt;
                }


                // An empty VideoSize marks the project as audio only, and the ratio and position
                // are reset along with it.
                if (!chkVideo.Checked)
                {
                    // The registry copy is cleared too, so both stores agree that video is off.
                    _fsp.VideoSize = "";
                    FsRegistry.SaveSetting("configure", "videoSize", "");
                    _fsp.VideoRatio = "100";
                    _fsp.VideoPosition = "0";
                }
                else
                {
                    // _curVideoSize can still be empty when video was off at load and no size was
                    // chosen, so the combo text is used instead.
                    if (_curVideoSize == "")
                    {
                        // Example: video off at load with a stored 320x240 selected, then checked
                        // and saved without touching the size, saves "320x240".
                        _curVideoSize = cmbVideoSize.Text;
                    }
                    
                    _fsp.VideoSize = _curVideoSize;
                    // The registry keeps the last used size alongside the project value.
                    FsRegistry.SaveSetting("configure", "videoSize", _fsp.VideoSize);
                    // The three fixed sizes use set values rather than the formula below, which
                    // would give 216 and 384 for the last two.
                    switch (_fsp.VideoSize)
                    {
                        // 160x120 is the reference size, and 96 matches the formula's base.
                        case "160x120":
                            _fsp.VideoBitrate = "96";
                            break;
                        case "240x180":
                            _fsp.VideoBitrate = "192";
                            break;
                        case "320x240":
                            _fsp.VideoBitrate = "320";
                            break;
                        default:{
                            // Splitting "640x480" on 'x' gives "640" and "480".
                            sizes = _fsp.VideoSize.Split('x');
                            int width = Convert.ToInt32(sizes[0]);
                            int height = Convert.ToInt32(sizes[1]);
                            // Other sizes scale 96 kbps by pixel count relative to 160x120 (19200
                            // pixels). Example: 640x480 gives 96 × 307200 / 19200 = 1536, and
                            // 1280x720 gives 4608. At the largest listed size, 96 × width × height
                            // stays well inside int.
                            int bitrate = 96 * width * height / (160 * 120);
                            // The bitrate is stored as text, like the other project fields.
                            _fsp.VideoBitrate = bitrate.ToString();
                            break;
                        }
                    }
                }
                // Audio bitrate is written only when there is no single project file or the
                // project is empty. Otherwise LoadConfigure has already locked the combo.
                if (!File.Exists(Global.SingleProjectFile) || Global.Fsp.IsEmptyProject())
                {
                    // An unselected combo, with index -1, leaves AudioBitrate unchanged.
                    switch (cmbAudioQuality.SelectedIndex)
                    {
                        case 0:
                            Global.Fsp.AudioBitrate = "96";
                            break;
                        case 1:
                            Global.Fsp.AudioBitrate = "64";
                            break;
                        case 2:
                            Global.Fsp.AudioBitrate = "32";
                            break;
                    }
                }
                // This is called once, after every project field above has been set.
                Global.FspSaveInSingleProj();
            }
            // These are the names last chosen in the combos, or the loaded registry names if the
            // user changed nothing.
            FsRegistry.SaveSetting("configure", "audioDevice", _curAudioDevice.Name);
            FsRegistry.SaveSetting("configure", "videoDevice", _curVideoDevice.Name);
            FsRegistry.SaveSetting("configure", "chkSilentMode", chkSilentMode.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkLowVolDetect", chkLowVolDetect.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkEditTitle", chkEditTitle.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkEnableHotKey", chkEnableHotKey.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkHideTool", chkHideTool.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkShowToolBarIndicator", chkShowToolBarIndicator.Checked ? "1" : "0");            
            FsRegistry.SaveSetting("configure", "chkSetVolBefRec", chkSetVolBefRec.Checked ? "1" : "0");
            // Any index other than 1 saves "0", which matches how frmConfig_Load reads the value
            // back.
            switch (cmbVideoMethod.SelectedIndex)
            {
                case 1:
                    FsRegistry.SaveSetting("configure", "VideoMethod", "1");
                    break;
                case 0:
                default:
                    FsRegistry.SaveSetting("configure", "VideoMethod", "0");
                    break;
            }
            // The shape index is saved the same way, with only index 1 stored as "1".
            switch (cmbVideoPreviewSetting.SelectedIndex)
            {
                case 1:
                    FsRegistry.SaveSetting("configure", "videoPreviewSetting", "1");
                    break;
                case 0:
                default:
                    FsRegistry.SaveSetting("configure", "videoPreviewSetting", "0");
                    break;
            }
            //PowerPoint
            FsRegistry.SaveSetting("configure", "chkStartPen", chkStartPen.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkShowRecStatus", chkShowRecStatus.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkSkipPres", chkSkipPres.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkAutoRecord", chkAutoRecord.Checked ? "1" : "0");
            FsRegistry.SaveSetting("configure", "chkSldRgnOnly", chkSldRgnOnly.Checked ? "1" : "0");

            // Saved as fixed English keywords by index, so the registry value does not depend on
            // the display language. An unselected combo writes nothing.
            switch (cmbFrameRate.SelectedIndex)
            {
                case 0:
                    FsRegistry.SaveSetting("configure", "frameRateLevel", "best");
                    break;
                case 1:
                    FsRegistry.SaveSetting("configure", "frameRateLevel", "high");
                    break;
                case 2:
                    FsRegistry.SaveSetting("configure", "frameRateLevel", "medium");
                    break;
                case 3:
                    FsRegistry.SaveSetting("configure", "frameRateLevel", "low");
                    break;
                case 4:
                    FsRegistry.SaveSetting("configure", "frameRateLevel", "lowest");
                    break;
            }

            // This uses the same condition as the project branch, but it applies even when
            // project.fsp is absent, so the registry default still follows the combo.
            if (!File.Exists(Global.SingleProjectFile) || Global.Fsp.IsEmptyProject())
            {
                switch (cmbAudioQuality.SelectedIndex)
                {
                    case 0:
                        FsRegistry.SaveSetting("configure", "audioBitrate", "96");
                        break;
                    case 1:
                        FsRegistry.SaveSetting("configure", "audioBitrate", "64");
                        break;
                    case 2:
                        FsRegistry.SaveSetting("configure", "audioBitrate", "32");
                        break;
                }
            }
            ///////////////////////////////////////////////////////////////////////////////////////////////////////
            // use mic setting
            // 0 : none
            // 1 : low
            // 2 : medium
            // 3 : height
            // 4 : very height
            Global.SetAudioNoiseSuppressionLevel(cmbAudioNoiseSuppressionLevel.SelectedIndex);
            ///////////////////////////////////////////////////////////////////////////////////////////////////////
            ///////////////////////////////////////////////////////////////////////////////////////////////////////
            // use keyframe setting
            {
                // Stores only the leading number, so "10 sec" saves "10", which LoadConfigure
                // matches back against the list.
                string[] tokens = cmbKeyframeInterval.SelectedItem.ToString().Split(' ');
                // A leading token that is not a number leaves the stored interval unchanged.
                int val = 0;
                if (tokens.Length > 0 && int.TryParse(tokens[0], out val))
                {
                    FsRegistry.SaveSetting("configure", "keyframeInterval", val.ToString());
                }
            }
        }

        /// <summary>
        /// This flag is true only for the duration of UpdateBandWidth.
        /// </summary>
        bool m_bUpdateBandWidth;
        /// <summary>
        /// Derives the band-width preset from the frame-rate and keyframe-interval combos.
        /// Frame-rate indexes map to fps as 0→30, 1→20, 2→10, 3→4 and 4→1, and an unselected combo
        /// also counts as 10. A pair that matches a preset selects that preset, and anything else
        /// selects custom. Example: "high" (20 fps) with "5 sec" selects material, while "high"
        /// with "10 sec" selects custom.
        /// </summary>
        void UpdateBandWidth()
        {             
            // Setting cmbBandWidth.SelectedIndex below raises its SelectedIndexChanged. This flag
            // makes that handler return, so it does not push the preset back onto the frame rate
            // and keyframe interval.
            m_bUpdateBandWidth = true;
            {
                // A keyframe item must be selected here, and LoadConfigure ensures one is before
                // calling. When the leading token is not a number, the preset is left as it was.
                string[] tokens = cmbKeyframeInterval.SelectedItem.ToString().Split(' ');
                // Example: "5 sec" splits into "5" and "sec", so keyframeInterval becomes 5.
                int keyframeInterval = 0;
                if (tokens.Length > 0 && int.TryParse(tokens[0], out keyframeInterval))
                {
                    int nFrameRate = 0;
                    // The fps values here are the same ones UpdateFrameRateAndKeyFrameInterval
                    // maps back to indexes.
                    switch (cmbFrameRate.SelectedIndex)
                    {
                        case 0:
                            nFrameRate = 30;
                            break;
                        case 1:
                            nFrameRate = MATERIAL_FRAMERATE;
                            break;
                        case 2:
                            nFrameRate = 10;
                            break;
                        case 3:
                            nFrameRate = VIDEOCONFERENCE_FRAMERATE;
                            break;
                        case 4:
                            nFrameRate = MEETINGRECORD_FRAMERATE;
                            break;
                        default:
                            nFrameRate = 10;
                            break;
                    }

                    // Presets are checked in order, and the first pair that matches both values
                    // wins.
                    if ((nFrameRate == MATERIAL_FRAMERATE) && (keyframeInterval == MATERIAL_KEYFRAMEINTERVAL))
                    {
                        cmbBandWidth.SelectedIndex = 0;
                    }
                    else if ((nFrameRate == VIDEOCONFERENCE_FRAMERATE) && (keyframeInterval == VIDEOCONFERENCE_KEYFRAMEINTERVAL))
                    {
                        cmbBandWidth.SelectedIndex = 1;
                    }
                    else if ((nFrameRate == MEETINGRECORD_FRAMERATE) && (keyframeInterval == MEETINGRECORD_KEYFRAMEINTERVAL))
                    {
                        cmbBandWidth.SelectedIndex = 2;
                    }
                    else
                    {
                        // Any pair that matches no preset, such as 30 fps with 1 sec, selects
                        // custom.
                        cmbBandWidth.SelectedIndex = 3;
                    }
                }
            }
            // It is cleared after the selection change, so the handler sees the flag during the
            // event raised inside.
            m_bUpdateBandWidth = false;
        }
        /// <summary>
        /// This flag is true only while UpdateFrameRateAndKeyFrameInterval sets the two combos.
        /// </summary>
        bool m_bUpdateFrameRateAndKeyFrameInterval;
        /// <summary>
        /// This is the reverse direction: it applies the frame rate and keyframe interval of the
        /// chosen preset. Custom (index 3) leaves both targets at 0, so the two combos keep their
        /// values.
        /// </summary>
        void UpdateFrameRateAndKeyFrameInterval()
        {
            // Suppresses the cmbFrameRate and cmbKeyframeInterval change handlers while they are
            // set here. Otherwise each would call UpdateBandWidth mid-update and judge the preset
            // from a half-changed pair.
            m_bUpdateFrameRateAndKeyFrameInterval = true;

            int nTargetFrameRate = 0;
            int nTargetKeyframeInterval = 0;
            // An unselected preset, index -1, falls through like custom and changes nothing.
            switch (cmbBandWidth.SelectedIndex)
            {
                case 0:
                    nTargetFrameRate = MATERIAL_FRAMERATE;
                    nTargetKeyframeInterval = MATERIAL_KEYFRAMEINTERVAL;
                    break;
                case 1:
                    nTargetFrameRate = VIDEOCONFERENCE_FRAMERATE;
                    nTargetKeyframeInterval = VIDEOCONFERENCE_KEYFRAMEINTERVAL;
                    break;
                case 2:
                    nTargetFrameRate = MEETINGRECORD_FRAMERATE;
                    nTargetKeyframeInterval = MEETINGRECORD_KEYFRAMEINTERVAL;
                    break;
                case 3: //custom
                    break;
            }
            if (nTargetFrameRate != 0 && nTargetKeyframeInterval != 0)
            {
                // The preset fps values 20, 4 and 1 map to indexes 1, 3 and 4. The other cases
                // mirror UpdateBandWidth's table.
                switch (nTargetFrameRate)
                {
                    case 30:    cmbFrameRate.SelectedIndex = 0; break;
                    case MATERIAL_FRAMERATE:  cmbFrameRate.SelectedIndex = 1; break;
                    case 10:    cmbFrameRate.SelectedIndex = 2; break;
                    case VIDEOCONFERENCE_FRAMERATE:   cmbFrameRate.SelectedIndex = 3; break;
                    case MEETINGRECORD_FRAMERATE:   cmbFrameRate.SelectedIndex = 4; break;
                    default: cmbFrameRate.SelectedIndex = 2; break;
                }
                // Each preset interval (5, 60, 120) must appear as the leading number of some list
                // entry. If a localized list lacks it, the keyframe combo keeps its old value and
                // the preset reads as custom the next time.
                for (int i = 0; i < cmbKeyframeInterval.Items.Count; ++i)
                {
                    // Like the lookup in LoadConfigure, this matches the leading number of each
                    // entry.
                    string[] tokens = cmbKeyframeInterval.Items[i].ToString().Split(' ');
                    int val = 0;
                    if (int.TryParse(tokens[0], out val) && val == nTargetKeyframeInterval)
                    {
                        cmbKeyframeInterval.SelectedIndex = i;
                        break;
                    }
                }

            }           

            // After this, a manual change to either combo again re-derives the preset.
            m_bUpdateFrameRateAndKeyFrameInterval = false;
        }

        /// <summary>
        /// Called when the video method changes and at the end of SetDevice's video branch, so a
        /// method-1 choice overrides any stored size.
        /// </summary>
        void UpdateVideoSize()
        {
            // Method index 1 fixes the video size itself, while index 0 hands the choice back to
            // the user.
            if (cmbVideoMethod.SelectedIndex == 1)
            {
                // Picks the largest listed size whose width is at most 640, scanning from the end
                // of the ascending list. Example: from 160x120, 240x180, 320x240, 640x480 and
                // 1280x720 it picks 640x480. Only _curVideoSize changes; the combo's selection is
                // left alone and the combo is hidden.
                for (int i = cmbVideoSize.Items.Count - 1; i >= 0; i--)
                {
                    int cx = 0, cy = 0;
                    // An entry that GetResolution cannot parse is skipped, and scanning continues
                    // with the next smaller one.
                    if (ProjectFsp.GetResolution(cmbVideoSize.Items[i].ToString(), ref cx, ref cy))
                    {
                        if (cx <= 640)
                        {
                            _curVideoSize = cmbVideoSize.Items[i].ToString();
                            break;
                        }
                    }
                }
                cmbVideoSize.Enabled = false;
                // While hidden, the combo cannot be used to change the size, so
                // cmbVideoSize_DropDownClosed cannot fire.
                cmbVideoSize.Visible = false;
            }
            else {
                // Shows the size already chosen in the combo again. An empty size means video is
                // off, and the selection then stays.
                if (_curVideoSize != "")
                {
                    // This selects the current size in the combo again. An entry that is no longer
                    // listed keeps the present selection.
                    SelectVideoSize(_curVideoSize);
                }
                // The size combo is editable only with video on.
                cmbVideoSize.Enabled = chkVideo.Checked;
                cmbVideoSize.Visible = true;
            }
        }

        /// <summary>
        /// Returns false only when the device reset fails, the device is locked or the audio check
        /// fails. tmrInitDevice_Tick closes the dialog on false, while chkVideo_Click and
        /// ResetDevice ignore the result.
        /// </summary>
        private bool SetDevice()
        {
            trackBarVolume.Enabled = true;
            
            chkVideo.Enabled = true;
            // The meter is stopped while the devices are re-probed. The status handling below
            // restarts it.
            tmrGetVol.Enabled = false;

            // These control states follow the check box as it was before probing, and the lines
            // below can still turn video off.
            if (chkVideo.Checked)
            {
                picPhoto.Visible = false;
                cmbVideoSize.Enabled = true;
                cmbVideoDevice.Enabled = true;
            }
            else //only audio
            {
                picPhoto.Visible = true;
                cmbVideoSize.Enabled = false;
                cmbVideoDevice.Enabled = false;
            }
           
            // The native device state is reset before devices are enumerated and chosen.
            if (FsApi.fsResetAVDevice() == 0)
            {
                MessageBox.Show("ResetAVDevice Error!");
                return false;
            }

            AVDevice[] audDevice = null;
            AVDevice[] vidDevice = null;           

            // Both calls run even if one fails. The flags then decide which combos get real
            // devices and which get a filler entry.
            bool hasAudDev = Global.GetDeviceAry(ref audDevice, "audio");
            bool hasVidDev = Global.GetDeviceAry(ref vidDevice, "video");


            if (!hasVidDev)
            {
                // With no camera, video is forced off and the photo is shown instead.
                chkVideo.Enabled = false;
                chkVideo.Checked = false;
                picPhoto.Visible = true;
                cmbVideoSize.Enabled = false;
            }

            // Passes true only while video is off and no video device has been set up in this
            // dialog. Once video has been on, later calls pass false.
            if ((!chkVideo.Checked)  && (!_hasSetVidDevice))
            {
                // The first argument is true on this branch and false on the other. Which branch
                // runs depends on the video check box and _hasSetVidDevice.
                Global.SetCurDevice(true, false, _curVideoDevice, _curAudioDevice, vidDevice, audDevice);
            }
            else
            {
                _hasSetVidDevice = true;
                Global.SetCurDevice(false, false, _curVideoDevice, _curAudioDevice, vidDevice, audDevice);
            }

            //audio
            cmbAudioDevice.Items.Clear();
            cmbVideoDevice.Items.Clear();
            if (hasVidDev)
            {
                // A DV device is listed alone for video and also fills the audio combo, and both
                // combos are locked.
                if (_curVideoDevice.Category == "DV")
                {
                    // Only the current device is listed, so the user cannot switch away from a DV
                    // source here.
                    cmbVideoDevice.Items.Add(_curVideoDevice.Name);
                    cmbVideoDevice.SelectedIndex = 0;
                    cmbVideoDevice.Enabled = false;
                }
                else
                {
                    // The full camera list is shown, and the stored name is matched against it by
                    // exact text.
                    for (int i = 0; i < vidDevice.Length; ++i)
                    {
                        cmbVideoDevice.Items.Add(vidDevice[i].Name);
                    }
                    // Falls back to the first device when the stored name is not present.
                    cmbVideoDevice.SelectedIndex = 0;
                    for (int i = 0; i < cmbVideoDevice.Items.Count; ++i)
                    {
                        if (cmbVideoDevice.Items[i].ToString() == _curVideoDevice.Name)
                        {
                            cmbVideoDevice.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // The size list is rebuilt each time, because a different camera can report
                // different resolutions.
                cmbVideoSize.Items.Clear();
                cmbVideoSize.Items.Add("160x120");
                cmbVideoSize.Items.Add("240x180");
                cmbVideoSize.Items.Add("320x240");

                foreach (var vdev in vidDevice)
                {
                    // Matching on the combo text lets a DV device, listed alone, still find its
                    // resolutions.
                    if(cmbVideoDevice.Text == vdev.Name)
                    {
                        // Same filter and ordering as in LoadConfigure, rebuilt for the device now
                        // shown in cmbVideoDevice.
                        String[] resAry = vdev.VideoResolution.Split(' ');
                        List<Size> lstSupportSize = new List<Size>();
                        foreach (var res in resAry)
                        {
                            String[] wh = res.Split('x');
                            Size size = new Size(Convert.ToInt32(wh[0]), Convert.ToInt32(wh[1]));
                            if (size.Width <= 320 || size.Height <= 240 || size.Width > 1280 || size.Height > 720) continue;
                            lstSupportSize.Add(size);
                        }
                        lstSupportSize.Sort((Size x, Size y) => { return (x.Width * x.Height).CompareTo(y.Width * y.Height); });
                        foreach(var size in lstSupportSize)
                            cmbVideoSize.Items.Add(size.Width + "x" + size.Height);
                        break;
                    }
                }
                // Selection order is the smallest size first, then the stored size if listed, then
                // the size that the video method sets.
                cmbVideoSize.SelectedIndex = 0;            
                // A stored size missing from the new list leaves index 0 selected, but
                // _curVideoSize itself is not changed here.
                SelectVideoSize(_curVideoSize);                
                UpdateVideoSize();
            }
            else
            {
                // The video combo shows a filler entry and is locked, and both preview boxes are
                // hidden.
                cmbVideoDevice.Items.Add("(None)");
                cmbVideoDevice.SelectedIndex = 0;
                cmbVideoDevice.Enabled = false;
                cmbVideoSize.Enabled = false;
                chkVideo.Enabled = false;
                chkVideo.Checked = false;
                picVideo.Visible = false;
                picVideoPreview.Visible = false;
            }

            //audio
            if (_curVideoDevice.Category != "DV")
            {
                // For non-DV devices the audio combo is filled from the enumerated list, falling
                // back to the first entry when the stored name is absent.
                if (hasAudDev)
                {
                    for (int i = 0; i < audDevice.Length; ++i)
                    {
                        cmbAudioDevice.Items.Add(audDevice[i].Name);
                    }
                    // Index 0 is the fallback when the loop below finds no entry matching the
                    // stored name.
                    cmbAudioDevice.SelectedIndex = 0;

                    for (int i = 0; i < cmbAudioDevice.Items.Count; ++i)
                    {
                        if (cmbAudioDevice.Items[i].ToString() == _curAudioDevice.Name)
                        {
                            cmbAudioDevice.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // This is placeholder text only; the saved device name comes from
                    // _curAudioDevice.
                    cmbAudioDevice.Items.Add("(Node)");
                    cmbAudioDevice.SelectedIndex = 0;
                    cmbAudioDevice.Enabled = false;
                }
            }
            else
            {
                // A DV device supplies the audio too, so its name is the only audio choice.
                cmbAudioDevice.Items.Add(_curVideoDevice.Name);
                cmbAudioDevice.SelectedIndex = 0;
                cmbAudioDevice.Enabled = false;
            }

            
            int nvDevStatus = 0;
            // The 1024-character buffer is handed to the native check to report into.
            char[] error = new char[1024];
            // Filling the buffer with spaces means a 0 char found later shows that the native call
            // wrote into it.
            for (int i = 0; i < error.Length; i++)
            {
                error[i] = ' ';
            }
            int vidWidth = 0;
            int vidHeight = 0;
            {
                // _curVideoSize was settled above by SelectVideoSize and UpdateVideoSize, so the
                // preview uses the final size.
                ProjectFsp.GetResolution(_curVideoSize, ref vidWidth, ref vidHeight);
            }
            
            // Fits the video's aspect ratio inside the original preview bounds.
            Rectangle rcVidPrvNew = Global.ComputeFitRect(m_rcVideoPreviewClient, vidWidth, vidHeight);
            
            // The preview box moves and resizes within the fixed bounds each time, so switching
            // sizes never compounds the shrink.
            picVideoPreview.Location = rcVidPrvNew.Location;
            picVideoPreview.ClientSize = rcVidPrvNew.Size ;

            // _changeAudioDev is true only while cmbAudioDevice_DropDownClosed runs ResetDevice.
            if (_changeAudioDev)
            {
               // The direct check receives the preview window handle, so the video can draw into
               // picVideoPreview.
               nvDevStatus =  FsApi.CheckAVDevice(picVideoPreview.Handle, vidWidth, vidHeight, error);

                // Here -1 means the device is locked, and the whole program is flagged to exit.
                if (nvDevStatus == -1)
                {
                    if (Global.Recorder == "PPT")
                    {
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgDeviceLockedForPPT", ""), Global.MsgTitle);
                    }
                    else
                    {
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgDeviceLocked", ""), Global.MsgTitle);
                    }
                    // The flag is set before Close, so whatever reacts to the dialog closing sees
                    // it.
                    Global.bExitProgram = true;
                    Close();
                    return false;
                }

                // Only when Global.WinVersion is 60 or more is an audio mixer created for the
                // device that fsGetAudioDevice reports.
                if(Global.WinVersion >= 60)
                {
                    // The device name buffer is prepared like the error buffer, with spaces,
                    // before the native call fills it.
                    char[] strAudDev = new char[1024];
                    for (int i = 0; i < strAudDev.Length; i++)
                    {
                        strAudDev[i] = ' ';
                    }
  
                    FsApi.fsGetAudioDevice(strAudDev);
                    FsApi.CreateAudioMixer(strAudDev);
                }
            }
            else
            {            
                // The usual path also passes the chosen audio device name to the check.
                nvDevStatus = Global.DoubleCheckAVDevice(picVideoPreview.Handle, vidWidth, vidHeight, error, _curAudioDevice.Name);
            }


            // -1 means no audio, and the dialog closes. 1 means video failed, and the dialog falls
            // back to the photo. 2 means mute: the slider is pinned at maximum and disabled while
            // the level meter runs. 3 needs nothing here.
            switch (nvDevStatus)
            {
                case -1://audio Device error
                    // The label is hidden here, because tmrInitDevice_Tick closes the dialog on
                    // false without hiding it.
                    lCheckVideo.Visible = false;
                    lCheckVideo.Refresh();
                    MessageBox.Show(Lang.GetResource("frmConfig", "msgNoAudio", ""), Global.MsgTitle);
                    return false;
                            
                case 1://video Device error
                    if (chkVideo.Checked)
                    {
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgFailToOpenVideoDevice", "Fail to open video device"), Global.MsgTitle);
                        // Video is switched off in the dialog, so a save records an audio-only
                        // project unless the user retries.
                        chkVideo.Checked = false;
                        picPhoto.Visible = true;
                        cmbVideoSize.Enabled = false;
                    }
                    break;
                
                case 2://mute
                    trackBarVolume.Enabled = false;
                    trackBarVolume.Value = trackBarVolume.Maximum;
                    // The meter runs even though the slider is locked.
                    tmrGetVol.Enabled = true;
                    break;
                    
                case 3:
                    break;
            }

            
            //get volume
            if (nvDevStatus == 1 || nvDevStatus == 3)
            {
                // bEmpty becomes true only if error holds a 0 char. A buffer still all spaces
                // takes the volume-error path, and the level meter stays off.
                bool bEmpty = false;
                // This scans for a 0 char in the buffer the native check was given.
                for (int i = 0; i < error.Length; i++)
                {
                    if (error[i] == 0)
                    {
                        bEmpty = true;
                        break;
                    }
                }

                if (bEmpty == false)
                {
                    lVolume.Text = Lang.GetResource("frmConfig", "msgGetVolumeError", "");
                    lVolume.ForeColor = Color.Red;
                    lVolume.Left = panelVolume.Left;
                    trackBarVolume.Enabled = false;
                    trackBarVolume.Value = 0;
                    // The meter stays off on this path, because tmrGetVol was disabled at the top
                    // and is not restarted.
                    return true;
                }
                    
                // The saved scale is restored before it is read back.
                Global.RestoreVolumeScale();
                // This reads back the scale that RestoreVolumeScale has just applied.
                int vol = FsApi.GetVolumeScale();
                // A negative value means the read failed; the level meter still runs.
                if (vol < 0)
                {
                    lVolume.Text = Lang.GetResource("frmConfig", "msgGetVolumeError", "");
                    lVolume.ForeColor = Color.Red;
                    lVolume.Left = panelVolume.Left;
                    trackBarVolume.Enabled = false;
                    trackBarVolume.Value = 0;
                    tmrGetVol.Enabled = true;
                    return true;
                }
                // TrackBar's default range is 0–10, and a larger value would throw when assigned.
                vol = Math.Min(vol, 10);
                trackBarVolume.Value = vol;
                // Both results reaching this point, 1 and 3, get a live meter.
                tmrGetVol.Enabled = true;
            }
            return true;
        } //end setDevice

        /// <summary>
        /// The method and shape combos are usable only when video is both available and on.
        /// </summary>
        private void SetChkPreview()
        {
            // chkVideo.Enabled is false when no camera exists, so a checked box alone is not
            // enough.
            if (chkVideo.Enabled && chkVideo.Checked)
            {
                cmbVideoMethod.Enabled = true;
                // The shape combo's state then depends on the method, through UpdateVideoSetting.
                UpdateVideoSetting();
            }
            else
            {
                cmbVideoMethod.Enabled = false;
                // With video off, both combos are locked, and the shape selection is left as it
                // is.
                cmbVideoPreviewSetting.Enabled = false;
                return;
            }
        }

        /// <summary>
        /// The dialog closes even when saving throws; the message shows the error.
        /// </summary>
        private void cmdSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception thrown part way leaves the writes made before it in place.
                SaveConfigure();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save configure error!");
            }

            // Close runs after the message box, so the dialog closes whether the save succeeded or
            // not.
            Close();
        }

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel discards the dialog state, but the volume slider was already saved as it
            // moved.
            Close();
        }

        private void trackBarVolume_Scroll(object sender, System.EventArgs e)
        {
            // The slider applies live and is persisted at once, regardless of Save or Cancel.
            FsApi.SetVolumeScale(trackBarVolume.Value);
            // The value is persisted as it moves, so Cancel does not undo it.
            Global.SaveVolumeScale(trackBarVolume.Value);
        }

        private void frmConfig_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The level timer stops before the device it polls is closed.
            tmrGetVol.Enabled = false;
            // The device opened by SetDevice is closed whichever way the dialog ends, including
            // Save, Cancel, Escape or a failed load.
            FsApi.CloseAVDevice(0);
            // The temporary test recording is removed with the dialog.
            if (File.Exists(m_strTestingAudioFile))
                File.Delete(m_strTestingAudioFile);
        }

        private void tmrGetVol_Tick(object sender, System.EventArgs e)
        {
            // The level is polled every 200 ms and passed straight to the bar.
            int vol = FsApi.GetAudioVolume();
            _volBar.SetVolume(vol); 
        }

        private void chkVideo_Click(object sender, System.EventArgs e)
        {
            // The first time video is turned on, devices are probed again so a camera can be
            // opened. Later toggles only switch the photo and video controls.
            if (chkVideo.Checked && !_hasSetVidDevice)
            {
                lCheckVideo.Visible = true;
                lCheckVideo.Refresh();
                // The return value is not used here.
                SetDevice();
                lCheckVideo.Visible = false;
                lCheckVideo.Refresh();
            }
            else if (chkVideo.Checked)
            {
                picPhoto.Visible = false;
                cmbVideoSize.Enabled = true;
                cmbVideoDevice.Enabled = true;
            }
            else
            {
                picPhoto.Visible = true;
                cmbVideoSize.Enabled = false;
                cmbVideoDevice.Enabled = false;
            }
            // This runs for every click, so the method and shape combos track the check box.
            SetChkPreview();
        }

        private void picPhoto_Click(object sender, System.EventArgs e)
        {
            // The previous path is kept, so a missing file can restore it, because ShowDialog
            // overwrites FileName.
            String strPhoto = dlgPhoto.FileName;

            // The photo is stored in the project folder, so one must exist.
            if (!Directory.Exists(_projectFolder))
            {
                // Without a project folder, SaveConfigure would have nowhere to copy the photo.
                MessageBox.Show("Can't set photo since no presentation exists!", Global.MsgTitle);
                return;
            }

            try
            {
                // Path.GetDirectoryName throws for paths it rejects, and the initial directory is
                // then left as is.
                dlgPhoto.InitialDirectory = Path.GetDirectoryName(FsRegistry.UGetSetting("configure", "photoPath", ""));
            }
            catch
            {
            }

            // Only .gif and .jpg files are listed in the dialog.
            dlgPhoto.Filter = "Logo (*.gif, *.jpg)|*.gif;*.jpg;";
            dlgPhoto.Title = "Select a photo file (160x120)";
            // The chosen file is not copied here. SaveConfigure copies it when FileName differs
            // from the project photo.
            if (dlgPhoto.ShowDialog() == DialogResult.OK)
            {
                if (!File.Exists(dlgPhoto.FileName))
                {
                    MessageBox.Show("\"" + dlgPhoto.FileName + "\" does not exist!", Global.MsgTitle);
                    // The previous path is restored, so SaveConfigure does not try to copy a file
                    // that does not exist.
                    dlgPhoto.FileName = strPhoto;
                    return;
                }

                int width = 0;
                int height = 0;
                // The image is opened only to read its size; using releases the file at once.
                using (Image img = Image.FromFile(dlgPhoto.FileName))
		        {
			        width = img.Width;
			        height = img.Height;
		        }
                // Other sizes are accepted after a warning.
                if ((width != 160) || (height != 120))
                {
                    // Example: a 320x240 image triggers the warning but is still used.
                    MessageBox.Show(Lang.GetResource("frmConfig", "msgImageSize", ""));
                }
     
                // The unlocked copy is shown, so the source file stays free to be replaced or
                // copied.
                picPhoto.Image = LoadUnlockedBitmap(dlgPhoto.FileName);

                // The folder of this path becomes the starting directory the next time the picker
                // opens.
                FsRegistry.USaveSetting("configure", "photoPath", dlgPhoto.FileName);
            }
        }

        private void frmConfig_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Escape closes without saving, just like Cancel.
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void lAudioQualityHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The message is shown whenever the link is clicked, whether or not the combo is
            // locked.
            MessageBox.Show(Lang.GetResource("frmConfig", "msglAudioQualityHelp", "Cannot set audio quality if project is not empty."));
        }

        private void chkHideTool_Click(object sender, EventArgs e)
        {
            // Unchecking hide disables the indicator option but keeps its checked state, which is
            // still saved.
            chkShowToolBarIndicator.Enabled = chkHideTool.Checked;
        }

        /// <summary>
        /// Locks everything except the audio test buttons while a test clip records or plays,
        /// including the title-bar close.
        /// </summary>
        private void EnableForAudioTesting(bool bEnable)
        {
            // frameVolume is not in this list, so the record, play and stop buttons stay usable.
            framePhoto.Enabled = bEnable;
            frameEXE.Enabled = bEnable;
            framePPT.Enabled = bEnable;
            cmbFrameRate.Enabled = bEnable;
            // lAudioQuality.Enabled carries the project lock set in LoadConfigure, so
            // cmbAudioQuality is computed from it before it is overwritten.
            cmbAudioQuality.Enabled = bEnable && lAudioQuality.Enabled;
            lAudioQuality.Enabled = bEnable && lAudioQuality.Enabled;
            cmdSave.Enabled = bEnable;
            cmdCancel.Enabled = bEnable;
            chkSilentMode.Enabled = bEnable;
            chkLowVolDetect.Enabled = bEnable;
            // The close box follows the same lock, so the dialog cannot close while a test clip
            // records or plays.
            if (bEnable)
                EnableCloseButton();
            else
                DisableCloseButton();
        }
        private void cmdRecord_Click(object sender, EventArgs e)
        {
            cmdRecord.Visible = false;
            cmdStopRecord.Visible = true;
            // One temporary file serves the whole dialog; later test recordings reuse it, and
            // frmConfig_FormClosing deletes it.
            if (m_strTestingAudioFile == "")
            {
                // GetRandomFileName returns a short random name that already has an extension.
                // Appending ".raw" gives a name like "xxxxxxxx.yyy.raw" in the temp folder.
                m_strTestingAudioFile = Path.GetTempPath() + Path.GetRandomFileName() + ".raw";
            }

            // Each test recording reuses the same path.
            FsApi.StartTestRecordAudio(m_strTestingAudioFile);
            EnableForAudioTesting(false);
            // Play stays disabled during recording. cmdStopRecord_Click enables it again only when
            // the file exists.
            cmdPlay.Enabled = false;
            // The timer runs at the WinForms default interval of 100 ms and updates lTimeString
            // from the native recording time.
            tmrGetRecTime.Enabled = true;
        }

        private void cmdStopRecord_Click(object sender, EventArgs e)
        {
            cmdRecord.Visible = true;
            cmdStopRecord.Visible = false;
            // The native recording stops before the timer, so the last time shown is the final
            // one.
            FsApi.StopTestRecordAudio();
            tmrGetRecTime.Enabled = false;
            // A recording that produced a file is played back at once. Otherwise the dialog is
            // unlocked here, because no playback follows.
            if (File.Exists(m_strTestingAudioFile))
            {
                cmdPlay.Enabled = true;
                // Play is enabled just before this call, because PerformClick does nothing for a
                // disabled button. cmdPlay_Click then runs at once.
                cmdPlay.PerformClick();
            }
            else
            {
                EnableForAudioTesting(true);
            }
        }

        private void cmdPlay_Click(object sender, EventArgs e)
        {
            cmdPlay.Visible = false;
            cmdStop.Visible = true;
            // Playback uses the same temporary file that cmdRecord_Click wrote.
            FsApi.PlayTestAudio(m_strTestingAudioFile);
            EnableForAudioTesting(false);
            // cmdStop_Click re-enables recording.
            cmdRecord.Enabled = false;
            tmrGetPlayTime.Enabled = true;
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            cmdPlay.Visible = true;
            cmdStop.Visible = false;
            // The native playback stops first, and then the dialog and the record button are
            // unlocked.
            FsApi.StopTestAudio();
            EnableForAudioTesting(true);
            cmdRecord.Enabled = true;
            // The timer is turned off last, so no further tick can trigger a second stop.
            tmrGetPlayTime.Enabled = false;
        }

        private void tmrGetRecTime_Tick(object sender, EventArgs e)
        {
            int nTime = FsApi.GetTestRecordTime();
            // The elapsed milliseconds from the native recorder are formatted into lTimeString.
            lTimeString.Text = FsTime.GetString(nTime, "ms", true, false);
        }

        private void tmrGetPlayTime_Tick(object sender, EventArgs e)
        {
            int nTime = FsApi.GetPlayTestTime();
            // A negative time means playback ended by itself. cmdStop's handler then does the same
            // cleanup as a manual stop.
            if (nTime < 0) // stop by itself
            {
                // cmdStop is visible and enabled during playback, so this click goes through to
                // cmdStop_Click.
                cmdStop.PerformClick();
            }
            else
            {
                lTimeString.Text = FsTime.GetString(nTime, "ms", true, false);
            }
        }
        /// <summary>
        /// Greys the close command in the window's system menu, and EnableCloseButton passes 0 to
        /// restore it.
        /// </summary>
        private void DisableCloseButton()
        {
            // Passing false to GetSystemMenu returns the window's current menu rather than
            // resetting it to the default.
            WinApi.EnableMenuItem(WinApi.GetSystemMenu(this.Handle, false), 0xF060, 1);
        }
        private void EnableCloseButton()
        {
            // The same menu item is targeted as in DisableCloseButton, with the flag argument set
            // to 0.
            WinApi.EnableMenuItem(WinApi.GetSystemMenu(this.Handle, false), 0xF060, 0);
        }

        private void cmbVideoSize_DropDownClosed(object sender, EventArgs e)
        {
            // Drop-down closes during loading, with video off, or without a change are ignored.
            if (m_bLoadConfigure) return;
            // With video off the combo is disabled, but the check guards any remaining path.
            if (!chkVideo.Checked) return;
            if (_curVideoSize == cmbVideoSize.Text) return;
            // Once the project has indexes and a stored resolution, only that resolution is
            // allowed, and another pick is reverted after the message.
            if (_fsp.IndexList.Count > 0 && m_strVideoSizeInFile != "" && m_strVideoSizeInFile != cmbVideoSize.Text)
            {
                // Any "%s" in the message is replaced with the project's stored size.
                MessageBox.Show(Lang.GetResource("frmCommon", "msgCannotChangeVideoSize", "").Replace("%s", m_strVideoSizeInFile));
                // The flag is raised around the programmatic selection, the same way LoadConfigure
                // guards its own changes.
                m_bLoadConfigure = true;
                SelectVideoSize(m_strVideoSizeInFile);
                m_bLoadConfigure = false;
            }
            // The device is reopened at the resulting size, which is the reverted one after a
            // refusal.
            _curVideoSize = cmbVideoSize.Text;
            // ResetDevice closes and reopens the device, which also refreshes the preview for the
            // new size.
            ResetDevice();
        }

        private void cmbVideoDevice_DropDownClosed(object sender, EventArgs e)
        {
            // The text is rewritten from the selected item before it is compared with the stored
            // name.
            cmbVideoDevice.Text = cmbVideoDevice.Items[cmbVideoDevice.SelectedIndex].ToString();
            // A reset is skipped when the same device is picked again.
            if (cmbVideoDevice.Text == _curVideoDevice.Name) return;
            // The new name is stored before the reset, because SetDevice reads _curVideoDevice to
            // select and open the device.
            _curVideoDevice.Name = cmbVideoDevice.Text;
            ResetDevice();
        }

        private void cmbAudioDevice_DropDownClosed(object sender, EventArgs e)
        {
            cmbAudioDevice.Text = cmbAudioDevice.Items[cmbAudioDevice.SelectedIndex].ToString();

            if (cmbAudioDevice.Text == _curAudioDevice.Name) return;
            // The name must be updated first, because SetDevice selects the audio combo entry and
            // checks devices using _curAudioDevice.Name.
            _curAudioDevice.Name = cmbAudioDevice.Text;

            // Makes SetDevice check the new audio device directly; the flag is cleared right
            // after.
            _changeAudioDev = true;
            ResetDevice();
            // Clearing the flag right after makes later resets from other handlers use the usual
            // DoubleCheckAVDevice path.
            _changeAudioDev = false;
        }

        private void ResetDevice()
        {
            lCheckVideo.Visible = true;
            // Refresh paints the label now, because the reset below blocks the message loop.
            lCheckVideo.Refresh();
            // The device is closed before SetDevice reopens it.
            FsApi.CloseAVDevice(0);
            // The return value is ignored, so a failed audio check leaves the dialog open.
            SetDevice();
            lCheckVideo.Visible = false;
            lCheckVideo.Refresh();
        }

        /// <summary>
        /// A size that is not listed leaves the current selection.
        /// </summary>
        void SelectVideoSize(String strVideoSize)
        {
            // The comparison is exact text against each entry, for example "640x480".
            for (int i = 0; i < cmbVideoSize.Items.Count; ++i)
            {
                if (cmbVideoSize.Items[i].ToString() == strVideoSize)
                {
                    cmbVideoSize.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Shared by SetChkPreview and the method combo handler, so the shape combo follows the
        /// chosen method.
        /// </summary>
        void UpdateVideoSetting()
        {
            // Method 0 forces shape index 0 and locks the shape combo.
            if (cmbVideoMethod.SelectedIndex == 0)
            {
                // The shape is reset to index 0, which SaveConfigure stores as "0".
                cmbVideoPreviewSetting.SelectedIndex = 0;
                cmbVideoPreviewSetting.Enabled = false;
            }
            else
            {
                cmbVideoPreviewSetting.Enabled = true;
            }
        }
        private void cmbVideoMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The shape rule is applied before the size rule. Both only read the method index, so
            // neither depends on the other's result.
            UpdateVideoSetting();
            UpdateVideoSize();
        }

        /// <summary>
        /// Set by LoadConfigure for its whole run and briefly by cmbVideoSize_DropDownClosed around
        /// a reverted selection.
        /// </summary>
        bool m_bLoadConfigure;
        private void cmbBandWidth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // m_bLoadConfigure keeps these three handlers idle while LoadConfigure fills the
            // combos. LoadConfigure runs UpdateBandWidth once at its end instead.
            if (m_bLoadConfigure || m_bUpdateBandWidth) return;
            // A user's preset choice pushes its frame rate and interval onto the two combos.
            UpdateFrameRateAndKeyFrameInterval();
        }

        private void cmbFrameRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bLoadConfigure || m_bUpdateFrameRateAndKeyFrameInterval) return;
            // Changing the frame rate recomputes which preset, if any, the pair now matches.
            UpdateBandWidth();
        }

        private void cmbKeyframeInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bLoadConfigure || m_bUpdateFrameRateAndKeyFrameInterval) return;
                // Changing the interval recomputes the preset the same way as a frame-rate change.
                UpdateBandWidth();
        }



    }    
}
