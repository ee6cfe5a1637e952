/*
 * Declares managed entry points into several native Windows libraries through P/Invoke and exposes
 * most of them as public static methods of one stateless class. Each extern binds lazily: the
 * runtime loads the named DLL and resolves the export only on its first call, so a missing library
 * or export shows up as an exception at that call, not when the class loads. Strings cross as
 * UTF-16 where CharSet.Unicode is set and as ANSI where it is not. Native output comes back
 * through return values, out/ref integers and caller-allocated buffers. Only CheckVideoFile and
 * CheckAudioFile contain managed logic, picking one of two bindings by process bitness.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace PowerCam
{
    /// <summary>
    /// Has no fields and no instance members, so any state linking these calls lives inside the
    /// native libraries and is not visible or enforced here.
    /// </summary>
    public class FsApi
    {
        // fsRecorder_v10.dll
        #region DLLImport_FsRecorder_Dll
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int CheckAVDevice(IntPtr hwnd, int width, int height, [In, Out] char[]lpBuffer);

        /// <summary>
        /// The flag is declared as int, so it crosses as a 4-byte integer; pass 0 or 1, not a C#
        /// bool.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern int CloseAVDevice(int bKeepPreviewer);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int GetAudioVolume();

        /// <summary>
        /// MixerGet and MixerSet bind to fsLib_v10.dll even though they sit in the
        /// fsRecorder_v10.dll region. The library named in each attribute, not the region, decides
        /// which DLL is loaded.
        /// </summary>
        [DllImport("fsLib_v10.dll")]
        public static extern int MixerGet(int n);

        /// <summary>
        /// A bool return with no MarshalAs is read as a 4-byte Win32 BOOL, so any nonzero native
        /// value becomes true.
        /// </summary>
        [DllImport("fsLib_v10.dll")]
        public static extern bool MixerSet(int n, int v);

        /// <summary>
        /// The VistaAudioMixer.dll imports load their own library, which must be found on the DLL
        /// search path the first time any of them runs, separately from the fs libraries.
        /// </summary>
        [DllImport("VistaAudioMixer.dll")]
        public static extern int GetVolumeScale();

        [DllImport("VistaAudioMixer.dll")]
        public static extern bool SetVolumeScale(int tick);

        [DllImport("VistaAudioMixer.dll", CharSet = CharSet.Unicode)]
        public static extern int CreateAudioMixer([In, Out] char[] lpBuffer);

        [DllImport("VistaAudioMixer.dll")]
        public static extern int DeleteAudioMixer();

        /// <summary>
        /// The native side writes into deviceStr, and nSize tells it how many chars fit. Create the
        /// builder with at least that Capacity, for example new StringBuilder(256) with nSize 256,
        /// or the write can run past the buffer.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int fsQueryVideoDevice(StringBuilder deviceStr, int nSize);

        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int fsQueryAudioDevice(StringBuilder deviceStr, int nSize);

        /// <summary>
        /// The name is marshalled as a null-terminated UTF-16 copy that lasts only for the call, so
        /// the native side cannot keep a pointer to it afterwards.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int fsSetVideoDevice(string deviceName);

        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int fsSetAudioDevice(string deviceName);

        /// <summary>
        /// Like CheckAVDevice, this gets only the buffer address and no length, so the char array
        /// must be sized before the call.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int fsGetAudioDevice([In, Out] char[] lpBuffer);
        [DllImport("fsRecorder_v10.dll")]
        public static extern int fsResetAVDevice();

        #endregion

        #region DllImport_fsLib_Dll
        /// <summary>
        /// fsLib_v10.dll and fsLib.dll imports are mixed in this region. Each attribute names its
        /// own file, and the two files are loaded and resolved independently.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int GetFileFormatVersion(string fsPath);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetECTState(string fsPath);

        /// <summary>
        /// All three strings are input only, so any outcome reaches managed code solely through the
        /// int result.
        /// </summary>
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int UnECT(string fsPath, string strPassword, string strAuth);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern bool ListIndex(string txtFileName, string fsFileName);

        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int GetLength(string fileName);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int verifyFsFile(string fileName);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int verifyWholeFsFile(string fileName);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int AddKeyFrame(int bCancelCap);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int SetVolumeMeter(IntPtr hWnd);
        /// <summary>
        /// The six paths are positional and all of type string, so the compiler cannot catch a
        /// swapped pair; keep the argument order exactly as declared.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int EncoderSetFilename(string projectFileName, string fspFileName, string inteIndexFileName,
            string strVideoFileName, string strCursorFileName, string strCursorPicFileName);

        /// <summary>
        /// Plain string parameters are in-only: nothing the native code writes into them reaches
        /// the caller, even though this and SetExtendDataInProject share the same parameter list.
        /// </summary>
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetExtendDataFromProject(string projectFileName, string fspFileName, string csrPicFileName,
            string photoFileName, string inteIndexFileName, string BGMFileName, string ImageFolder);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int SetExtendDataInProject(string projectFileName, string fspFileName, string csrPicFileName,
            string photoFileName, string inteIndexFileName, string BGMFileName, string ImageFolder);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GenerateEmptyProject(string projectFileName);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int IsEmptyProject(string projectFileName);

        /// <summary>
        /// This binds the SetCaptureArea export of fsRecorder_v10.dll.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern int SetCaptureArea(int left, int top, int right, int bottom);

        /// <summary>
        /// EntryPoint binds the export named SetCaptureArea in fsLib_v10.dll under a different
        /// managed name, since C# cannot declare two methods with the same signature in one class.
        /// </summary>
        [DllImport("fsLib_v10.dll", EntryPoint = "SetCaptureArea")]
        public static extern int SetCaptureArea_forCanvas(int left, int top, int right, int bottom);

        [DllImport("fsLib.dll")]
        public static extern int SetHardAcceleration(int nLevel);


        [DllImport("fsRecorder_v10.dll")]
        public static extern int SetCaptureFrameRate(int frameRate);
        /// <summary>
        /// A void return gives managed code no success or failure status for this setting.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern void SetCaptureKeyframeInterval(int nKeyframeInterval);

        [DllImport("fsRecorder_v10.dll")]
        public static extern void EncoderSetVideoPreviewHandle(IntPtr hWnd);

        [DllImport("fsRecorder_v10.dll")]
        public static extern void EncoderSetStartEncodePosForInteIndex(int nStartEncodePos);
     

        /// <summary>
        /// Returns void, so a bad server, user or folder value is not reported by this call. All
        /// five values are marshalled as wide strings or a plain int for the call's duration only.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void EncoderSetUploadInfo(string strProjectUUID, string strServerIP, string strUserName, string strPassword, int nUploadFolderID);

        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void SetFFmpegPath(string strFFmpegPath);

        /// <summary>
        /// These two getters return float, while the other progress getters in this class return
        /// int, so callers must not treat their values as whole numbers.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern float GetUploadDalvoTroProgress();

        [DllImport("fsRecorder_v10.dll")]
        public static extern float GetMergeDalvoTroProgress();

        [DllImport("fsRecorder_v10.dll")]
        public static extern void CancelUploadDalvoTro();

		[DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderTransparent();
		
        /// <summary>
        /// The Encoder* imports take at most one int and return an int. Whatever order they need is
        /// enforced inside fsRecorder_v10.dll, not by this class.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderInitDevice();

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderQueryDevice();

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderCloseDevice();

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderStart(int time);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderStop(int skipTime);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderNoop();

        [DllImport("fsRecorder_v10.dll")]
        public static extern int EncoderState();

        /// <summary>
        /// The enable flag is an int, as with the other b-prefixed parameters; pass 0 or 1.
        /// </summary>
        [DllImport("fsRecorder_v10.dll")]
        public static extern void EnableRecSystemAudio(int bEnable);

        [DllImport("fsRecorder_v10.dll")]
        public static extern int CanRecordSystemAudio();

        /// <summary>
        /// This one binds to fsLib.dll although its neighbours bind to fsRecorder_v10.dll, so it
        /// needs that library present.
        /// </summary>
        [DllImport("fsLib.dll")]
        public static extern void fsSetVistaMethodCaptureAudio(int bEnable);

        [DllImport("fsRecorder_v10.dll")]
        public static extern void fsSetAudioSuppressionLevel(int nLevel);

        [DllImport("fsRecorder_v10.dll")]
        public static extern void fsSetExcludeCaptureMode(int nMode);

        [DllImport("fsRecorder_v10.dll")]
        public static extern void EnableAddCursorYellowBG(int bEnable);

        /// <summary>
        /// Loads fsMagCapture.dll, a library no other import here uses. The window handle is passed
        /// by value and is only meaningful while that window exists.
        /// </summary>
        [DllImport("fsMagCapture.dll")]
        public static extern void AddCaptureExcludeHWND(IntPtr hWnd);

        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int GetMediaDuration(string strMediaFile);
        /// <summary>
        /// No buffer size is passed, so strMsg needs enough Capacity before the call; the native
        /// side is given only its address.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void GetUploadFailMsg(StringBuilder strMsg);
        #endregion
        #region DllImport_fsRenewDate

        /// <summary>
        /// No CharSet is set, so both strings are marshalled as ANSI in the system code page,
        /// unlike the Unicode imports around it.
        /// </summary>
        [DllImport("fsLib_v10.dll")]
        public static extern void CheckRenewDate(IntPtr hWnd, string strServerName, string strObjectName);
        /// <summary>
        /// There are seven output buffers and no lengths, so each builder must be created with
        /// enough Capacity before the call. nVKey is out: C# treats it as unassigned beforehand and
        /// reads it only after the native side writes through its address.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void GetRenewDateResult([MarshalAsAttribute(UnmanagedType.LPWStr)] StringBuilder strRenewDate,
            [MarshalAsAttribute(UnmanagedType.LPWStr)]  StringBuilder strVMsg,
            out int nVKey,
            [MarshalAsAttribute(UnmanagedType.LPWStr)] StringBuilder strExpireDate,
            [MarshalAsAttribute(UnmanagedType.LPWStr)]StringBuilder strLatestDalvoTroVersion,
            [MarshalAsAttribute(UnmanagedType.LPWStr)]StringBuilder strLatestDalvoTroDownloadUrl,
            [MarshalAsAttribute(UnmanagedType.LPWStr)]StringBuilder strPlan,
            [MarshalAsAttribute(UnmanagedType.LPWStr)]StringBuilder strSubscribe);

        #endregion
        /// <summary>
        /// CharSet.Ansi makes the builder a one-byte-per-char buffer, converted from the system
        /// code page into .NET chars after the call. Its Capacity must be set first, as no size is
        /// passed.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Ansi)]
        public static extern void GetUrlEncodedComputerName(StringBuilder name);
        #region DllImport_UploadDumpFile
        /// <summary>
        /// Returns nothing. The only related status in this class is the int from
        /// IsUploadDumpFileFinish.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void UploadDumpFile(string strDumpFile,
            string strSN,
            string strUserName,
            string strUserEmail,
            string strUserPhone,
            string strDalvoTroVer);

        [DllImport("fsLib_v10.dll")]
        public static extern int IsUploadDumpFileFinish();
        #endregion

        #region DllImport TestAudio

        /// <summary>
        /// The bool results of the test-audio imports are read as 4-byte BOOLs, the same as
        /// MixerSet.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode)]
        public static extern bool StartTestRecordAudio(string strFileName);

        [DllImport("fsRecorder_v10.dll")]
        public static extern bool StopTestRecordAudio();

        [DllImport("fsRecorder_v10.dll")]
        public static extern int GetTestRecordTime();

        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void PlayTestAudio(string strFileName);

        [DllImport("fsLib_v10.dll")]
        public static extern bool StopTestAudio();

        [DllImport("fsLib_v10.dll")]
        public static extern int GetPlayTestTime();

        #endregion
        #region DllImport IsSupportedPath
        /// <summary>
        /// Returns int rather than bool, so callers must decide which values count as supported;
        /// this declaration does not fix that.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int IsSupportedPath(string strFileName);
        #endregion
        #region ResourceTrack

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int fsFindNextResChangeIndexPos(string strFileName, int nCurPos);


        #endregion
        #region DllImport DrawLine
        /// <summary>
        /// The drawing imports take no arguments except SetPenAttr. Each returns an int, and canvas
        /// and whiteboard state live only in fsLib_v10.dll.
        /// </summary>
        [DllImport("fsLib_v10.dll")]
        public static extern int StartDraw();
        [DllImport("fsLib_v10.dll")]
        public static extern int EndDraw();
        [DllImport("fsLib_v10.dll")]
        public static extern int SetPenAttr(int weight, int color);
        [DllImport("fsLib_v10.dll")]
        public static extern int CreateCanvas();
        [DllImport("fsLib_v10.dll")]
        public static extern int DeleteCanvas();
        [DllImport("fsLib_v10.dll")]
        public static extern int CreateWhiteboard();
        [DllImport("fsLib_v10.dll")]
        public static extern int DeleteWhiteboard();
        [DllImport("fsLib_v10.dll")]
        public static extern int CanvasEnabled();
        [DllImport("fsLib_v10.dll")]
        public static extern int WhiteboardEnabled();

        #endregion


        /// <summary>
        /// The path is input only. Any change to the file on disk is reported back only through the
        /// int result.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int DecryptFsFile(string strFsFile);
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int EncryptFsFile(string strFsFile);


        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int InitLockedProcessCount(string strFile);

        /// <summary>
        /// strProcessName has no size argument, so the builder must be pre-sized to hold the
        /// longest name the native side may write.
        /// </summary>
        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern void GetLockedProcess(int nIndex, StringBuilder strProcessName);



        #region DllImport GetKeyframeDim

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetAudioBitrate(string fileName);


        /// <summary>
        /// width and height are passed by reference, so the native code writes straight into the
        /// caller's variables. C# requires them to be assigned before the call, for example to 0.
        /// </summary>
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetKeyframeDim(string fileName, int ts, ref int width, ref int height);


        [DllImport("fsLib_v10.dll", CharSet = CharSet.Unicode)]
        public static extern int GetFileHeaderDim(string fileName, ref int width, ref int height);


        #endregion


        #region FreeTag
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int SetFreeTag(string fileName);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetFreeTag(string fileName);

        #endregion

        #region GetNext/PrevFrameTs

        /// <summary>
        /// Both take a source position and return another position as int, with the file named by
        /// path on each call. No handle is held between calls.
        /// </summary>
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetNextFrameTs(string fsPath, int nSrcPos);
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int GetPrevFrameTs(string fsPath, int nSrcPos);

        #endregion


        #region RemoveVideo
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int fsVideoExists(string strFs);

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int removeVideo(string strSrc, string strDst);

        [DllImport("fsLib.dll")]
        public static extern int GetRemoveVideoProgress();

        [DllImport("fsLib.dll")]
        public static extern int StopRemoveVideo();
        #endregion

        /// <summary>
        /// TryFix and TryFixBySegment each have their own finish-check and close imports, and the
        /// segment variant adds begin and end times as ints.
        /// </summary>
        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int TryFix(string strSrc, string strDst);
        [DllImport("fsLib.dll")]
        public static extern int IsTryFixFinish();
        [DllImport("fsLib.dll")]
        public static extern void CloseTryFixThread();

        [DllImport("fsLib.dll", CharSet = CharSet.Unicode)]
        public static extern int TryFixBySegment(string strSrc, string strDst, int nSrcBeginTime, int nSrcEndTime);
        [DllImport("fsLib.dll")]
        public static extern int IsTryFixBySegmentFinish();
        [DllImport("fsLib.dll")]
        public static extern void CloseTryFixBySegmentThread();

        #region DllImport Hot_Key
        /// <summary>
        /// The hook imports return short, so only the low 16 bits of the native result are read.
        /// The hWnd must outlive the hook.
        /// </summary>
        [DllImport("fsHook_v10.dll")]
        public static extern short EnableHotKey(int hotkey);
        [DllImport("fsHook_v10.dll")]
        public static extern short InstallMessageHook(IntPtr hWnd, int exe);
        [DllImport("fsHook_v10.dll")]
        public static extern short UnInstallMessageHook();

        #endregion


        #region DllImport_fsAdvEdit_Dll
        [DllImport("fsAdvEdit.dll")]
        public static extern int fsSetAudioBitrate(int nBitrate);

        [DllImport("fsAdvEdit.dll")]
        public static extern int fsGetSavePercent();


        /// <summary>
        /// Passing ref to the first element of a byte array gives the native code that element's
        /// address, and the array is pinned for the call. audioSegNum and nframeSegNum are the only
        /// indication of how far it may read.
        /// </summary>
        [DllImport("fsAdvEdit.dll", CharSet = CharSet.Unicode)]
        public static extern int fsAdvSave(string tmpFd, string srcFiles, int nFileNum, ref byte audioSeg,
            int audioSegNum, ref byte frameSeg, int nframeSegNum, int nAudioNoiseSuppressionLevel);

        [DllImport("fsAdvEdit.dll", CharSet = CharSet.Unicode)]
        public static extern int fsAudioReEncode(string strSrcFile, string strDstFile, int nBitRate);
        [DllImport("fsAdvEdit.dll")]
        public static extern int fsGetAudioReEncodeState();

        [DllImport("fsAdvEdit.dll", CharSet = CharSet.Unicode)]
        public static extern int fsImportWave(string strSrcFile, string strDstFile, int nMinLength);
        [DllImport("fsAdvEdit.dll", CharSet = CharSet.Unicode)]
        public static extern int fsImportWmv(string strWmvFile, string strFsaFile, int bAudioOnly);

        [DllImport("fsAdvEdit.dll")]
        public static extern int GetImportProgress();

        /// <summary>
        /// Binds to fsAdvEditEx_x64.dll, a library separate from fsAdvEdit.dll. audioSeg is passed
        /// the same way as in fsAdvSave, and the void return means status comes only from the
        /// getter below.
        /// </summary>
        [DllImport("fsAdvEditEx_x64.dll", CharSet = CharSet.Unicode)]
        public static extern void fsAudioAdvSaveEx(int nBeginSrcTime, int nEndSrcTime, string strSrcFile, string strDstFile,
             ref byte audioSeg, int audioSegNum, int nAudioNoiseSuppressionLevel);
        [DllImport("fsAdvEditEx_x64.dll")]
        public static extern int GetfsAudioAdvSaveExProcessedSrcTime();
        #endregion


        #region DllImport_fsOptimize_Dll
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int GetOptimizeLevel(string src);
        [DllImport("fsOptimize.dll")]
        public static extern int StopOptimize();
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int Optimize(string src, string dst);
        [DllImport("fsOptimize.dll")]
        public static extern int OptimizedFrameTime();

        /// <summary>
        /// Seven of the ten arguments are ints or strings in a fixed order with no names at the
        /// native boundary, so a swapped flag or volume compiles silently.
        /// </summary>
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int Fs2WMV(string strFsPath, string strProjFolder, string strWMVPath,
            int nRealCursor, int nCursorYellowBG, int nCursorRedBorder, string strBGMFile, int nBGMVolume, int nBGMBitrate, int bBGMRepeat);

        [DllImport("fsOptimize.dll")]
        public static extern int Fs2WMVTime();

        [DllImport("fsOptimize.dll")]
        public static extern int StopFs2WMV();

        /// <summary>
        /// Sixteen positional parameters, mostly int, so keep the declared order exactly. The
        /// strings are input only.
        /// </summary>
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int fs2mp4(string strFspFileName, string strDstFileName, string strFFmpegPath,
            int nWidth, int nHeight, int nPro, int nFreeTag, int nRealCursor, int nCursorYellowBG, int nCursorRedBorder,
            string strBGMFile, int nBGMVolume, int bBGMRepeat, int nQPMin, int nQPMax, int nEndTime);
        [DllImport("fsOptimize.dll")]
        public static extern int getFs2mp4Status();
        [DllImport("fsOptimize.dll")]
        public static extern int stopFs2mp4();

        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern void SetLanguageInFsOptimize(string strLanguage);

        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int fs2H264(string strFspFile, string strDstFileName,
             int nWidth, int nHeight, int nPro, int nFreeTag, int nQPMin, int nQPMax, int nBeginTime, int nEndTime);

        [DllImport("fsOptimize.dll")]
        public static extern int getFs2H264Status();
        [DllImport("fsOptimize.dll")]
        public static extern int stopFs2H264();
        
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern int fs2wav(string strFspFile, string strDstFileName, string strBGMFile, int nBGMVolume, int bBGMRepeat, int nBeginTime, int nEndTime);
        [DllImport("fsOptimize.dll")]
        public static extern int getFs2wavStatus();
        [DllImport("fsOptimize.dll")]
        public static extern int stopFs2wav();
     

        /// <summary>
        /// Returns void. The only status this class offers for it is the int from
        /// IsSplitCursorFinish.
        /// </summary>
        [DllImport("fsOptimize.dll", CharSet = CharSet.Unicode)]
        public static extern void SplitCursor(string strFsCursorFile, string strDstFile, int nBegin, int nEnd);

        [DllImport("fsOptimize.dll")]
        public static extern int IsSplitCursorFinish();

        #endregion

        #region DllImport_mp4GetKeyframe_Dll
        [DllImport("mp4GetKeyframe.dll", CharSet = CharSet.Unicode)]
        public static extern int mp4GetKeyframeW(string strMp4File, string strKeyTxtFile);
        #endregion

        #region DllImport fsVideoConvert Dll

        /// <summary>
        /// Three strings and three ints are all input only, and the int result is the only direct
        /// outcome.
        /// </summary>
        [DllImport("fsVideoConvert.dll", CharSet = CharSet.Unicode)]
        public static extern int fsImportVideo(string strVideoPath, string strExePath, string fileName, int nWidth, int nHeight, int nDuration);

        [DllImport("fsVideoConvert.dll")]
        public static extern int GetImportVideoProgress();

        [DllImport("fsVideoConvert.dll", CharSet = CharSet.Unicode)]
        public static extern int fsMergeAVFile(string wszFsvPath, string wszFsaPath, string wszFsPath, int nAudioBitrate);
        [DllImport("fsVideoConvert.dll")]
        public static extern int GetMergeAVProgress();



        #endregion

        #region DllImport fsFrame Dll
        /// <summary>
        /// The returned IntPtr is an opaque native pointer that the garbage collector does not
        /// track, so nothing on the managed side frees it. Every FsFrame* import below takes it as
        /// its first argument.
        /// </summary>
        [DllImport("fsFrame.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFsFrame(string strFspPath, int nThumbWidth, int nThumbHeight, string strNotReadyText);
        [DllImport("fsFrame.dll", CharSet = CharSet.Unicode)]
        public static extern void ReleaseFsFrame(IntPtr pFsFrame);
        /// <summary>
        /// The int[] crosses as a bare pointer to its pinned first element. nCount is passed
        /// separately because the native side receives no array length.
        /// </summary>
        [DllImport("fsFrame.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FsFrameSetTime(IntPtr pFsFrame, int[] nTimestamps, int nCount);
        /// <summary>
        /// hdc is a raw GDI device-context handle and must stay valid for the duration of the call.
        /// </summary>
        [DllImport("fsFrame.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FsFrameGetFrame(IntPtr pFsFrame, IntPtr hdc, int nTimestamp);
        [DllImport("fsFrame.dll")]
        public static extern IntPtr FsFrameCancel(IntPtr pFsFrame);
        [DllImport("fsFrame.dll")]
        public static extern IntPtr FsFrameWaitFrameReady(IntPtr pFsFrame);


        #endregion

        #region

        /// <summary>
        /// Returns void. The only output in this class comes through the two out integers of
        /// GetfsAudioAnalysisResult.
        /// </summary>
        [DllImport("fsAudioAnalysis.dll", CharSet = CharSet.Unicode)]
        public static extern void fsAudioAnalysis(string strFspPath, int nBeginTime, int nEndTime, int nMinValidSampleValue, int nAudioNoiseSuppressionLevel);
        [DllImport("fsAudioAnalysis.dll")]
        public static extern int GetfsAudioAnalysisProgress();
        [DllImport("fsAudioAnalysis.dll")]
        public static extern void StopfsAudioAnalysis();
        /// <summary>
        /// nMean and nMax are filled through their addresses by the native side. The int return is
        /// separate from those two values.
        /// </summary>
        [DllImport("fsAudioAnalysis.dll")]
        public static extern int GetfsAudioAnalysisResult(out int nMean, out int nMax);
        #endregion
        #region DllImport_fsDecoder_Dll
        /// <summary>
        /// EntryPoint lets the same export names from two different libraries exist here under
        /// distinct private names. These two bind to fsDecoder.dll.
        /// </summary>
        [DllImport("fsDecoder.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckVideoFile")]
        private static extern int CheckVideoFile_32bit(string strVideoFile);
        [DllImport("fsDecoder.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckAudioFile")]
        private static extern int CheckAudioFile_32bit(string strAudioFile);

        /// <summary>
        /// These bind the same export names in fsRecorder_v10.dll and are called only on the 64-bit
        /// path.
        /// </summary>
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckVideoFile")]
        private static extern int CheckVideoFile_64bit(string strVideoFile);
        [DllImport("fsRecorder_v10.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckAudioFile")]
        private static extern int CheckAudioFile_64bit(string strAudioFile);

        /// <summary>
        /// Turns the native int into a bool by testing for a positive value. For example, 1 gives
        /// true, and 0 or -1 gives false.
        /// </summary>
        public static bool CheckVideoFile(string strVideoFile)
        {
            // Because P/Invoke binds on first call, only the library on the chosen branch is ever
            // loaded. On a 64-bit process, fsDecoder.dll need not be present for this method to
            // work.
            if (Global.Is64bitApp())
            {
                return CheckVideoFile_64bit(strVideoFile) > 0;
            }
            else { 
                return CheckVideoFile_32bit(strVideoFile) > 0;
            }
        }
        /// <summary>
        /// Same bitness split and positive-means-true rule as CheckVideoFile, applied to the audio
        /// export.
        /// </summary>
        public static bool CheckAudioFile(string strAudioFile)
        {
            if (Global.Is64bitApp())
            {
                return CheckAudioFile_64bit(strAudioFile) > 0;
            }
            else
            {
                return CheckAudioFile_32bit(strAudioFile) > 0;
            }
        }
        #endregion
    }
}
