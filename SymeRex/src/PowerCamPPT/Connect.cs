/*
 * Runs a recorder inside PowerPoint as a COM add-in. OnConnection hooks application events and
 * timers, then adds a record button to the quick-access file (version 12 and up) or a command-bar
 * menu (older versions); ribbon callbacks and menu clicks lead into Record and the project
 * commands. Recording is a chain: Record starts a show at the chosen slide,
 * PptApp_SlideShowNextSlide arms tmrPrepareAndRecord, and its tick runs BeforeRecord and
 * StartPowerPointRecord. Later slide changes add keyframes and index items to Global.Fsp, and the
 * show's end stops the encoder and saves. Registry "tokens" keys plus IsAppTouching let running
 * copies see who is recording.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Extensibility;
using Microsoft.Win32;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using SymeRex;

namespace PowerCamPPT
{
    /// <summary>
    /// The GUID and ProgId are what Office registers and loads. IDTExtensibility2 supplies the load
    /// and unload callbacks, and IRibbonExtensibility supplies GetCustomUI for the ribbon-based
    /// versions.
    /// </summary>
    [GuidAttribute("AD265949-28B9-4F45-9552-DF7BC9F91156"), ProgId("PowerCamPPT_v10.Connect")]
    public class Connect : Object, Extensibility.IDTExtensibility2, Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Set only by Ribbon_onLoad, so it stays null on hosts that use the command-bar menu
        /// instead. DoSlideShowEnd and the mnuRegister case rely on this to choose between
        /// invalidating the ribbon and setting a menu item directly.
        /// </summary>
        private Microsoft.Office.Core.IRibbonUI m_ribbon;
        /// <summary>
        /// Title of the slide that received the most recent keyframe. StartPowerPointRecord fills
        /// it for the first slide, and PptApp_SlideShowNextSlide refreshes it on each counted slide
        /// change before writing an index item.
        /// </summary>
        string CurrSldTitle = "";

        // variable for PowerPoint
        private Microsoft.Office.Interop.PowerPoint.Application PptApp;
        /// <summary>
        /// Set by BeforeRecord to the active presentation once every pre-recording check has
        /// passed. Keyframe typing in PptApp_SlideShowNextSlide and the transition loop in
        /// StartPowerPointRecord read slides through it.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Presentation PresCtrl;
        /// <summary>
        /// Show window remembered by PptApp_SlideShowBegin. BeforeRecord passes its Left, Top and
        /// HWND to InitEncoder, and IsSlideShowRunning and IsSldMarkedAsFinal(true) probe or
        /// activate it.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.SlideShowWindow PresWn;
        /// <summary>
        /// View of the running show, used for pointer type and colour, F12Stop and SendPenOp. It is
        /// filled on the first non-recording slide change or in StartPowerPointRecord, and reset to
        /// null at every show end.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.SlideShowView CurrView;

        /// <summary>
        /// Parsed in OnConnection. It selects ribbon.xml (12) or ribbon2010.xml (14 and up), the
        /// .qat file for 12, the pen-colour workaround at exactly 12, transition durations above
        /// 12, and the first-slide transition reset at 15 and up.
        /// </summary>
        private int m_nPowerPointMajorVer = 0; // 11(XP 2003); 12(Vista 2007); 14(7 2010)
        /// <summary>
        /// True for major version 12 and above. OnConnection and OnDisconnection both branch on it,
        /// so the same kind of UI that was added is the kind that is removed.
        /// </summary>
        private bool m_bOffice2007_Up = false;
        /// <summary>
        /// Assigned only on the quick-access branch of OnConnection and handed back to
        /// RemovePowerPointQat on disconnect.
        /// </summary>
        private string m_qatPath;

        /// <summary>
        /// Hook on the first show window's keys, created by the first PptApp_SlideShowBegin. It is
        /// released when the last show ends or the last presentation closes, so the next show
        /// creates a fresh hook.
        /// </summary>
        PowerCam.KeyHook KeyHookObj = null;

        /// <summary>
        /// True from Record until the show ends. While it is true, PptApp_SlideShowNextSlide skips
        /// the branch that returns without recording, so a manual start always reaches the prepare
        /// timer. The failure paths in the prepare tick end the show only in this mode.
        /// </summary>
        private bool IsManualRecord = false;
        /// <summary>
        /// Slide that Record asked GotoSlide to show, or -1 for none. Until that position arrives,
        /// slide events are ignored. Example: Record on slide 5 runs the show, so an event for
        /// position 1 is skipped; the event for 5 passes and resets the value to -1.
        /// </summary>
        int m_nGoToSlide = -1;
        /// <summary>
        /// Saved flag taken before the add-in edits slide transitions, either in Record or in
        /// PptApp_SlideShowBegin. The show end and every failed start write it back.
        /// </summary>
        MsoTriState PresSaved;

        /// <summary>
        /// One-shot 500 ms timer armed by slide changes until InitSlideFinished turns true. Its
        /// tick runs the whole start-of-recording chain outside the PowerPoint event.
        /// </summary>
        System.Windows.Forms.Timer tmrPrepareAndRecord;
        /// <summary>
        /// F8 one-shot timer; this and the next three are 100 ms timers that the key hook only
        /// enables, so the real work runs on a later message-loop tick.
        /// </summary>
        System.Windows.Forms.Timer tmrSwitchPenColor;
        /// <summary>
        /// F10 one-shot timer for toggling the canvas overlay.
        /// </summary>
        System.Windows.Forms.Timer tmrF10Canvas;
        /// <summary>
        /// F11 one-shot timer for toggling the whiteboard overlay.
        /// </summary>
        System.Windows.Forms.Timer tmrF11Whiteboard;
        /// <summary>
        /// F12 one-shot timer that ends the show.
        /// </summary>
        System.Windows.Forms.Timer tmrF12Stop;
        /// <summary>
        /// Enabled after the encoder starts when chkLowVolDetect is "1" and recording is not
        /// silent. It stops itself when LowVolDetect returns false, and is also stopped by F12Stop
        /// and at show end.
        /// </summary>
        System.Windows.Forms.Timer tmrLowVolTest;
        /// <summary>
        /// Repeating one-second timer that runs for the whole add-in lifetime but writes only while
        /// Global.IsRecording is true.
        /// </summary>
        System.Windows.Forms.Timer tmrTouch;

        /// <summary>
        /// Form shown by Record while the show starts. It is closed by the prepare tick in manual
        /// mode, by Record's catch block, or by PptApp_SlideShowEnd.
        /// </summary>
        frmTopmost frmTopmostObj = null;
        /// <summary>
        /// Status form shown over the show window when chkShowRecStatus is "1"; AfterReocrd closes
        /// it.
        /// </summary>
        frmRecStatus frmRecStatusObj = null;

        /// <summary>
        /// Show position that holds the latest keyframe. Record sets it to 0 so the chosen slide
        /// never matches it, and a slide event for the same position adds nothing.
        /// </summary>
        int CurrSldIndex = 0;
        /// <summary>
        /// Last position announced to the editor window while not recording. It is reset to 0 at
        /// show end, so the next show announces its first slide again.
        /// </summary>
        int SendSldIndex = 0;

        /// <summary>
        /// Copied from chkSkipPres when recording starts. When true, slide changes less than 2000
        /// ms apart update the last index item instead of adding one.
        /// </summary>
        bool DoSkipIndex = false;
        /// <summary>
        /// Tick count of the previous counted slide change. Example with skipping on, starting 3000
        /// ms back: 1 to 2 after 1 s adds an item; 2 to 3 and 3 to 4 at 500 ms intervals overwrite
        /// it, leaving one item titled for slide 4.
        /// </summary>
        int tSkipIndex = 0;

        /// <summary>
        /// Set false by PptApp_SlideShowBegin and true by the prepare tick. Slide events arm the
        /// timer only while it is false, so the start chain runs at most once per show.
        /// </summary>
        bool InitSlideFinished = false;

        /// <summary>
        /// Lets Record show the expiry warning once per load.
        /// </summary>
        bool ShowExpire = true;
        /// <summary>
        /// Value from Register.CheckExpireDate, read at load and after registering. Values 0
        /// through 7 raise the warning in Record, negative values raise the trial dialog, and 9999
        /// hides the Register item.
        /// </summary>
        int ExpireDate = 0;

        PowerCam.frmRenew m_FrmRenew = null;

        /// <summary>
        /// Command-bar controls exist only on versions below 12. The fields keep references to the
        /// buttons whose Click handlers are wired in OnConnection.
        /// </summary>
        private CommandBarButton m_ctlBtnRec;
        private CommandBarButton m_menuEdit;
        private CommandBarButton m_menuPreview;
        private CommandBarButton m_menuCompress;
        private CommandBarButton m_menuConfigure;

        /// <summary>
        /// Publish submenu; its items call the same Publish methods that the ribbon ids reach
        /// through NotesButton.
        /// </summary>
        private CommandBarPopup m_PublishBarMenu;
        private CommandBarButton m_menuPublish2WMV;
        private CommandBarButton m_menuPublish2MP4;
        private CommandBarButton m_menuPublish2MP3;
        private CommandBarButton m_menuPublish2DalvoTro7;
        private CommandBarButton m_menuPublish2DalvoTro9;
        private CommandBarButton m_menuPublish2RemoveCameraVideo;

        /// <summary>
        /// Advanced submenu, holding advanced edit, resolution, camera, music and theme items.
        /// </summary>
        private CommandBarPopup m_AdvBarMenu;
        private CommandBarButton m_menuAdvEdit;
        private CommandBarButton m_menuChangeRes;
        private CommandBarButton m_menuCfgDevice;
        private CommandBarButton p_menuCfgBgMusic;
        private CommandBarButton m_menuThemeEdit;

        private CommandBarButton m_menuRegister;
        private CommandBarButton m_menuHelp;
        private CommandBarButton m_menuAbout;
        /// <summary>
        /// Set by BeforeRecord to whether the project file already existed and held content.
        /// DoSlideShowEnd shows the project-path prompt only after a recording into a new or empty
        /// project.
        /// </summary>
        bool m_bHasRecord = false;

        /// <summary>
        /// Preview forms taken from frmCreateVideoPreview on the older video method.
        /// PptApp_SlideShowEnd closes AV device 0, then closes and disposes both forms.
        /// </summary>
        private Form m_frmPreviewVideo = null;
        private PowerCam.frmHidePreviewVideo m_frmHidePreviewVideo = null;

        /// <summary>
        /// Nothing is set up here; OnConnection receives the application object and does all
        /// initialization.
        /// </summary>
        public Connect()
        {

        }

        /// <summary>
        /// 當PowerPoint presentation 被關閉時，停止錄製動作
        /// </summary>
        /// <param name="Pres"></param>
        private void PptApp_PresentationClose(Presentation Pres)
        {
            // Each application event writes one line through LogAppend, so the event order can be
            // followed in the log.
            LogAppend("PptApp_PresentationClose");
            // Closing a presentation during a recording ends its show if one is still open.
            // PowerPoint then raises SlideShowEnd, which runs the normal stop-and-save path.
            if (PowerCam.Global.IsRecording)
            {
                if (this.SlideShowWndExists())
                {
                    DoSlideShowExit();
                }
            }
            // The closing presentation is still counted, so a count of 1 means no presentation
            // remains to use the hook.
            if (this.PptApp.Presentations.Count == 1 && KeyHookObj != null)
            {
                KeyHookObj.unhook();
                KeyHookObj = null;
            }
        }

        //
        // One PowerPoint may have one or more SlideShowWindows
        //
        private void PptApp_SlideShowEnd(Presentation Pres)
        {
            // The ending show is still in SlideShowWindows, so a count of 1 means it was the last
            // show and the hook can go.
            LogAppend("PptApp_SlideShowEnd " + Pres.FullName);
            if (PptApp.SlideShowWindows.Count == 1 && KeyHookObj != null)
            {//only one slideshow, release keyboard-hook
                KeyHookObj.unhook();
                KeyHookObj = null;
            }

            // stop DalvoTro/ VantageCapture recording under PPT
            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerPoint"))
            { // another copy of PowerPoint is recording
                // When the recording token is set and fresh, this show's project path
                // (presentation path with extension .ecmx) is compared to the token's project. A
                // mismatch means another copy owns the recording, so nothing here is touched.
                string projpath = System.IO.Path.ChangeExtension(PptPathToLocalPath(Pres.FullName), "ecmx");
                if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "project", "") != projpath)
                {
                    return;
                }
            }

            // Restores the Saved flag captured before the transitions were edited.
            this.PptApp.ActivePresentation.Saved = this.PresSaved;
            // Clears the manual flag so the next show's slide events follow the automatic rules
            // again.
            IsManualRecord = false;
            if (tmrPrepareAndRecord.Enabled)
            {
                tmrPrepareAndRecord.Enabled = false;
            }
            if (tmrLowVolTest.Enabled)
            {
                tmrLowVolTest.Enabled = false;
            }
            // The topmost form and both mask forms are removed whether or not recording ever
            // started.
            if (frmTopmostObj != null)
            {
                frmTopmostObj.Close();
                frmTopmostObj = null;
            }
            if (PowerCam.Global.frmMaskObj[0].Visible)
            {
                PowerCam.Global.frmMaskObj[0].Hide();
            }
            if (PowerCam.Global.frmMaskObj[1].Visible)
            {
                PowerCam.Global.frmMaskObj[1].Hide();
            }
            // Not recording: tell the editor window the show is over with "** after " plus the
            // file name, drop the view and stop here.
            if (!PowerCam.Global.IsRecording)
            {
                SendSldIndex = 0;
                IntPtr hWndRecv = this.FindPowerCamWindow();
                if (hWndRecv != IntPtr.Zero)
                {//send end flag to PowerCam
                    this.SendEventToPowerCam(hWndRecv, "** after " + Path.GetFileName(Pres.FullName));
                }
                if (this.CurrView != null)
                {
                    CurrView = null;
                }
                return;
            }
            // Recording path: DoSlideShowEnd stops and saves first, then the preview forms and
            // view are released.
            DoSlideShowEnd();
            if (m_frmPreviewVideo != null)
            {
                PowerCam.FsApi.CloseAVDevice(0);
                m_frmPreviewVideo.Close();
                m_frmPreviewVideo.Dispose();
                m_frmPreviewVideo = null;
            }
            if (m_frmHidePreviewVideo != null)
            {
                m_frmHidePreviewVideo.Close();
                m_frmHidePreviewVideo.Dispose();
                m_frmHidePreviewVideo = null;
            }
            if (this.CurrView != null)
            {
                CurrView = null;
            }
        }

        /// <summary>
        /// Runs only while recording. Order: stop the encoder if it runs, write properties and
        /// save, clean up, clear IsRecording, refresh the UI, then show any prompts.
        /// </summary>
        private void DoSlideShowEnd()
        {
            if (PowerCam.Global.IsRecording)
            {
                if (PowerCam.Global.DoEncoding)
                {
                    PowerCam.Global.StopEncoder();
                }

                // Saving before AfterReocrd matters, because AfterReocrd deletes the temp project
                // folder.
                WriteAbstractAndSave();
                AfterReocrd();
                PowerCam.Global.IsRecording = false;
                // Invalidating the ribbon makes callbacks such as GetRemoveCameraVideoEnabled run
                // again. The menu path sets that item's Enabled directly from fsVideoExists.
                if (m_ribbon != null)
                    m_ribbon.Invalidate();
                else if (m_menuPublish2RemoveCameraVideo != null)
                    m_menuPublish2RemoveCameraVideo.Enabled = PowerCam.Global.Fsp.fsVideoExists();

                // Shown only after a first recording, and only while chkRecPathPromote is "1".
                // Ticking the box writes "0" so the prompt is not shown again.
                if (m_bHasRecord == false && PowerCam.FsRegistry.GetSetting("configure", "chkRecPathPromote", "1") == "1")
                {
                    bool dontask = false;
                    PowerCam.frmMsgBox.ShowEx(PowerCam.Lang.GetResource("frmPPT", "msgRecPathPromote", "") + PowerCam.Global.SingleProjectFile, ref dontask, "DalvoTro", "", false, true);
                    if (dontask == true)
                    {
                        PowerCam.FsRegistry.SaveSetting("configure", "chkRecPathPromote", "0");
                    }
                }
                // A one-shot flag that someone else may have set during recording. It is cleared
                // before its message is shown.
                if(PowerCam.Global.bFastStopRecording)
                {
                    PowerCam.Global.bFastStopRecording = false;
                    MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgsuckuser", ""));
                }
            }
        }

        /// <summary>
        /// Closes the status form and removes the canvas and whiteboard overlays. It then deletes
        /// the temp project folder, if one was set, after the project file has been saved.
        /// </summary>
        private void AfterReocrd()
        {
            if (frmRecStatusObj != null)
            {
                frmRecStatusObj.Close();
                frmRecStatusObj = null;
            }
            // Both overlays are deleted unconditionally, so a canvas or whiteboard left open by
            // F10 or F11 does not outlive the recording.
            PowerCam.FsApi.DeleteCanvas();
            PowerCam.FsApi.DeleteWhiteboard();
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        /// <summary>
        /// 強制填入簡報檔名，無論使用者有沒有設定title屬性
        /// 因為有共用機的問題，如果沒有此需求，將會寫入最後1個user設定的title
        /// </summary>
        /// <returns></returns>
        private bool UseFileNameAsTitle()
        {
            // Always returns true, so WriteAbstractAndSave uses the project file name as the title
            // and never reads the presentation's title property.
            return true;
        }
        /// <summary>
        /// Copies built-in document properties into Global.Fsp, then saves the single project.
        /// Missing properties become "". Example: project D:\talk\Lesson1.ecmx gets the title
        /// Lesson1.
        /// </summary>
        private void WriteAbstractAndSave() {
            if (UseFileNameAsTitle())
                PowerCam.Global.Fsp.Title = Path.GetFileNameWithoutExtension(PowerCam.Global.SingleProjectFile);
            else
                PowerCam.Global.Fsp.Title = GetSldAbstract("title");
            PowerCam.Global.Fsp.Author = GetSldAbstract("author");
            PowerCam.Global.Fsp.Manager = GetSldAbstract("manager");
            PowerCam.Global.Fsp.Company = GetSldAbstract("company");
            PowerCam.Global.Fsp.Category = GetSldAbstract("category");
            PowerCam.Global.Fsp.Comments = GetSldAbstract("comments");
            PowerCam.Global.Fsp.Keywords = GetSldAbstract("keywords");
            PowerCam.Global.FspSaveInSingleProj();
        }

        /// <summary>
        /// 當slide show 已啟動且前往下一張slide時，加入keyframe和slide title資訊
        /// </summary>
        private void PptApp_SlideShowNextSlide(SlideShowWindow Wn)
        {
            LogAppend("PptApp_SlideShowNextSlide: " + Wn.View.CurrentShowPosition.ToString());
            // Same ownership test as at show end. A slide change in this copy while another copy
            // records a different project is ignored.
            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerPoint"))
            { // another copy of PowerPoint is recording
                string projpath = System.IO.Path.ChangeExtension(PptPathToLocalPath(Wn.Presentation.FullName), "ecmx");
                if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "project", "") != projpath)
                {
                    return;
                }
            }

            // The window found by the class name "screenClass" is repainted at once. Whether it
            // exists also decides whether an automatic recording may start below.
            IntPtr vcHwnd = PowerCam.WinApi.FindWindow("screenClass", null);
            if (vcHwnd != IntPtr.Zero)
            {
                PowerCam.WinApi.InvalidateRect(vcHwnd, IntPtr.Zero, false);
                PowerCam.WinApi.UpdateWindow(vcHwnd);
            }

            // 送slide資訊到Editor，直接選slide
            if (!PowerCam.Global.IsRecording && SendSldIndex != Wn.View.CurrentShowPosition)
            {
                SendSldIndex = Wn.View.CurrentShowPosition;
                IntPtr hWndRecv = this.FindPowerCamWindow();
                if (hWndRecv != IntPtr.Zero)
                {
                    System.Threading.Thread.Sleep(150);
                    // GetSldTitle falls back to "Slide " plus the position when no title text is
                    // found.
                    this.SendEventToPowerCam(hWndRecv, GetSldTitle(Wn.View.Slide, "Slide " + Wn.View.CurrentShowPosition));
                }
            }

            //手動錄製時不理會(左鍵啟動時才啟動錄音錄影)
            if (!IsManualRecord)
            {
                //(只跑第一次)停留slide時是否自動錄製 chkAutoRecord = 0 才跑
                //或 vantagecapture未啟動
                if (PowerCam.FsRegistry.GetSetting("configure", "chkAutoRecord", "0") == "0" || vcHwnd == IntPtr.Zero)
                {
                    if (CurrView == null)
                    {
                        if (PptApp.ActivePresentation.SlideShowWindow != null)
                        {
                            // Prefers the presentation's own show window; Run().View is the
                            // fallback when that gives nothing.
                            CurrView = PptApp.ActivePresentation.SlideShowWindow.View;
                        }
                        if (CurrView == null)
                        {
                            CurrView = this.PptApp.ActivePresentation.SlideShowSettings.Run().View;
                        }
                        CurrView.PointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
                        // Slides are 1-based. Transitions of None become Appear (errors ignored).
                        // None, Appear and Cut then get a 2-second duration above version 12, the
                        // same rule StartPowerPointRecord applies.
                        for (int i = 1; i <= this.PptApp.ActivePresentation.Slides.Count; i++)
                        {
                            if (this.PptApp.ActivePresentation.Slides[i].SlideShowTransition.EntryEffect == PpEntryEffect.ppEffectNone)
                            {// fix the issue of DalvoTro ignore slide transition if appear is none
                                try { this.PptApp.ActivePresentation.Slides[i].SlideShowTransition.EntryEffect = PpEntryEffect.ppEffectAppear; } catch { }
                            }

                            PpEntryEffect NewEffect = this.PptApp.ActivePresentation.Slides[i].SlideShowTransition.EntryEffect;
                            if (NewEffect == PpEntryEffect.ppEffectNone || NewEffect == PpEntryEffect.ppEffectAppear || NewEffect == PpEntryEffect.ppEffectCut)
                            {//若是none 和 appear 時間改為 2秒；PPT2007則不需設定effect duration
                                try { if (m_nPowerPointMajorVer > 12) this.PptApp.ActivePresentation.Slides[i].SlideShowTransition.Duration = 2; } catch { }
                            }
                        }
                    }
                    return;
                }
            }

            //手動跳slide會忽視設定的
            if (this.m_nGoToSlide != -1 && this.m_nGoToSlide != Wn.View.CurrentShowPosition)
            {
                return;
            }
            // Once the slide requested by Record has arrived, the gate is cleared so later slides
            // pass normally.
            this.m_nGoToSlide = -1;

            if (!InitSlideFinished)
            {
                // Armed only until the first tick of this show. The 500 ms delay moves the start
                // chain out of the event handler.
                tmrPrepareAndRecord.Enabled = true;
            }

            //若沒在錄就中標
            if (!PowerCam.Global.IsRecording)
            {
                // Before StartPowerPointRecord succeeds, slide changes stop here; the first index
                // item is added by StartPowerPointRecord itself.
                return;
            }

            //index相同就中斷
            if (this.CurrSldIndex == Wn.View.CurrentShowPosition)
            {
                // An event for the position that already has a keyframe adds nothing.
                return;
            }

            //put keyframe and slide index information
            Thread.Sleep(150);//停一下(前個填片影片的結束和這次keyframe)
            // The position and title are stored before the keyframe, so the item written below
            // carries the new slide's title.
            this.CurrSldIndex = Wn.View.CurrentShowPosition;
            this.CurrSldTitle = GetSldTitle(Wn.View.Slide, "Slide " + this.CurrSldIndex);

            //put keyframe and slide index to embed table
            PpEntryEffect NewEffect2 = this.PresCtrl.Slides[this.CurrSldIndex].SlideShowTransition.EntryEffect;
            // Type 1 for None, Appear or Cut transitions, 0 for any animated transition. After the
            // earlier loop, None has normally been turned into Appear.
            int nKeyFrameType = (NewEffect2 == PpEntryEffect.ppEffectNone || NewEffect2 == PpEntryEffect.ppEffectAppear || NewEffect2 == PpEntryEffect.ppEffectCut) ? 1 : 0;
            // A length of 0 or less writes no index item. Positions are offset by nStartEncodePos.
            // Example: length 45000 with a start of 120000 puts the item at 165000.
            int KeyFrameLen = PowerCam.FsApi.AddKeyFrame(nKeyFrameType);/*行為:若有kf往回插入一禎kf(補齊模式時)*/

            //put slide information to embedded while skip is off, or
            //embedded slides into start and end
            if (KeyFrameLen > 0)
            {
                // Within 2000 ms of the previous counted change and with skipping on, the last
                // item takes the new title and position instead of a new item being added.
                if (DoSkipIndex && Environment.TickCount - tSkipIndex < 2000)
                {
                    PowerCam.Global.Fsp.SetLastItem(this.CurrSldTitle, KeyFrameLen + PowerCam.Global.nStartEncodePos, DateTime.Now.ToString("yyyy/M/d HH:mm:ss"), "");
                }
                else
                {
                    // Duration is set to the new position and Fsp is saved to media.rec.tmp under
                    // the "._tmp" folder beside the project before the item is appended.
                    PowerCam.Global.Fsp.Duration = KeyFrameLen + PowerCam.Global.nStartEncodePos;
                    PowerCam.Global.Fsp.Save(PowerCam.Global.SingleProjectFile + "._tmp\\media.rec.tmp");
                    PowerCam.FspIndex item = new PowerCam.FspIndex(this.CurrSldTitle, KeyFrameLen + PowerCam.Global.nStartEncodePos, DateTime.Now.ToString("yyyy/M/d HH:mm:ss"), "", "");
                    PowerCam.Global.Fsp.IndexList.Add(item);
                }
            }
            // Updated on every counted change, even when no keyframe length came back.
            tSkipIndex = Environment.TickCount;
        }

        //
        // One PowerPoint may have one or more SlideShowWindows
        //
        private void PptApp_SlideShowBegin(SlideShowWindow Wn)
        {
            LogAppend("PptApp_SlideShowBegin");
            // Only the first show gets a hook. It is tied to that window's HWND and reports key
            // releases to KeyHook_KeyUp.
            if (KeyHookObj == null)
            {//first time set slideshow events
                KeyHookObj = new PowerCam.KeyHook();
                KeyHookObj.hook(new IntPtr(Wn.HWND));

                KeyHookObj.KeyUp += new KeyEventHandler(KeyHook_KeyUp);
            }


            // Another copy's recording leaves this copy's show state untouched.
            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerPoint"))
            { // another copy of PowerPoint is recording
                return;
            }
            // Resets the once-per-show start gate and the encoding flag for the new show.
            InitSlideFinished = false;
            PowerCam.Global.DoEncoding = false;
            // In manual mode Record has already captured Saved before it changed the first slide's
            // transition, so it is not read again here.
            if(!IsManualRecord)
                PresSaved = PptApp.ActivePresentation.Saved;
            this.PresWn = Wn;
            // Slide size in points, truncated to int, for the recording library.
            PowerCam.Global.PresWidth = (int)this.PptApp.ActivePresentation.PageSetup.SlideWidth;
            PowerCam.Global.PresHeight = (int)this.PptApp.ActivePresentation.PageSetup.SlideHeight;
        }

        /// <summary>
        /// 目前是否仍為播放投影片畫面
        /// </summary>
        /// <returns></returns>
        private bool IsSlideShowRunning()
        {
            try
            {
                 // The state value is unused; the read only proves that the show window can still
                 // be reached. Any COM error counts as not running.
                 PpSlideShowState state = PresWn.View.State;
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void PptApp_PresentationOpen(Presentation Pres)
        {
            LogAppend("PptApp_PresentationOpen " + Pres.FullName);
        }

        private void PptApp_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn)
        {
            LogAppend("PptApp_WindowActivateEventHandler " + Pres.FullName);
        }

        /// <summary>
        /// keyboard hook for F8, F10, F11 を渡す畫面
        /// </summary>
        private void KeyHook_KeyUp(object sender, KeyEventArgs e)
        {
            // Only timers are enabled here, so the hook callback returns at once. F8, F10, F11 and
            // F12 map to the four one-shot timers.
            if (e.KeyCode == Keys.F8)
            {
                tmrSwitchPenColor.Enabled = true;
            }
            else if (e.KeyCode == Keys.F10)
            {
                tmrF10Canvas.Enabled = true;
            }
            else if (e.KeyCode == Keys.F11)
            {
                tmrF11Whiteboard.Enabled = true;
            }
            else if (e.KeyCode == Keys.F12)
            {
                tmrF12Stop.Enabled = true;
            }
        }

        private void tmrSwitchPenColor_Tick(object sender, EventArgs e)
        {
            // Disabled before the work so the 100 ms timer fires once per key press.
            this.tmrSwitchPenColor.Enabled = false;
            this.F8SwitchPenColor();
        }

        private void tmrF10Canvas_Tick(object sender, EventArgs e)
        {
            // The canvas is toggled only while recording. The whiteboard is removed first, so the
            // two overlays are never shown together.
            this.tmrF10Canvas.Enabled = false;
            if (PowerCam.Global.IsRecording)
            {
                if (PowerCam.FsApi.WhiteboardEnabled() == 1)
                {
                    PowerCam.FsApi.DeleteWhiteboard();
                    // Ten passes of DoEvents with Sleep(0) let pending window messages run before
                    // the canvas changes.
                    for (int i = 0; i < 10; i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(0);
                    }
                }

                /* 不管有沒有在繪圖中，把繪圖中的筆畫結束掉 */
                PowerCam.Global.InitPenDraw();

                // Toggle: an open canvas is deleted, otherwise a new one is created.
                if (PowerCam.FsApi.CanvasEnabled() == 1)
                {
                    PowerCam.FsApi.DeleteCanvas();
                }
                else
                {
                    PowerCam.FsApi.CreateCanvas();
                }
            }
        }

        private void tmrF11Whiteboard_Tick(object sender, EventArgs e)
        {
            // Mirror of the F10 tick with the roles swapped: any canvas is removed before the
            // whiteboard is toggled.
            this.tmrF11Whiteboard.Enabled = false;
            if (PowerCam.Global.IsRecording)
            {
                if (PowerCam.FsApi.CanvasEnabled() == 1)
                {
                   PowerCam.FsApi.DeleteCanvas();
                    for (int i = 0; i < 10; i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(0);
                    }
                }

                /* 不管有沒有在繪圖中，把繪圖中的筆畫結束掉 */
                PowerCam.Global.InitPenDraw();

                // Toggle: an open whiteboard is deleted, otherwise one is created.
                if (PowerCam.FsApi.WhiteboardEnabled() == 1)
                {
                    PowerCam.FsApi.DeleteWhiteboard();
                }
                else
                {
                    PowerCam.FsApi.CreateWhiteboard();
                }
            }
        }

        private void tmrF12Stop_Tick(object sender, EventArgs e)
        {
            this.tmrF12Stop.Enabled = false;
            this.F12Stop();
        }
       
        private void F8SwitchPenColor()
        {
            // Only acts when the active presentation has a show window.
            if (!this.SlideShowWndExists())
            {
                return;
            }
            Presentation Pres = this.PptApp.ActivePresentation;
            // The first F8 switches the pointer to the pen and returns. Later presses cycle the
            // colour red, green, blue, yellow, back to red; any other colour becomes red.
            if (Pres.SlideShowSettings.Run().View.PointerType != PpSlideShowPointerType.ppSlideShowPointerPen)
            {
                Pres.SlideShowSettings.Run().View.PointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                return;
            }

            // 修正PowerPoint 2007的情況(筆切換後必須要存取一次pointer type才真正更動)
            if (m_nPowerPointMajorVer == 12)
            {
                Pres.SlideShowSettings.Run().View.PointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
            }

            // Packed colours: red is 255, green 65280, blue 16711680 and yellow 65535, as produced
            // by RgbToInt.
            int col = Pres.SlideShowSettings.Run().View.PointerColor.RGB;

            if (col == RgbToInt(255, 0, 0))
            {
                Pres.SlideShowSettings.Run().View.PointerColor.RGB = RgbToInt(0, 255, 0);
            }
            else if (col == RgbToInt(0, 255, 0))
            {
                Pres.SlideShowSettings.Run().View.PointerColor.RGB = RgbToInt(0, 0, 255);
            }
            else if (col == RgbToInt(0, 0, 255))
            {
                Pres.SlideShowSettings.Run().View.PointerColor.RGB = RgbToInt(255, 255, 0);
            }
            else if (col == RgbToInt(255, 255, 0))
            {
                Pres.SlideShowSettings.Run().View.PointerColor.RGB = RgbToInt(255, 0, 0);
            }
            else
            {
                Pres.SlideShowSettings.Run().View.PointerColor.RGB = RgbToInt(255, 0, 0);
            }

            // 修正PowerPoint 2007的情況(筆切換後必須要存取一次pointer type才真正更動)
            if (m_nPowerPointMajorVer == 12)
            {
                Pres.SlideShowSettings.Run().View.PointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
            }
        }

        private bool SlideShowWndExists()
        {
            try
            {
                Presentation Pres = this.PptApp.ActivePresentation;
                SlideShowWindows Wns = this.PptApp.SlideShowWindows;
                // Show windows are 1-based and matched by the presentation's full path. Any COM
                // failure, such as no active presentation, returns false.
                for (int i = 1; i <= Wns.Count; i++)
                {
                    if (Wns[i].Presentation.FullName == Pres.FullName)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private void LMB_Drawing()
        {
            // Starts a library drawing only when the show pointer is the pen; CurrView must
            // already be set.
            if (this.CurrView.PointerType == PpSlideShowPointerType.ppSlideShowPointerPen)
            {
                PowerCam.FsApi.StartDraw();
            }
        }

        /// <summary>
        /// 采取讀聲音(低音檢查)
        /// </summary>
        private void tmrLowVolTest_Tick(object sender, EventArgs e)
        {
            // Samples the input level into Global.RecVol each second; when LowVolDetect returns
            // false the test stops for the rest of the recording.
            PowerCam.Global.RecVol = PowerCam.FsApi.GetAudioVolume();
            if (!PowerCam.Global.LowVolDetect())
            {
                tmrLowVolTest.Enabled = false;
            }
        }

        private void tmrTouch_Tick(object sender, EventArgs e)
        {
            if (PowerCam.Global.IsRecording)
            {
                // The current tick count is written only while recording; when idle the value is
                // left unchanged.
                PowerCam.FsRegistry.SaveSetting("tokens\\PowerPoint", "touchtime", System.Environment.TickCount.ToString());
            }
        }

        /// <summary>
        /// Office程式載入此Add-in時觸發此事件。
        /// Implements the OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being loaded.
        /// Add-in載入時作初始化工作。
        /// </summary>
        /// <param name='application'>Root object of the host application.</param>
        /// <param name='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param name='addInInst'>Object representing this Add-in.</param>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            LogAppend("OnConnection Add-in is loading.");
            // The application object from Office is kept for all later events and commands.
            PptApp = (Microsoft.Office.Interop.PowerPoint.Application)application;

            // The major version is the number before the first dot of Version: "14.0" gives 14.
            m_nPowerPointMajorVer = Convert.ToInt32(PptApp.Version.Split('.')[0]);
            // Version 12 (2007) and later get the quick-access route; older versions get command
            // bars.
            m_bOffice2007_Up = (m_nPowerPointMajorVer >= 12);

            // The library's dialogs record for PowerPoint; its texts come from Lang on first use.
            PowerCam.Global.Recorder = "PPT";
            // Read once at load; RegisterPowerCam reads it again after registration.
            ExpireDate = PowerCam.Register.CheckExpireDate();

            // One-shot timers that move work out of PowerPoint events and the keyboard hook.
            tmrPrepareAndRecord = NewTimer(500, new EventHandler(tmrPrepareAndRecord_Tick));
            tmrSwitchPenColor = NewTimer(100, new EventHandler(tmrSwitchPenColor_Tick));
            tmrF10Canvas = NewTimer(100, new EventHandler(tmrF10Canvas_Tick));
            tmrF11Whiteboard = NewTimer(100, new EventHandler(tmrF11Whiteboard_Tick));
            tmrF12Stop = NewTimer(100, new EventHandler(tmrF12Stop_Tick));
            // Samples the input volume once a second while recording.
            tmrLowVolTest = NewTimer(1000, new EventHandler(tmrLowVolTest_Tick));
            // Always running: each tick refreshes the touch time while recording.
            tmrTouch = NewTimer(1000, new EventHandler(tmrTouch_Tick));
            tmrTouch.Enabled = true;

            // Six application events are wired here; each handler first logs through LogAppend.
            PptApp.PresentationClose += new EApplication_PresentationCloseEventHandler(PptApp_PresentationClose);
            PptApp.SlideShowEnd += new EApplication_SlideShowEndEventHandler(PptApp_SlideShowEnd);
            PptApp.SlideShowNextSlide += new EApplication_SlideShowNextSlideEventHandler(PptApp_SlideShowNextSlide);
            PptApp.SlideShowBegin += new EApplication_SlideShowBeginEventHandler(PptApp_SlideShowBegin);
            PptApp.PresentationOpen += new EApplication_PresentationOpenEventHandler(PptApp_PresentationOpen);
            PptApp.WindowActivate += new EApplication_WindowActivateEventHandler(PptApp_WindowActivateEventHandler);

            // OnDisconnection removes these again.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(PowerCam.Global.SystemEvents_PowerModeChanged);
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(PowerCam.Global.SystemEvents_SessionEnding);

            // 2007 and later get the record button in the quick-access bar file (PowerPoint.qat on
            // 2007, PowerPoint.officeUI later); earlier versions get a toolbar button and a menu.
            if (m_bOffice2007_Up == true)
            {
                m_qatPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Office\\"
                    + ((m_nPowerPointMajorVer == 12) ? "PowerPoint.qat" : "PowerPoint.officeUI");
                // The button is added by writing the quick-access file for this version;
                // OnDisconnection removes it with the same path.
                SymeRex.AddIn.SetPowerPointQat(m_qatPath, m_nPowerPointMajorVer);
            }
            else
            {
                // Older versions get a toolbar record button whose click runs Record.
                m_ctlBtnRec = SymeRex.AddIn.CreateAddInRecordButton(PptApp, connectMode, (COMAddIn)addInInst);
                m_ctlBtnRec.Click += new _CommandBarButtonEvents_ClickEventHandler(m_ctlBtnRec_Click);

                // The "DalvoTro" menu, which RemoveAddInCommandBarButton deletes by its caption.
                CommandBarPopup menuBar = (CommandBarPopup)PptApp.CommandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                menuBar.Caption = "DalvoTro";
                m_menuEdit = AddMenuButton(menuBar, "mnuEdit", "Edit", new _CommandBarButtonEvents_ClickEventHandler(m_menuEdit_Click));
                m_menuPreview = AddMenuButton(menuBar, "mnuPreview", "Preview", new _CommandBarButtonEvents_ClickEventHandler(m_menuPreview_Click));
                m_menuCompress = AddMenuButton(menuBar, "mnuCompress", "Compress", new _CommandBarButtonEvents_ClickEventHandler(m_menuCompress_Click));
                m_menuConfigure = AddMenuButton(menuBar, "mnuConfigure", "Configure", new _CommandBarButtonEvents_ClickEventHandler(m_menuConfigure_Click));

                m_PublishBarMenu = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // Submenu captions fall back to English when the language file lacks the key.
                m_PublishBarMenu.Caption = PowerCam.Lang.GetResource("frmPPT", "mnuPublish", "Publish");
                m_menuPublish2WMV = AddMenuButton(m_PublishBarMenu, "mnuWMV", "WMV", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2WMV_Click));
                m_menuPublish2MP4 = AddMenuButton(m_PublishBarMenu, "mnuMP4", "MP4", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2MP4_Click));
                m_menuPublish2MP3 = AddMenuButton(m_PublishBarMenu, "mnuAudio", "MP3 Audio", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2MP3_Click));
                m_menuPublish2DalvoTro7 = AddMenuButton(m_PublishBarMenu, "mnuDalvoTro7", "DalvoTro7", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2DalvoTro7_Click));
                m_menuPublish2DalvoTro9 = AddMenuButton(m_PublishBarMenu, "mnuDalvoTro9", "DalvoTro9", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2DalvoTro9_Click));
                m_menuPublish2RemoveCameraVideo = AddMenuButton(m_PublishBarMenu, "mnuRemoveCameraVideo", "Remove Camera Video", new _CommandBarButtonEvents_ClickEventHandler(m_menuPublish2RemoveCameraVideo_Click));

                m_AdvBarMenu = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                m_AdvBarMenu.Caption = PowerCam.Lang.GetResource("frmPPT", "mnuAdvanced", "Advanced");
                m_menuAdvEdit = AddMenuButton(m_AdvBarMenu, "mnuAdvEdit", "Advanced Edit", new _CommandBarButtonEvents_ClickEventHandler(m_menuAdvEdit_Click));
                m_menuChangeRes = AddMenuButton(m_AdvBarMenu, "mnuChangeRes", "Change Resolution", new _CommandBarButtonEvents_ClickEventHandler(m_menuChangeRes_Click));
                m_menuCfgDevice = AddMenuButton(m_AdvBarMenu, "mnuDevice", "Camera", new _CommandBarButtonEvents_ClickEventHandler(m_menuCfgDevice_Click));
                p_menuCfgBgMusic = AddMenuButton(m_AdvBarMenu, "mnuMusic", "Background Music", new _CommandBarButtonEvents_ClickEventHandler(p_menuCfgBgMusic_Click));
                m_menuThemeEdit = AddMenuButton(m_AdvBarMenu, "mnuThemeEdit", "Theme Edit", new _CommandBarButtonEvents_ClickEventHandler(m_menuThemeEdit_Click));

                m_menuRegister = AddMenuButton(menuBar, "mnuRegister", "Register", new _CommandBarButtonEvents_ClickEventHandler(m_menuRegister_Click));
                // Register is hidden when ExpireDate is 9999, the same test GetRegisterVisible
                // makes for the ribbon.
                m_menuRegister.Visible = !(ExpireDate == 9999);
                m_menuHelp = AddMenuButton(menuBar, "mnuHelp", "Help", new _CommandBarButtonEvents_ClickEventHandler(m_menuHelp_Click));
                m_menuAbout = AddMenuButton(menuBar, "mnuAbout", "About", new _CommandBarButtonEvents_ClickEventHandler(m_menuAbout_Click));
            }
        }

        /// <summary>
        /// A stopped timer with its interval and Tick handler.
        /// </summary>
        private static System.Windows.Forms.Timer NewTimer(int nInterval, EventHandler tick)
        {
            System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
            tmr.Interval = nInterval;
            // The handler is added and the timer is returned stopped, since a new Forms timer
            // starts with Enabled false.
            tmr.Tick += tick;
            return tmr;
        }

        /// <summary>
        /// Adds one item to a version-11 menu, with its caption from the language file under the
        /// ribbon id of the same action, and hooks its Click handler.
        /// </summary>
        private CommandBarButton AddMenuButton(CommandBarPopup menu, string strId, string strCaption, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            // Type.Missing fills Controls.Add's optional arguments so the button goes at the end
            // of the menu.
            CommandBarButton button = (CommandBarButton)menu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            button.Caption = PowerCam.Lang.GetResource("frmPPT", strId, strCaption);
            // The tag holds the ribbon id, tying each menu item to its NotesButton case.
            button.Tag = strId;
            button.Click += handler;
            return button;
        }

        /// <summary>
        /// Office程式關閉時觸發此事件。
        /// Implements the OnDisconnection method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being unloaded.
        /// Add-in解除安裝時作一些清除工作。
        /// </summary>
        /// <param name='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            // Removes the two system handlers added in OnConnection, then the UI added for this
            // version.
            LogAppend("OnDisconnection Add-in is shutting down.");

            // 移除所有登記的event
            Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(PowerCam.Global.SystemEvents_PowerModeChanged);
            Microsoft.Win32.SystemEvents.SessionEnding -= new Microsoft.Win32.SessionEndingEventHandler(PowerCam.Global.SystemEvents_SessionEnding);

            if (m_bOffice2007_Up == true)
            {
                SymeRex.AddIn.RemovePowerPointQat(m_qatPath);
            }
            else
            {
                SymeRex.AddIn.RemoveAddInCommandBarButton(PptApp, disconnectMode);
            }

            // Calling SetThreadExecutionState with ES_CONTINUOUS alone clears any earlier request
            // to keep the system or display awake.
            PowerCam.WinApi.SetThreadExecutionState(PowerCam.EXECUTION_STATE.ES_CONTINUOUS);
        }

        /// <summary>
        /// Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        /// Receives notification that the collection of Add-ins has changed.
        /// </summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        /// Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        /// Receives notification that the host application has completed loading.
        /// </summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnStartupComplete(ref System.Array custom)
        {

        }

        /// <summary>
        /// Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        /// Receives notification that the host application is being unloaded.
        /// </summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnBeginShutdown(ref System.Array custom)
        {

        }

        /// <summary>
        /// Ribbon callback
        /// </summary>
        /// <returns>Ribbon XML</returns>
        public string GetCustomUI(string RibbonID)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();

            // Version 14 and up loads ribbon2010.xml and version 12 loads ribbon.xml, both from
            // the install folder.
            if (m_nPowerPointMajorVer >= 14)
            {
                xml.Load(PowerCam.Global.AppPath + "\\ribbon2010.xml");
            }
            else if (m_nPowerPointMajorVer == 12)
            {
                xml.Load(PowerCam.Global.AppPath + "\\ribbon.xml");
            }

            // Assumes the tab is the first child three levels below the root and the group is the
            // tab's first child, each with a label attribute; other layouts throw here.
            System.Xml.XmlElement tabElement = (System.Xml.XmlElement)xml.DocumentElement.FirstChild.FirstChild.FirstChild;
            // Both the tab and group labels are overwritten with the same fixed caption.
            tabElement.Attributes["label"].InnerText = "DalvoTro10";

            System.Xml.XmlElement appGroup = (System.Xml.XmlElement)tabElement.FirstChild;
            appGroup.Attributes["label"].InnerText = "DalvoTro10";

            return xml.InnerXml;
        }

        public stdole.IPictureDisp GetImage(IRibbonControl control)
        {
            // Every control that asks for an image gets the same Rec icon, converted to an OLE
            // picture.
            stdole.IPictureDisp pic = PictureConverter.ImageToIPicture(SymeRex.Properties.Resources.Rec.ToBitmap());
            return pic;
        }

        public void Ribbon_onLoad(IRibbonUI ribbon)
        {
            // Stored so NotesButton and DoSlideShowEnd can invalidate controls later.
            m_ribbon = ribbon;
        }

        public bool GetRegisterVisible(IRibbonControl control)
        {
            // Hidden only when ExpireDate is exactly 9999.
            if (ExpireDate == 9999)
                return false;
            else
                return true;
        }
        public bool GetChangeResVisible(IRibbonControl control)
        {
            // DalvoTro Classic mode
            PowerCam.Global.GetMonitorNum();
            // More than one monitor hides the item at once.
            if (PowerCam.Global.nMonitors > 1)
            {// only support single monitor (ChangeRes only change the display mode of the primary display device)
                return false;
            }
            // Hidden when the maximum, recommended and current screen sizes agree. Example: max
            // 1920x1080, recommended 1920x1080 and current 1920x1080 hides it; current 1280x720
            // shows it.
            if (PowerCam.Global.ScrnInfo.maxWidth == PowerCam.Global.ScrnInfo.rcmdWidth && PowerCam.Global.ScrnInfo.maxWidth == PowerCam.Global.GetScrnWidth(IntPtr.Zero))
            {
                if (PowerCam.Global.ScrnInfo.maxHeight == PowerCam.Global.ScrnInfo.rcmdHeight && PowerCam.Global.ScrnInfo.maxHeight == PowerCam.Global.GetScrnHeight(IntPtr.Zero))
                {
                    return false;
                }
            }

            return true;
        }

        public bool GetRemoveCameraVideoEnabled(IRibbonControl control)
        {
            string pptPath = PptPathToLocalPath(PptApp.ActivePresentation.FullName);

            // An unsaved or missing presentation file disables the item before the project is
            // looked at.
            if (!System.IO.File.Exists(pptPath))
                return false;

            // Otherwise the state comes from fsVideoExists on the project data in Global.Fsp.
            return PowerCam.Global.Fsp.fsVideoExists();
        }

        //The callback for onAction

        public void NotesButton(IRibbonControl control)
        {
            // Single onAction callback for every ribbon control. A fresh recording token from
            // PowerPoint blocks all commands, with a message naming PowerPoint.
            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerPoint"))
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgRecording", "").Replace("%s", "PowerPoint"), PowerCam.Global.MsgTitle);
                return;
            }

            // Project path is the presentation path with extension .ecmx. Example:
            // D:\talk\intro.pptx maps to D:\talk\intro.ecmx.
            string pptCam = System.IO.Path.ChangeExtension(PptPathToLocalPath(this.PptApp.ActivePresentation.FullName), "ecmx");

            // The editor having this same project open blocks every command.
            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerCam", "project", "") == pptCam && PowerCam.Global.IsAppTouching("PowerCam"))
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgProjectIsOpen", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (PowerCam.FsRegistry.GetSetting("tokens\\PowerCam", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerCam"))
            {
                // While the editor records, only the configure, camera and microphone ids are
                // refused; other commands go on.
                if (control.Id.ToString() == "mnuConfigure"
                   || control.Id.ToString() == "mnuDevice"
                   || control.Id.ToString() == "mnuMic")
                {
                    MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgRecording", "").Replace("%s", "DalvoTro"), PowerCam.Global.MsgTitle);
                    return;
                }
            }

            // Ids not listed return without action.
            switch (control.Id.ToString())
            {
                case "rec" : Record(); break;
                case "mnuEdit": Edit(); break;
                case "mnuUpload": Upload(); break;
                case "mnuCompress": Compress(); break;
                case "mnuPreview": Preview(); break;
                case "mnuConfigure": Configure(); break;
                case "mnuAudio": Publish2Mp3(); break;
                case "mnuflash": Publish2Flash(); break;
                case "mnuWMV": Publish2WMV(); break;
                case "mnuMP4": Publish2MP4(); break;
                case "mnuDalvoTro7": Publish2DalvoTro7(); break;
                case "mnuDalvoTro9": Publish2DalvoTro9(); break;
                case "mnuRemoveCameraVideo": Publish2RemoveCameraVideo(); break;
                case "mnuAdvEdit": AdvEdit(); break;
                case "mnuChangeRes": ChangeRes(); break;
                case "mnuDevice": ConfigDevice(); break;
                case "mnuMic": ConfigAudioDevice(); break;
                case "mnuMusic": ConfigMusic(); break;
                case "mnuYtUpload": YtUpload(); break;
                case "mnuThemeEdit": ThemeEdit(); break;

                case "mnuRegister":
                    RegisterPowerCam();
                    // Re-queries GetRegisterVisible so the button hides after a successful
                    // registration.
                    m_ribbon.InvalidateControl(control.Id);
                    break;
                case "mnuHelp": Help(); break;
                case "mnuAbout": About(); break;
                default: return;
            }
        }

        private bool IsSldMarkedAsFinal(bool bSlideShowRunning)
        {
            // Activation failing for the show window (true) or the document window (false) is
            // taken as marked final; success returns false.
            try
            {
                if (bSlideShowRunning)
                {
                    this.PresWn.Activate();
                }
                else
                {
                    this.PptApp.ActiveWindow.Activate();
                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        private void Record()
        {
            // Warns once per load when 0 to 7 days remain, unless msgExpire was turned off;
            // ticking ignore writes "0".
            if (ShowExpire && ExpireDate < 8 && ExpireDate > -1)
            { //less than 7 days
                ShowExpire = false;
                if (PowerCam.FsRegistry.GetSetting("configure", "msgExpire", "1") == "1")
                {
                    bool ignoreWarn = false;
                    PowerCam.frmMsgBox.ShowEx(PowerCam.Lang.GetResource("frmRegister", "msgAlertEval", "").Replace("%s", ExpireDate.ToString()), ref ignoreWarn, "", "", false, true);
                    if (ignoreWarn)
                    {//don't prompt expired time again
                        PowerCam.FsRegistry.SaveSetting("configure", "msgExpire", "0");
                    }
                }
            }

            // Checked on the normal editing window before any show starts.
            if (IsSldMarkedAsFinal(false))
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgMarkAsFinal", "Please check whether this presentation is marked as final. If it is, remove Mark as "
                                          + "Final from it!"), PowerCam.Global.MsgTitle);
                return;
            }
            // Exactly one selected slide is required; its index becomes the starting slide.
            if (this.PptApp.ActiveWindow.Selection.SlideRange.Count != 1)
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoSlide", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // A value of -1 (or -2, long expired) means trial expired or unregistered. The trial
            // dialog must return OK to go on.
            if (ExpireDate < 0 && PowerCam.FsRegistry.GetSetting("configure", "chkTrialPromote", "1") == "1")
            {
                PowerCam.frmTrialMsg frmTrialMsgObj = new PowerCam.frmTrialMsg();
                if (frmTrialMsgObj.ShowDialog() != DialogResult.OK)
                {
                    return;
                }                
            }
            // Cancel in the volume check stops here, before any show or form state is changed.
            if (PowerCam.frmVolSetting.CheckAndShowEx() == DialogResult.Cancel)
            {
                return;
            }

            try
            {
                int idx = this.PptApp.ActiveWindow.Selection.SlideRange.SlideIndex;
                // The topmost form is shown and refreshed so it paints before the show takes the
                // screen.
                frmTopmostObj = new frmTopmost();
                frmTopmostObj.Show();
                frmTopmostObj.Refresh();

                IsManualRecord = true;
                // Saved is captured before the transition change below, so it can be restored on
                // every exit path.
                this.PresSaved = PptApp.ActivePresentation.Saved;
                if (m_nPowerPointMajorVer >= 15)
                {
                    // Version 15 and up sets the first slide's entry effect to None before the
                    // show starts.
                    PptApp.ActivePresentation.Slides[1].SlideShowTransition.EntryEffect = PpEntryEffect.ppEffectNone;
                }
                // The goto gate and CurrSldIndex of 0 make the chosen slide the one that arms the
                // prepare timer.
                this.m_nGoToSlide = idx;
                this.CurrSldIndex = 0;
                // Speaker mode, then Run and GotoSlide with ResetSlide true, so the show opens at
                // the chosen slide.
                this.PptApp.ActivePresentation.SlideShowSettings.ShowType = PpSlideShowType.ppShowTypeSpeaker;
                this.PptApp.ActivePresentation.SlideShowSettings.Run().View.GotoSlide(idx, MsoTriState.msoTrue);
            }
            catch (Exception e)
            {
                // Any exception removes the form, clears the manual flag and shows the message;
                // Saved is not restored here.
                if (frmTopmostObj != null)
                {
                    frmTopmostObj.Close();
                    frmTopmostObj = null;
                }
                IsManualRecord = false;
                MessageBox.Show(e.Message, "Record");
            }
        }

        private void Edit()
        {
            // Refused while recording. This is the shared command pattern: find or make the
            // project path, unpack it, check content, confirm, run the tool, delete the temp
            // folder.
            if (PowerCam.Global.IsRecording)
                return;

            // SetProjectPath creates a fresh temp folder, so every later exit deletes it.
            if (!SetProjectPath())
                return;

            // Without a project file beside the presentation there is nothing to edit.
            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            // Unpacks the existing project without creating one; confirm comes back true when the
            // user must agree to go on.
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            // A project with no recorded content is treated like a missing one.
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue editing?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // execute program
            String exePath = PowerCam.Global.AppPath + "\\fseditor.exe";
            // The editor gets the project file and the temp folder, each quoted so paths with
            // spaces survive.
            PowerCam.frmExecCmd.Start(exePath, "\"" + PowerCam.Global.SingleProjectFile + "\" \"" + PowerCam.Global.ProjectFolder + "\"");
            // The temp folder is deleted as soon as Start returns.
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void AdvEdit()
        {
            // Same pattern as Edit, also refused while recording; the advanced editor gets only
            // the project file.
            if (PowerCam.Global.IsRecording)
                return;

            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue advanced editing?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\fsAdvEditor.exe";
            // Only the quoted project file is passed, with no folder argument.
            PowerCam.frmExecCmd.Start(exePath, "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Upload()
        {
            // Same pattern; no recording check here.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // A folder starting with two backslashes (a network path) is refused before unpacking.
            if (PowerCam.Global.ProjectFolder.Substring(0, 2) == "\\\\")
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgNetZip", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue uploading?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // The command-line tool's first argument picks the action; "upload" is followed by the
            // folder and project file.
            PowerCam.frmExecCmd.Start(exePath, "upload \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Compress()
        {
            // Same pattern as Upload, without the network check.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue compressing?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "compress" with the same folder and file arguments.
            PowerCam.frmExecCmd.Start(exePath, "compress \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Preview()
        {
            // Same pattern, but the confirm question is a localised Yes/No box.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgContinuePreview", "Continue previewing?"), PowerCam.Global.MsgTitle, MessageBoxButtons.YesNo);
                if (dlg == DialogResult.No)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }
            // Properties are written into the project before previewing, so the previewer sees the
            // current title and author fields.
            WriteAbstractAndSave();
            // A missing previewer deletes the temp folder and reports the file name.
            if (!File.Exists(PowerCam.Global.AppPath + "\\fsPreviewer.exe"))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show("Preview failed! Cannot find \"fsPreviewer.exe\"!", PowerCam.Global.MsgTitle);
                return;
            }
            ProcessStartInfo startInfoObj = new ProcessStartInfo();
            startInfoObj.FileName = PowerCam.Global.AppPath + "\\fsPreviewer.exe";
            startInfoObj.WindowStyle = ProcessWindowStyle.Normal;
            // Arguments: index.html inside the temp folder, the project file, then the language
            // code. The folder is left in place because the previewer opens it.
            startInfoObj.Arguments = "\"" + PowerCam.Global.ProjectFolder + "\\index.html\" \"" + PowerCam.Global.SingleProjectFile + "\" " 
                + PowerCam.Lang.GetResource("frmCommon", "lang", "");
            try
            {
                using (Process process = Process.Start(startInfoObj))
                {
                    // WaitForExit(0) returns at once; any start failure is swallowed without a
                    // message.
                    process.WaitForExit(0);
                }
            }
            catch
            {
            }
        }

        private void Configure()
        {
            // Unlike the media commands, this one does not need an existing project.
            if (!SetProjectPath())
                return;
            bool confirm = false;
            // A missing project file is created by InitProjectFolder, so settings can be made
            // before the first recording.
            bool create = !File.Exists(PowerCam.Global.SingleProjectFile);
            if (!PowerCam.Global.InitProjectFolder(create, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue opening configure?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }
            // The configuration dialog is modal; the temp folder is deleted after it closes.
            PowerCam.frmConfig frmConfigObj = new PowerCam.frmConfig();
            frmConfigObj.ShowDialog();
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2Flash()
        {
            // Reached through the "mnuflash" ribbon id.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // check for the very beginning of CD-R version expiry date
            if (PowerCam.FsApi.GetFreeTag(PowerCam.Global.SingleProjectFile) == 1)
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                // A free tag of 1 on the project file counts as expired and stops here.
                MessageBox.Show(PowerCam.Lang.GetResource("frmSWF", "msgExpired", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to Flash format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // Each index item's length is the next item's position minus its own; the last item
            // uses Duration.
            for (int j = 0; j < PowerCam.Global.Fsp.IndexList.Count; j++)
            {
                int nIndexLen;
                if (j == PowerCam.Global.Fsp.IndexList.Count - 1)
                {
                    nIndexLen = PowerCam.Global.Fsp.Duration - PowerCam.Global.Fsp.IndexList[j].Pos;
                }
                else
                {
                    nIndexLen = PowerCam.Global.Fsp.IndexList[j + 1].Pos - PowerCam.Global.Fsp.IndexList[j].Pos;
                }
                // Example: positions 0, 500000 and 1400000 with Duration 1500000 give lengths
                // 500000, 900000 and 100000, so "Index 1 is too long" stops the conversion.
                if (nIndexLen > 780000)
                { // 780 秒限制
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    MessageBox.Show("Index " + j + " is too long to convert!", PowerCam.Global.MsgTitle);
                    return;
                }
            }

            string exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2swf" runs only after every index passes the length test.
            PowerCam.frmExecCmd.Start(exePath, "fs2swf \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2WMV()
        {
            // Same pattern, with an expiry check before unpacking.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // check for expiry date
            if (PowerCam.Register.CheckExpireDate() < 0)
            {
                // CheckExpireDate is read again here instead of using the cached ExpireDate; any
                // negative value refuses.
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmWMV", "msgExpired", ""));
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to WMV format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2wmv".
            PowerCam.frmExecCmd.Start(exePath, "fs2wmv \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2MP4()
        {
            // Same pattern, with the OS check before the expiry check.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // WinVersion below 60 is refused with the XP message before anything is unpacked.
            if (PowerCam.Global.WinVersion < 60)
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmRegMp4", "msgCannotUseInXP", ""));
                return;
            }

            // check for expiry date
            if (PowerCam.Register.CheckExpireDate() < 0)
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmRegMp4", "msgExpired", ""));
                return;
            }
            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to MP4 format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2mp4".
            PowerCam.frmExecCmd.Start(exePath, "fs2mp4 \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2Bin()
        {
            // Same pattern, sending the "fs2bin" verb.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to Web format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2bin", with the confirm box worded for the web format.
            PowerCam.frmExecCmd.Start(exePath, "fs2bin \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2Mp3()
        {
            // Same pattern, with no extra checks.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to MP3 format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2mp3".
            PowerCam.frmExecCmd.Start(exePath, "fs2mp3 \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2DalvoTro7()
        {
            // Same pattern.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to DalvoTro7 format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2ec7".
            PowerCam.frmExecCmd.Start(exePath, "fs2ec7 \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2DalvoTro9()
        {
            // Same pattern.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to DalvoTro9 format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2ec9".
            PowerCam.frmExecCmd.Start(exePath, "fs2ec9 \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2Scorm()
        {
            // Same pattern with the network-path check.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (PowerCam.Global.ProjectFolder.Substring(0, 2) == "\\\\")
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgNetZip", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to SCORM 1.2 format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2scorm".
            PowerCam.frmExecCmd.Start(exePath, "fs2scorm \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2Zip()
        {
            // Same pattern with the network-path check.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (PowerCam.Global.ProjectFolder.Substring(0, 2) == "\\\\")
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgNetZip", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to Zip file?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2zip".
            PowerCam.frmExecCmd.Start(exePath, "fs2zip \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void Publish2RemoveCameraVideo()
        {
            // Same pattern.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue publishing to Remove Camera Video format?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "fs2RemoveVideo".
            PowerCam.frmExecCmd.Start(exePath, "fs2RemoveVideo \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void YtUpload()
        {
            // Checks run in order: file exists, OS version, expiry, network path, unpack, content,
            // confirm, then the length alert.
            if (!SetProjectPath())
                return;

            // check for file exists 
            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // check for windows xp
            if (PowerCam.Global.WinVersion < 60)
            {
                // WinVersion below 60 gets the YouTube-specific XP message.
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmRegMp4", "msgCannotUseInXPForYouTube", ""));
                return;
            }

            // check for expiry date
            if (PowerCam.Register.CheckExpireDate() < 0)
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmYtUpload", "msgExpired", ""));
                return;
            }

            // check if at local position
            if (PowerCam.Global.ProjectFolder.Substring(0, 2) == "\\\\")
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgNetZip", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // check for empty media
            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            // check for manual confirm after local extracted
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue uploading to YouTube?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // check for YouTube video duration 15 min limit
            string msgYtLimit = PowerCam.FsRegistry.GetSetting("configure", "alertYtLimit", "1");
            // The length alert runs while alertYtLimit is "1"; ticking the box writes "0".
            if (msgYtLimit == "1")
            {
                int totalms = PowerCam.Global.Fsp.Duration;
                // 15 * 60 * 1000 is 900000 ms, so a project of exactly 15 minutes already triggers
                // the alert.
                if (totalms >= 15 * 60 * 1000)
                {
                    bool noMore = false;
                    // Rounds up to whole minutes. Example: 901000 ms is 15.02 minutes and shows as
                    // 16.
                    int totalMinWithDecimals = (int)Math.Ceiling(totalms / 60000.0);
                    DialogResult msgRslt = PowerCam.frmMsgBox.ShowEx(PowerCam.Lang.GetResource("frmYtUpload", "msg15MinLimit2", "").Replace("%s", totalMinWithDecimals.ToString()), ref noMore, MessageBoxButtons.YesNo,
                        PowerCam.Global.MsgTitle, PowerCam.Lang.GetResource("frmYtUpload", "msgIKnown", ""), false, true,
                        null, PowerCam.Lang.GetResource("frmYtUpload", "msgContinueUpload", ""), PowerCam.Lang.GetResource("frmCommon", "btnCancel", ""));
                    // No cancels and deletes the temp folder; Yes continues to the upload.
                    if (msgRslt == DialogResult.No)
                    {
                        if (PowerCam.Global.ProjectFolder != "")
                        {
                            PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                        }
                        return;
                    }

                    if (noMore == true)
                    {
                        PowerCam.FsRegistry.SaveSetting("configure", "alertYtLimit", "0");
                    }
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "ytupload".
            PowerCam.frmExecCmd.Start(exePath, "ytupload \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void ThemeEdit()
        {
            // Refused while recording, like Edit; runs the theme editor with the same argument
            // order as Edit.
            if (PowerCam.Global.IsRecording)
                return;

            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue editing?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // execute program
            String exePath = PowerCam.Global.AppPath + "\\fsThemeEditor.exe";
            // Project file first, then the temp folder.
            PowerCam.frmExecCmd.Start(exePath, "\"" + PowerCam.Global.SingleProjectFile + "\" \"" + PowerCam.Global.ProjectFolder + "\"");
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        // DalvoTro Classic mode
        private void ChangeRes()
        {
            // Refreshes screen information for the recording monitor before the resolution dialog
            // reads it.
            PowerCam.Global.GetScrnInfo(PowerCam.Global.hRecMonitor);
            PowerCam.frmChangeRes frmChangeResObj = new PowerCam.frmChangeRes();
            frmChangeResObj.ShowDialog();
        }

        private void ConfigDevice()
        {
            // Same create-if-missing rule as Configure.
            if (!SetProjectPath())
                return;

            bool confirm = false;
            bool create = !File.Exists(PowerCam.Global.SingleProjectFile);
            if(!PowerCam.Global.InitProjectFolder(create, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue opening configure?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // Camera dialog in video-only layout, with false as the second argument.
            PowerCam.frmDevice frmDeviceObj = new PowerCam.frmDevice(PowerCam.frmDevice.LayoutType.VIDEO_ONLY, false);
            frmDeviceObj.ShowDialog();
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void ConfigAudioDevice()
        {
            // Same flow as ConfigDevice; the dialog is built with the audio-only layout and true.
            if (!SetProjectPath())
                return;

            bool confirm = false;
            bool create = !File.Exists(PowerCam.Global.SingleProjectFile);
            if (!PowerCam.Global.InitProjectFolder(create, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue opening configure?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // Audio-only layout with true as the second argument.
            PowerCam.frmDevice frmDeviceObj = new PowerCam.frmDevice(PowerCam.frmDevice.LayoutType.AUDIO_ONLY, true);
            frmDeviceObj.ShowDialog();
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void ConfigTemplate()
        {
            // Same create-if-missing flow, opening the template dialog.
            if (!SetProjectPath())
                return;

            bool confirm = false;
            bool create = !File.Exists(PowerCam.Global.SingleProjectFile);
            if (!PowerCam.Global.InitProjectFolder(create, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue opening template settings?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            // Template dialog is modal; the temp folder is deleted afterwards.
            PowerCam.frmConfigTemplate frmConfigTemplateObj = new PowerCam.frmConfigTemplate();
            frmConfigTemplateObj.ShowDialog();
            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void ConfigMusic()
        {
            // Unlike the other configuration commands, music needs an existing project with
            // content.
            if (!SetProjectPath())
                return;

            if (!File.Exists(PowerCam.Global.SingleProjectFile))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            bool confirm = false;
            if (!PowerCam.Global.InitProjectFolder(false, ref confirm))
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                return;
            }
            if (PowerCam.Global.Fsp.IsEmptyProject())
            {
                if (PowerCam.Global.ProjectFolder != "")
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                }
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgNoMedia", ""), PowerCam.Global.MsgTitle);
                return;
            }

            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue opening background music settings?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    if (PowerCam.Global.ProjectFolder != "")
                    {
                        PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    }
                    return;
                }
            }

            String exePath = PowerCam.Global.AppPath + "\\zaldaTo.exe";
            // Verb "music".
            PowerCam.frmExecCmd.Start(exePath, "music \"" + PowerCam.Global.ProjectFolder + "\" " + "\"" + PowerCam.Global.SingleProjectFile + "\"");

            if (PowerCam.Global.ProjectFolder != "")
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
            }
        }

        private void RegisterPowerCam()
        {
            // When RegisterTest fails, the external register.exe runs with "register"; otherwise
            // the in-process dialog opens.
            if (!PowerCam.Register.RegisterTest())
            {
                PowerCam.Global.ShExecAndWait(PowerCam.Global.AppPath + "\\register.exe", "register", true);
            }
            else
            {
                PowerCam.frmRegister frmRegisterObj = new PowerCam.frmRegister();
                frmRegisterObj.ShowDialog();
            }
            // ExpireDate is refreshed after either path; 9999 also clears Global.IsExpired.
            ExpireDate = PowerCam.Register.CheckExpireDate();
            if (ExpireDate == 9999)
            {
                PowerCam.Global.IsExpired = false;
            }
        }

        private void Help()
        {
            // Opens the help index through the shell's default handler.
            Process.Start(PowerCam.Global.AppPath + "\\help\\index.html");
        }

        private void About()
        {
            // The About dialog is modal on the calling thread.
            PowerCam.frmAbout frmAboutObj = new PowerCam.frmAbout();
            frmAboutObj.ShowDialog();
        }

        private void tmrPrepareAndRecord_Tick(object sender, EventArgs e)
        {
            // Disabled first, so the chain runs once per arming.
            tmrPrepareAndRecord.Enabled = false;
            // Set before any check, so a failed start is not retried on the next slide of this
            // show.
            InitSlideFinished = true;

            //1. check if marked as final
            if (IsManualRecord && frmTopmostObj != null)
            {
                // In manual mode the topmost form is closed before any dialog below can appear.
                frmTopmostObj.Close();
                frmTopmostObj = null;
            }
            // Activates the show window; failure is taken as a final-marked presentation and stops
            // here with Saved restored.
            if (IsSldMarkedAsFinal(true))
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmPPT", "msgMarkAsFinal", "Please check whether this presentation is marked as final. If it is, remove Mark as "
                                          + "Final from it!"), PowerCam.Global.MsgTitle);
                this.PptApp.ActivePresentation.Saved = this.PresSaved;
                return;
            }

            //2. check if the same project is recoring
            if ((PowerCam.FsRegistry.GetSetting("tokens\\PowerCam", "project", "") != "" && PowerCam.Global.IsAppTouching("PowerCam"))
                || (PowerCam.FsRegistry.GetSetting("tokens\\PowerPoint", "recording", "0") == "1" && PowerCam.Global.IsAppTouching("PowerPoint"))
                )
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "reEntryDll", ""), PowerCam.Global.MsgTitle);
                // Only a show started by Record is ended by the add-in; automatic shows keep
                // running.
                if (IsManualRecord)
                {
                    DoSlideShowExit();
                }
                if (PowerCam.Global.frmMaskObj[0].Visible)
                {
                    PowerCam.Global.frmMaskObj[0].Hide();
                }
                if (PowerCam.Global.frmMaskObj[1].Visible)
                {
                    PowerCam.Global.frmMaskObj[1].Hide();
                }
                this.PptApp.ActivePresentation.Saved = this.PresSaved;
                return;
            }

            //3. 開始錄製前的準備
            if (!this.BeforeRecord())
            {
                // Same clean-up as the refusal above: end a manual show, hide both masks, restore
                // Saved.
                if (IsManualRecord)
                {
                    DoSlideShowExit();
                }
                if (PowerCam.Global.frmMaskObj[0].Visible)
                {
                    PowerCam.Global.frmMaskObj[0].Hide();
                }
                if (PowerCam.Global.frmMaskObj[1].Visible)
                {
                    PowerCam.Global.frmMaskObj[1].Hide();
                }
                this.PptApp.ActivePresentation.Saved = this.PresSaved;
                return;
            }
            //4.make PowerPoint record
            if (!this.StartPowerPointRecord())
            {
                // Here the show is ended only if it is still reachable.
                if (IsManualRecord && IsSlideShowRunning())
                {
                    DoSlideShowExit();
                }
                if (PowerCam.Global.frmMaskObj[0].Visible)
                {
                    PowerCam.Global.frmMaskObj[0].Hide();
                }
                if (PowerCam.Global.frmMaskObj[1].Visible)
                {
                    PowerCam.Global.frmMaskObj[1].Hide();
                }
                this.PptApp.ActivePresentation.Saved = this.PresSaved;
                return;
            }
            //5.show recording status
            if (PowerCam.FsRegistry.GetSetting("configure", "chkShowRecStatus", "0") == "1")
            {
                // An earlier status form is closed before a new one is shown, owned by the show
                // window through WindowWrapper.
                if (frmRecStatusObj != null)
                {
                    frmRecStatusObj.Close();
                }
                frmRecStatusObj = new frmRecStatus();
                frmRecStatusObj.Show(new PowerCam.WindowWrapper(new IntPtr(this.PresWn.HWND)));
            }
            // Activation returns to the show window after the forms and dialogs shown above.
            this.PresWn.Activate();
        }

        private void DoSlideShowExit()
        {
            try
            {
                // Exit goes through Run().View as elsewhere in this class; errors are shown with
                // the method name as caption.
                PptApp.ActivePresentation.SlideShowSettings.Run().View.Exit();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "DoSlideShowExit");
            }
        }

        /// <summary>
        /// Runs in this order: set the project path; check the drive for a new project; check media
        /// size; refuse while the editor is active; validate the recording parameters; start the
        /// encoder at the show window's position; unpack the project folder; and confirm. Any false
        /// result stops recording before IsRecording is set, and a refusal after the project path is
        /// set removes the temp folder made for it.
        /// </summary>
        private bool BeforeRecord()
        {
            if (!SetProjectPath())
                return false;

            bool create = !File.Exists(PowerCam.Global.SingleProjectFile);
            // The drive check applies only when this recording would create a new project.
            if(create == true && PowerCam.Global.CheckDriveType_DalvadexSpecialForMacVer(PowerCam.Global.SingleProjectFile) == false)
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }
            // Media size is checked with 0 as the second argument before any device is touched.
            if (!PowerCam.Global.CheckMediaSize(PowerCam.Global.SingleProjectFile, 0))
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }

            // 檢查是否正使用 DalvoTro Editor 編輯課程；是則詢問是否繼續(因為會記錄Editor複本)
            if (IsEditorTouching())
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }
            // ABORT stops; ABORT_BUT_ASK_RESTORE resets the recording parameters to the project's
            // and carries on; other results carry on.
            PowerCam.Global.RP_Check_Result res = PowerCam.Global.CheckRecordParameter();
            if (res == PowerCam.Global.RP_Check_Result.ABORT)
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }
            if (res == PowerCam.Global.RP_Check_Result.ABORT_BUT_ASK_RESTORE)
            {
                PowerCam.Global.ResetRecParamToProject();
            }

            // The encoder is set up at the show window's top-left corner and handle.
            if (!PowerCam.Global.InitEncoder(PresWn.Left, PresWn.Top, new IntPtr(PresWn.HWND)))//week5，影片太少警告畫面有问题，改成HWND
            {
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }
            bool confirm = false;
            // Unpack failure also hides both masks, which may have appeared during encoder setup.
            if (!PowerCam.Global.InitProjectFolder(create, ref confirm))
            {
                if (PowerCam.Global.frmMaskObj[0].Visible)
                {
                    PowerCam.Global.frmMaskObj[0].Hide();
                }
                if (PowerCam.Global.frmMaskObj[1].Visible)
                {
                    PowerCam.Global.frmMaskObj[1].Hide();
                }
                PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                return false;
            }
            // Measured after unpacking, because IsEmptyProject reads the loaded project.
            m_bHasRecord = File.Exists(PowerCam.Global.SingleProjectFile) && !PowerCam.Global.Fsp.IsEmptyProject();
            if (confirm)
            {
                DialogResult dlg = MessageBox.Show("Continue Recording?", PowerCam.Global.MsgTitle, MessageBoxButtons.OKCancel);
                if (dlg == DialogResult.Cancel)
                {
                    PowerCam.Global.FsDeleteFolder(PowerCam.Global.ProjectFolder);
                    return false;
                }
            }

            // Stored only once every check passed; slide events read transitions through it.
            PresCtrl = PptApp.ActivePresentation;
            return true;
        }

        private bool StartPowerPointRecord()
        {
            // Any VideoMethod other than "1", including a missing value, selects the new method.
            bool bNewMethod = (PowerCam.FsRegistry.GetSetting("configure", "VideoMethod", "0") != "1") ? true : false;

            if (PowerCam.Global.Fsp.VideoSize != "" && !bNewMethod)
            {
                // Capture bounds are inclusive, so width is right minus left plus 1. Example: left
                // 0 and right 639 give 640.
                frmCreateVideoPreview frmCreateVideoPreviewObj = new frmCreateVideoPreview(new Rectangle(PowerCam.Global.CapLeft, PowerCam.Global.CapTop,
                    PowerCam.Global.CapRight - PowerCam.Global.CapLeft + 1, PowerCam.Global.CapBottom - PowerCam.Global.CapTop + 1));
                // Cancelling the preview dialog returns false before IsRecording is set.
                if (frmCreateVideoPreviewObj.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                m_frmPreviewVideo = frmCreateVideoPreviewObj.m_frmPreviewVideo;
                m_frmHidePreviewVideo = frmCreateVideoPreviewObj.m_frmHidePreviewVideo;
            }
            // The status form is owned by the PowerPoint window and handed to StartEncoder; the
            // catch block closes it on failure.
            PowerCam.frmStatus frmStatusObj = new PowerCam.frmStatus(PowerCam.Lang.GetResource("frmCommon", "msgPrepareRecord", ""));
            frmStatusObj.Show(Control.FromHandle(new IntPtr(PptApp.HWND)));
            frmStatusObj.Refresh();
            try
            {
                //將每頁slide的entry effect更改
                if (PowerCam.FsRegistry.GetSetting("configure", "chkSkipPres", "0") == "1")
                {
                    // Copies chkSkipPres for the 2000 ms merge rule in PptApp_SlideShowNextSlide.
                    DoSkipIndex = true;
                }
                else
                {
                    DoSkipIndex = false;
                }

                //所有內容皆位於SlideShowWindow.View中，於結束時有可能被釋放掉了
                CurrSldIndex = this.PptApp.ActivePresentation.SlideShowWindow.View.CurrentShowPosition;
                this.CurrSldTitle = this.GetSldTitle(this.PptApp.ActivePresentation.SlideShowWindow.View.Slide, "Slide " + this.CurrSldIndex);
                // Same transition rule as the non-recording branch: None becomes Appear, and
                // instant transitions get 2 seconds above version 12.
                for (int i = 1; i <= PresCtrl.Slides.Count; i++)
                {
                    if (this.PresCtrl.Slides[i].SlideShowTransition.EntryEffect == PpEntryEffect.ppEffectNone)
                    {// fix the issue of DalvoTro ignore slide transition if appear is none
                        try { this.PresCtrl.Slides[i].SlideShowTransition.EntryEffect = PpEntryEffect.ppEffectAppear; } catch { }
                    }

                    PpEntryEffect NewEffect = this.PresCtrl.Slides[i].SlideShowTransition.EntryEffect;
                    if (NewEffect == PpEntryEffect.ppEffectNone || NewEffect == PpEntryEffect.ppEffectAppear || NewEffect == PpEntryEffect.ppEffectCut)
                    {//若是none 和 appear 時間改為 2秒；PPT2007則不需設定effect duration
                        try { if (m_nPowerPointMajorVer > 12) this.PresCtrl.Slides[i].SlideShowTransition.Duration = 2; } catch { }
                    }
                }
                // The view gets an arrow pointer, or a red pen when chkStartPen is "1".
                CurrView = PresCtrl.SlideShowSettings.Run().View;
                CurrView.PointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
                if (PowerCam.FsRegistry.GetSetting("configure", "chkStartPen", "0") == "1")
                {
                    CurrView.PointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                    CurrView.PointerColor.RGB = RgbToInt(255, 0, 0);
                }

                // Project settings are saved before IsRecording is set.
                PowerCam.FsRegistry.USaveProjSetting(PowerCam.Global.SingleProjectFile);
                // Set before StartEncoder and cleared again if it fails, with both masks hidden.
                PowerCam.Global.IsRecording = true;
                if (!PowerCam.Global.StartEncoder((m_frmPreviewVideo != null) ? m_frmPreviewVideo.Handle : IntPtr.Zero, frmStatusObj, null))
                {
                    PowerCam.Global.IsRecording = false;
                    if (PowerCam.Global.frmMaskObj[0].Visible)
                    {
                        PowerCam.Global.frmMaskObj[0].Hide();
                    }
                    if (PowerCam.Global.frmMaskObj[1].Visible)
                    {
                        PowerCam.Global.frmMaskObj[1].Hide();
                    }
                    return false;
                }
                //set volume meter *呼叫顺序在encoder啟動之後(因為需要設定音效卡的方式為錄音)
                PowerCam.FsApi.SetVolumeMeter(new IntPtr(PptApp.HWND));
                // The low-volume check defaults to on; silent recordings never start it.
                if (PowerCam.FsRegistry.GetSetting("configure", "chkLowVolDetect", "1") == "1" && !PowerCam.Global.bRecordingWithSilent)
                {
                    tmrLowVolTest.Enabled = true;
                }
                // Three seconds back, so the first slide change is always past the 2000 ms merge
                // window and adds its own item.
                tSkipIndex = Environment.TickCount - 3000;

                //first embedded slide
                PowerCam.FspIndex item = new PowerCam.FspIndex(this.CurrSldTitle, PowerCam.Global.nStartEncodePos, DateTime.Now.ToString("yyyy/M/d HH:mm:ss"), "", "");
                // The first index item sits at nStartEncodePos with the opening slide's title.
                PowerCam.Global.Fsp.IndexList.Add(item);

                return true;
            }
            catch (Exception e)
            {
                if (frmStatusObj != null)
                {
                    frmStatusObj.Close();
                    frmStatusObj = null;
                }
                MessageBox.Show(e.Message, "StartPowerPointRecord()");
                return false;
            }
        }

        private void F12Stop()
        {
            // The volume timer is stopped first; ending the view raises SlideShowEnd, which stops
            // and saves.
            this.tmrLowVolTest.Enabled = false;
            this.CurrView.Exit();
        }

        private void SendPenOp(uint uMsg)
        {
            // Sends the message only while the pen is active and the editor window exists;
            // SendMessage blocks until the receiver returns.
            if (CurrView != null && CurrView.PointerType == PpSlideShowPointerType.ppSlideShowPointerPen)
            {
                IntPtr hWndRecv = this.FindPowerCamWindow();
                if (hWndRecv != IntPtr.Zero)
                {
                    PowerCam.WinApi.SendMessage(hWndRecv, uMsg, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        private void GetPptTitle()
        {
            // Adds one index item per slide at position -1. Title placeholder text is used as is;
            // otherwise "Slide N" is used.
            string title = "";
            Slide slide = null;
            for (int i = 1; i <= this.PptApp.ActivePresentation.Slides.Count; i++)
            {
                slide = this.PptApp.ActivePresentation.Slides[i];
                title = "Slide " + i.ToString();
                if (slide.Shapes.HasTitle == MsoTriState.msoTrue)
                {
                    if (slide.Shapes.Title.HasTextFrame == MsoTriState.msoTrue && slide.Shapes.Title.TextFrame.HasText == MsoTriState.msoTrue)
                    {
                        title = slide.Shapes.Title.TextFrame.TextRange.Text;
                    }
                }
                // Every slide gets an item, including slides with no title.
                PowerCam.FspIndex item = new PowerCam.FspIndex(title, -1, DateTime.Now.ToString("yyyy/M/d HH:mm:ss"), "", "");
                PowerCam.Global.Fsp.IndexList.Add(item);
            }
        }

        private bool SlideToPNG()
        {
            PowerCam.frmStatus frmStatusObj = null;
            try
            {
                // The slides subfolder is created inside the temp project folder first.
                PowerCam.Global.FsCreateFolder(PowerCam.Global.ProjectFolder + "\\slides", true);
                frmStatusObj = new PowerCam.frmStatus("Capturing slides ...");
                frmStatusObj.Show();
                frmStatusObj.Refresh();
                // Saving as PNG exports each slide as an image under that path, with fonts not
                // embedded.
                PptApp.ActivePresentation.SaveAs(PowerCam.Global.ProjectFolder + "\\slides", PpSaveAsFileType.ppSaveAsPNG, MsoTriState.msoFalse);
                frmStatusObj.Close();
                frmStatusObj = null;
                return true;
            }
            catch (Exception e)
            {
                if (frmStatusObj != null)
                {
                    frmStatusObj.Close();
                    frmStatusObj = null;
                }
                MessageBox.Show("Capture slide error! (" + e.Message + ")", PowerCam.Global.MsgTitle);
                return false;
            }
        }

        private bool SetProjectPath()
        {
            // The cloud-drive form of FullName is mapped to a local path first, so File.Exists can
            // see it.
            string pptPath = PptPathToLocalPath(PptApp.ActivePresentation.FullName);

            if (!File.Exists(pptPath))
            {
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "savePpt", ""), PowerCam.Global.MsgTitle);
                return false;
            }
            // The project sits beside the presentation with extension .ecmx; .ecm is the older
            // format.
            string ecmxPath = System.IO.Path.ChangeExtension(pptPath, "ecmx");
            string ecmPath = Path.ChangeExtension(pptPath, "ecm");
            // An .ecm is upgraded only when the newer app is not installed and no .ecmx exists
            // yet; a failed upgrade aborts.
            if (File.Exists(ecmPath) && !PowerCam.Project.IsDalvoTro9Installed() && !File.Exists(ecmxPath))
            {
                string newEcmxPath = "";
                if (!PowerCam.Project.UpgradeProject(ecmPath, ref newEcmxPath))
                {
                    return false;
                }
                ecmxPath = newEcmxPath;
            }
            // SingleProjectFolder is the directory holding the project file.
            PowerCam.Global.SingleProjectFile = ecmxPath;
            PowerCam.Global.SingleProjectFolder = Path.GetDirectoryName(PowerCam.Global.SingleProjectFile);
            // Runs with the ProjectFolder value left from before, since the new temp folder is
            // chosen only below.
            PowerCam.Global.RestoreIfBakExists(PowerCam.Global.SingleProjectFile, PowerCam.Global.ProjectFolder);
            // Takes the first free temp name. Example: with _fsproj_1 and _fsproj_2 present,
            // _fsproj_3 is created.
            int i = 1;
            do
            {
                PowerCam.Global.ProjectFolder = Path.GetTempPath() + "_fsproj_" + i.ToString();
                i++;
            }
            while (Directory.Exists(PowerCam.Global.ProjectFolder));
            Directory.CreateDirectory(PowerCam.Global.ProjectFolder);
            return true;
        }

        /// <summary>
        /// 若錄製時會複寫別次錄製產生到Temp的檔案，需注意；
        /// 因為這些檔案是會在結束錄製時被爬梳的，若發生問題可能導致開啟課程時失敗*欠考量狀況
        /// 目前DalvoTro Movie Editor會保留最後時間做判斷，但(還無差錯) 暫不做相對應檢查
        /// </summary>
        /// <returns>若有其它程式正在編輯 回傳true</returns>
        private bool IsEditorTouching()
        {
            // A missing touchTime is set to 10 seconds ago, which gives 10 and falls through to
            // false.
            string timestr = PowerCam.FsRegistry.GetSetting("configure", "touchTime", "");
            if (timestr == "")
            {
                DateTime timeobj = DateTime.Now;
                DateTime timeprev = timeobj.AddSeconds(-10.0);
                timestr = timeprev.ToString("yyyy/M/d HH:mm:ss"); //10秒使用時間
            }
            DateTime tm = new DateTime();
            // A value that does not parse as a date counts as no editor.
            if (!DateTime.TryParse(timestr, out tm))
            {
                return false;
            }
            // Whole seconds since the editor's last touch. Example: a touch 4 seconds ago gives 4,
            // so the message shows and true is returned.
            int nsec = (int)(DateTime.Now.Subtract(tm).TotalSeconds);
            if (nsec < 0)
            {//若沒有使用editor時幫秒數會變負的
                return false;
            }
            if (nsec < 10)
            { //前10sec有被使用過
                MessageBox.Show(PowerCam.Lang.GetResource("frmCommon", "msgEditing", ""), PowerCam.Global.MsgTitle);
                return true;
            }
            return false;
        }

        private IntPtr FindPowerCamWindow()
        {
            // Looks up the window first by class name, then by title, using the same text both
            // times.
            IntPtr hWndRecv = PowerCam.WinApi.FindWindow(PowerCam.Global.DALVOTROWIN_TEXT, null);
            if (hWndRecv == IntPtr.Zero)
            {
                hWndRecv = PowerCam.WinApi.FindWindow(null, PowerCam.Global.DALVOTROWIN_TEXT);
            }
            return hWndRecv;
        }

        private void SendEventToPowerCam(IntPtr hWndRecv, string slideTitle)
        {
            PowerCam.COPYDATASTRUCT st = new PowerCam.COPYDATASTRUCT();
            st.dwData = (IntPtr)3; //3:事件(字串type的事件)
            // cbData is the UTF-16 byte count without the terminator. Example: "Intro" gives 10.
            st.cbData = System.Text.Encoding.Unicode.GetBytes(slideTitle).Length;
            // StringToHGlobalUni allocates unmanaged memory that the receiver reads during the
            // call.
            st.lpData = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(slideTitle);

            // WM_COPYDATA data is valid only during the send, which is synchronous.
            PowerCam.WinApi.SendMessage(hWndRecv, PowerCam.WinApi.WM_COPYDATA, IntPtr.Zero, ref st);
            // The buffer can be freed once SendMessage returns.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(st.lpData);
        }

        public void LogAppend(string buf)
        {
            try
            {
                // Appends one UTF-8 line to a fixed log file; any error is swallowed.
                System.IO.TextWriter FileObj = new StreamWriter("c:\\temp\\powercam.txt", true, Encoding.UTF8);
                FileObj.WriteLine(buf);
                FileObj.Close();

            }
            catch
            {
            }
        }

        /// <summary>
        /// 取得slide abstract(BuiltInDocumentProperties) information，失敗時回傳空字串
        /// from MSDN: (BuiltInDocumentProperties)
        /// Title: Document title.Author: Author name.Keywords: Keywords which identify document.
        /// Comments: Comments about document.
        /// Manager: Author's manager.
        /// Company: Author's company.
        /// Category: Category for doc.
        /// </summary>
        /// <param name="item">"title" | "author" | "manager" | "company" | "comments"</param>
        /// <returns></returns>
        private string GetSldAbstract(string item)
        {
            try
            {
                // Reads a built-in document property by name; an unknown name or a property with
                // no value ends in the catch.
                string abstractStr = this.PptApp.ActivePresentation.BuiltInDocumentProperties[item].value;
                return abstractStr;
            }
            catch
            {
                // Any failure gives an empty string, so WriteAbstractAndSave never sees null.
                return "";
            }
        }

        private String GetSldTitle(Slide slide, string title)
        {
            // stitle starts as the fallback text and is returned unchanged if no title can be
            // read.
            string stitle = title;
            try
            {
                // The title placeholder comes first, with control characters removed.
                if (slide.Shapes.HasTitle == MsoTriState.msoTrue)
                {
                    if (slide.Shapes.Title.HasTextFrame == MsoTriState.msoTrue && slide.Shapes.Title.TextFrame.HasText == MsoTriState.msoTrue)
                    {
                        stitle = slide.Shapes.Title.TextFrame.TextRange.Text;
                        stitle = this.RemoveCtrlChar(stitle);
                    }
                }
                // Any result other than the fallback returns at once, even an empty string from
                // control characters only.
                if (stitle != title)
                {
                    return stitle;
                }
                // Otherwise every shape is scanned, and the last qualifying one wins.
                for (int i = 1; i <= slide.Shapes.Count; i++)
                {
                    // A shape qualifies if its text starts in the top 20% of the master and its
                    // font is over 20 points. Example: top 90 on a 540-high master is 0.167, so
                    // 28-point text qualifies.
                    if (slide.Shapes[i].HasTextFrame == MsoTriState.msoTrue && slide.Shapes[i].TextFrame.HasText == MsoTriState.msoTrue
                        && slide.Shapes[i].TextFrame.TextRange.BoundTop / slide.Master.Height < 0.2
                        && slide.Shapes[i].TextFrame.TextRange.Font.Size > 20)
                    {
                        stitle = slide.Shapes[i].TextFrame.TextRange.Text;
                        stitle = this.RemoveCtrlChar(stitle);
                    }
                }
            }
            catch
            {
            }
            // An exception keeps whatever title had been found before it.
            return stitle;
        }

        private String RemoveCtrlChar(String inString)
        {
            // Null comes back as null.
            if (inString == null)
            {
                return null;
            }
            String outString = "";
            // Replace invalid characters with empty strings.
            foreach (char ch in inString)
            {
                // Every character for which Char.IsControl is true is dropped, with no space put
                // in its place. Example: "Part 1\vIntro" becomes "Part 1Intro".
                if (!Char.IsControl(ch))
                {
                    outString = outString + ch;
                }
            }
            return outString;
        }

        /// <summary>
        /// The command-bar Click handlers each forward to the command method and leave
        /// CancelDefault untouched.
        /// </summary>
        private void m_ctlBtnRec_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Record();
        }

        private void m_menuEdit_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Edit();
        }

        private void m_menuExport_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Upload();
        }

        private void m_menuCompress_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Compress();
        }

        private void m_menuPreview_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Preview();
        }

        private void m_menuConfigure_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Configure();
        }

        private void m_menuPublish2WMV_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Publish2WMV();
        }

        private void m_menuPublish2MP4_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Publish2MP4();
        }

        private void m_menuPublish2MP3_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Publish2Mp3();
        }

        private void m_menuPublish2DalvoTro7_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Publish2DalvoTro7();
        }
        private void m_menuPublish2DalvoTro9_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Publish2DalvoTro9();
        }
        private void m_menuPublish2RemoveCameraVideo_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Publish2RemoveCameraVideo();
        }

        private void m_menuAdvEdit_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.AdvEdit();
        }

        private void m_menuChangeRes_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.ChangeRes();
        }

        private void m_menuCfgDevice_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.ConfigDevice();
        }

        private void p_menuCfgBgMusic_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.ConfigMusic();
        }

        private void m_menuThemeEdit_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.ThemeEdit();
        }

        private void m_menuRegister_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.RegisterPowerCam();
            // After registering, the menu item is hidden once ExpireDate is 9999.
            m_menuRegister.Visible = !(ExpireDate == 9999);
        }

        private void m_menuHelp_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.Help();
        }

        private void m_menuAbout_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            this.About();
        }

        private int RgbToInt(byte R, byte G, byte B)
        {
            // Office colours put red in the low byte. Example: (0, 255, 0) gives 65280 and (255,
            // 255, 0) gives 65535.
            int rgb = R + G * 256 + B * 65536;
            return rgb;
        }

        private string PptPathToLocalPath(string strPptFullName)
        {
            string sdpath = "https://d.docs.live.net/";
            IntPtr path;
            // Only names starting with the cloud prefix are mapped, and only on WinVersion 60 and
            // up when SHGetKnownFolderPath succeeds.
            if (strPptFullName.IndexOf(sdpath) == 0 && PowerCam.Global.WinVersion >= 60
                && PowerCam.WinApi.SHGetKnownFolderPath(PowerCam.WinApi.SkyDrive, 0, IntPtr.Zero, out path) == 0)
            {
                string strLocalPath = Marshal.PtrToStringUni(path) + '\\';
                // The string from SHGetKnownFolderPath is freed with FreeCoTaskMem after copying.
                Marshal.FreeCoTaskMem(path);

                // Cuts after the first slash following the prefix, so the prefix and the next path
                // segment are both replaced.
                int idxAfter = strPptFullName.IndexOf('/', sdpath.Length) + 1;
                // Example: prefix plus "abc/Docs/a.pptx" becomes the local folder plus
                // "\Docs/a.pptx"; the remaining slashes are kept.
                strPptFullName = strPptFullName.Replace(strPptFullName.Substring(0, idxAfter), strLocalPath);
                return strPptFullName;
            }
            return strPptFullName;
        }
    }
}
