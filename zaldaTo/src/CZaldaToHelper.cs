/*
 * Converts the current project into older player formats by calling native converters and polling
 * them from the UI thread. ConvertToDalvoTro7 fills a folder with runtime and template files, an
 * edited project.fsp and a converted media.fs, then builds thumbnails. ConvertToDalvoTro9 writes
 * one output file, staging the project data in a temp folder and embedding it after the media
 * conversion. Both first reject unsupported input and rewrite the major part of the project's ver
 * attribute. They then start a conversion and loop on GetConvertTime, pumping messages so the
 * caller's cancel flag, passed by ref, can change.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using PowerCam;
using Guid = System.Guid;

namespace zaldaTo
{
    public static class CZaldaToHelper
    {
        [DllImport("FmtConvert.dll", CharSet = CharSet.Unicode, EntryPoint = "E10DowngradeE7")]
        private static extern int E10DowngradeE7(string strFileNameE10, string strFileNameDowngrade);

        /// <summary>
        /// Asks the running conversion to stop; the polling loop still waits for GetConvertTime to
        /// turn negative.
        /// </summary>
        [DllImport("FmtConvert.dll", EntryPoint = "StopConvert")]
        private static extern int StopConvert();


        /// <summary>
        /// Polled as progress, which is divided by FsApi.GetLength for a percent: zero or more
        /// while the conversion runs, negative once it ends, with -0x100 leading to the msg2GB
        /// message.
        /// </summary>
        [DllImport("FmtConvert.dll", EntryPoint = "GetConvertTime")]
        private static extern int GetConvertTime();

        /// <summary>
        /// Writes thumbnails for the positions listed in strThumbList; the strings are marshalled
        /// as ANSI.
        /// </summary>
        [DllImport("ImageMagicWrapper.dll", EntryPoint = "ThumbCreate2", CharSet = CharSet.Ansi)]
        private static extern int ThumbCreate2(string strFs, string strThumbList, string strDir, int nWidth, int nHeight);

        /// <summary>
        /// Polled until it returns -1, which ends the thumbnail wait.
        /// </summary>
        [DllImport("ImageMagicWrapper.dll", EntryPoint = "ThumbTime")]
        private static extern int ThumbTime();


        /// <summary>
        /// This fills strDalvoTro7Folder in order: checks, runtime and template files, the edited
        /// project.fsp, media.fs, then thumbnails. It returns true only when the media conversion
        /// ends without a cancel or the size error.
        /// </summary>
        public static bool ConvertToDalvoTro7(Form pForm, Label txtConvert, ProgressBar ProgressBar1, string strCancel, string strConvertDalvoTro7, string strDalvoTro7Folder, ref bool bCancel, MSG_TYPE mtMsgType)
        {
            int width = 0;
            int height = 0;
            // A frame wider than 1920 or taller than 1080 is refused before anything is written.
            Global.Fsp.GetFileHeaderDim(ref width, ref height);

            if (width > 1920 || height > 1080)
            {
                switch (mtMsgType)
                {
                    case MSG_TYPE.UPLOAD:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportHighResToUpload", "");
                        break;

                    case MSG_TYPE.EXPORT:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportHighRes", "");
                        break;

                    default:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportHighRes", "");
                        break;
                }
                MessageBox.Show(pForm, txtConvert.Text);
                return false;
            }

            System.IO.FileInfo FsFile = new System.IO.FileInfo(Global.SingleProjectFile);
            // The limit is 1.8 GiB, i.e. 1932735283.2 bytes, compared against the single project
            // file's size.
            if (FsFile.Length > 1.8 * 1024 * 1024 * 1024)
            {
                switch (mtMsgType)
                {
                    case MSG_TYPE.UPLOAD:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportLargeFileToUpload", "");
                        break;

                    case MSG_TYPE.EXPORT:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportLargeFile", "");
                        break;

                    default:
                        txtConvert.Text = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportLargeFile", "");
                        break;
                }
                MessageBox.Show(pForm, txtConvert.Text);
                return false;
            }

            //強制檢查老師的解析度必須是4:3 --> 160x120, 240x180, 320x240
            int lTWidth = 0;
            int lTHieght = 0;
            // Width and height both 0 pass. Otherwise the pair must match one of the three sizes
            // exactly, so 320x180, or 0x120, is refused.
            Global.Fsp.GetVideoResolution(ref lTWidth, ref lTHieght);

            if (((lTWidth != 0) || (lTHieght != 0)) && ((lTWidth != 160) || (lTHieght != 120)) && ((lTWidth != 240) || (lTHieght != 180)) && ((lTWidth != 320) || (lTHieght != 240)))
            {
                txtConvert.Text = Lang.GetResource("frmExportDalvoTro9", "msgOnlySupportFixedTeacherVideo", "");
                MessageBox.Show(pForm, txtConvert.Text);
                return false;
            }

            // The template is copied after the runtime files, so its files replace same-named
            // ones.
            Global.FsCopyFolder(Global.AppPath + "\\encfiles_e7", strDalvoTro7Folder, true);
            // When the chosen template folder is missing, this falls back to "default" and stores
            // that in Global.Fsp.Template.
            if (!Directory.Exists(Global.AppPath + "\\template_e7\\" + Global.Fsp.Template))
                Global.Fsp.Template = "default";

            Global.FsCopyFolder(Global.AppPath + "\\template_e7\\" + Global.Fsp.Template, strDalvoTro7Folder, true);
            Global.FsDeleteFile(strDalvoTro7Folder + "\\index.jpg");
            Global.FsDeleteFile(strDalvoTro7Folder + "\\pic.jpg");

            // Extracts project.fsp, cursor, photo, index text and background sound into the
            // folder; a missing project.fsp makes Load below throw.
            int retValu = FsApi.GetExtendDataFromProject(Global.SingleProjectFile, strDalvoTro7Folder + "\\project.fsp", strDalvoTro7Folder + "\\icons\\cursor.gif", strDalvoTro7Folder + "\\photo.gif", strDalvoTro7Folder + "\\inteIndex.txt", strDalvoTro7Folder + "\\BGM.fsa", "");

            string strWarningMsg = "";
            XmlDocument docCurrentVersion;
            docCurrentVersion = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities named in the file.
            docCurrentVersion.XmlResolver = null;
            docCurrentVersion.Load(strDalvoTro7Folder + "\\project.fsp");

            // Unlike the earlier checks, this one runs after files were copied, so it removes the
            // whole output folder.
            if (HasTheme(docCurrentVersion) == true)
            {
                txtConvert.Text = Lang.GetResource("frmExportDalvoTro9", "msgNotSupportTheme", "");
                MessageBox.Show(pForm, txtConvert.Text);
                Global.FsDeleteFolder(strDalvoTro7Folder);
                return false;
            }

            // The BGM warning is added whenever BGM.fsa was extracted; the sound setting is
            // cleared only if its node exists. Paths selected from DocumentElement omit the root
            // name, while those selected from the document start with powercam.
            if (File.Exists(strDalvoTro7Folder + "\\BGM.fsa"))
            {
                //取得project.fsp --> project/configure/sound是空，就不用處理
                strWarningMsg = Lang.GetResource("frmExportDalvoTro7", "msgNotSupportBGM", "");

                XmlElement configureSound = (XmlElement)docCurrentVersion.DocumentElement.SelectSingleNode("project/configure/sound");
                if (configureSound != null)
                {
                    //project.fsp中的project/configure/sound做清除
                    configureSound.InnerText = "";
                }
            }

            //取得project.fsp --> powercam/project/note是空就不用警告
            XmlElement xmlNote = (XmlElement)docCurrentVersion.SelectSingleNode("powercam/project/note");
            // Note, zoom and subtitle follow one pattern: warn only when the element has children,
            // join the warnings with newlines, then RemoveAll, which drops its attributes too.
            if (xmlNote != null && xmlNote.ChildNodes.Count > 0)
            {
                if (strWarningMsg != "")
                    strWarningMsg += "\n";

                strWarningMsg += Lang.GetResource("frmExportDalvoTro7", "msgNotSupportNote", "");
                //project.fsp中的powercam/project/note做清除
                xmlNote.RemoveAll();
            }

            //取得project.fsp --> powercam/project/zoom是空就不用警告
            XmlElement xmlZoom = (XmlElement)docCurrentVersion.SelectSingleNode("powercam/project/zoom");
            if (xmlZoom != null && xmlZoom.ChildNodes.Count > 0)
            {
                if (strWarningMsg != "")
                    strWarningMsg += "\n";

                strWarningMsg += Lang.GetResource("frmExportDalvoTro7", "msgNotSupportZoom", "");
                //project.fsp中的powercam/project/zoom做清除
                xmlZoom.RemoveAll();
            }

            //取得project.fsp --> powercam/project/subtitle是空就不用警告
            XmlElement xmlSubtitle = (XmlElement)docCurrentVersion.SelectSingleNode("powercam/project/subtitle");
            if (xmlSubtitle != null && xmlSubtitle.ChildNodes.Count > 0)
            {
                if (strWarningMsg != "")
                    strWarningMsg += "\n";

                strWarningMsg += Lang.GetResource("frmExportDalvoTro7", "msgNotSupportSubtitle", "");
                //project.fsp中的powercam/project/subtitle做清除
                xmlSubtitle.RemoveAll();
            }

            // These warnings do not stop the export; they are shown once, together.
            if (strWarningMsg != "")
            {
                MessageBox.Show(pForm, strWarningMsg);
            }

            string Ver = docCurrentVersion.DocumentElement.GetAttribute("ver");
            string[] aPart;
            // Only the major part is replaced: "10.2.1" becomes "7.2.1", and a missing ver gives
            // "" and so "7".
            aPart = (Ver).Split('.');
            Ver = "7";
            for (int i = 1; i < aPart.Length; i++)
            {
                Ver += "." + aPart[i];
            }
            //換成DalvoTro7的專案檔版本號
            docCurrentVersion.DocumentElement.SetAttribute("ver", Ver);


            //更名回最舊格式的圖檔名稱，因為最舊的Video playr才看的懂index.jpg
            XmlElement elemPhoto = (XmlElement)docCurrentVersion.DocumentElement.SelectSingleNode("project/configure/photo");
            // The configure/photo element must exist, or this line throws. If the file it names is
            // not in the folder, the extracted photo.gif is renamed to that name.
            string lPhoto = elemPhoto.InnerText;
            if (File.Exists(strDalvoTro7Folder + "\\" + lPhoto) == false)
                Global.FsMoveFile(strDalvoTro7Folder + "\\photo.gif", strDalvoTro7Folder + "\\" + lPhoto, true);

            //調整audio為OGG格式
            XmlElement elemAudioFmt = (XmlElement)docCurrentVersion.DocumentElement.SelectSingleNode("project/configure/profile/audio/codec");
            // The codec element must exist as well, or this line throws.
            elemAudioFmt.InnerText = "OGG";

            //存下這個修改過的project.fsp
            docCurrentVersion.Save(strDalvoTro7Folder + "\\project.fsp");


            // Reset before starting, so a true left from an earlier run does not stop this
            // conversion at once.
            bCancel = false;
            // Starts writing media.fs; the loop below polls it until GetConvertTime turns
            // negative.
            retValu = E10DowngradeE7(Global.SingleProjectFile, strDalvoTro7Folder + "\\media.fs");

            int lTotalConvertTime = FsApi.GetLength(Global.SingleProjectFile);
            retValu = GetConvertTime();

            while (retValu >= 0)
            {
                // 100L widens the product to long so retValu * 100 cannot overflow int, and a
                // lTotalConvertTime of 0 throws DivideByZeroException. Example: 45000 of 180000
                // gives 25 and "25.00%".
                ProgressBar1.Value = (int)(retValu * 100L / lTotalConvertTime);
                double Progress = 100.0 * retValu / lTotalConvertTime;

                txtConvert.Text = strConvertDalvoTro7 + " ... " + Progress.ToString("00.00") + "%";
                // bCancel is the caller's field passed by ref, and the DoEvents below runs its
                // Cancel click, which sets it. StopConvert is then called on every tick until the
                // conversion reports its end.
                if (bCancel)
                {
                    StopConvert();
                    txtConvert.Text = strConvertDalvoTro7 + " ... " + strCancel;
                }
                Application.DoEvents();
                Thread.Sleep(100);

                retValu = GetConvertTime();
            }

            // On the size error, the message is shown and the method returns false at its end.
            if (retValu == -0x100)
                txtConvert.Text = strConvertDalvoTro7 + " ... " + Lang.GetResource("frmExportDalvoTro7", "msg2GB", "");
            else
            {
                if (bCancel)
                {
                    // On cancel, it waits a second, then removes the whole output folder.
                    Thread.Sleep(1000);
                    Global.FsDeleteFolder(strDalvoTro7Folder);
                    return false;
                }
                else
                {
                    ProgressBar1.Value = 100;
                    txtConvert.Text = strConvertDalvoTro7 + " ... 100.00%";

                    string strThumbList;
                    strThumbList = strDalvoTro7Folder + "\\thumbList.txt";

                    Global.FsDeleteFile(strThumbList);

                    // Writes one position per line for each index whose Pos is above -1; the list
                    // file is deleted before this and after the thumbnail run.
                    using (StreamWriter streamWriter = new StreamWriter(strThumbList, false, Encoding.Default))
                    {
                        foreach (FspIndex index in Global.Fsp.IndexList)
                        {
                            if (index.Pos > -1)
                                streamWriter.WriteLine(index.Pos.ToString());
                        }
                    }


                    ThumbCreate2(strDalvoTro7Folder + "\\media.fs", strThumbList, "thumbnails", 120, 90);
                    // Waits, pumping messages every 200 ms, until ThumbTime returns -1; bCancel is
                    // not read here.
                    for (int nThumbTime = ThumbTime(); nThumbTime != -1; nThumbTime = ThumbTime())
                    {
                        Application.DoEvents();
                        Thread.Sleep(200);
                    }
                    Global.FsDeleteFile(strThumbList);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns true when themescfg sets a default theme, or any item sets a themeID, that is
        /// non-empty and not Guid.Empty's string form; both converters refuse such projects.
        /// </summary>
        private static bool HasTheme(XmlDocument docCurrentVersion)
        {
            XmlElement themBlocks = (XmlElement)docCurrentVersion.SelectSingleNode("powercam/project/themescfg");
            if (themBlocks != null)
            {
                //先確認「default theme 有沒有指定」.
                {
                    XmlAttribute attrDefault = themBlocks.Attributes["DefaultThemeID"];
                    if (attrDefault != null)
                    {
                        string strGUID = attrDefault.InnerText;
                        if (!string.IsNullOrEmpty(strGUID) && (strGUID) != System.Guid.Empty.ToString())
                        {
                            return (true);
                        }
                    }
                }

                //再檢查「逐頁」有沒有設定.
                {
                    XmlNodeList pages = themBlocks.SelectNodes("item");
                    for (int j = 0; j < pages.Count; j++)
                    {
                        XmlElement page = (XmlElement)pages[j];
                        XmlAttribute attrID = page.Attributes["themeID"];
                        if (attrID != null)
                        {
                            string strGUID = attrID.InnerText;
                            if (!string.IsNullOrEmpty(strGUID) && (strGUID) != System.Guid.Empty.ToString())
                            {
                                return (true);
                            }
                        }
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Uses the same teacher video check, theme check, version rewrite and polling as
        /// ConvertToDalvoTro7, without the frame size, file size, BGM, note, zoom and subtitle
        /// steps. The result is the single file strDalvoTro9File.
        /// </summary>
        public static bool ConvertToDalvoTro9(Form pForm, Label txtConvert, ProgressBar ProgressBar1, string strCancel, string strConvertDalvoTro9, string strDalvoTro9File, ref bool bCancel, MSG_TYPE mtMsgType)
        {
            //強制檢查老師的解析度必須是4:3 --> 160x120, 240x180, 320x240
            int lTWidth = 0;
            int lTHieght = 0;
            Global.Fsp.GetVideoResolution(ref lTWidth, ref lTHieght);

            if (((lTWidth != 0) || (lTHieght != 0)) && ((lTWidth != 160) || (lTHieght != 120)) && ((lTWidth != 240) || (lTHieght != 180)) && ((lTWidth != 320) || (lTHieght != 240)))
            {
                txtConvert.Text = Lang.GetResource("frmExportDalvoTro9", "msgOnlySupportFixedTeacherVideo", "");
                MessageBox.Show(pForm, txtConvert.Text);
                return false;
            }

            //因為ec9要加密，先存到暫存資料夾中
            string strTempFsPath = "";
            do
            {
                // Random names are retried until one does not exist, so each run gets its own
                // folder.
                strTempFsPath = System.IO.Path.GetTempPath() + "_fsproj_" + System.IO.Path.GetRandomFileName();
            } while (System.IO.Directory.Exists(strTempFsPath));
            System.IO.Directory.CreateDirectory(strTempFsPath);

            // Unlike the DalvoTro7 path, images are extracted too, into an images subfolder.
            int retValu = FsApi.GetExtendDataFromProject(Global.SingleProjectFile, strTempFsPath + "\\project.fsp", strTempFsPath + "\\cursor.gif", strTempFsPath + "\\photo.gif", strTempFsPath + "\\inteIndex.txt", strTempFsPath + "\\BGM.fsa", strTempFsPath + "\\images");

            XmlDocument docCurrentVersion;
            docCurrentVersion = new XmlDocument();
            docCurrentVersion.XmlResolver = null;
            docCurrentVersion.Load(strTempFsPath + "\\project.fsp");
            // At this point only the temp folder exists, so only it is removed.
            if (HasTheme(docCurrentVersion) == true)
            {
                txtConvert.Text = Lang.GetResource("frmExportDalvoTro9", "msgNotSupportTheme", "");
                MessageBox.Show(pForm, txtConvert.Text);

                Global.FsDeleteFolder(strTempFsPath);
                return false;
            }

            string Ver = docCurrentVersion.DocumentElement.GetAttribute("ver");
            string[] aPart;
            aPart = (Ver).Split('.');
            // "10.2.1" becomes "9.2.1".
            Ver = "9";
            for (int i = 1; i < aPart.Length; i++)
            {
                Ver += "." + aPart[i];
            }
            docCurrentVersion.DocumentElement.SetAttribute("ver", Ver);

            docCurrentVersion.Save(strTempFsPath + "\\project.fsp");

            bCancel = false;
            // Converts straight into the output file; the edited project.fsp stays in the temp
            // folder until the embed below.
            retValu = E10DowngradeE9(Global.SingleProjectFile, strDalvoTro9File);

            int lTotalConvertTime = FsApi.GetLength(Global.SingleProjectFile);
            retValu = GetConvertTime();
            while (retValu >= 0)
            {
                ProgressBar1.Value = (int)(retValu * 100L / lTotalConvertTime);
                double Progress = 100.0 * retValu / lTotalConvertTime;

                txtConvert.Text = strConvertDalvoTro9 + " ... " + Progress.ToString("00.00") + "%";
                if (bCancel)
                {
                    StopConvert();
                    txtConvert.Text = strConvertDalvoTro9 + " ... " + strCancel;
                }
                Application.DoEvents();
                Thread.Sleep(100);

                retValu = GetConvertTime();
            }

            // The size error, a cancel and a failed embed all reach the cleanup at the end, which
            // removes the temp folder and any partial output file.
            if (retValu == -0x100)
                txtConvert.Text = strConvertDalvoTro9 + " ... " + Lang.GetResource("frmExportDalvoTro9", "msg2GB", "");
            else
            {
                if (bCancel)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    ProgressBar1.Value = 100;
                    txtConvert.Text = strConvertDalvoTro9 + " ... 100.00%";

                    //因為剛才fs轉6(E10DowngradeE9)成output.fs時有加密，
                    //但是bgm、photo、cursor、inteIndex、images等檔並沒有，但是ec9想要呼叫FsApi.GetExtendDataFromProject()要拿來自己用，所以先存到暫存資料夾裡，等真正要取用的時候再加密
                    // A failed embed falls through to the cleanup below, as a cancel does.
                    if (SetExtendDataInProject_v9(strDalvoTro9File,
                                            strTempFsPath + "\\project.fsp",
                                            strTempFsPath + "\\cursor.gif",
                                            strTempFsPath + "\\photo.gif",
                                            strTempFsPath + "\\inteIndex.txt",
                                            strTempFsPath + "\\BGM.fsa",
                                            strTempFsPath + "\\images") >= 0)
                    {
                        // The temp folder is removed only after its files have been embedded into
                        // strDalvoTro9File.
                        Global.FsDeleteFolder(strTempFsPath);

                        return true;
                    }
                }
            }

            Global.FsDeleteFolder(strTempFsPath);
            if (File.Exists(strDalvoTro9File))
                File.Delete(strDalvoTro9File);
            return false;
        }


        [DllImport("FmtConvert.dll", CharSet = CharSet.Unicode, EntryPoint = "E10DowngradeE9")]
        private static extern int E10DowngradeE9(string strFileNameE10, string strFileNameDowngrade);

        [DllImport("FmtConvert.dll", CharSet = CharSet.Unicode, EntryPoint = "SetExtendDataInProject_v9")]
        private static extern int SetExtendDataInProject_v9(string projectFileName, string fspFileName, string csrPicFileName, string photoFileName, string inteIndexFileName, string BGMFileName, string ImageFolder);

        /// <summary>
        /// Picks upload or export wording only in ConvertToDalvoTro7's frame size and file size
        /// messages; the other messages are the same for both.
        /// </summary>
        public enum MSG_TYPE
        {
            UPLOAD,
            EXPORT
        }
    }
}
