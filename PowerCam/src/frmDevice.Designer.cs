namespace PowerCam
{
    partial class frmDevice
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.frameVideoDevice = new System.Windows.Forms.GroupBox();
            this.cmbVideoMethod = new System.Windows.Forms.ComboBox();
            this.lVideoShape = new System.Windows.Forms.Label();
            this.lVideoMethod = new System.Windows.Forms.Label();
            this.cmbVideoPreviewSetting = new System.Windows.Forms.ComboBox();
            this.lCamera = new System.Windows.Forms.Label();
            this.cmbVideoDevice = new System.Windows.Forms.ComboBox();
            this.lVideoSize = new System.Windows.Forms.Label();
            this.cmbVideoSize = new System.Windows.Forms.ComboBox();
            this.chkVideo = new System.Windows.Forms.CheckBox();
            this.panelVideo = new System.Windows.Forms.Panel();
            this.picVideo = new System.Windows.Forms.PictureBox();
            this.picVideoPreview = new System.Windows.Forms.PictureBox();
            this.lVideoMsg = new System.Windows.Forms.Label();
            this.lDeviceChecking = new System.Windows.Forms.Label();
            this.frameAudioDevice = new System.Windows.Forms.GroupBox();
            this.lAudioNoiseSuppressionLevel = new System.Windows.Forms.Label();
            this.cmbAudioNoiseSuppressionLevel = new System.Windows.Forms.ComboBox();
            this.chkSilentMode = new System.Windows.Forms.CheckBox();
            this.lTimeString = new System.Windows.Forms.Label();
            this.cmdStop = new System.Windows.Forms.Button();
            this.cmdPlay = new System.Windows.Forms.Button();
            this.cmdStopRecord = new System.Windows.Forms.Button();
            this.cmdRecord = new System.Windows.Forms.Button();
            this.chkLowVolDetect = new System.Windows.Forms.CheckBox();
            this.lAudioQualityHelp = new System.Windows.Forms.LinkLabel();
            this.cmbAudioQuality = new System.Windows.Forms.ComboBox();
            this.lAudioQuality = new System.Windows.Forms.Label();
            this.chkRecSystemAudio = new System.Windows.Forms.CheckBox();
            this.panelVolume = new System.Windows.Forms.Panel();
            this.lVolumeLevel = new System.Windows.Forms.Label();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lMicrophone = new System.Windows.Forms.Label();
            this.cmbAudioDevice = new System.Windows.Forms.ComboBox();
            this.trackBarVolume = new System.Windows.Forms.TrackBar();
            this.tmrInitDevice = new System.Windows.Forms.Timer(this.components);
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.tmrGetVol = new System.Windows.Forms.Timer(this.components);
            this.tmrGetRecTime = new System.Windows.Forms.Timer(this.components);
            this.tmrGetPlayTime = new System.Windows.Forms.Timer(this.components);
            this.frameVideoDevice.SuspendLayout();
            this.panelVideo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picVideo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideoPreview)).BeginInit();
            this.frameAudioDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
            this.SuspendLayout();
            // 
            // frameVideoDevice
            // 
            this.frameVideoDevice.Controls.Add(this.cmbVideoMethod);
            this.frameVideoDevice.Controls.Add(this.lVideoShape);
            this.frameVideoDevice.Controls.Add(this.lVideoMethod);
            this.frameVideoDevice.Controls.Add(this.cmbVideoPreviewSetting);
            this.frameVideoDevice.Controls.Add(this.lCamera);
            this.frameVideoDevice.Controls.Add(this.cmbVideoDevice);
            this.frameVideoDevice.Controls.Add(this.lVideoSize);
            this.frameVideoDevice.Controls.Add(this.cmbVideoSize);
            this.frameVideoDevice.Controls.Add(this.chkVideo);
            this.frameVideoDevice.Controls.Add(this.panelVideo);
            this.frameVideoDevice.Location = new System.Drawing.Point(16, 8);
            this.frameVideoDevice.Name = "frameVideoDevice";
            this.frameVideoDevice.Size = new System.Drawing.Size(297, 288);
            this.frameVideoDevice.TabIndex = 0;
            this.frameVideoDevice.TabStop = false;
            this.frameVideoDevice.Text = "Video Device";
            // 
            // cmbVideoMethod
            // 
            this.cmbVideoMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoMethod.FormattingEnabled = true;
            this.cmbVideoMethod.Location = new System.Drawing.Point(86, 46);
            this.cmbVideoMethod.Name = "cmbVideoMethod";
            this.cmbVideoMethod.Size = new System.Drawing.Size(187, 20);
            this.cmbVideoMethod.TabIndex = 16;
            this.cmbVideoMethod.SelectedIndexChanged += new System.EventHandler(this.cmbVideoMethod_SelectedIndexChanged);
            // 
            // lVideoShape
            // 
            this.lVideoShape.ForeColor = System.Drawing.Color.Teal;
            this.lVideoShape.Location = new System.Drawing.Point(37, 75);
            this.lVideoShape.Name = "lVideoShape";
            this.lVideoShape.Size = new System.Drawing.Size(44, 12);
            this.lVideoShape.TabIndex = 15;
            this.lVideoShape.Text = "Shape:";
            this.lVideoShape.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lVideoMethod
            // 
            this.lVideoMethod.ForeColor = System.Drawing.Color.Teal;
            this.lVideoMethod.Location = new System.Drawing.Point(23, 49);
            this.lVideoMethod.Name = "lVideoMethod";
            this.lVideoMethod.Size = new System.Drawing.Size(58, 12);
            this.lVideoMethod.TabIndex = 14;
            this.lVideoMethod.Text = "Method:";
            this.lVideoMethod.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbVideoPreviewSetting
            // 
            this.cmbVideoPreviewSetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoPreviewSetting.FormattingEnabled = true;
            this.cmbVideoPreviewSetting.Location = new System.Drawing.Point(86, 72);
            this.cmbVideoPreviewSetting.Name = "cmbVideoPreviewSetting";
            this.cmbVideoPreviewSetting.Size = new System.Drawing.Size(187, 20);
            this.cmbVideoPreviewSetting.TabIndex = 13;
            // 
            // lCamera
            // 
            this.lCamera.ForeColor = System.Drawing.Color.Teal;
            this.lCamera.Location = new System.Drawing.Point(2, 250);
            this.lCamera.Name = "lCamera";
            this.lCamera.Size = new System.Drawing.Size(55, 12);
            this.lCamera.TabIndex = 8;
            this.lCamera.Text = "Device:";
            this.lCamera.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbVideoDevice
            // 
            this.cmbVideoDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoDevice.FormattingEnabled = true;
            this.cmbVideoDevice.Location = new System.Drawing.Point(62, 247);
            this.cmbVideoDevice.Name = "cmbVideoDevice";
            this.cmbVideoDevice.Size = new System.Drawing.Size(211, 20);
            this.cmbVideoDevice.TabIndex = 7;
            this.cmbVideoDevice.DropDownClosed += new System.EventHandler(this.cmbVideoDevice_DropDownClosed);
            // 
            // lVideoSize
            // 
            this.lVideoSize.AutoSize = true;
            this.lVideoSize.ForeColor = System.Drawing.Color.Teal;
            this.lVideoSize.Location = new System.Drawing.Point(131, 22);
            this.lVideoSize.Name = "lVideoSize";
            this.lVideoSize.Size = new System.Drawing.Size(58, 12);
            this.lVideoSize.TabIndex = 6;
            this.lVideoSize.Text = "Video Size:";
            // 
            // cmbVideoSize
            // 
            this.cmbVideoSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVideoSize.FormattingEnabled = true;
            this.cmbVideoSize.Location = new System.Drawing.Point(195, 17);
            this.cmbVideoSize.Name = "cmbVideoSize";
            this.cmbVideoSize.Size = new System.Drawing.Size(78, 20);
            this.cmbVideoSize.TabIndex = 5;
            this.cmbVideoSize.DropDownClosed += new System.EventHandler(this.cmbVideoSize_DropDownClosed);
            // 
            // chkVideo
            // 
            this.chkVideo.AutoSize = true;
            this.chkVideo.ForeColor = System.Drawing.Color.Teal;
            this.chkVideo.Location = new System.Drawing.Point(29, 22);
            this.chkVideo.Name = "chkVideo";
            this.chkVideo.Size = new System.Drawing.Size(52, 16);
            this.chkVideo.TabIndex = 4;
            this.chkVideo.Text = "Video";
            this.chkVideo.UseVisualStyleBackColor = true;
            this.chkVideo.Click += new System.EventHandler(this.chkVideo_Click);
            // 
            // panelVideo
            // 
            this.panelVideo.BackColor = System.Drawing.Color.Black;
            this.panelVideo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelVideo.Controls.Add(this.picVideoPreview);
            this.panelVideo.Controls.Add(this.picVideo);
            this.panelVideo.Controls.Add(this.lVideoMsg);
            this.panelVideo.Location = new System.Drawing.Point(29, 98);
            this.panelVideo.Name = "panelVideo";
            this.panelVideo.Size = new System.Drawing.Size(244, 139);
            this.panelVideo.TabIndex = 9;
            // 
            // picVideo
            // 
            this.picVideo.BackColor = System.Drawing.SystemColors.Control;
            this.picVideo.Location = new System.Drawing.Point(0, 0);
            this.picVideo.Name = "picVideo";
            this.picVideo.Size = new System.Drawing.Size(240, 144);
            this.picVideo.TabIndex = 0;
            this.picVideo.TabStop = false;
            // 
            // picVideoPreview
            // 
            this.picVideoPreview.BackColor = System.Drawing.SystemColors.Control;
            this.picVideoPreview.Location = new System.Drawing.Point(0, 0);
            this.picVideoPreview.Name = "picVideoPreview";
            this.picVideoPreview.Size = new System.Drawing.Size(240, 144);
            this.picVideoPreview.TabIndex = 2;
            this.picVideoPreview.TabStop = false;
            // 
            // lVideoMsg
            // 
            this.lVideoMsg.ForeColor = System.Drawing.Color.White;
            this.lVideoMsg.Location = new System.Drawing.Point(16, 56);
            this.lVideoMsg.Name = "lVideoMsg";
            this.lVideoMsg.Size = new System.Drawing.Size(209, 33);
            this.lVideoMsg.TabIndex = 2;
            this.lVideoMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lDeviceChecking
            // 
            this.lDeviceChecking.BackColor = System.Drawing.Color.White;
            this.lDeviceChecking.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lDeviceChecking.Location = new System.Drawing.Point(66, 188);
            this.lDeviceChecking.Name = "lDeviceChecking";
            this.lDeviceChecking.Size = new System.Drawing.Size(186, 36);
            this.lDeviceChecking.TabIndex = 1;
            this.lDeviceChecking.Text = "Checking audio / video device ...";
            this.lDeviceChecking.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frameAudioDevice
            // 
            this.frameAudioDevice.Controls.Add(this.lAudioNoiseSuppressionLevel);
            this.frameAudioDevice.Controls.Add(this.cmbAudioNoiseSuppressionLevel);
            this.frameAudioDevice.Controls.Add(this.chkSilentMode);
            this.frameAudioDevice.Controls.Add(this.lTimeString);
            this.frameAudioDevice.Controls.Add(this.cmdStop);
            this.frameAudioDevice.Controls.Add(this.cmdPlay);
            this.frameAudioDevice.Controls.Add(this.cmdStopRecord);
            this.frameAudioDevice.Controls.Add(this.cmdRecord);
            this.frameAudioDevice.Controls.Add(this.chkLowVolDetect);
            this.frameAudioDevice.Controls.Add(this.lAudioQualityHelp);
            this.frameAudioDevice.Controls.Add(this.cmbAudioQuality);
            this.frameAudioDevice.Controls.Add(this.lAudioQuality);
            this.frameAudioDevice.Controls.Add(this.chkRecSystemAudio);
            this.frameAudioDevice.Controls.Add(this.panelVolume);
            this.frameAudioDevice.Controls.Add(this.lVolumeLevel);
            this.frameAudioDevice.Controls.Add(this.checkBox2);
            this.frameAudioDevice.Controls.Add(this.checkBox1);
            this.frameAudioDevice.Controls.Add(this.lMicrophone);
            this.frameAudioDevice.Controls.Add(this.cmbAudioDevice);
            this.frameAudioDevice.Controls.Add(this.trackBarVolume);
            this.frameAudioDevice.Location = new System.Drawing.Point(16, 303);
            this.frameAudioDevice.Name = "frameAudioDevice";
            this.frameAudioDevice.Size = new System.Drawing.Size(297, 272);
            this.frameAudioDevice.TabIndex = 1;
            this.frameAudioDevice.TabStop = false;
            this.frameAudioDevice.Text = "Audio Device";
            // 
            // lAudioNoiseSuppressionLevel
            // 
            this.lAudioNoiseSuppressionLevel.ForeColor = System.Drawing.Color.Teal;
            this.lAudioNoiseSuppressionLevel.Location = new System.Drawing.Point(8, 203);
            this.lAudioNoiseSuppressionLevel.Name = "lAudioNoiseSuppressionLevel";
            this.lAudioNoiseSuppressionLevel.Size = new System.Drawing.Size(49, 16);
            this.lAudioNoiseSuppressionLevel.TabIndex = 28;
            this.lAudioNoiseSuppressionLevel.Text = "降噪音:";
            this.lAudioNoiseSuppressionLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbAudioNoiseSuppressionLevel
            // 
            this.cmbAudioNoiseSuppressionLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioNoiseSuppressionLevel.FormattingEnabled = true;
            this.cmbAudioNoiseSuppressionLevel.Location = new System.Drawing.Point(62, 201);
            this.cmbAudioNoiseSuppressionLevel.Name = "cmbAudioNoiseSuppressionLevel";
            this.cmbAudioNoiseSuppressionLevel.Size = new System.Drawing.Size(110, 20);
            this.cmbAudioNoiseSuppressionLevel.TabIndex = 27;
            // 
            // chkSilentMode
            // 
            this.chkSilentMode.AutoSize = true;
            this.chkSilentMode.ForeColor = System.Drawing.Color.Teal;
            this.chkSilentMode.Location = new System.Drawing.Point(62, 78);
            this.chkSilentMode.Name = "chkSilentMode";
            this.chkSilentMode.Size = new System.Drawing.Size(79, 16);
            this.chkSilentMode.TabIndex = 26;
            this.chkSilentMode.Text = "Silent mode";
            this.chkSilentMode.UseVisualStyleBackColor = true;
            this.chkSilentMode.CheckedChanged += new System.EventHandler(this.chkSilentMode_CheckedChanged);
            // 
            // lTimeString
            // 
            this.lTimeString.AutoSize = true;
            this.lTimeString.Location = new System.Drawing.Point(182, 241);
            this.lTimeString.Name = "lTimeString";
            this.lTimeString.Size = new System.Drawing.Size(29, 12);
            this.lTimeString.TabIndex = 25;
            this.lTimeString.Text = "Time";
            // 
            // cmdStop
            // 
            this.cmdStop.Image = global::PowerCam.Properties.Resources.stop;
            this.cmdStop.Location = new System.Drawing.Point(143, 233);
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(32, 32);
            this.cmdStop.TabIndex = 24;
            this.cmdStop.UseVisualStyleBackColor = true;
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // cmdPlay
            // 
            this.cmdPlay.Image = global::PowerCam.Properties.Resources.play;
            this.cmdPlay.Location = new System.Drawing.Point(106, 233);
            this.cmdPlay.Name = "cmdPlay";
            this.cmdPlay.Size = new System.Drawing.Size(32, 32);
            this.cmdPlay.TabIndex = 23;
            this.cmdPlay.UseVisualStyleBackColor = true;
            this.cmdPlay.Click += new System.EventHandler(this.cmdPlay_Click);
            // 
            // cmdStopRecord
            // 
            this.cmdStopRecord.Image = global::PowerCam.Properties.Resources.stop;
            this.cmdStopRecord.Location = new System.Drawing.Point(68, 233);
            this.cmdStopRecord.Name = "cmdStopRecord";
            this.cmdStopRecord.Size = new System.Drawing.Size(32, 32);
            this.cmdStopRecord.TabIndex = 22;
            this.cmdStopRecord.UseVisualStyleBackColor = true;
            this.cmdStopRecord.Click += new System.EventHandler(this.cmdStopRecord_Click);
            // 
            // cmdRecord
            // 
            this.cmdRecord.FlatAppearance.BorderSize = 0;
            this.cmdRecord.Image = global::PowerCam.Properties.Resources.recorder;
            this.cmdRecord.Location = new System.Drawing.Point(30, 233);
            this.cmdRecord.Name = "cmdRecord";
            this.cmdRecord.Size = new System.Drawing.Size(32, 32);
            this.cmdRecord.TabIndex = 21;
            this.cmdRecord.UseVisualStyleBackColor = true;
            this.cmdRecord.Click += new System.EventHandler(this.cmdRecord_Click);
            // 
            // chkLowVolDetect
            // 
            this.chkLowVolDetect.AutoSize = true;
            this.chkLowVolDetect.ForeColor = System.Drawing.Color.Teal;
            this.chkLowVolDetect.Location = new System.Drawing.Point(30, 233);
            this.chkLowVolDetect.Name = "chkLowVolDetect";
            this.chkLowVolDetect.Size = new System.Drawing.Size(159, 16);
            this.chkLowVolDetect.TabIndex = 20;
            this.chkLowVolDetect.Text = "Enable low volume detection";
            this.chkLowVolDetect.UseVisualStyleBackColor = true;
            this.chkLowVolDetect.Visible = false;
            // 
            // lAudioQualityHelp
            // 
            this.lAudioQualityHelp.AutoSize = true;
            this.lAudioQualityHelp.ForeColor = System.Drawing.Color.Blue;
            this.lAudioQualityHelp.Location = new System.Drawing.Point(184, 175);
            this.lAudioQualityHelp.Name = "lAudioQualityHelp";
            this.lAudioQualityHelp.Size = new System.Drawing.Size(37, 12);
            this.lAudioQualityHelp.TabIndex = 19;
            this.lAudioQualityHelp.TabStop = true;
            this.lAudioQualityHelp.Text = "(說明)";
            this.lAudioQualityHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lAudioQualityHelp_LinkClicked);
            // 
            // cmbAudioQuality
            // 
            this.cmbAudioQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioQuality.FormattingEnabled = true;
            this.cmbAudioQuality.Location = new System.Drawing.Point(62, 171);
            this.cmbAudioQuality.Name = "cmbAudioQuality";
            this.cmbAudioQuality.Size = new System.Drawing.Size(110, 20);
            this.cmbAudioQuality.TabIndex = 18;
            // 
            // lAudioQuality
            // 
            this.lAudioQuality.ForeColor = System.Drawing.Color.Teal;
            this.lAudioQuality.Location = new System.Drawing.Point(8, 173);
            this.lAudioQuality.Name = "lAudioQuality";
            this.lAudioQuality.Size = new System.Drawing.Size(49, 16);
            this.lAudioQuality.TabIndex = 17;
            this.lAudioQuality.Text = "quality:";
            this.lAudioQuality.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkRecSystemAudio
            // 
            this.chkRecSystemAudio.AutoSize = true;
            this.chkRecSystemAudio.ForeColor = System.Drawing.Color.Teal;
            this.chkRecSystemAudio.Location = new System.Drawing.Point(62, 100);
            this.chkRecSystemAudio.Name = "chkRecSystemAudio";
            this.chkRecSystemAudio.Size = new System.Drawing.Size(121, 16);
            this.chkRecSystemAudio.TabIndex = 16;
            this.chkRecSystemAudio.Text = "Record system audio";
            this.chkRecSystemAudio.UseVisualStyleBackColor = true;
            // 
            // panelVolume
            // 
            this.panelVolume.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelVolume.Location = new System.Drawing.Point(62, 52);
            this.panelVolume.Name = "panelVolume";
            this.panelVolume.Size = new System.Drawing.Size(211, 18);
            this.panelVolume.TabIndex = 15;
            // 
            // lVolumeLevel
            // 
            this.lVolumeLevel.ForeColor = System.Drawing.Color.Teal;
            this.lVolumeLevel.Location = new System.Drawing.Point(2, 25);
            this.lVolumeLevel.Name = "lVolumeLevel";
            this.lVolumeLevel.Size = new System.Drawing.Size(55, 18);
            this.lVolumeLevel.TabIndex = 14;
            this.lVolumeLevel.Text = "Level:";
            this.lVolumeLevel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.ForeColor = System.Drawing.Color.Teal;
            this.checkBox2.Location = new System.Drawing.Point(163, 153);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(77, 16);
            this.checkBox2.TabIndex = 13;
            this.checkBox2.Text = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.Visible = false;
            this.checkBox2.Click += new System.EventHandler(this.checkBox2_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.ForeColor = System.Drawing.Color.Teal;
            this.checkBox1.Location = new System.Drawing.Point(62, 153);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(77, 16);
            this.checkBox1.TabIndex = 12;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Visible = false;
            this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);
            // 
            // lMicrophone
            // 
            this.lMicrophone.ForeColor = System.Drawing.Color.Teal;
            this.lMicrophone.Location = new System.Drawing.Point(2, 127);
            this.lMicrophone.Name = "lMicrophone";
            this.lMicrophone.Size = new System.Drawing.Size(55, 12);
            this.lMicrophone.TabIndex = 11;
            this.lMicrophone.Text = "Device:";
            this.lMicrophone.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbAudioDevice
            // 
            this.cmbAudioDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAudioDevice.FormattingEnabled = true;
            this.cmbAudioDevice.Location = new System.Drawing.Point(62, 124);
            this.cmbAudioDevice.Name = "cmbAudioDevice";
            this.cmbAudioDevice.Size = new System.Drawing.Size(211, 20);
            this.cmbAudioDevice.TabIndex = 10;
            this.cmbAudioDevice.DropDownClosed += new System.EventHandler(this.cmbAudioDevice_DropDownClosed);
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.LargeChange = 1;
            this.trackBarVolume.Location = new System.Drawing.Point(54, 14);
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Size = new System.Drawing.Size(227, 45);
            this.trackBarVolume.TabIndex = 8;
            this.trackBarVolume.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarVolume.Scroll += new System.EventHandler(this.trackBarVolume_Scroll);
            // 
            // tmrInitDevice
            // 
            this.tmrInitDevice.Tick += new System.EventHandler(this.tmrInitDevice_Tick);
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Location = new System.Drawing.Point(88, 582);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(71, 29);
            this.cmdRefresh.TabIndex = 2;
            this.cmdRefresh.Text = "Refresh";
            this.cmdRefresh.UseVisualStyleBackColor = true;
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // cmdSave
            // 
            this.cmdSave.Location = new System.Drawing.Point(165, 582);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(71, 29);
            this.cmdSave.TabIndex = 3;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(242, 582);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(71, 29);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // tmrGetVol
            // 
            this.tmrGetVol.Interval = 200;
            this.tmrGetVol.Tick += new System.EventHandler(this.tmrGetVol_Tick);
            // 
            // tmrGetRecTime
            // 
            this.tmrGetRecTime.Tick += new System.EventHandler(this.tmrGetRecTime_Tick);
            // 
            // tmrGetPlayTime
            // 
            this.tmrGetPlayTime.Tick += new System.EventHandler(this.tmrGetPlayTime_Tick);
            // 
            // frmDevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 615);
            this.Controls.Add(this.lDeviceChecking);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.cmdRefresh);
            this.Controls.Add(this.frameAudioDevice);
            this.Controls.Add(this.frameVideoDevice);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDevice";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Device Setting";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDevice_FormClosing);
            this.Load += new System.EventHandler(this.frmDevice_Load);
            this.frameVideoDevice.ResumeLayout(false);
            this.frameVideoDevice.PerformLayout();
            this.panelVideo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picVideo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideoPreview)).EndInit();
            this.frameAudioDevice.ResumeLayout(false);
            this.frameAudioDevice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox frameVideoDevice;
        private System.Windows.Forms.PictureBox picVideo;
        private System.Windows.Forms.PictureBox picVideoPreview;
        private System.Windows.Forms.Label lCamera;
        private System.Windows.Forms.ComboBox cmbVideoDevice;
        private System.Windows.Forms.Label lVideoSize;
        private System.Windows.Forms.ComboBox cmbVideoSize;
        private System.Windows.Forms.CheckBox chkVideo;
        private System.Windows.Forms.GroupBox frameAudioDevice;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label lMicrophone;
        private System.Windows.Forms.ComboBox cmbAudioDevice;
        private System.Windows.Forms.TrackBar trackBarVolume;
        private System.Windows.Forms.Timer tmrInitDevice;
        private System.Windows.Forms.Panel panelVideo;
        private System.Windows.Forms.Label lVolumeLevel;
        private System.Windows.Forms.Button cmdRefresh;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label lDeviceChecking;
        private System.Windows.Forms.Timer tmrGetVol;
        private System.Windows.Forms.Label lVideoMsg;
        private System.Windows.Forms.Panel panelVolume;
        private System.Windows.Forms.CheckBox chkRecSystemAudio;
        private System.Windows.Forms.Label lAudioQuality;
        private System.Windows.Forms.ComboBox cmbAudioQuality;
        private System.Windows.Forms.LinkLabel lAudioQualityHelp;
        private System.Windows.Forms.CheckBox chkLowVolDetect;
        private System.Windows.Forms.Button cmdStop;
        private System.Windows.Forms.Button cmdPlay;
        private System.Windows.Forms.Button cmdStopRecord;
        private System.Windows.Forms.Button cmdRecord;
        private System.Windows.Forms.Label lTimeString;
        private System.Windows.Forms.Timer tmrGetRecTime;
        private System.Windows.Forms.Timer tmrGetPlayTime;
        private System.Windows.Forms.CheckBox chkSilentMode;
        private System.Windows.Forms.ComboBox cmbAudioNoiseSuppressionLevel;
        private System.Windows.Forms.Label lAudioNoiseSuppressionLevel;
        private System.Windows.Forms.ComboBox cmbVideoPreviewSetting;
        private System.Windows.Forms.Label lVideoShape;
        private System.Windows.Forms.Label lVideoMethod;
        private System.Windows.Forms.ComboBox cmbVideoMethod;
    }
}
