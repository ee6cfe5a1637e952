using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace PowerCam
{
    /// <summary>
    /// State shared by the library and its hosts: install folder, open project, file helpers and
    /// the packing of the project folder into the single project file (.ecmx). The recording,
    /// device and screen members are in GlobalRecord.cs.
    /// </summary>
    public static partial class Global
    {
        // The folder of PowerCam.dll, without a trailing separator; callers append "\\name".
        public static string AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static string MsgTitle = "DalvoTro";
        // OS version * 10, so Vista (6.0) is 60.
        public static int WinVersion = GetWinVersion();

        // The unpacked project: ProjectFolder holds ProjectName (project.fsp) and the files it lists.
        public static string ProjectFolder = "";
        public static string ProjectName = "project.fsp";
        // The single project file (.ecmx) and its folder; "" = none.
        public static string SingleProjectFile = "";
        public static string SingleProjectFolder = "";
        public static ProjectFsp Fsp = new ProjectFsp();

        public static bool IsRecording = false;
        public static bool bExitProgram = false;
        // The program that records through these dialogs: the PowerPoint add-in.
        public static string Recorder = "PPT";

        public static int RegisterFree = 0;
        public static bool IsExpired = false;

        // Projects larger than this cannot be handled (see the "msg2GB" texts).
        private const long MAX_PROJECT_SIZE = 2L * 1024 * 1024 * 1024;
        private static int m_nFileNameSeq = 0;

        public static bool IsCustomToRegisterFree()
        {
            return false;
        }

        public static bool IsCustomToIxdavel()
        {
            return false;
        }

        private static int GetWinVersion()
        {
            Version ver = Environment.OSVersion.Version;
            int nVersion = ver.Major * 10 + ver.Minor;
            // Other systems report their own kernel version; they have what the Vista-and-later
            // code paths need.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && nVersion < 60)
                nVersion = 60;
            return nVersion;
        }

        public static string GetSystemDirectory()
        {
            return Environment.SystemDirectory;
        }

        public static bool Is64bitApp()
        {
            return IntPtr.Size == 8;
        }

        #region file helpers
        public static void FsDeleteFolder(string folder)
        {
            try
            {
                if (folder != "" && Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch
            {
            }
        }

        public static void FsDeleteFile(string file)
        {
            try
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
            catch
            {
            }
        }

        public static void FsCopyFolder(string src, string dst, bool bOverwrite)
        {
            if (!Directory.Exists(src))
                return;

            Directory.CreateDirectory(dst);
            foreach (string strFile in Directory.GetFiles(src))
            {
                string strDst = dst + "\\" + Path.GetFileName(strFile);
                if (bOverwrite || !File.Exists(strDst))
                    File.Copy(strFile, strDst, true);
            }
            foreach (string strFolder in Directory.GetDirectories(src))
                FsCopyFolder(strFolder, dst + "\\" + Path.GetFileName(strFolder), bOverwrite);
        }

        public static void FsMoveFolder(string src, string dst)
        {
            if (Directory.Exists(src))
                Directory.Move(src, dst);
        }

        public static bool FsMoveFile(string src, string dst, bool bOverwrite)
        {
            try
            {
                if (File.Exists(dst))
                {
                    if (!bOverwrite)
                        return false;
                    File.Delete(dst);
                }
                File.Move(src, dst);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void FsCreateFolder(string folder, bool bCreateParent)
        {
            // CreateDirectory makes the missing parent folders as well.
            Directory.CreateDirectory(folder);
        }

        public static void FsXmlSave(XmlDocument doc, string fileName)
        {
            doc.Save(fileName);
        }

        // A path in folder that no file or folder has yet: folder\prefix<n>extension. The number
        // grows with every call, so two names asked for in a row differ even before either file
        // is written.
        public static string GenerateFileName(string folder, string prefix, string extension)
        {
            string strFile;
            do
            {
                m_nFileNameSeq++;
                strFile = folder + "\\" + prefix + m_nFileNameSeq.ToString() + extension;
            }
            while (File.Exists(strFile) || Directory.Exists(strFile));
            return strFile;
        }
        #endregion

        #region text
        // Settings are stored as the hex of the text's UTF-16 code units, four digits each, so
        // any Unicode text survives a store that keeps only plain characters.
        public static string StrToHex(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
                sb.Append(((int)c).ToString("X4"));
            return sb.ToString();
        }

        public static string HexToStr(string hex)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                for (int i = 0; i + 4 <= hex.Length; i += 4)
                    sb.Append((char)Convert.ToInt32(hex.Substring(i, 4), 16));
            }
            catch
            {
                // Text that is not hex gives no value.
                return "";
            }
            return sb.ToString();
        }

        // Escapes every non-ASCII character as \uXXXX so the text can go into a .js file whatever
        // encoding the browser reads it with.
        public static string StringToUnicode(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c > 0x7F)
                    sb.Append("\\u" + ((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
        #endregion

        #region programs
        public static void ShExecAndWait(string exe, string param, bool bWait)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(exe, param);
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                using (Process proc = Process.Start(info))
                {
                    if (bWait)
                        proc.WaitForExit();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n(\"" + exe + "\")", MsgTitle);
            }
        }

        // Puts the video stream of videoFile and the audio stream of audioFile together into
        // dstFile, copying both.
        public static void MergeAudioIntoVideo(string videoFile, string audioFile, string dstFile)
        {
            ShExecAndWait(AppPath + "\\ffmpeg.exe", "-y -i \"" + videoFile + "\" -i \"" + audioFile + "\" -map 0:v -map 1:a -c copy -strict experimental \"" + dstFile + "\"", true);
        }
        #endregion

        #region project
        public static void PowerCamInit()
        {
            // A newly opened project starts from a fresh project object and no recording.
            Fsp = new ProjectFsp();
            IsRecording = false;
            bExitProgram = false;
        }

        /// <summary>
        /// Fills ProjectFolder with the project and loads Global.Fsp from it. A new project
        /// (bInitDefaultValue) starts from AppPath\default.fsp and the default photo and cursor
        /// picture; an existing SingleProjectFile is unpacked: project.fsp with the media files it
        /// lists, the cursor picture, the inte index, the images, the photo and the background
        /// music. A folder that already holds the project is loaded as it is. bProjNeedToSave is
        /// set when an existing project file held no project data, so the defaults were used.
        /// </summary>
        public static bool InitProjectFolder(bool bInitDefaultValue, ref bool bProjNeedToSave)
        {
            if (ProjectFolder == "")
                return false;

            string strFsp = ProjectFolder + "\\" + ProjectName;
            try
            {
                FsCreateFolder(ProjectFolder, true);
                if (File.Exists(strFsp))
                    return Fsp.Load(strFsp);

                bool bUnpack = !bInitDefaultValue && File.Exists(SingleProjectFile);
                if (bUnpack)
                {
                    if (FsApi.IsEmptyProject(SingleProjectFile) < 0)
                    {
                        MessageBox.Show(Lang.GetResource("frmCommon", "msgOpenProjectError", "") + "\n(\"" + SingleProjectFile + "\")", MsgTitle);
                        return false;
                    }
                    FsApi.GetExtendDataFromProject(SingleProjectFile, strFsp, ProjectFolder + "\\icons\\cursor.gif", "", ProjectFolder + "\\inteIndex.txt", "", ProjectFolder + "\\images");
                }

                if (!File.Exists(strFsp))
                {
                    File.Copy(AppPath + "\\default.fsp", strFsp, true);
                    if (bUnpack)
                        bProjNeedToSave = true;
                }
                if (!Fsp.Load(strFsp))
                    return false;

                // The photo and music file names are the ones the project gives.
                if (bUnpack)
                    FsApi.GetExtendDataFromProject(SingleProjectFile, "", "", ProjectFolder + "\\" + Fsp.PhotoFile, "", (Fsp.SoundFile != "") ? ProjectFolder + "\\" + Fsp.SoundFile : "", "");

                if (!File.Exists(ProjectFolder + "\\" + Fsp.PhotoFile))
                    File.Copy(AppPath + "\\encfiles\\photo.gif", ProjectFolder + "\\" + Fsp.PhotoFile);
                if (!File.Exists(ProjectFolder + "\\icons\\cursor.gif"))
                {
                    FsCreateFolder(ProjectFolder + "\\icons", true);
                    File.Copy(AppPath + "\\icons\\cursor.gif", ProjectFolder + "\\icons\\cursor.gif");
                }

                // A new project takes the audio quality last chosen for new projects.
                if (bInitDefaultValue)
                {
                    string strAudioBitrate = FsRegistry.GetSetting("configure", "audioBitrate", "");
                    if (strAudioBitrate != "")
                        Fsp.AudioBitrate = strAudioBitrate;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n(\"" + SingleProjectFile + "\")", MsgTitle);
                return false;
            }
        }

        /// <summary>
        /// Saves Global.Fsp into ProjectFolder and packs the folder's project files into
        /// SingleProjectFile, creating it when it does not exist yet. While the file is rewritten a
        /// copy of it is kept as SingleProjectFile + ".bak" (see RestoreIfBakExists).
        /// </summary>
        public static void FspSaveInSingleProj()
        {
            string strFsp = ProjectFolder + "\\" + ProjectName;
            if (!Fsp.Save(strFsp))
                return;

            string strBak = SingleProjectFile + ".bak";
            try
            {
                if (!File.Exists(SingleProjectFile) && FsApi.GenerateEmptyProject(SingleProjectFile) < 0)
                {
                    MessageBox.Show(Lang.GetResource("frmCommon", "msgSaveProjectError", "") + "\n(\"" + SingleProjectFile + "\")", MsgTitle);
                    return;
                }

                File.Copy(SingleProjectFile, strBak, true);
                int nRet = FsApi.SetExtendDataInProject(SingleProjectFile, strFsp, ProjectFolder + "\\icons\\cursor.gif",
                    ProjectFolder + "\\" + Fsp.PhotoFile, ProjectFolder + "\\inteIndex.txt",
                    (Fsp.SoundFile != "") ? ProjectFolder + "\\" + Fsp.SoundFile : "", ProjectFolder + "\\images");
                if (nRet < 0)
                {
                    File.Copy(strBak, SingleProjectFile, true);
                    MessageBox.Show(Lang.GetResource("frmCommon", "msgSaveProjectError", "") + "\n(\"" + SingleProjectFile + "\")", MsgTitle);
                }
                FsDeleteFile(strBak);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n(\"" + SingleProjectFile + "\")", MsgTitle);
            }
        }

        /// <summary>
        /// A ".bak" beside the project file means its last save never finished, so the copy taken
        /// before that save is put back. The backup lies beside the project file; the project
        /// folder is not needed to find it.
        /// </summary>
        public static void RestoreIfBakExists(string singleProjectFile, string projectFolder)
        {
            string strBak = singleProjectFile + ".bak";
            if (!File.Exists(strBak))
                return;

            try
            {
                File.Copy(strBak, singleProjectFile, true);
                File.Delete(strBak);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n(\"" + strBak + "\")", MsgTitle);
            }
        }

        /// <summary>
        /// Refuses a project file on a Mac (HFS) file system, where the project cannot be kept.
        /// </summary>
        public static bool CheckDriveType_DalvadexSpecialForMacVer(string singleProjectFile)
        {
            string strFormat = "";
            try
            {
                // The file system is the one of the longest drive root the path lies under.
                string strPath = Path.GetFullPath(singleProjectFile);
                int nRootLen = -1;
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string strRoot = drive.RootDirectory.FullName;
                    if (strRoot.Length > nRootLen && strPath.StartsWith(strRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        nRootLen = strRoot.Length;
                        strFormat = drive.DriveFormat;
                    }
                }
            }
            catch
            {
                return true;
            }

            if (strFormat.StartsWith("hfs", StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(Lang.GetResource("frmCommon", "msgDriveNotSupported", ""), MsgTitle);
                return false;
            }
            return true;
        }

        /// <summary>
        /// False when the project file, with nExtra more bytes, would reach the 2 GB a project can
        /// hold.
        /// </summary>
        public static bool CheckMediaSize(string singleProjectFile, int nExtra)
        {
            if (!File.Exists(singleProjectFile))
                return true;

            if (new FileInfo(singleProjectFile).Length + nExtra >= MAX_PROJECT_SIZE)
            {
                MessageBox.Show(Lang.GetResource("frmCommon", "msg2GB", ""), MsgTitle);
                return false;
            }
            return true;
        }
        #endregion
    }
}
