/*
 * Creates and opens project files, converting older formats before opening. NewProject asks for a
 * file name that does not exist yet and passes it to OpenProject. OpenProject upgrades the file
 * when its extension calls for it, points the Global project settings at it, creates a fresh
 * temporary working folder and initialises from it; if that fails, it restores the previous
 * project's settings. The two static lists are filled from the registry by NewProject and decide
 * the dialog's starting folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace PowerCam
{
    public static class Project
    {
        /// <summary>
        /// Project paths read from the registry; the first entry supplies the dialog's folder when
        /// no project folder is set.
        /// </summary>
        public static List<string> m_projList = new List<string>();
        public static List<string> m_dtList = new List<string>();

        public static bool NewProject()
        {
            FsRegistry.UGetAllProjSetting(m_projList, m_dtList);
            SaveFileDialog dlg = new SaveFileDialog();

            // Overwrite prompting is off because an existing file is refused below with its own
            // message.
            dlg.OverwritePrompt = false;
            if (Global.SingleProjectFolder != "")
                dlg.InitialDirectory = Global.SingleProjectFolder;
            else if (m_projList.Count > 0)
                dlg.InitialDirectory = Path.GetDirectoryName(m_projList[0]);
            dlg.FileName = "";
            dlg.Filter = "DalvoTro Project (*.ecmx)|*.ecmx";
            dlg.Title = Lang.GetResource("frmNewProject", "lNewProj", "");

            if (dlg.ShowDialog() != DialogResult.OK)
                return false;

            string strSingleProjectFile = dlg.FileName;
            if (File.Exists(strSingleProjectFile))
            {
                MessageBox.Show(Lang.GetResource("frmNewProject", "msgExist", "") + "\n(\"" + strSingleProjectFile + "\")");
                return false;
            }

            // [Mac Special]:(For Dalvadex)
            // 檢查所在磁碟機 OS type，若為 NextOS/HFS，則停止執行此功能
            if (!Global.CheckDriveType_DalvadexSpecialForMacVer(strSingleProjectFile))
                return false;
            
            // The file does not exist yet, so OpenProject initialises default values and saves
            // right after loading.
            return OpenProject(strSingleProjectFile);
        }

        public static bool OpenProject(string strNewProj)
        {
            // .fsp and .ecm paths are converted first, and opening then continues with the
            // converted file's path.
            if (IsNeedUpgrade(strNewProj))
            {
                string strUpgradeFile = "";
                if (!UpgradeProject(strNewProj, ref strUpgradeFile))
                    return false;
                else
                    strNewProj = strUpgradeFile;
            }

            Cursor.Current = Cursors.WaitCursor;

            // 暫存目前開啟的 project 資料夾，之後如果會開啟失敗，還原舊的 project
            string strFallbackPrj = Global.ProjectFolder;
            string strFallbackFile = Global.SingleProjectFile;
            string strFallbackFolder = Global.SingleProjectFolder;

            // Global.SingleProjectFile and SingleProjectFolder are set before initialisation,
            // which reads them; they are restored with the temp folder if initialisation fails.
            Global.SingleProjectFile = strNewProj;
            Global.SingleProjectFolder = Path.GetDirectoryName(strNewProj);

            // 同一個 session 若開啟多個專案的情況下，
            // 取一個不跟之前專案暫存資料夾名重複的隨機名稱，避免 cache 被前次資料影響
            do
                Global.ProjectFolder = Path.GetTempPath() + "_fsproj_" + Path.GetRandomFileName();
            while (Directory.Exists(Global.ProjectFolder));

            Global.ProjectName = "project.fsp";
            // A path with no file behind it means a new project, which gets default values.
            bool bInitDefaultValue = !File.Exists(strNewProj);
            Global.PowerCamInit();
            bool bProjNeedToSave = false;

            // On failure the previous temp folder and file settings come back and, if that folder
            // still exists, are reloaded so the earlier project stays open.
            if (!Global.InitProjectFolder(bInitDefaultValue, ref bProjNeedToSave))
            {
                Global.ProjectFolder = strFallbackPrj;
                Global.SingleProjectFile = strFallbackFile;
                Global.SingleProjectFolder = strFallbackFolder;
                if (Directory.Exists(Global.ProjectFolder))
                    Global.InitProjectFolder(false, ref bProjNeedToSave);
                Cursor.Current = Cursors.Default;
                return false;
            }

            // The old temp folder is deleted only after the new project has initialised
            // successfully.
            Global.FsDeleteFolder(strFallbackPrj);

            // 若為新專案，為了防止當機，在載入專案後，立刻存檔，寫入 XML 結構資訊。
            if (bInitDefaultValue) Global.FspSaveInSingleProj();

            FsRegistry.SaveSetting("tokens\\PowerCam", "project", Global.SingleProjectFile);
            FsRegistry.USaveProjSetting(Global.SingleProjectFile);
            Cursor.Current = Cursors.Default;
            return true;
        }

        // 專案格式不符合的檔案，需要進行專案升級
        public static bool IsNeedUpgrade(string strProject)
        {
            // The extension is compared in lower case, so ".FSP" also matches; .ecmx and any other
            // extension open directly.
            if (Path.GetExtension(strProject).ToLower() == ".fsp")
                return true;

            if (Path.GetExtension(strProject).ToLower() == ".ecm")
                return true;

            return false;
        }

        // for Upgrading from old format to ECM9
        public static bool UpgradeProject(string strProject, ref string strUpgradeFile)
        {
            // Answering No returns false and leaves strUpgradeFile as passed in.
            DialogResult res = MessageBox.Show(Lang.GetResource("frmCommon", "msgNeedToUpgrade", ""), "Version Incompatible", MessageBoxButtons.YesNo);
            if (res == DialogResult.Yes)
            {
                string srcFileNoExt = "";
                if (Path.GetExtension(strProject).ToLower() == ".fsp")
                {
                    string strProjectFolder = Path.GetDirectoryName(strProject);

                    // command fsFmtCvt.exe 1.00~1.06 (fsp)，不會檢查影音檔是否存在，
                    //  但若有影片檔，則需要進行 ECT reset，否則會造成轉檔後版本資訊不符合的結果 
                    int nHeadVer = FsApi.GetFileFormatVersion(strProjectFolder + "\\media.fs");
                    // Integer division by 0x100 drops the low byte; only the results 6 and 7 lead
                    // to the state check.
                    int nMedVer = nHeadVer / 0x100;
                    if (nMedVer == 6 || nMedVer == 7)
                    {
                        int nECTState = FsApi.GetECTState(strProjectFolder + "\\media.fs");
                        // State 1 runs fsECT.exe on the folder and continues only if the state is
                        // no longer 1 afterwards; -1 means the file could not be opened.
                        if (nECTState == 1)
                        {
                            frmExecCmd.Start(Global.AppPath + "\\fsECT.exe", "\"" + strProjectFolder + "\"");
                            if (FsApi.GetECTState(strProjectFolder + "\\media.fs") == 1)
                                return false;
                        }
                        else if (nECTState == -1)
                        {
                            MessageBox.Show("Failed to get encryption state! (open file error)", Global.MsgTitle);
                            return false;
                        }
                    }

                    // For .fsp the project is its containing folder: the converter receives the
                    // folder, and the output is named after it, so folder demo gives demo.ecmx
                    // beside it, or demo_1.ecmx, demo_2.ecmx and so on if that name is taken.
                    srcFileNoExt = strProjectFolder;
                    strProject = strProjectFolder;
                    strUpgradeFile = srcFileNoExt + ".ecmx";
                    int seq = 1;
                    while (File.Exists(strUpgradeFile))
                    {
                        strUpgradeFile = srcFileNoExt + "_" + seq.ToString() + ".ecmx";
                        seq++;
                    }

                    // command fsFmtCvt.exe 1.00~1.06 專案目錄 轉存檔名 ECM+(ECMX text)
                    frmExecCmd.Start(Global.AppPath + "\\fsFmtCvt.exe", "\"" + strProject + "\" \"" + strUpgradeFile + "\" fsp");
                }
                else if (Path.GetExtension(strProject).ToLower() == ".ecm")
                {
                    // The .ecm file converts to the same name with .ecmx, numbered as in the .fsp
                    // case when that name already exists.
                    strUpgradeFile = Path.ChangeExtension(strProject, "ecmx");
                    srcFileNoExt = Path.ChangeExtension(strProject, null); // Remove the extension
                    srcFileNoExt = Path.GetDirectoryName(strProject) + "\\" + Path.GetFileNameWithoutExtension(strProject);
                    int seq = 1;
                    while (File.Exists(strUpgradeFile))
                    {
                        strUpgradeFile = srcFileNoExt + "_" + seq.ToString() + ".ecmx";
                        seq++;
                    }

                    // command fsFmtCvt.exe 1.00~1.06 檔名(xxx.ecm) 轉存檔名 ECM+(ECMX text)
                    frmExecCmd.Start(Global.AppPath + "\\fsFmtCvt.exe", "\"" + strProject + "\" \"" + strUpgradeFile + "\" ecm");
                }
                else
                {
                    // Any other extension is converted in place, with the same path given as
                    // source and target.
                    strUpgradeFile = strProject;

                    // command fsFmtCvt.exe 1.00~1.06 檔名(xxx.ecmx) 覆蓋檔名(xxx.ecmx) ECM+(ECMX text)
                    frmExecCmd.Start(Global.AppPath + "\\fsFmtCvt.exe", "\"" + strUpgradeFile + "\" \"" + strUpgradeFile + "\" ecmX");
                }
            }
            else
                return false;

            // Success is judged only by whether the output file exists after the converter runs.
            if (!File.Exists(strUpgradeFile)) return false;

            return true;
        }

        public static bool IsDalvoTro9Installed()
        {
            // Reads from the 32-bit registry view of the local machine hive; only the exact string
            // "9" counts as installed.
            string strVersion = FsRegistry.Read(Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32), "SOFTWARE\\SymeRex", "CamInstalledVer");

            if (strVersion == "9")
                return true;
            else
                return false;
        }
    }
}
