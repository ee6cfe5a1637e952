/*
 * Runs a device settings dialog where the user picks a camera and microphone, previews the camera,
 * watches a live input level, records and plays back a short audio test, and saves these choices
 * to the registry and the current project. The constructor and Load only lay the form out. Device
 * work starts when the one-shot init timer fires: it fills every list from saved settings and then
 * calls SetDevice. Refresh, device switches and enabling video all call SetDevice again; it
 * reopens the devices and rebuilds the device and size lists. Shared fields hold the chosen device
 * names and video size, and m_bInitDevice mutes change handlers while the code sets control values
 * itself. Only the Save button saves; every close releases the device and deletes any test
 * recording.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace PowerCam
{
    public partial class frmDevice : Form
    {
        /// <summary>
        /// Chooses which group boxes the dialog shows. FULL shows both. VIDEO_ONLY hides the audio
        /// group. AUDIO_ONLY hides the video group, retitles the form and never writes video
        /// settings on save.
        /// </summary>
        public enum LayoutType
        {
            FULL,
            VIDEO_ONLY,
            AUDIO_ONLY,
        }

        // 若裝了DV driver, 用來避免在Window vista時被DV driver make bluescreen
        private bool _hasShownDvMsg = false;

        // 避免在選擇音訊設備時, 選到有效的video size時, 反而startup得很慢
        private bool _hasSetVidDevice = false;

        /// <summary>
        /// Level meter drawn inside panelVolume; tmrGetVol feeds it the current input volume.
        /// </summary>
        private VolumeBar _volBar;
        /// <summary>
        /// Currently chosen microphone; Name starts from the registry and changes when the user
        /// picks another entry in the audio list.
        /// </summary>
        private AVDevice _curAudioDevice = new AVDevice();
        /// <summary>
        /// Currently chosen camera; when its Category is "DV" the same device also fills the audio
        /// list and both lists are locked.
        /// </summary>
        private AVDevice _curVideoDevice = new AVDevice();

        /// <summary>
        /// Size text in "WxH" form such as "320x240"; it drives the preview aspect ratio and is
        /// what SaveDevice stores when video is on.
        /// </summary>
        private string _curVideoSize = "";  // original video size in Reg
        /// <summary>
        /// Path of the test recording; built on the first Record click, reused for later
        /// recordings, and deleted when the form closes.
        /// </summary>
        private string m_strTestingAudioFile = "";  // for audio testing

        /// <summary>
        /// True only while cmbAudioDevice_DropDownClosed runs ResetDevice, so SetDevice takes the
        /// new-microphone check instead of the double check.
        /// </summary>
        bool _changeAudioDev = false;

        /// <summary>
        /// Fixed by the constructor; read by InitialLayout, SetDevice and SaveDevice.
        /// </summary>
        LayoutType m_nLayoutType = LayoutType.FULL;
        /// <summary>
        /// True while the init tick fills controls, and briefly while a rejected video size is put
        /// back; the video size, silent mode and video method handlers return at once while it is
        /// set.
        /// </summary>
        bool m_bInitDevice = false;
        /// <summary>
        /// Resolution already stored in the project as "WxH", or empty when the project reports
        /// none; a project with index entries may not switch to another size.
        /// </summary>
        string m_strVideoSizeInFile = "";
        /// <summary>
        /// When true, InitialLayout centers the form in every layout; FULL layout centers it
        /// regardless.
        /// </summary>
        bool m_bForceCenterScreen = false;

        /// <summary>
        /// Builds the controls, applies localized text, hides the checking banner and attaches the
        /// volume meter; no device is opened here.
        /// </summary>
        public frmDevice(LayoutType nLayoutType = LayoutType.FULL, bool bForceCenterScreen = false)
        {
            InitializeComponent();
            Lang.FormCultureLanguage(this);

            lDeviceChecking.Visible = false;
            _volBar = new VolumeBar(panelVolume);

            m_nLayoutType = nLayoutType;
            m_bForceCenterScreen = bForceCenterScreen;
        }

        /// <summary>
        /// Lays the form out and leaves device opening to tmrInitDevice, whose Tick runs after Load
        /// returns, so the dialog is shown before the device calls run on the UI thread.
        /// </summary>
        private void frmDevice_Load(object sender, EventArgs e)
        {
            InitialLayout();

            tmrInitDevice.Enabled = true;
        }

        /// <summary>
        /// Widens the audio group by nOffset and keeps the right-hand column aligned. Each Button,
        /// and each control whose Left is at or past nLabelRight, shifts right by nOffset; a Label
        /// left of that boundary grows by nOffset instead; any other control left of it stays put.
        /// With nOffset 12 and the track bar's Left as the boundary, a combo at x 62 moves to 74
        /// and the "Device:" label grows by 12.
        /// </summary>
        private void ModifyAudioControlPos(int nLabelRight, int nOffset)
        {
            frameAudioDevice.Width += nOffset;
            foreach (Control ctlChild in frameAudioDevice.Controls)
            {
                // 按鈕要移動, 其他要右邊的, 也要移動.
                if (ctlChild is Button || ctlChild.Left >= nLabelRight)
                {
                    ctlChild.Location = new Point(ctlChild.Location.X + nOffset, ctlChild.Location.Y);
                }

                // 不然就加長長度
                else if (ctlChild is Label)
                {
                    ctlChild.ClientSize = new Size(ctlChild.ClientSize.Width + nOffset, ctlChild.ClientSize.Height);
                }
            }
        }

        /// <summary>
        /// Widens the video group by nOffset. The device and size labels and combos move by the
        /// full offset and every other child by half of it. With nOffset 10 the preview panel
        /// shifts 5 and stays centered in the wider frame.
        /// </summary>
        private void ModifyVideoControlPos(int nOffset)
        {
            frameVideoDevice.Width += nOffset;
            foreach (Control ctlChild in frameVideoDevice.Controls)
            {
                if (ctlChild == lCamera || ctlChild == cmbVideoDevice || ctlChild == lVideoSize || ctlChild == cmbVideoSize)
                {
                    ctlChild.Location = new System.Drawing.Point(ctlChild.Location.X + nOffset, ctlChild.Location.Y);
                }
                else
                {
                    ctlChild.Location = new System.Drawing.Point(ctlChild.Location.X + (nOffset / 2), ctlChild.Location.Y);
                }
            }
        }

        /// <summary>
        /// Sets sizes and positions before any device is opened. For English text it first widens
        /// the form to fit the longer captions. It then stacks the visible group boxes and buttons
        /// from the top and fits the client height to them.
        /// </summary>
        private void InitialLayout()
        {
            // 因為english的text會比較長, 所以調整一下長寬
            if (m_nLayoutType != LayoutType.VIDEO_ONLY && (Lang.GetResource("frmCommon", "lang", "") == "en"))
            {
                // Measures the noise suppression label at its auto-size width, then restores its
                // old size; the difference is how far everything to its right must shift. A longer
                // caption gives a positive offset; a shorter one gives a negative offset that
                // narrows the form.
                Size szOrig = lAudioNoiseSuppressionLevel.ClientSize;

                lAudioNoiseSuppressionLevel.AutoSize = true;
                int nNewWidth = lAudioNoiseSuppressionLevel.Width;
                lAudioNoiseSuppressionLevel.AutoSize = false;
                lAudioNoiseSuppressionLevel.ClientSize = szOrig;

                int nOffset = nNewWidth - szOrig.Width;

                if (m_nLayoutType == LayoutType.FULL)
                {
                    ModifyVideoControlPos(nOffset);
                }
                
                ModifyAudioControlPos(trackBarVolume.Left, nOffset);

                ClientSize = new Size(ClientSize.Width + nOffset, ClientSize.Height);
                cmdRefresh.Location = new Point(cmdRefresh.Location.X + nOffset, cmdRefresh.Location.Y);
                cmdSave.Location = new Point(cmdSave.Location.X + nOffset, cmdSave.Location.Y);
                cmdCancel.Location = new Point(cmdCancel.Location.X + nOffset, cmdCancel.Location.Y);
            }


            // Each branch stacks the visible frames from y 8 with 7-pixel gaps, both scaled by
            // DPI. It puts the three bottom buttons on one row under the last frame and ends the
            // client area 8 scaled pixels below them.
            if (m_nLayoutType == LayoutType.FULL)
            {
                frameVideoDevice.Visible = true;
                frameAudioDevice.Visible = true;

                frameVideoDevice.Location = new Point(frameVideoDevice.Left, Global.ScaleY_ByDpi(8));
                frameAudioDevice.Location = new Point(frameAudioDevice.Left, frameVideoDevice.Bottom + Global.ScaleY_ByDpi(7));
                cmdRefresh.Location = new Point(cmdRefresh.Left, frameAudioDevice.Bottom + Global.ScaleY_ByDpi(7));
                cmdSave.Location = new Point(cmdSave.Left, cmdRefresh.Top);
                cmdCancel.Location = new Point(cmdCancel.Left, cmdRefresh.Top);
                lDeviceChecking.Location = new Point(Global.ScaleX_ByDpi(67), Global.ScaleY_ByDpi(166));
                ClientSize = new Size(ClientSize.Width, cmdRefresh.Bottom + Global.ScaleY_ByDpi(8));
                CenterToScreen();
            }
            else if (m_nLayoutType == LayoutType.VIDEO_ONLY)
            {
                frameVideoDevice.Visible = true;
                frameAudioDevice.Visible = false;

                frameVideoDevice.Location = new Point(frameVideoDevice.Left, Global.ScaleY_ByDpi(8));
                cmdRefresh.Location = new Point(cmdRefresh.Left, frameVideoDevice.Bottom + Global.ScaleY_ByDpi(7));
                cmdSave.Location = new Point(cmdSave.Left, cmdRefresh.Top);
                cmdCancel.Location = new Point(cmdCancel.Left, cmdRefresh.Top);
                lDeviceChecking.Location = new Point(Global.ScaleX_ByDpi(67), Global.ScaleY_ByDpi(166));
                ClientSize = new Size(ClientSize.Width, cmdRefresh.Bottom + Global.ScaleY_ByDpi(8));
            }
            else if (m_nLayoutType == LayoutType.AUDIO_ONLY)
            {
                frameVideoDevice.Visible = false;
                frameAudioDevice.Visible = true;

                frameAudioDevice.Location = new Point(frameAudioDevice.Left, Global.ScaleY_ByDpi(8));
                cmdRefresh.Location = new Point(cmdRefresh.Left, frameAudioDevice.Bottom + Global.ScaleY_ByDpi(7));
                cmdSave.Location = new Point(cmdSave.Left, cmdRefresh.Top);
                cmdCancel.Location = new Point(cmdCancel.Left, cmdRefresh.Top);
                lDeviceChecking.Location = new Point(Global.ScaleX_ByDpi(67), Global.ScaleY_ByDpi(66));
                this.Text = Lang.GetResource(this.Name, "AudioDevice", AudioTesting.Properties.Resources.AudioDevice); // 改變Title
                ClientSize = new Size(ClientSize.Width, cmdRefresh.Bottom + Global.ScaleY_ByDpi(8));
            }

            // Folds four buttons into two slots, so each pair can toggle visibility in one spot:
            // Stop Record takes Record's x, and Play and Stop take Stop Record's old x. The order
            // matters: cmdPlay must read cmdStopRecord.Left before that value is changed.
            cmdPlay.Left = cmdStopRecord.Left;
            cmdStopRecord.Left = cmdRecord.Left;
            cmdStop.Left = cmdPlay.Left;

            cmdStopRecord.Visible = false;
            cmdStop.Visible = false;
            cmdPlay.Visible = true;
            cmdRecord.Visible = true;
            cmdPlay.Enabled = false;
            // The time label sits 6 scaled pixels right of the shared Play/Stop slot.
            lTimeString.Left = cmdStop.Left + cmdStop.Width + Global.ScaleX_ByDpi(6);

            // The audio quality controls stay hidden in every layout, though the init tick still
            // fills and selects the list and SaveDevice may still read it.
            lAudioQuality.Visible = false;
            cmbAudioQuality.Visible = false;
            lAudioQualityHelp.Visible = false;

            if (m_bForceCenterScreen)
                CenterToScreen();
        }

        /// <summary>
        /// Selects the first item whose text exactly equals strVideoSize; if no item matches,
        /// including for an empty string, the selection is left as it was.
        /// </summary>
        void SelectVideoSize(string strVideoSize)
        {
            for (int i = 0; i < cmbVideoSize.Items.Count; i++)
            {
                if (cmbVideoSize.Items[i].ToString() == strVideoSize)
                {
                    cmbVideoSize.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs once: it turns its own timer off first, fills all lists from the registry and
        /// project, and finally opens the devices through SetDevice. m_bInitDevice stays true
        /// throughout, so setting Checked or SelectedIndex here does not run the user-change
        /// handlers.
        /// </summary>
        private void tmrInitDevice_Tick(object sender, EventArgs e)
        {
            tmrInitDevice.Enabled = false;
            m_bInitDevice = true;

            LoadDevice();

            // Silent mode is read before the system audio box because silent mode forces that box
            // off.
            chkSilentMode.Checked = FsRegistry.GetSetting("configure", "chkSilentMode", "0") == "1";
            // System audio capture is offered only when WinVersion is 60 or more, native support
            // is reported as positive, and silent mode is off. When it is not offered and silent
            // mode is off, the stored choice is reset to "0". In silent mode the stored choice is
            // kept, so it can return when silent mode is turned off.
            if (Global.WinVersion >= 60 && FsApi.CanRecordSystemAudio() > 0 && false == chkSilentMode.Checked)
            {
                chkRecSystemAudio.Enabled = true;
            }
            else
            {
                chkRecSystemAudio.Enabled = false;
                if (!chkSilentMode.Checked)
                    FsRegistry.SaveSetting("configure", "chkRecSystemAudio", "0");
            }

            chkRecSystemAudio.Checked = (false == chkSilentMode.Checked && FsRegistry.GetSetting("configure", "chkRecSystemAudio", "0") == "1");

            // audio quality
            string strTemp = Lang.GetResource(this.Name, "audioQualityList", "best\ngood\nnormal");
            // A localized list must have exactly three lines, one per bitrate; any other count
            // falls back to the built-in English names, so indexes 0 to 2 always exist.
            string[] aryRes = strTemp.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (aryRes.Length != 3)
                aryRes = new string[] { "best", "good", "normal" };
            cmbAudioQuality.Items.AddRange(aryRes);


            int nAudioBitrate = 0;

            // A non-empty project keeps its own audio bitrate, so the quality choice is shown but
            // locked; an empty project uses the configured bitrate and stays editable.
            if (!Global.Fsp.IsEmptyProject())
            {
                nAudioBitrate = Global.Fsp.GetAudioBitrate();

                lAudioQuality.Enabled = false;
                cmbAudioQuality.Enabled = false;
            }
            else
            {
                nAudioBitrate = Convert.ToInt32(Global.Fsp.AudioBitrate);
            }


            // Maps bitrate to list index: 96 gives 0 (best), 64 gives 1, and 32 or any other
            // value, 0 included, gives 2. SaveDevice maps the indexes back the same way.
            switch (nAudioBitrate)
            {
                case 64:
                    cmbAudioQuality.SelectedIndex = 1;
                    break;

                case 32:
                    cmbAudioQuality.SelectedIndex = 2;
                    break;

                default:
                    {
                        if (nAudioBitrate == 96)
                            cmbAudioQuality.SelectedIndex = 0;
                        else
                            cmbAudioQuality.SelectedIndex = 2; // (default to normal)
                        break;
                    }
            }

            // Only the three base sizes exist at this point; SetDevice later rebuilds the list
            // with the camera's own sizes.
            cmbVideoSize.Items.Add("160x120");
            cmbVideoSize.Items.Add("240x180");
            cmbVideoSize.Items.Add("320x240");
            cmbVideoSize.SelectedIndex = 0;

            int nWidth = 0;
            int nHeight = 0;

            Global.Fsp.GetVideoResolution(ref nWidth, ref nHeight);
            // A positive product marks a known resolution: 640 and 480 give "640x480", while a
            // zero on either side gives an empty string.
            if (nWidth * nHeight > 0)
                m_strVideoSizeInFile = nWidth.ToString() + "x" + nHeight.ToString();
            else
                m_strVideoSizeInFile = "";

            SelectVideoSize(_curVideoSize);

            // With no stored size, video starts off and the size falls back to the project's
            // resolution. If that resolution is not among the three base sizes, the first item,
            // 160x120, stays selected, so _curVideoSize is never left empty here.
            if (_curVideoSize == "") // set default
            {
                chkVideo.Checked = false;

                cmbVideoMethod.Enabled = false;
                cmbVideoPreviewSetting.Enabled = false;

                SelectVideoSize(m_strVideoSizeInFile);
                _curVideoSize = cmbVideoSize.Text;
            }
            else
            {
                chkVideo.Checked = true;
            }

            // The preview box takes the panel width less 4 and a 16:9 height; a 244-pixel panel
            // gives 240 by 135.
            int nPicWidth = panelVideo.Width - 4;
            int nPicHeight = (nPicWidth * 9) / 16;

            SetPicVideoSize(nPicWidth, nPicHeight);

            // audio noise suppression level
            {
                // Five levels are expected, indexed 0 (none) to 4; a localized list of any other
                // length falls back to the English names.
                string str = Lang.GetResource(this.Name, "audioNoiseSuppressionList", "None\nLow\nMedium\nHigh\nVery High");
                string[] ary = str.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (ary.Length != 5)
                    ary = new string[] { "None", "Low", "Medium", "High", "Very High" };
                cmbAudioNoiseSuppressionLevel.Items.AddRange(ary);

                // The saved level is used directly as the list index, and SaveDevice stores the
                // index back the same way.
                int nSel = Global.GetAudioNoiseSuppressionLevel();
                cmbAudioNoiseSuppressionLevel.SelectedIndex = nSel;
            }


            // Video Method
            {
                string str = Lang.GetResource("frmConfig", "VideoMethodList", "separate\ninto screen");
                string[] ary = str.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (ary.Length != 2)
                    ary = new string[] { "separate", "into screen" };
                cmbVideoMethod.Items.AddRange(ary);
                // Only "1" selects the second method; "0" and any unknown stored value select the
                // first.
                switch (FsRegistry.GetSetting("configure", "VideoMethod", "0"))
                {
                    default:
                    case "0":
                        cmbVideoMethod.SelectedIndex = 0;
                        break;
                    case "1":
                        cmbVideoMethod.SelectedIndex = 1;
                        break;
                }
            }

            // Video Preview Setting
            {
                string str = Lang.GetResource("frmConfig", "VideoPreviewSettingList", "rectangle\ncircle");
                string[] ary = str.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (ary.Length != 2)
                    ary = new string[] { "rectangle", "circle" };
                cmbVideoPreviewSetting.Items.AddRange(ary);
                // Only "1" selects the second shape; every other stored value selects the first.
                switch (FsRegistry.GetSetting("configure", "videoPreviewSetting", "0"))
                {
                    default:
                    case "0":
                        cmbVideoPreviewSetting.SelectedIndex = 0;
                        break;
                    case "1":
                        cmbVideoPreviewSetting.SelectedIndex = 1;
                        break;
                }
            }
            // Applies the enabled state of the method and shape lists now that both hold their
            // final selection.
            SetChkPreview();

            // Refresh paints the banner at once, because SetDevice blocks the UI thread and no
            // paint message is handled until it returns.
            lDeviceChecking.Visible = true;
            lDeviceChecking.Refresh();
            SetDevice();
            lDeviceChecking.Visible = false;
            lDeviceChecking.Refresh();
            // The guard is cleared last so that selections made inside SetDevice also stay silent.
            m_bInitDevice = false;
        }

        /// <summary>
        /// Loads the device names written by the last save and the project's video size; an empty
        /// name means nothing was chosen.
        /// </summary>
        private void LoadDevice()
        {
            // get the default device from registry
            _curAudioDevice.Name = FsRegistry.GetSetting("configure", "audioDevice", "");
            _curVideoDevice.Name = FsRegistry.GetSetting("configure", "videoDevice", "");

            _curVideoSize = Global.Fsp.VideoSize;
        }

        /// <summary>
        /// Writes the dialog's choices to the registry and the shared project settings, skipping
        /// video settings in AUDIO_ONLY layout. Any exception is shown in a message box and
        /// swallowed, and cmdSave_Click still closes the form afterward.
        /// </summary>
        private void SaveDevice()
        {
            try
            {
                if (m_nLayoutType != LayoutType.AUDIO_ONLY)
                {
                    FsRegistry.SaveSetting("configure", "videoDevice", _curVideoDevice.Name);

                    // The video size is kept only when video is checked and a camera name exists;
                    // otherwise the size is cleared and the bitrate falls back to 96.
                    if (chkVideo.Checked && _curVideoDevice.Name != "")
                    {
                        // save _curVideoSize to registry
                        Global.Fsp.VideoSize = _curVideoSize;
                        FsRegistry.SaveSetting("configure", "videoSize", _curVideoSize);

                        // 先hardcode bitrate看看
                        if (_curVideoSize == "160x120")
                        {
                            // The three base sizes have fixed bitrates: 96, 192 and 320.
                            Global.Fsp.VideoBitrate = "96";
                        }
                        else if (_curVideoSize == "240x180")
                        {
                            Global.Fsp.VideoBitrate = "192";
                        }
                        else if (_curVideoSize == "320x240")
                        {
                            Global.Fsp.VideoBitrate = "320";
                        }
                        else
                        {
                            string[] ary = _curVideoSize.Split('x');
                            int nW = Convert.ToInt32(ary[0]);
                            int nH = Convert.ToInt32(ary[1]);

                            // Any other size scales 96 by its pixel count against 160x120,
                            // rounding down at each division: 640x480 gives 96*307200/160/120 =
                            // 1536, and 1280x720 gives 4608. Sizes from the device list are capped
                            // at 1280x720, so the product stays well inside int range.
                            int nBitrate = 96 * nW * nH / 160 / 120;
                            Global.Fsp.VideoBitrate = nBitrate.ToString();
                        }
                    }
                    else
                    {
                        Global.Fsp.VideoBitrate = "96";
                        Global.Fsp.VideoSize = "";
                        FsRegistry.SaveSetting("configure", "videoSize", "");
                    }


                    // Only index 1 stores "1"; index 0, or no selection (-1), stores "0", matching
                    // how the init tick reads the value back.
                    switch (cmbVideoMethod.SelectedIndex)
                    {
                        case 1:
                            FsRegistry.SaveSetting("configure", "VideoMethod", "1");
                            break;
                        default:
                        case 0:
                            FsRegistry.SaveSetting("configure", "VideoMethod", "0");
                            break;
                    }
                    
                    switch(cmbVideoPreviewSetting.SelectedIndex)
                    {
                        case 1:
                            FsRegistry.SaveSetting("configure", "videoPreviewSetting", "1");
                            break;
                        default:
                        case 0:
                            FsRegistry.SaveSetting("configure", "videoPreviewSetting", "0");
                            break;
                    }
                }

                FsRegistry.SaveSetting("configure", "audioDevice", _curAudioDevice.Name);
                FsRegistry.SaveSetting("configure", "chkSilentMode", chkSilentMode.Checked ? "1" : "0");
                // In silent mode the system audio preference is left untouched, so turning silent
                // mode off later restores it from the registry.
                if (!chkSilentMode.Checked)
                    FsRegistry.SaveSetting("configure", "chkRecSystemAudio", chkRecSystemAudio.Checked ? "1" : "0");

                // Audio quality is written only when there is no single project file or the
                // project is empty, matching the lock the init tick puts on the list. An index
                // other than 0, 1 or 2 leaves the bitrate unchanged but still writes it to the
                // registry.
                if (false == File.Exists(Global.SingleProjectFile) || Global.Fsp.IsEmptyProject())
                {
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

                    FsRegistry.SaveSetting("configure", "audioBitrate", Global.Fsp.AudioBitrate.ToString());
                }

                Global.SetAudioNoiseSuppressionLevel(cmbAudioNoiseSuppressionLevel.SelectedIndex);
                // The project is written back only when project.fsp exists in the project folder.
                if (File.Exists(Global.ProjectFolder + "\\project.fsp"))
                    Global.FspSaveInSingleProj();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Device Save Error!");
            }
        }

        /// <summary>
        /// Sizes the preview box, centers it in the panel's client area, and lays picVideoPreview
        /// over it with the same bounds. SetDevice later shrinks picVideoPreview to fit the video
        /// aspect ratio inside these bounds.
        /// </summary>
        private void SetPicVideoSize(int nWidth, int nHeight)
        {
            // outer edge
            picVideo.Width = nWidth;
            picVideo.Height = nHeight;
            picVideo.Left = (panelVideo.ClientSize.Width - picVideo.Width) / 2;
            picVideo.Top = (panelVideo.ClientSize.Height - picVideo.Height) / 2;


            // inner edge
            picVideoPreview.Location = picVideo.Location;
            picVideoPreview.ClientSize = picVideo.ClientSize;
            picVideo.Refresh();
            picVideoPreview.Refresh();
        }

        /// <summary>
        /// Closes device 0 and rebuilds everything through SetDevice, showing a refresh banner
        /// meanwhile. Refresh and any change of camera, microphone or video size use it.
        /// </summary>
        private void ResetDevice()
        {
            lDeviceChecking.Text = Lang.GetResource("frmDevice", "lDeviceRefresh", "Refreshing Device ...");
            lDeviceChecking.Visible = true;
            lDeviceChecking.Refresh();

            FsApi.CloseAVDevice(0);
            SetDevice();

            lDeviceChecking.Visible = false;
            lDeviceChecking.Refresh();
        }

        /// <summary>
        /// Reopens the devices for the current choices and syncs every device control to the
        /// result. It resets the controls to a neutral state, rebuilds both device lists and the
        /// size list, then checks the devices against the preview window and branches on the
        /// returned code. -1 means no audio and locks Save; 1 and 3 allow volume changes; 2 keeps
        /// the track bar off but starts the level meter. It returns early on a failed reset or an
        /// unusable volume reading.
        /// </summary>
        private void SetDevice()
        {
            // True when video is not in use, either because its box is unchecked or because the
            // layout is audio-only.
            bool bSetVideoDevice = false;

            // Starts from a neutral state so that nothing left from an earlier call carries over
            // into a different result code.
            trackBarVolume.Enabled = false;
            lVideoMsg.Visible = false;
            tmrGetVol.Enabled = false;
            checkBox1.Visible = false;
            checkBox2.Visible = false;
            lVolumeLevel.Enabled = true;

            cmdSave.Enabled = true;
            cmbAudioDevice.Enabled = true;
            chkVideo.Enabled = true;

            if (chkVideo.Checked == false)
            {
                bSetVideoDevice = true;

                // "Video size", "Device", video frame不用disable, 不然切換cmbVideoDevice沒法enabled
                picVideo.Visible = false;
                picVideoPreview.Visible = false;

                lCamera.Enabled = false;
                lVideoSize.Enabled = false;
                cmbVideoSize.Enabled = false;
                cmbVideoDevice.Enabled = false;
            }
            else
            {
                if (m_nLayoutType == LayoutType.AUDIO_ONLY)
                    bSetVideoDevice = true;
                else
                    bSetVideoDevice = false;

                picVideo.Visible = true;
                picVideoPreview.Visible = true;

                lCamera.Enabled = true;
                lVideoSize.Enabled = true;
                cmbVideoSize.Enabled = true;
                cmbVideoDevice.Enabled = true;
            }

            int iRet;
            // A result of 0 aborts after a message, leaving both lists as they were and the
            // controls in their reset state.
            iRet = FsApi.fsResetAVDevice();
            if (iRet == 0)
            {
                MessageBox.Show("ResetAVDevice Error!", Global.MsgTitle);
                return;
            }

            AVDevice[] aryAudio = null;
            AVDevice[] aryVideo = null;

            // Each call fills its array and returns whether at least one device of that kind
            // exists.
            bool bHasAudio = Global.GetDeviceAry(ref aryAudio, "audio");
            bool bHasVideo = Global.GetDeviceAry(ref aryVideo, "video");

            // 已set過video device, 且沒有改video device, 也當成沒有video一樣, 不然切換音訊設備會等裝置被動畫, 卡住用戶, 非常慢
            // 注意!!! 若要rollback, basically 自己要記得修改SaveDevice(); 和SetDevice();, 有提到_hasSetVidDevice的地方
            if (bSetVideoDevice && _hasSetVidDevice == false)
                Global.SetCurDevice(true, false, _curVideoDevice, _curAudioDevice, aryVideo, aryAudio);
            else
            {
                // Latches for the rest of the form's life: once video has been set up, every later
                // call passes false, even after video is turned off again.
                _hasSetVidDevice = true; // 開始使用兩個device之後, 就不再當成沒有video device
                Global.SetCurDevice(false, false, _curVideoDevice, _curAudioDevice, aryVideo, aryAudio);
            }

            cmbAudioDevice.Items.Clear();
            cmbVideoDevice.Items.Clear();

            if (bHasVideo)
            {
                // A DV camera is the only entry offered and its list is locked; the DV notice
                // appears at most once per form.
                if (_curVideoDevice.Category == "DV")
                {
                    cmbVideoDevice.Items.Add(_curVideoDevice.Name);
                    cmbVideoDevice.SelectedIndex = 0;
                    cmbVideoDevice.Enabled = false;

                    if (_hasShownDvMsg == false)
                    {
                        _hasShownDvMsg = true;
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgDvExists", AudioTesting.Properties.Resources.DvExists), Global.MsgTitle);
                    }
                }
                else
                {
                    int i;
                    for (i = 0; i < aryVideo.Length; i++)
                        cmbVideoDevice.Items.Add(aryVideo[i].Name);
                    // Falls back to the first camera when the saved name is not in the list.
                    cmbVideoDevice.SelectedIndex = 0;
                    for (i = 0; i < cmbVideoDevice.Items.Count; i++)
                    {
                        if (cmbVideoDevice.Items[i].ToString() == _curVideoDevice.Name)
                        {
                            cmbVideoDevice.SelectedIndex = i;
                            break;
                        }
                    }
                }

                cmbVideoSize.Items.Clear();

                // The three base sizes always come first, followed by any extra sizes the camera
                // reports.
                cmbVideoSize.Items.Add("160x120");
                cmbVideoSize.Items.Add("240x180");
                cmbVideoSize.Items.Add("320x240");
                foreach (AVDevice av in aryVideo)
                {
                    if (cmbVideoDevice.Text == av.Name)
                    {
                        // The matching device lists its sizes as space-separated "WxH" tokens.
                        // Only sizes wider than 320 and taller than 240, and no larger than
                        // 1280x720, are kept, sorted by pixel area ascending. For "640x480
                        // 1920x1080 320x240 1280x720" the list gains 640x480 and 1280x720. Sizes
                        // with equal area have no fixed order, and repeated sizes are not removed.
                        string[] resAry = av.VideoResolution.Split(' ');

                        List<Size> lstSupportSize = new List<Size>();
                        foreach (string s in resAry)
                        {
                            string[] wh = s.Split('x');
                            Size size = new Size(Convert.ToInt32(wh[0]), Convert.ToInt32(wh[1]));
							if (size.Width > 320 && size.Height > 240 && size.Width <= 1280 && size.Height <= 720) // 排除320x240以下的
                                lstSupportSize.Add(size);
                        }

						lstSupportSize.Sort(delegate(Size x, Size y)
						{
						    return (x.Width * x.Height).CompareTo(y.Width * y.Height);
						});

						foreach (Size size in lstSupportSize)
                            cmbVideoSize.Items.Add(size.Width.ToString() + "x" + size.Height.ToString());

                        break;
                    }
                }
                // Selecting 0 first guarantees a selection when the stored size is missing from
                // this camera's list; UpdateVideoSize then applies the video method rule.
                cmbVideoSize.SelectedIndex = 0;
                SelectVideoSize(_curVideoSize);
                UpdateVideoSize();
            }
            else
            {
                // With no camera, video is forced off, its controls are disabled and the message
                // area shows the no-video text.
                cmbVideoDevice.Items.Add("(None)");
                cmbVideoDevice.SelectedIndex = 0;
                cmbVideoDevice.Enabled = false;
                cmbVideoSize.Enabled = false;

                chkVideo.Enabled = false;
                chkVideo.Checked = false;
                picVideo.Visible = false;
                picVideoPreview.Visible = false;

                lCamera.Enabled = false;
                lVideoSize.Enabled = false;


                lVideoMsg.Text = Lang.GetResource("frmDevice", "msgNoVideoDevice", "No video device");

                lVideoMsg.Visible = true;
            }

            // A DV device also supplies the audio, so it is the only audio entry and the list is
            // locked.
            if (_curVideoDevice.Category == "DV")
            {
                cmbAudioDevice.Items.Add(_curVideoDevice.Name);
                cmbAudioDevice.SelectedIndex = 0;
                cmbAudioDevice.Enabled = false;
            }
            else if (bHasAudio)
            {
                // Same pattern as the camera list: the first entry by default, then the saved name
                // if it is present.
                int i;
                for (i = 0; i < aryAudio.Length; i++)
                    cmbAudioDevice.Items.Add(aryAudio[i].Name);
                cmbAudioDevice.SelectedIndex = 0;
                for (i = 0; i < cmbAudioDevice.Items.Count; i++)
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
                cmbAudioDevice.Items.Add("(Node)");
                cmbAudioDevice.SelectedIndex = 0;
                cmbAudioDevice.Enabled = false;
            }


            // 依目前video & audio device取得某些streaminfo and properties
            char[] aryErrorMsg = new char[1024];
            {
                // The native check writes text into this buffer. It is prefilled with spaces so
                // that a '\0' appears only if the native side writes one, which the volume section
                // tests later.
                int i;
                for (i = 0; i < aryErrorMsg.Length; i++)
                    aryErrorMsg[i] = ' ';
            }

            int nW = 0;
            int nH = 0;
            // Parses the current "WxH" size into nW and nH for both the device check and the
            // preview fit.
            ProjectFsp.GetResolution(_curVideoSize, ref nW, ref nH);

            bool bOrigPreviewEnabled = picVideoPreview.Visible;
            // Fits the video aspect ratio inside the preview box; the preview stays hidden during
            // the check and its earlier visibility is restored afterward.
            Rectangle rc = Global.ComputeFitRect(new Rectangle(picVideo.Location, picVideo.ClientSize), nW, nH);
            picVideoPreview.Visible = false;
            picVideoPreview.Location = rc.Location;
            picVideoPreview.ClientSize = rc.Size;

            // A microphone switch takes the plain check; every other call uses the double check,
            // which also receives the audio device name.
            if (_changeAudioDev)
            {
                iRet = FsApi.CheckAVDevice(picVideoPreview.Handle, nW, nH, aryErrorMsg);
                // Here -1 means the device is held elsewhere: the program is flagged to exit and
                // the form closes without running the rest of SetDevice.
                if (iRet == -1) // right now to check whether device is reserved or not !!
                {
                    if (Global.Recorder == "PPT") // PPTRecording9.0
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgDeviceLockedForPPT", ""), Global.MsgTitle);
                    else
                        MessageBox.Show(Lang.GetResource("frmDevice", "msgDeviceLocked", ""), Global.MsgTitle);
                    Global.bExitProgram = true;
                    Close();
                    return;
                }

                // When WinVersion is 60 or more, the native audio device name is read into a
                // space-filled buffer and a mixer is created for it after each microphone switch.
                if (Global.WinVersion >= 60)
                {
                    // CreateAudioMixer by default, 讓高畫質也能用mixer來控制volume
                    char[] aryAudioDevice = new char[1024];
                    int i;
                    for (i = 0; i < aryAudioDevice.Length; i++)
                        aryAudioDevice[i] = ' ';

                    FsApi.fsGetAudioDevice(aryAudioDevice);
                    FsApi.CreateAudioMixer(aryAudioDevice);
                }
            }
            else
            {
                iRet = Global.DoubleCheckAVDevice(picVideoPreview.Handle, nW, nH, aryErrorMsg, _curAudioDevice.Name);
            }

            picVideoPreview.Visible = bOrigPreviewEnabled;

            // Only the double check can reach this point with -1, because the plain check has
            // already returned on that code.
            if (iRet == -1)
            {
                MessageBox.Show(Lang.GetResource("frmDevice", "msgNoAudio", AudioTesting.Properties.Resources.NoAudio), Global.MsgTitle);
                cmdSave.Enabled = false;
                return;
            }

            if (iRet == 1)
            {
                trackBarVolume.Enabled = true;

                // With a camera present, the message explains why there is no picture; without one
                // it keeps the no-video text set earlier. The message is shown either way.
                if (bHasVideo)
                {
                    if (bSetVideoDevice)
                        lVideoMsg.Text = Lang.GetResource("frmDevice", "msgVideoDeviceNotEnabled", "Video device not enabled");
                    else
                        lVideoMsg.Text = Lang.GetResource("frmDevice", "msgFailToOpenVideoDevice", "Fail to open video device");
                }

                lVideoMsg.Visible = true;
            }
            else if (iRet == 2)
            {
                // Under code 2 the meter runs, while the track bar stays disabled from the reset
                // at the top and sits at its maximum.
                trackBarVolume.Value = trackBarVolume.Maximum;
                lVolumeLevel.Enabled = false;
                tmrGetVol.Enabled = true;

                // 沒video才會打開, 不然你若把上面的video frame關掉不會太醜
                if (bSetVideoDevice)
                {
                    cmbVideoDevice.Enabled = false;
                    cmbVideoSize.Enabled = false;

                    lVideoMsg.Text = Lang.GetResource("frmDevice", "msgVideoDeviceNotEnabled", "Video device not enabled");
                    lVideoMsg.Visible = true;
                }
                else
                {
                    cmbAudioDevice.Enabled = false; // 因為video+audio device, 不能對audio device做compress, 所以若切換video device, 仍然可切換到目前的這一個
                }
            }
            else if (iRet == 3)
            {
                // Code 3 acts like code 1 but shows a video message only when video is not in use.
                trackBarVolume.Enabled = true;

                if (bSetVideoDevice)
                {
                    lVideoMsg.Text = Lang.GetResource("frmDevice", "msgVideoDeviceNotEnabled", "Video device not enabled");
                    lVideoMsg.Visible = true;
                }
            }

            // audio volume control
            if (iRet == 1 || iRet == 3)
            {
                // mixer還是得sync, 不然第一次才開一次裝置, 音軌為object與mixer不同步
                bool bEmpty = false;
                int i;
                // Volume control is offered only if the native check put a '\0' somewhere in the
                // buffer. A buffer with no terminator leaves the track bar off at 0 and the level
                // meter stopped.
                for (i = 0; i < aryErrorMsg.Length; i++)
                {
                    if (aryErrorMsg[i] == 0)
                    {
                        bEmpty = true;
                        break;
                    }
                }

                if (false == bEmpty)
                {
                    trackBarVolume.Enabled = false;
                    trackBarVolume.Value = 0;
                    return;
                }

                // Reapplies the saved volume scale before reading it back from the device.
                Global.RestoreVolumeScale();
                int nVol = FsApi.GetVolumeScale();
                // A negative reading disables the track bar but still starts the level meter.
                if (nVol < 0)
                {
                    MessageBox.Show(Lang.GetResource("frmDevice", "msgGetVolumeError", AudioTesting.Properties.Resources.GetVolumeError), Global.MsgTitle);
                    trackBarVolume.Enabled = false;
                    trackBarVolume.Value = 0;
                    tmrGetVol.Enabled = true;
                    return;
                }

                // Readings above 10 are clamped because the track bar keeps its default Maximum of
                // 10.
                nVol = Math.Min(nVol, 10);
                trackBarVolume.Value = nVol;
                tmrGetVol.Enabled = true;


				// check de "Speakers", "MWave" mixer
                if (Global.WinVersion < 60) // 因為Vista之後, 我固定會建立一個mixer, 不需在panel上顯示device自帶的mixer
                {
                    string strCheckErrorMsg = new string(aryErrorMsg);
                    strCheckErrorMsg = strCheckErrorMsg.Substring(0, strCheckErrorMsg.IndexOf('\0'));
                    string[] ary = strCheckErrorMsg.Split(';');
                    if (ary.Length > 0 && ary[0].Length > 0) // ";" is separater
                    {
                        checkBox1.Text = ary[0];
                        checkBox1.Checked = (FsApi.MixerGet(0) == 0) ? false : true;
                        checkBox1.Visible = true;
                    }
                    if (ary.Length > 1 && ary[1].Length > 0)
                    {
                        checkBox2.Text = ary[1];
                        checkBox2.Checked = (FsApi.MixerGet(1) == 0) ? false : true;
                        checkBox2.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fires every 200 ms while enabled and pushes the current input volume to the meter.
        /// </summary>
        private void tmrGetVol_Tick(object sender, EventArgs e)
        {
            int nValue = FsApi.GetAudioVolume();
            _volBar.SetVolume(nValue);
        }

        /// <summary>
        /// Unchecking hides the preview and disables every video choice without reopening devices.
        /// The first check calls SetDevice, which now sees video in use and latches
        /// _hasSetVidDevice. Later checks only show the controls again, and the device list stays
        /// locked for DV.
        /// </summary>
        private void chkVideo_Click(object sender, EventArgs e)
        {
            if (false == chkVideo.Checked)
            {
                picVideo.Visible = false;
                picVideoPreview.Visible = false;
                lCamera.Enabled = false;
                lVideoSize.Enabled = false;
                cmbVideoSize.Enabled = false;
                cmbVideoDevice.Enabled = false;

                // Video method, Video preview
                cmbVideoMethod.Enabled = false;
                cmbVideoPreviewSetting.Enabled = false;

                lVideoMsg.Text = Lang.GetResource("frmDevice", "msgVideoDeviceNotEnabled", "Video device not enabled");
                lVideoMsg.Visible = true;
            }
            else if (_hasSetVidDevice == false)
            {
                lDeviceChecking.Text = Lang.GetResource("frmDevice", "lInitVideo", "Initializing video device ...");
                lDeviceChecking.Visible = true;
                lDeviceChecking.Refresh();
                SetDevice();
                lDeviceChecking.Visible = false;
                lDeviceChecking.Refresh();
            }
            else
            {
                picVideo.Visible = true;
                picVideoPreview.Visible = true;

                lCamera.Enabled = true;
                lVideoSize.Enabled = true;
                cmbVideoSize.Enabled = true;

                if (_curVideoDevice.Category != "DV")
                    cmbVideoDevice.Enabled = true;

                lVideoMsg.Visible = false;
            }

            SetChkPreview();
        }

        /// <summary>
        /// The method list is usable only when video is both available and checked; the shape list
        /// then follows the method through UpdateVideoSetting.
        /// </summary>
        private void SetChkPreview()
        {
            if (chkVideo.Enabled && chkVideo.Checked)
            {
                cmbVideoMethod.Enabled = true;
                UpdateVideoSetting();
            }
            else
            {
                cmbVideoMethod.Enabled = false;
                cmbVideoPreviewSetting.Enabled = false;
            }
        }

        /// <summary>
        /// Sets Text from the selected item and does nothing when the choice is unchanged;
        /// otherwise it stores the new name and reopens the devices.
        /// </summary>
        private void cmbVideoDevice_DropDownClosed(object sender, EventArgs e)
        {
            cmbVideoDevice.Text = cmbVideoDevice.Items[cmbVideoDevice.SelectedIndex].ToString();
            if (cmbVideoDevice.Text == _curVideoDevice.Name)
                return;

            _curVideoDevice.Name = cmbVideoDevice.Text;
            ResetDevice();
        }

        /// <summary>
        /// Works like the camera handler, but raises _changeAudioDev only around ResetDevice, so
        /// SetDevice takes the microphone-switch path.
        /// </summary>
        private void cmbAudioDevice_DropDownClosed(object sender, EventArgs e)
        {
            cmbAudioDevice.Text = cmbAudioDevice.Items[cmbAudioDevice.SelectedIndex].ToString();
            if (cmbAudioDevice.Text == _curAudioDevice.Name)
                return;

            _curAudioDevice.Name = cmbAudioDevice.Text;
            _changeAudioDev = true;
            ResetDevice();
            _changeAudioDev = false;

        }

        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            ResetDevice();
        }

        /// <summary>
        /// Applies the new scale to the device at once and passes it to Global.SaveVolumeScale on
        /// every move, whether or not Save is pressed later.
        /// </summary>
        private void trackBarVolume_Scroll(object sender, EventArgs e)
        {
            FsApi.SetVolumeScale(trackBarVolume.Value);

            Global.SaveVolumeScale(trackBarVolume.Value);
        }

        private void checkBox1_Click(object sender, EventArgs e)
        {
            FsApi.MixerSet(0, checkBox1.Checked ? 1 : 0);
        }

        private void checkBox2_Click(object sender, EventArgs e)
        {
            FsApi.MixerSet(1, checkBox2.Checked ? 1 : 0);
        }

        /// <summary>
        /// Closes without calling SaveDevice; FormClosing still releases the device.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cmdSave_Click(object sender, EventArgs e)
        {
            SaveDevice();
            Close();
        }

        /// <summary>
        /// Runs on every close. It stops the meter, closes device 0, reapplies the stored noise
        /// level (a test recording may have applied the list's level) and deletes the test file.
        /// File.Exists returns false for the empty path that remains when nothing was recorded.
        /// </summary>
        private void frmDevice_FormClosing(object sender, FormClosingEventArgs e)
        {
            tmrGetVol.Enabled = false;
            FsApi.CloseAVDevice(0);
            FsApi.fsSetAudioSuppressionLevel(Global.GetAudioNoiseSuppressionLevel());

            // remove temp file for audio testing
            if (File.Exists(m_strTestingAudioFile))
                File.Delete(m_strTestingAudioFile);
        }

        /// <summary>
        /// Locks (false) or unlocks (true) the video group, the audio device list, the bottom
        /// buttons, the mixer boxes and the close command while a test runs. The quality list
        /// reopens only if its label is enabled, that is, when the project is empty. The help link
        /// is enabled only when that label is disabled, so help is clickable exactly when quality
        /// is locked. The system audio box repeats the init tick's availability test.
        /// </summary>
        private void EnableForAudioTesting(bool bEnabled)
        {
            frameVideoDevice.Enabled = bEnabled;
            cmbAudioQuality.Enabled = (bEnabled && lAudioQuality.Enabled);
            lAudioQualityHelp.Enabled = (bEnabled && lAudioQuality.Enabled == false);
            cmdSave.Enabled = bEnabled;
            cmdCancel.Enabled = bEnabled;
            cmdRefresh.Enabled = bEnabled;

            chkLowVolDetect.Enabled = bEnabled;
            cmbAudioDevice.Enabled = bEnabled;
            chkRecSystemAudio.Enabled = (bEnabled && Global.WinVersion >= 60 && FsApi.CanRecordSystemAudio() > 0 && !chkSilentMode.Checked);
            checkBox1.Enabled = bEnabled;
            checkBox2.Enabled = bEnabled;

            EnableCloseButton(bEnabled);
        }

        /// <summary>
        /// Grays or enables the close command in the form's system menu, so that command is
        /// unavailable while a test runs.
        /// </summary>
        private void EnableCloseButton(bool bEnabled)
        {
            // SC_CLOSE, MF_ENABLED / MF_GRAYED
            WinApi.EnableMenuItem(WinApi.GetSystemMenu(this.Handle, false), 0xF060,
                (uint)(bEnabled ? 0 : 1));
        }

        private void cmdRecord_Click(object sender, EventArgs e)
        {
            cmdRecord.Visible = false;
            cmdStopRecord.Visible = true;

            // The temp file is named once per form and reused for every later test.
            if (m_strTestingAudioFile == "")
                m_strTestingAudioFile = Path.GetTempPath() + Path.GetRandomFileName() + ".raw";

            // The list's noise level is applied natively before recording so that the test uses
            // the chosen suppression; FormClosing puts the stored level back.
            int nNoiseSuppressionLevel = cmbAudioNoiseSuppressionLevel.SelectedIndex;
            FsApi.fsSetAudioSuppressionLevel(nNoiseSuppressionLevel);
            FsApi.StartTestRecordAudio(m_strTestingAudioFile);


            // Play stays disabled while recording, and the record timer keeps the elapsed time
            // current.
            EnableForAudioTesting(false);
            cmdPlay.Enabled = false;
            tmrGetRecTime.Enabled = true;
        }

        private void cmdStopRecord_Click(object sender, EventArgs e)
        {
            cmdRecord.Visible = true;
            cmdStopRecord.Visible = false;
            
            FsApi.StopTestRecordAudio();

            tmrGetRecTime.Enabled = false;

            // When the recording file exists, playback starts at once through PerformClick, which
            // keeps the controls locked until playback stops; otherwise the controls unlock here.
            if (File.Exists(m_strTestingAudioFile))
            {
                cmdPlay.Enabled = true;
                cmdPlay.PerformClick(); // auto play后
            }
            else
            {
                EnableForAudioTesting(true);
            }
        }

        /// <summary>
        /// Plays the test file with the dialog locked and Record disabled; tmrGetPlayTime stops
        /// playback when the native side reports the end.
        /// </summary>
        private void cmdPlay_Click(object sender, EventArgs e)
        {
            cmdPlay.Visible = false;
            cmdStop.Visible = true;

            FsApi.PlayTestAudio(m_strTestingAudioFile);

			EnableForAudioTesting(false);
            cmdRecord.Enabled = false;
            tmrGetPlayTime.Enabled = true;

            // 放音時候不要讓錄音鈕被按到, 因為會玩兩次, 是一個bug
        }

        /// <summary>
        /// Reverses cmdPlay_Click: stops playback, unlocks the controls and re-enables Record. The
        /// play timer also reaches it when playback ends.
        /// </summary>
        private void cmdStop_Click(object sender, EventArgs e)
        {
            cmdPlay.Visible = true;
            cmdStop.Visible = false;

            FsApi.StopTestAudio();

			EnableForAudioTesting(true);
            cmdRecord.Enabled = true;
            tmrGetPlayTime.Enabled = false;
        }

        private void tmrGetRecTime_Tick(object sender, EventArgs e)
        {
            // Shows the elapsed recording time, read from the native side in milliseconds.
            int nMsRecTime = FsApi.GetTestRecordTime();
            lTimeString.Text = FsTime.GetString(nMsRecTime, "ms", true, false);
        }

        private void tmrGetPlayTime_Tick(object sender, EventArgs e)
        {
            int nMsPlayTime = FsApi.GetPlayTestTime();
            // A negative play time means playback has ended, so Stop is clicked to restore the
            // buttons and controls.
            if (nMsPlayTime < 0)
            {
                cmdStop.PerformClick();
                return;
            }
            lTimeString.Text = FsTime.GetString(nMsPlayTime, "ms", true, false);
        }

        private void lAudioQualityHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show(Lang.GetResource("frmConfig", "msglAudioQualityHelp", "Cannot set audio quality if project is not empty."));
        }

        /// <summary>
        /// Handles a user's choice of video size. It is ignored during init, while video is off, or
        /// when the size did not change.
        /// </summary>
        private void cmbVideoSize_DropDownClosed(object sender, EventArgs e)
        {
            if (m_bInitDevice) return; // 若在InitDevice, 不處理

            if (chkVideo.Checked == false) return; // 若video device disabled, 不處理

            if (_curVideoSize == cmbVideoSize.Text) return;

            // 若有video, audio track, 就不能設成跟project裡不一樣的size
            if (Global.Fsp.IndexList.Count > 0 && m_strVideoSizeInFile != "" && m_strVideoSizeInFile != cmbVideoSize.Text)
            {
                // A project with index entries and a known size rejects a different size: the
                // message names the project size through %s, and the selection reverts to that
                // size with m_bInitDevice raised.
                MessageBox.Show(Lang.GetResource("frmCommon", "msgCannotChangeVideoSize", PowerPointLoader.Properties.Resources.CannotChangeVideoSize).Replace("%s", m_strVideoSizeInFile));

                bool bOrigInitDev = m_bInitDevice;
                m_bInitDevice = true;
                SelectVideoSize(m_strVideoSizeInFile);
                m_bInitDevice = bOrigInitDev;
            }

            // The accepted or reverted size becomes current and the devices reopen with it.
            cmbVideoSize.Text = cmbVideoSize.Items[cmbVideoSize.SelectedIndex].ToString();
            _curVideoSize = cmbVideoSize.Text;
            ResetDevice();
        }

        /// <summary>
        /// Ignored during init, where the tick sets both boxes itself. Turning silent mode on
        /// clears and disables system audio. Turning it off rechecks availability and restores the
        /// stored choice, which SaveDevice leaves untouched in silent mode.
        /// </summary>
        private void chkSilentMode_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitDevice) return; // 若在InitDevice, 不處理

            if (chkSilentMode.Checked)
            {
                chkRecSystemAudio.Enabled = false;
                chkRecSystemAudio.Checked = false;
            }
            else
            {
                if (Global.WinVersion >= 60 && FsApi.CanRecordSystemAudio() > 0)
                    chkRecSystemAudio.Enabled = true;
                else
                    chkRecSystemAudio.Enabled = false;

                chkRecSystemAudio.Checked = FsRegistry.GetSetting("configure", "chkRecSystemAudio", "0") == "1";
            }
        }

        /// <summary>
        /// The first method always uses the first shape and locks the shape list; the other method
        /// lets the user choose.
        /// </summary>
        private void UpdateVideoSetting()
        {
            if (cmbVideoMethod.SelectedIndex == 0)
            {
                cmbVideoPreviewSetting.SelectedIndex = 0;
                cmbVideoPreviewSetting.Enabled = false;
            }
            else
            {
                cmbVideoPreviewSetting.Enabled = true;
            }
        }

        /// <summary>
        /// Ignored during init; afterward keeps the shape list and the size list in step with the
        /// new method.
        /// </summary>
        private void cmbVideoMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitDevice) return; // 若在InitDevice, 不處理

            UpdateVideoSetting();

            UpdateVideoSize();
        }

        /// <summary>
        /// Under the second method the size is picked automatically and the size controls are
        /// hidden; under the first, the current size is reselected and the controls are shown.
        /// </summary>
        private void UpdateVideoSize()
        {
            if (cmbVideoMethod.SelectedIndex == 1)
            {
                // 將video size重設為最大, 寬度不超過 640
                for (int i = cmbVideoSize.Items.Count - 1; i >= 0; i--)
                {
                    // Walks the list from the end and takes the first entry no wider than 640.
                    // With 160x120, 240x180, 320x240, 640x480 and 1280x720, 1280x720 is skipped
                    // and 640x480 is chosen. Only _curVideoSize changes; the list selection stays
                    // as it was.
                    int nWidth = 0;
                    int nHeight = 0;
                    if (ProjectFsp.GetResolution(cmbVideoSize.Items[i].ToString(), ref nWidth, ref nHeight))
                    {
                        if (nWidth <= 640)
                        {
                            _curVideoSize = cmbVideoSize.Items[i].ToString();
                            break;
                        }
                    }
                }

                cmbVideoSize.Enabled = false;
                cmbVideoSize.Visible = false;
                lVideoSize.Visible = false;
            }
            else
            {
                if (_curVideoSize != "")
                    SelectVideoSize(_curVideoSize);
                cmbVideoSize.Enabled = true;
                cmbVideoSize.Visible = true;
                lVideoSize.Visible = true;
            }
        }
    }
}
