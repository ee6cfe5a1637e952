using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PowerCam
{
    /// <summary>
    /// Devices, volume, screens, the encoder and recording. The native recorder is driven in the
    /// order InitEncoder (capture area, settings, devices), StartEncoder (files, start), AddKeyFrame
    /// from the caller on every slide, StopEncoder (stop, the media joins the project).
    /// </summary>
    public static partial class Global
    {
        #region devices and volume

        /// <summary>
        /// Lists the capture devices of one kind, "audio" or "video". The recorder returns one
        /// device a line, "name\tcategory\tWxH WxH ...". False when there is none; the array is
        /// then empty.
        /// </summary>
        public static bool GetDeviceAry(ref AVDevice[] devices, string kind)
        {
            StringBuilder sbDevice = new StringBuilder(8192);
            int nCount;
            if (kind == "video")
            {
                nCount = FsApi.fsQueryVideoDevice(sbDevice, sbDevice.Capacity);
            }
            else
            {
                nCount = FsApi.fsQueryAudioDevice(sbDevice, sbDevice.Capacity);
            }

            List<AVDevice> listDevice = new List<AVDevice>();
            if (nCount > 0)
            {
                string[] aryLine = sbDevice.ToString().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string strLine in aryLine)
                {
                    string[] aryField = strLine.TrimEnd('\r').Split('\t');
                    if (aryField[0] == "")
                    {
                        continue;
                    }
                    AVDevice dev = new AVDevice();
                    dev.Name = aryField[0];
                    dev.Category = (aryField.Length > 1) ? aryField[1] : "";
                    dev.VideoResolution = (aryField.Length > 2) ? aryField[2].Trim() : "";
                    listDevice.Add(dev);
                }
            }
            devices = listDevice.ToArray();
            return devices.Length > 0;
        }

        /// <summary>
        /// Picks the current devices: the one of the stored name, else the first listed, and
        /// copies it into curVideo/curAudio. A DV camera also gives the audio. The recorder is then
        /// told to use them; bNoVideo (bNoAudio) leaves the camera (microphone) unset.
        /// </summary>
        public static void SetCurDevice(bool bNoVideo, bool bNoAudio, AVDevice curVideo, AVDevice curAudio, AVDevice[] videos, AVDevice[] audios)
        {
            AVDevice devVideo = FindDevice(videos, curVideo.Name);
            curVideo.Name = (devVideo != null) ? devVideo.Name : "";
            curVideo.Category = (devVideo != null) ? devVideo.Category : "";
            curVideo.VideoResolution = (devVideo != null) ? devVideo.VideoResolution : "";

            if (curVideo.Category == "DV")
            {
                curAudio.Name = curVideo.Name;
                curAudio.Category = curVideo.Category;
                curAudio.VideoResolution = "";
            }
            else
            {
                AVDevice devAudio = FindDevice(audios, curAudio.Name);
                curAudio.Name = (devAudio != null) ? devAudio.Name : "";
                curAudio.Category = (devAudio != null) ? devAudio.Category : "";
                curAudio.VideoResolution = "";
            }

            FsApi.fsSetVideoDevice(bNoVideo ? "" : curVideo.Name);
            FsApi.fsSetAudioDevice(bNoAudio ? "" : curAudio.Name);
        }

        private static AVDevice FindDevice(AVDevice[] devices, string strName)
        {
            if (devices == null || devices.Length == 0)
            {
                return null;
            }
            foreach (AVDevice dev in devices)
            {
                if (dev.Name == strName)
                {
                    return dev;
                }
            }
            return devices[0];
        }

        /// <summary>
        /// Sets the camera and microphone saved in the registry (configure\videoDevice,
        /// audioDevice) as the recorder's current devices.
        /// </summary>
        public static void SetDeviceFromReg(bool bNoVideo)
        {
            AVDevice[] aryVideo = null;
            AVDevice[] aryAudio = null;
            GetDeviceAry(ref aryVideo, "video");
            GetDeviceAry(ref aryAudio, "audio");

            AVDevice curVideo = new AVDevice();
            AVDevice curAudio = new AVDevice();
            curVideo.Name = FsRegistry.GetSetting("configure", "videoDevice", "");
            curAudio.Name = FsRegistry.GetSetting("configure", "audioDevice", "");
            SetCurDevice(bNoVideo, false, curVideo, curAudio, aryVideo, aryAudio);
        }

        /// <summary>
        /// Opens the devices with the preview window, as CheckAVDevice does. A failed open (-1) is
        /// retried once after closing, and so is an open that got another microphone than
        /// audioDeviceName. On Vista and later the volume mixer of the opened microphone is made.
        /// Returns CheckAVDevice's status: -1 no usable audio, 1 video failed, 2 mute, 3 ok.
        /// </summary>
        public static int DoubleCheckAVDevice(IntPtr hPreview, int width, int height, char[] errorMsg, string audioDeviceName)
        {
            int nRet = -1;
            char[] aryAudioDevice = new char[1024];
            for (int nTry = 0; nTry < 2; nTry++)
            {
                if (nTry > 0)
                {
                    FsApi.CloseAVDevice(0);
                    if (audioDeviceName != "")
                    {
                        FsApi.fsSetAudioDevice(audioDeviceName);
                    }
                }
                nRet = FsApi.CheckAVDevice(hPreview, width, height, errorMsg);
                if (nRet == -1)
                {
                    continue;
                }
                for (int i = 0; i < aryAudioDevice.Length; i++)
                {
                    aryAudioDevice[i] = '\0';
                }
                FsApi.fsGetAudioDevice(aryAudioDevice);
                string strOpened = new string(aryAudioDevice);
                strOpened = strOpened.Substring(0, strOpened.IndexOf('\0') < 0 ? strOpened.Length : strOpened.IndexOf('\0'));
                if (audioDeviceName == "" || strOpened == audioDeviceName)
                {
                    break;
                }
            }
            if (nRet == -1)
            {
                return -1;
            }

            if (WinVersion >= 60)
            {
                FsApi.CreateAudioMixer(aryAudioDevice);
            }
            return nRet;
        }

        /// <summary>
        /// The microphone volume scale the user set (0-10), kept in configure\volumeScale.
        /// </summary>
        public static void SaveVolumeScale(int scale)
        {
            FsRegistry.SaveSetting("configure", "volumeScale", scale.ToString());
        }

        /// <summary>
        /// Applies the saved volume scale to the open microphone; nothing when none is saved.
        /// </summary>
        public static void RestoreVolumeScale()
        {
            int nScale;
            if (int.TryParse(FsRegistry.GetSetting("configure", "volumeScale", ""), out nScale))
            {
                FsApi.SetVolumeScale(nScale);
            }
        }

        /// <summary>
        /// Noise suppression level 0 (none) to 4 (very high), kept in
        /// configure\audioNoiseSuppressionLevel; anything else reads as 0.
        /// </summary>
        public static int GetAudioNoiseSuppressionLevel()
        {
            int nLevel;
            if (!int.TryParse(FsRegistry.GetSetting("configure", "audioNoiseSuppressionLevel", "0"), out nLevel) || nLevel < 0 || nLevel > 4)
            {
                nLevel = 0;
            }
            return nLevel;
        }

        public static void SetAudioNoiseSuppressionLevel(int level)
        {
            FsRegistry.SaveSetting("configure", "audioNoiseSuppressionLevel", level.ToString());
        }

        /// <summary>
        /// Last input level sampled while recording (GetAudioVolume, 0-100).
        /// </summary>
        public static int RecVol = 0;

        private const int LOW_VOL_LEVEL = 5;
        private const int LOW_VOL_TIME = 10000;
        private static int m_nLowVolSince = 0;

        /// <summary>
        /// Called on every level sample while recording. When RecVol stays below LOW_VOL_LEVEL
        /// for LOW_VOL_TIME ms, the volume dialog is shown once and false is returned, which ends
        /// the checking. Also false when the check is turned off.
        /// </summary>
        public static bool LowVolDetect()
        {
            if (FsRegistry.GetSetting("configure", "chkLowVolDetect", "1") != "1")
            {
                return false;
            }
            if (RecVol >= LOW_VOL_LEVEL)
            {
                m_nLowVolSince = Environment.TickCount;
                return true;
            }
            if (Environment.TickCount - m_nLowVolSince < LOW_VOL_TIME)
            {
                return true;
            }
            frmVolSetting frmVolSettingObj = new frmVolSetting();
            frmVolSettingObj.Show();
            return false;
        }

        /// <summary>
        /// The largest rectangle of width:height inside rcBound, centred. A size of 0 gives
        /// rcBound itself.
        /// </summary>
        public static Rectangle ComputeFitRect(Rectangle rcBound, int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return rcBound;
            }
            int nW = rcBound.Width;
            int nH = (int)((long)rcBound.Width * height / width);
            if (nH > rcBound.Height)
            {
                nH = rcBound.Height;
                nW = (int)((long)rcBound.Height * width / height);
            }
            return new Rectangle(rcBound.X + (rcBound.Width - nW) / 2, rcBound.Y + (rcBound.Height - nH) / 2, nW, nH);
        }

        private static float m_fDpiX = 0;
        private static float m_fDpiY = 0;

        private static void GetScreenDpi()
        {
            if (m_fDpiX > 0)
            {
                return;
            }
            try
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    m_fDpiX = g.DpiX;
                    m_fDpiY = g.DpiY;
                }
            }
            catch
            {
                m_fDpiX = 96;
                m_fDpiY = 96;
            }
        }

        public static int ScaleX_ByDpi(int x)
        {
            GetScreenDpi();
            return (int)(x * m_fDpiX / 96);
        }

        public static int ScaleY_ByDpi(int y)
        {
            GetScreenDpi();
            return (int)(y * m_fDpiY / 96);
        }
        #endregion

        #region screens

        public struct ScreenInfo
        {
            public int maxWidth;
            public int maxHeight;
            public int rcmdWidth;
            public int rcmdHeight;
        }

        /// <summary>
        /// Display modes of the recording monitor: the largest one (max) and the one stored as
        /// the user's setting (rcmd). Filled by GetMonitorNum and GetScrnInfo.
        /// </summary>
        public static ScreenInfo ScrnInfo;
        public static int nMonitors = 1;
        /// <summary>
        /// The monitor recorded on: IntPtr.Zero is the primary one, otherwise a window on it.
        /// </summary>
        public static IntPtr hRecMonitor = IntPtr.Zero;

        private static Screen GetScreen(IntPtr hMonitor)
        {
            return (hMonitor == IntPtr.Zero) ? Screen.PrimaryScreen : Screen.FromHandle(hMonitor);
        }

        public static void GetMonitorNum()
        {
            nMonitors = Screen.AllScreens.Length;
            GetScrnInfo(hRecMonitor);
        }

        public static int GetScrnWidth(IntPtr hMonitor)
        {
            return GetScreen(hMonitor).Bounds.Width;
        }

        public static int GetScrnHeight(IntPtr hMonitor)
        {
            return GetScreen(hMonitor).Bounds.Height;
        }

        /// <summary>
        /// Walks the display modes of the monitor for the largest one and reads the mode stored
        /// as the user's setting. Without a mode list both are the current size.
        /// </summary>
        public static void GetScrnInfo(IntPtr hMonitor)
        {
            string strDevice = (hMonitor == IntPtr.Zero) ? null : GetScreen(hMonitor).DeviceName;
            ScrnInfo.maxWidth = GetScrnWidth(hMonitor);
            ScrnInfo.maxHeight = GetScrnHeight(hMonitor);
            ScrnInfo.rcmdWidth = ScrnInfo.maxWidth;
            ScrnInfo.rcmdHeight = ScrnInfo.maxHeight;

            DEVMODE dm = new DEVMODE();
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            for (int nMode = 0; WinApi.EnumDisplaySettings(strDevice, nMode, ref dm); nMode++)
            {
                if (nMode == 0 || dm.dmPelsWidth * dm.dmPelsHeight > ScrnInfo.maxWidth * ScrnInfo.maxHeight)
                {
                    ScrnInfo.maxWidth = dm.dmPelsWidth;
                    ScrnInfo.maxHeight = dm.dmPelsHeight;
                }
            }
            if (WinApi.EnumDisplaySettings(strDevice, WinApi.ENUM_REGISTRY_SETTINGS, ref dm))
            {
                ScrnInfo.rcmdWidth = dm.dmPelsWidth;
                ScrnInfo.rcmdHeight = dm.dmPelsHeight;
            }
        }

        /// <summary>
        /// Class name and title of the editor window that takes the slide events.
        /// </summary>
        public const string DALVOTROWIN_TEXT = "DalvoTroEditorWnd";

        /// <summary>
        /// A recording program refreshes tokens\&lt;app&gt; touchtime (a tick count) every second;
        /// it counts as running while the last refresh is under TOUCH_TIMEOUT ms old.
        /// </summary>
        private const int TOUCH_TIMEOUT = 5000;

        public static bool IsAppTouching(string appName)
        {
            int nTouchTime;
            if (!int.TryParse(FsRegistry.GetSetting("tokens\\" + appName, "touchtime", ""), out nTouchTime))
            {
                return false;
            }
            int nElapsed = unchecked(Environment.TickCount - nTouchTime);
            return nElapsed >= 0 && nElapsed < TOUCH_TIMEOUT;
        }
        #endregion

        #region recording

        public enum RP_Check_Result
        {
            CONTINUE,
            ABORT,
            ABORT_BUT_ASK_RESTORE
        }

        /// <summary>
        /// Capture rectangle in screen pixels; right and bottom are inclusive.
        /// </summary>
        public static int CapLeft = 0;
        public static int CapTop = 0;
        public static int CapRight = 0;
        public static int CapBottom = 0;
        /// <summary>
        /// Slide size of the presentation being shown (points).
        /// </summary>
        public static int PresWidth = 0;
        public static int PresHeight = 0;
        /// <summary>
        /// True from a successful StartEncoder to StopEncoder.
        /// </summary>
        public static bool DoEncoding = false;
        /// <summary>
        /// Project time (ms) where this recording starts: the end of the media already in the
        /// project. Key-frame positions are offset by it.
        /// </summary>
        public static int nStartEncodePos = 0;
        public static bool bRecordingWithSilent = false;
        /// <summary>
        /// Set when a recording is stopped before MIN_REC_TIME ms; nothing of it is kept.
        /// </summary>
        public static bool bFastStopRecording = false;

        private const int MIN_REC_TIME = 1000;
        private const int MASK_PIXELS = 8;

        private static frmMonitorArea[] m_frmMaskObj = null;

        /// <summary>
        /// Red frames around the recorded area; [0] is placed just outside the capture rectangle.
        /// </summary>
        public static frmMonitorArea[] frmMaskObj
        {
            get
            {
                if (m_frmMaskObj == null)
                {
                    m_frmMaskObj = new frmMonitorArea[] { new frmMonitorArea(), new frmMonitorArea() };
                }
                return m_frmMaskObj;
            }
        }

        private static string m_strProjAudioBitrate = "";
        private static string m_strProjVideoSize = "";
        private static bool m_bRecVideo = false;
        private static string m_strRecFolder = "";
        private static string m_strRecFsFile = "";
        private static string m_strRecVideoFile = "";
        private static string m_strRecCursorFile = "";

        /// <summary>
        /// Compares the recording settings in the registry (audio bitrate, camera size) with
        /// those of the project about to be recorded into. A new or empty project takes the
        /// settings as they are. When they differ the user is asked to record with the project's
        /// settings: yes gives ABORT_BUT_ASK_RESTORE (the caller restores them and goes on), no
        /// gives ABORT.
        /// </summary>
        public static RP_Check_Result CheckRecordParameter()
        {
            m_strProjAudioBitrate = "";
            m_strProjVideoSize = "";
            // IsEmptyProject: 1 = no media, 0 = media, < 0 = not readable (refused later on).
            if (!File.Exists(SingleProjectFile) || FsApi.IsEmptyProject(SingleProjectFile) != 0)
            {
                return RP_Check_Result.CONTINUE;
            }

            // The project file comes out of the container together with its media.
            string strTmp = Path.GetTempPath() + "_fsrec_" + Path.GetRandomFileName();
            Directory.CreateDirectory(strTmp);
            FsApi.GetExtendDataFromProject(SingleProjectFile, strTmp + "\\project.fsp", "", "", "", "", "");
            ProjectFsp fsp = new ProjectFsp();
            bool bLoaded = fsp.Load(strTmp + "\\project.fsp");
            FsDeleteFolder(strTmp);
            if (!bLoaded || fsp.IsEmptyProject())
            {
                return RP_Check_Result.CONTINUE;
            }

            m_strProjAudioBitrate = fsp.AudioBitrate;
            m_strProjVideoSize = fsp.VideoSize;
            if (FsRegistry.GetSetting("configure", "audioBitrate", fsp.AudioBitrate) == fsp.AudioBitrate
                && FsRegistry.GetSetting("configure", "videoSize", fsp.VideoSize) == fsp.VideoSize)
            {
                return RP_Check_Result.CONTINUE;
            }

            DialogResult res = MessageBox.Show(Lang.GetResource("frmCommon", "msgRecParamRestore",
                "The recording settings differ from those of this project. Record with the project's settings?"),
                MsgTitle, MessageBoxButtons.YesNo);
            return (res == DialogResult.Yes) ? RP_Check_Result.ABORT_BUT_ASK_RESTORE : RP_Check_Result.ABORT;
        }

        /// <summary>
        /// Writes the project's recording settings found by CheckRecordParameter back into the
        /// registry, so the recording matches the media already in the project.
        /// </summary>
        public static void ResetRecParamToProject()
        {
            if (m_strProjAudioBitrate != "")
            {
                FsRegistry.SaveSetting("configure", "audioBitrate", m_strProjAudioBitrate);
            }
            FsRegistry.SaveSetting("configure", "videoSize", m_strProjVideoSize);
        }

        private static float GetRecFrameRate()
        {
            switch (FsRegistry.GetSetting("configure", "frameRateLevel", "medium"))
            {
                case "best":
                    return 30;
                case "high":
                    return 20;
                case "low":
                    return 4;
                case "lowest":
                    return 1;
                default:
                    return 10;
            }
        }

        private static int GetRecKeyframeInterval()
        {
            int nInterval;
            if (!int.TryParse(FsRegistry.GetSetting("configure", "keyframeInterval", "1"), out nInterval) || nInterval <= 0)
            {
                nInterval = 1;
            }
            return nInterval;
        }

        /// <summary>
        /// Prepares the recorder for the show window at (left, top), given in points as the host
        /// reports them: the capture area is that window's screen, or only the slide in it
        /// (configure\chkSldRgnOnly), then frame rate, key-frame interval, audio options and the
        /// devices from the registry, which are opened. Messages are owned by hWnd. False when the
        /// area is empty or the devices fail.
        /// </summary>
        public static bool InitEncoder(float left, float top, IntPtr hWnd)
        {
            IWin32Window owner = new WindowWrapper(hWnd);
            GetScreenDpi();
            Point ptWnd = new Point((int)(left * m_fDpiX / 72), (int)(top * m_fDpiY / 72));
            Rectangle rcScreen = Screen.FromPoint(ptWnd).Bounds;
            Rectangle rcCap = rcScreen;
            if (FsRegistry.GetSetting("configure", "chkSldRgnOnly", "1") == "1")
            {
                rcCap = ComputeFitRect(rcScreen, PresWidth, PresHeight);
            }
            if (rcCap.Width <= 0 || rcCap.Height <= 0)
            {
                return false;
            }
            CapLeft = rcCap.Left;
            CapTop = rcCap.Top;
            CapRight = rcCap.Right - 1;
            CapBottom = rcCap.Bottom - 1;

            FsApi.SetCaptureArea(CapLeft, CapTop, CapRight, CapBottom);
            FsApi.SetCaptureFrameRate((int)GetRecFrameRate());
            FsApi.SetCaptureKeyframeInterval(GetRecKeyframeInterval());
            FsApi.fsSetAudioSuppressionLevel(GetAudioNoiseSuppressionLevel());
            bRecordingWithSilent = (FsRegistry.GetSetting("configure", "chkSilentMode", "0") == "1");
            FsApi.EnableRecSystemAudio((!bRecordingWithSilent && FsRegistry.GetSetting("configure", "chkRecSystemAudio", "0") == "1") ? 1 : 0);
            FsApi.EnableAddCursorYellowBG(FsRegistry.GetSetting("configure", "chkCursorYellowBG", "0") == "1" ? 1 : 0);

            // With the old video method the camera is opened by its on-screen preview instead.
            bool bVideo = FsRegistry.GetSetting("configure", "videoSize", "") != "" && FsRegistry.GetSetting("configure", "VideoMethod", "0") != "1";
            m_bRecVideo = bVideo;
            SetDeviceFromReg(!bVideo);
            int nRet = FsApi.EncoderInitDevice();
            if (nRet == -1 && !bRecordingWithSilent)
            {
                MessageBox.Show(owner, Lang.GetResource("frmConfig", "msgNoAudio", ""), MsgTitle);
                FsApi.EncoderCloseDevice();
                return false;
            }
            if (nRet == 1 && bVideo)
            {
                MessageBox.Show(owner, Lang.GetResource("frmDevice", "msgFailToOpenVideoDevice", "Fail to open video device"), MsgTitle);
                FsApi.EncoderCloseDevice();
                return false;
            }

            // The frame goes outside the capture area, so it is shown only when there is room.
            if (rcCap != rcScreen)
            {
                frmMaskObj[0].SetWndRect(rcCap.Left - MASK_PIXELS, rcCap.Top - MASK_PIXELS, rcCap.Right + MASK_PIXELS, rcCap.Bottom + MASK_PIXELS);
                frmMaskObj[0].Show();
            }
            return true;
        }

        /// <summary>
        /// Starts recording into the folder "&lt;project file&gt;._tmp" (screen media, camera video
        /// and cursor track; the caller keeps a project snapshot there), placed after the media
        /// already in Fsp. The tokens\&lt;app&gt; entries tell other copies that this project is
        /// recording. statusForm is closed in every case. objReserved: only null is passed.
        /// </summary>
        public static bool StartEncoder(IntPtr hPreviewWnd, frmStatus statusForm, object objReserved)
        {
            m_strRecFolder = SingleProjectFile + "._tmp";
            FsDeleteFolder(m_strRecFolder);
            FsCreateFolder(m_strRecFolder, true);

            nStartEncodePos = (Fsp.FileList.Count > 0) ? Fsp.FileList[Fsp.FileList.Count - 1].nSrcPosEnd : 0;
            m_strRecFsFile = m_strRecFolder + "\\" + Path.GetFileName(GenerateFileName(ProjectFolder, "media", ".fs"));
            m_strRecVideoFile = "";
            // A camera file only when InitEncoder opened the camera and the project wants video.
            if (m_bRecVideo && Fsp.VideoSize != "")
            {
                m_strRecVideoFile = m_strRecFolder + "\\" + Path.GetFileName(GenerateFileName(ProjectFolder, "video", ".fsv"));
            }
            m_strRecCursorFile = "";
            if (FsRegistry.GetSetting("configure", "chkSymeRexCursor", "1") == "1")
            {
                m_strRecCursorFile = m_strRecFolder + "\\" + Path.GetFileName(GenerateFileName(ProjectFolder, "cursor", ".csr"));
            }

            FsApi.EncoderSetFilename(m_strRecFsFile, ProjectFolder + "\\project.fsp", ProjectFolder + "\\inteIndex.txt",
                m_strRecVideoFile, m_strRecCursorFile, ProjectFolder + "\\icons\\cursor.gif");
            FsApi.EncoderSetVideoPreviewHandle(hPreviewWnd);
            FsApi.EncoderSetStartEncodePosForInteIndex(nStartEncodePos);
            int nRet = FsApi.EncoderStart(0);
            if (statusForm != null)
            {
                statusForm.Close();
            }
            if (nRet <= 0)
            {
                FsApi.EncoderCloseDevice();
                FsDeleteFolder(m_strRecFolder);
                MessageBox.Show(Lang.GetResource("frmCommon", "msgStartRecordFail", ""), MsgTitle);
                return false;
            }

            DoEncoding = true;
            bFastStopRecording = false;
            m_nLowVolSince = Environment.TickCount;
            string strToken = "tokens\\" + ((Recorder == "PPT") ? "PowerPoint" : "PowerCam");
            FsRegistry.SaveSetting(strToken, "project", SingleProjectFile);
            FsRegistry.SaveSetting(strToken, "recording", "1");
            FsRegistry.SaveSetting(strToken, "touchtime", Environment.TickCount.ToString());
            return true;
        }

        /// <summary>
        /// Stops the recorder and moves the recorded files into ProjectFolder, where they join
        /// Fsp's file list right after the media already there, so Fsp.Duration grows by the
        /// recorded time. A recording under MIN_REC_TIME ms is dropped (bFastStopRecording).
        /// </summary>
        public static void StopEncoder()
        {
            if (!DoEncoding)
            {
                return;
            }
            DoEncoding = false;
            int nRecTime = FsApi.EncoderStop(0);
            FsApi.EncoderCloseDevice();
            string strToken = "tokens\\" + ((Recorder == "PPT") ? "PowerPoint" : "PowerCam");
            FsRegistry.SaveSetting(strToken, "recording", "0");

            if (nRecTime < MIN_REC_TIME || !File.Exists(m_strRecFsFile))
            {
                // The slide changes may have moved Duration on; it goes back to the media kept.
                Fsp.Duration = nStartEncodePos;
                bFastStopRecording = true;
                FsDeleteFolder(m_strRecFolder);
                return;
            }

            string strFsFile = ProjectFolder + "\\" + Path.GetFileName(m_strRecFsFile);
            if (!FsMoveFile(m_strRecFsFile, strFsFile, true))
            {
                MessageBox.Show(Lang.GetResource("frmCommon", "msgSaveRecordFail", "") + " (" + m_strRecFsFile + ")", MsgTitle);
                return;
            }
            string strVideoFile = "";
            int nVideoWidth = 0;
            int nVideoHeight = 0;
            if (m_strRecVideoFile != "" && File.Exists(m_strRecVideoFile)
                && ProjectFsp.GetResolution(Fsp.VideoSize, ref nVideoWidth, ref nVideoHeight))
            {
                strVideoFile = ProjectFolder + "\\" + Path.GetFileName(m_strRecVideoFile);
                FsMoveFile(m_strRecVideoFile, strVideoFile, true);
            }
            string strCursorFile = "";
            if (m_strRecCursorFile != "" && File.Exists(m_strRecCursorFile))
            {
                strCursorFile = ProjectFolder + "\\" + Path.GetFileName(m_strRecCursorFile);
                FsMoveFile(m_strRecCursorFile, strCursorFile, true);
            }

            // Cursor mode "1": the real cursor is in the frames (no cursor track asked for);
            // video mode "1": the camera is in the frames (old video method).
            Fsp.AddFile(strFsFile, CapRight - CapLeft + 1, CapBottom - CapTop + 1, nRecTime,
                strVideoFile, nVideoWidth, nVideoHeight, strCursorFile,
                GetRecFrameRate(), GetRecKeyframeInterval(),
                (m_strRecCursorFile != "") ? "0" : "1",
                (Fsp.VideoSize != "" && FsRegistry.GetSetting("configure", "VideoMethod", "0") == "1") ? "1" : "0");
            FsDeleteFolder(m_strRecFolder);
        }

        /// <summary>
        /// Ends any pen stroke in progress.
        /// </summary>
        public static void InitPenDraw()
        {
            FsApi.EndDraw();
        }

        /// <summary>
        /// The recording is closed before the machine sleeps; the show's end then saves it.
        /// </summary>
        public static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend && DoEncoding)
            {
                StopEncoder();
            }
        }

        /// <summary>
        /// On log-off or shut-down a running recording is stopped and saved into the project file.
        /// </summary>
        public static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            if (DoEncoding)
            {
                StopEncoder();
                FspSaveInSingleProj();
            }
        }

        /// <summary>
        /// Scales the project's cursor picture to the export size (width x height) from the
        /// recorded screen size, so the cursor keeps its size relative to the picture. The
        /// original is kept beside it as "&lt;cursorGif&gt;.64099" for DoRecoverCursor_64099.
        /// </summary>
        public static void DoTcsuWant_64099(string cursorGif, int width, int height, ProjectFsp fsp)
        {
            int nFsWidth = 0;
            int nFsHeight = 0;
            if (!File.Exists(cursorGif) || !fsp.GetFileHeaderDim(ref nFsWidth, ref nFsHeight) || nFsWidth <= 0 || nFsHeight <= 0
                || (width == nFsWidth && height == nFsHeight))
            {
                return;
            }
            double dRatio = Math.Min((double)width / nFsWidth, (double)height / nFsHeight);
            byte[] aryGif = File.ReadAllBytes(cursorGif);
            using (MemoryStream msSrc = new MemoryStream(aryGif))
            using (Image imgSrc = Image.FromStream(msSrc))
            using (Bitmap bmp = new Bitmap(Math.Max(1, (int)(imgSrc.Width * dRatio)), Math.Max(1, (int)(imgSrc.Height * dRatio))))
            using (MemoryStream msDst = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(imgSrc, 0, 0, bmp.Width, bmp.Height);
                }
                bmp.Save(msDst, ImageFormat.Gif);
                File.WriteAllBytes(cursorGif + ".64099", aryGif);
                File.WriteAllBytes(cursorGif, msDst.ToArray());
            }
        }

        /// <summary>
        /// Puts back the cursor picture DoTcsuWant_64099 scaled, if it did.
        /// </summary>
        public static void DoRecoverCursor_64099(string cursorGif)
        {
            if (File.Exists(cursorGif + ".64099"))
            {
                File.Copy(cursorGif + ".64099", cursorGif, true);
                File.Delete(cursorGif + ".64099");
            }
        }
        #endregion
    }
}
