/*
 * Loads a screen-recording project description from an XML file into public fields and lists,
 * edits those lists in memory, and writes everything back into the same XML document. Load reads
 * the abstract, configure, profile, server, uuid, index, zoom and files sections, normalizes
 * positions to 100 ms steps and can save the corrected file at once. Save copies every field back
 * into m_xml, rebuilds the index, zoom and files children, writes a temporary file and moves it
 * over the target. FileList holds consecutive timeline segments, each [nSrcPos, nSrcPosEnd) mapped
 * onto its own media files. Duration, MaxScreenSize and the lookup helpers all derive from
 * FileList.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace PowerCam
{
    /// <summary>
    /// One instance holds one project: the XmlDocument it was loaded from (m_xml) plus the parsed
    /// values. Save edits that same document in place, so any XML content this class does not model
    /// survives a Load/Save round trip, except in old-project mode.
    /// </summary>
    public class ProjectFsp
    {
        /// <summary>
        /// Version of the project
        /// </summary>
        public string Version = "";
        /// <summary>
        /// Title
        /// </summary>
        public string Title = "";
        /// <summary>
        /// Author
        /// </summary>
        public string Author = "";
        /// <summary>
        /// Manager
        /// </summary>
        public string Manager = "";
        /// <summary>
        /// Company
        /// </summary>
        public string Company = "";
        /// <summary>
        /// Category
        /// </summary>
        public string Category = "";
        /// <summary>
        /// Keywords
        /// </summary>
        public string Keywords = "";
        /// <summary>
        /// Comments
        /// </summary>
        public string Comments = "";
        /// <summary>
        /// AudioSampleRate
        /// </summary>
        public string AudioSampleRate = "";
        /// <summary>
        /// AudioBitrate
        /// </summary>
        public string AudioBitrate = "";
        /// <summary>
        /// VideoBitrate
        /// </summary>
        public string VideoBitrate = "";
        /// <summary>
        /// VideoSize
        /// </summary>
        public string VideoSize = "";
        /// <summary>
        /// VideoPreview
        /// </summary>
        public string VideoPreview = "";
        /// <summary>
        /// VideoRatio
        /// </summary>
        public string VideoRatio = "";
        /// <summary>
        /// VideoPosition
        /// </summary>
        public string VideoPosition = "";
        /// <summary>
        /// MaxScreenSize
        /// </summary>
        public string MaxScreenSize = "";
        /// <summary>
        /// ScreenName
        /// </summary>
        public string ScreenName = "";
        /// <summary>
        /// Template
        /// </summary>
        public string Template = "";
        /// <summary>
        /// PhotoSize
        /// </summary>
        public string PhotoSize = "";
        /// <summary>
        /// PhotoFile
        /// </summary>
        public string PhotoFile = "";
        /// <summary>
        /// SoundVolume
        /// </summary>
        public string SoundVolume = "";
        /// <summary>
        /// SoundFile
        /// </summary>
        public string SoundFile = "";
        /// <summary>
        /// SoundBitrate
        /// </summary>
        public string SoundBitrate = "";
        /// <summary>
        /// SoundRepeat
        /// </summary>
        public string SoundRepeat = "";
        /// <summary>
        /// ShowCursor
        /// </summary>
        public string ShowCursor = "";
        /// <summary>
        /// RealCursor
        /// </summary>
        public string RealCursor = "";
        /// <summary>
        /// YellowCursor
        /// </summary>
        public string CursorYellowBG = "";
        /// <summary>
        /// CursorClickRedBorder
        /// </summary>
        public string CursorClickRedBorder = "";
        /// <summary>
        /// ScipServerUrl
        /// </summary>
        public string ScipServerUrl = "";
        /// <summary>
        /// ScipServerFolderID
        /// </summary>
        public string ScipServerFolderID = "";
        /// <summary>
        /// ScipServerContentID
        /// </summary>
        public string ScipServerContentID = "";
        /// <summary>
        /// ProjectUUID
        /// </summary>
        public string ProjectUUID = Guid.NewGuid().ToString();
        /// <summary>
        /// Indexes
        /// </summary>
        public List<FspIndex> IndexList = new List<FspIndex>();
        /// <summary>
        /// IndexType
        /// </summary>
        public string IndexType = "";
        /// <summary>
        /// Zoom keyframes, read from and written to the zoom element's item children; Save always
        /// writes the whole list back, replacing every child.
        /// </summary>
        public List<ZoomPosInfo> ZoomList = new List<ZoomPosInfo>();
        /// <summary>
        /// Timeline segments in playback order; AddFile and AdjustPosForSplit keep each nSrcPos
        /// equal to the previous nSrcPosEnd, starting at 0, and the lookup methods below scan it in
        /// that order.
        /// </summary>
        public List<ProjectFileInfo> FileList = new List<ProjectFileInfo>();

        /// <summary>
        /// Bit flags stored in the root element's Attribute attribute; 0 when the attribute is
        /// missing. GetFreeTag and SetFreeTag test and set the FSA_EmbedCursorNeedRelease bit.
        /// </summary>
        public int Attribute;
        /// <summary>
        /// Duration
        /// </summary>
        private string m_duration = "0:00:00.000";
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName
        {
            // Set only after a successful Load; stays empty for a new instance or a failed load,
            // which makes a parameterless Save write to an empty path.
            get
            {
                return m_file;
            }
        }
        /// <summary>
        /// Duration
        /// </summary>
        public int Duration
        {
            // Converts the stored text duration to milliseconds through FsTime, so each read
            // parses the string again.
            get
            {
                return FsTime.GetMillisec(m_duration);
            }
            // Stores milliseconds back as text through FsTime; Load and Save keep this text and
            // write it as the index element's duration attribute.
            set
            {
                m_duration = FsTime.GetString(value, "ms", false, false);
            }
        }
        /// <summary>
        /// Path of the loaded project; Save falls back to it when called without a file name.
        /// </summary>
        private string m_file = "";
        /// <summary>
        /// The live project document; Save edits and writes it, and ExportNotePauseVideoInfo and
        /// the remux checks read note and subtitle data straight from it.
        /// </summary>
        private XmlDocument m_xml = new XmlDocument();

        /// <summary>
        /// Set by Load when it reads an old project; makes the next Save rebuild the document from
        /// default.fsp and graft the cloned nodes below back in, then it is cleared.
        /// </summary>
        private bool m_bOldProject = false;
        /// <summary>
        /// Deep copy of the old project's note element, taken in Load so it survives Save replacing
        /// the document with the template.
        /// </summary>
        private XmlNode m_OldNotes = null;
        private XmlNode m_OldNotesDefault = null;
        private XmlNode m_OldQuiz = null;
        private XmlNode m_OldSubTitle = null;
        private XmlNode m_OldThemesCfg = null;
        private XmlNode m_OldThemes = null;

        /// <summary>
        /// Exposes the live document itself, so callers that change it change what the next Save
        /// writes.
        /// </summary>
        public XmlDocument XmlDoc
        {
            get
            {
                return m_xml;
            }
        }
        /// <summary>
        /// strPos must be numeric or Convert.ToInt32 throws. An iBefore inside 0..Count-1 inserts
        /// before that entry; -1 or any value out of range appends at the end.
        /// </summary>
        public void AddIndex(string strTitle, string strPos, string strDate, string strUrl = "",
                             string strLen = "", string strEnd = "", bool bSelected = false, int iBefore = -1)
        {
            FspIndex OneIndex = new FspIndex();

            OneIndex.Title = strTitle;
            OneIndex.Pos = Convert.ToInt32(strPos);
            OneIndex.RecDate = strDate;
            OneIndex.Url = strUrl;
            OneIndex.PosEnd = strEnd;
            OneIndex.Length = strLen;
            OneIndex.Selected = bSelected;
            if (iBefore >= 0 && iBefore < IndexList.Count)
            {
                IndexList.Insert(iBefore, OneIndex);
                return;
                                         }

            IndexList.Add(OneIndex);
        }
        public void RemoveIndex(int n = -99)
        {
            // -99 is the sentinel for clearing the whole list; any other value removes one entry
            // and throws if it is out of range.
            if (n == -99)
            {
                IndexList.Clear();
            }
            else
            {
                IndexList.RemoveAt(n);
            }
        }
        public void SetLastItem(string title, int pos, string recDate, string url = "")
        {
            // Requires at least one index; an empty list throws here. The entry is changed in
            // place, so its other fields stay as they were.
            FspIndex index = IndexList[IndexList.Count - 1];
            index.Title = title;
            index.Pos = pos;
            index.RecDate = recDate;
            // An empty url leaves the existing Url untouched instead of clearing it.
            if (url != "")
            {
                index.Url = url;
            }
        }
        /// <summary>
        /// 读入项目描述文档
        /// </summary>
        /// <param name="fileName">项目名</param>
        /// <returns>true：成功；false：失败</returns>
        public bool Load(string fileName, bool bOldProject = false, string strProjectAlias = "project/")
        {
            // Names the section being parsed; the catch handlers put it into the error message so
            // the user sees where reading stopped.
            string strErrPos = "";
            // Set whenever Load corrects or drops data; at the end a non-old project is saved back
            // to disk at once.
            bool bNeedSave = false;

            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                strErrPos = "load xml";
                // No resolver, so external entities and DTD references in the project file are not
                // fetched.
                m_xml.XmlResolver = null;
                m_xml.Load(fileName);

                m_bOldProject = bOldProject;

                XmlElement rootNode = m_xml.DocumentElement;

                // These defaults hold only where the matching element or attribute is optional
                // below; required values overwrite them, and a missing required element throws
                // into the outer catch.
                strErrPos = "set default value";
                Title = "DalvoTro Title";
                Template = "default";
                PhotoFile = "photo.gif";
                PhotoSize = "160x120";
                SoundFile = "";
                SoundVolume = "30";
                SoundBitrate = "64";
                SoundRepeat = "1";
                AudioSampleRate = "48000";
                AudioBitrate = "64";
                VideoBitrate = "96";
                VideoSize = "";
                VideoPreview = "0";
                VideoRatio = "100";
                VideoPosition = "0";
                ShowCursor = "1";
                RealCursor = "0";
                CursorYellowBG = "0";
                CursorClickRedBorder = "0";


                // The root must carry a ver attribute; for a non-old project the major part must
                // be 10, otherwise Load returns false without an error message.
                Version = rootNode.Attributes["ver"].InnerText;
                Attribute = 0;

                if (rootNode.HasAttribute("Attribute"))
                    Attribute = Convert.ToInt32(rootNode.Attributes["Attribute"].InnerText);

                string[] verStr = Version.Split('.');
                if (!bOldProject && int.Parse(verStr[0]) != 10)
                    return false;

                strErrPos = "abstract";
                XmlNode subNode = rootNode.SelectSingleNode(strProjectAlias + "abstract");
                Title = subNode["title"].InnerText;
                Author = subNode["author"].InnerText;
                Manager = subNode["manager"].InnerText;
                Company = subNode["company"].InnerText;
                Category = subNode["category"].InnerText;
                Keywords = subNode["keywords"].InnerText;
                Comments = subNode["comments"].InnerText;


                strErrPos = "configure";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "configure");
                Template = subNode["template"].InnerText;
                PhotoFile = subNode["photo"].InnerText;
                PhotoSize = subNode["photo"].Attributes["size"].InnerText;
                SoundFile = subNode["sound"].InnerText;
                SoundVolume = subNode["sound"].Attributes["volume"].InnerText;

                // For a 9.0.x file older than build 180522 the volume is scaled by ten (for
                // example 3 becomes 30) and the version is raised, so the conversion runs only
                // once per file.
                if ((verStr.Length == 3) && (verStr[0] == "9") && (verStr[1] == "0") && (Convert.ToInt32(verStr[2]) < 180522))
                {
                    SoundVolume = (Convert.ToInt32(SoundVolume) * 10).ToString();
                    Version = "9.0.180522";
                    rootNode.Attributes["ver"].InnerText = Version;

                    bNeedSave = true;
                }

                // Bitrate and repeat are optional; when missing, the defaults 64 and 1 set above
                // are kept.
                if (subNode["sound"].Attributes["bitrate"] != null)
                {
                    SoundBitrate = subNode["sound"].Attributes["bitrate"].InnerText;
                }

                if (subNode["sound"].Attributes["repeat"] != null)
                {
                    SoundRepeat = subNode["sound"].Attributes["repeat"].InnerText;
                }

                // A project without showcursor gets the element added and fsc.js copied next to
                // the project file, replacing one already there.
                if (subNode["showcursor"] == null)
                {
                    subNode.AppendChild(m_xml.CreateElement("showcursor"));
                    File.Copy(Global.AppPath + @"\encfiles\fsc.js", Path.GetDirectoryName(fileName) + @"\fsc.js", true);
                }
                else
                {
                    // When showcursor was just added it is empty and ShowCursor keeps the default
                    // "1".
                    ShowCursor = subNode["showcursor"].InnerText;
                }

                if (subNode["realcursor"] != null)
                {
                    RealCursor = subNode["realcursor"].InnerText;
                }

                if (subNode["cursorYellowBG"] != null)
                {
                    CursorYellowBG = subNode["cursorYellowBG"].InnerText;
                }

                if (subNode["cursorClickRedBorder"] != null)
                {
                    CursorClickRedBorder = subNode["cursorClickRedBorder"].InnerText;
                }
                
                strErrPos = "Configure.profile.audio";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "configure/profile/audio");
                // samplerate is required here, while bitrate is optional and falls back to "64".
                AudioSampleRate = subNode["samplerate"].InnerText.Trim();
                if (subNode.SelectSingleNode("bitrate") != null)
                {
                    AudioBitrate = subNode["bitrate"].InnerText.Trim();
                }

                strErrPos = "Configure.profile.video";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "configure/profile/video");
                VideoBitrate = subNode["bitrate"].InnerText.Trim();
                VideoSize = subNode["size"].InnerText.Trim();
                VideoPreview = subNode["preview"].InnerText.Trim();
                if (subNode["ratio"] != null)
                {
                    VideoRatio = subNode["ratio"].InnerText.Trim();
                }
                if (subNode["position"] != null)
                {
                    VideoPosition = subNode["position"].InnerText.Trim();
                }

                // Old projects are mapped onto the three supported profiles: a bitrate other than
                // 96, 192 or 320 is derived from the size (320x240 gives 320, 240x180 gives 192,
                // anything else 96), and a size outside the three supported ones, empty aside, is
                // reset to 160x120 at 96.
                if (bOldProject)
                {
                    if (VideoBitrate != "96" && VideoBitrate != "192" && VideoBitrate != "320")
                    {
                        bNeedSave = true;
                        if (VideoSize == "320x240")
                        {
                            VideoBitrate = "320";
                        }
                        else if (VideoSize == "240x180")
                        {
                            VideoBitrate = "192";
                        }
                        else
                        {
                            VideoBitrate = "96";
                        }
                    }
                    if (VideoSize != "" && VideoSize != "160x120" && VideoSize != "240x180" && VideoSize != "320x240")
                    {
                        bNeedSave = true;

                        VideoSize = "160x120";
                        VideoBitrate = "96";
                    }
                }

                strErrPos = "Configure.profile.screen";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "configure/profile/screen");
                // The screen profile is optional here; without it MaxScreenSize keeps its previous
                // value, and Save adds the node later.
                if(subNode != null)
                {
                    MaxScreenSize = subNode["size"].InnerText.Trim();
                    // A missing name element is appended empty so later code finds it; a present
                    // one is decoded through Global.HexToStr.
                    if (subNode.SelectSingleNode("name") == null)
                    {
                        ScreenName = "";
                        subNode.AppendChild(m_xml.CreateElement("name"));
                    }
                    else
                    {
                        ScreenName = Global.HexToStr(subNode["name"].InnerText);
                    }
                }

                strErrPos = "Configure.scipinfo";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "scipinfo/server");
                // All three server children must exist to be used; otherwise the values are reset,
                // with contentID defaulting to "0" rather than empty.
                if (subNode != null
                          && subNode["url"] != null
                          && subNode["folderID"] != null
                          && subNode["contentID"] != null)
                {
                    ScipServerUrl = subNode["url"].InnerText.Trim();
                    ScipServerFolderID = subNode["folderID"].InnerText.Trim();
                    ScipServerContentID = subNode["contentID"].InnerText.Trim();
                }
                else
                {
                    ScipServerUrl = "";
                    ScipServerFolderID = "";
                    ScipServerContentID = "0";
                }

                // uuid
                subNode = rootNode.SelectSingleNode(strProjectAlias + "uuid");
                // A project without a uuid gets a new random one, which Save then writes into the
                // file.
                if (subNode != null)
                {
                    ProjectUUID = subNode.InnerText;
                }
                else
                {
                    ProjectUUID = Guid.NewGuid().ToString();
                }

                strErrPos = "index";
                subNode = rootNode.SelectSingleNode(strProjectAlias + "index");
                // The index element and both its type and duration attributes are required; a
                // missing one throws into the outer catch.
                IndexType = subNode.Attributes["type"].InnerText;
                strErrPos = "index.duration";
                m_duration = subNode.Attributes["duration"].InnerText;
                // Duration is cut down to a multiple of 100 ms, for example 12345 becomes 12300,
                // matching the 100 ms step used for index positions.
                int iDurationMSec = Duration;
                int iDiff = iDurationMSec % 100;
                if (iDiff != 0)
                {
                    iDurationMSec -= iDiff; Duration = iDurationMSec;
                }

                // Clears indexes left from an earlier Load on this instance.
                IndexList.RemoveRange(0, IndexList.Count);
                FspIndex OneIndex = null;
                int iPrePos = -1;
                // Each item is parsed in its own try, so one bad item can be skipped on the user's
                // choice without abandoning the whole load.
                for (int j = 0; j < subNode.ChildNodes.Count; j++)
                {
                    try
                    {
                        OneIndex = new FspIndex();
                        strErrPos = "index.item(" + j.ToString() + ").title";
                        OneIndex.Title = subNode.ChildNodes[j]["title"].InnerText;
                        strErrPos = "index.item(" + j.ToString() + ").pos";
                        OneIndex.Pos = Convert.ToInt32(subNode.ChildNodes[j]["pos"].InnerText);
                        // Position -1 marks an item that carries a url instead of a time; such
                        // items skip rounding and the order check.
                        if (OneIndex.Pos != -1)
                        {
                            //Change index's pos to next 100's multiple.
                            if ((OneIndex.Pos % 100) != 0)
                            { OneIndex.Pos = OneIndex.Pos + 100 - (OneIndex.Pos % 100); }
                            // Rounding up can make neighbours collide, for example 1210 and 1290
                            // both become 1300; the later duplicate is dropped and the file marked
                            // for saving. A position below the previous one throws and is handled
                            // by the catch below.
                            strErrPos = "Check pos of indexes";
                            if (OneIndex.Pos == iPrePos)
                            {
                                bNeedSave = true;
                                continue;
                            }
                            else if (OneIndex.Pos <= iPrePos)
                            { throw new ArgumentException(@"Disordered indexes!"); }
                            iPrePos = OneIndex.Pos;
                        }
                        strErrPos = "index.item(" + j.ToString() + ").recdate";
                        OneIndex.RecDate = subNode.ChildNodes[j]["recdate"].InnerText;
                        strErrPos = "index.item(" + j.ToString() + ").url";
                        // Only url-type items (position -1) read the url element, and for them it
                        // is required.
                        if (OneIndex.Pos == -1)
                            OneIndex.Url = subNode.ChildNodes[j]["url"].InnerText;

                        IndexList.Add(OneIndex);
                    }
                    catch
                    {
                        // OK skips this item and marks the file for saving; Cancel aborts the
                        // whole load with false.
                        string strMsg = Lang.GetResource(@"frmCommon", @"msgFspError", @"") + " \"" + strErrPos + "\"\n" + Lang.GetResource(@"frmCommon", @"msgFspErrorSkip", @"");
                        DialogResult result = MessageBox.Show(strMsg, Global.MsgTitle, MessageBoxButtons.OKCancel);
                        if (result == DialogResult.OK)
                            bNeedSave = true;
                        else
                            return false;
                    }
                }

                // The zoom section is optional; each child is cast to XmlElement and needs time,
                // x, y, width and height attributes, while StartZoomDur is optional.
                strErrPos = "zoom";
                ZoomList.Clear();
                subNode = rootNode.SelectSingleNode(strProjectAlias + "zoom");
                if (subNode != null)
                {
                    for (int i = 0; i < subNode.ChildNodes.Count; i++)
                    {
                        ZoomPosInfo zoomInfo = new ZoomPosInfo();
                        XmlElement nodeItem = (XmlElement)subNode.ChildNodes[i];

                        zoomInfo.nTime = Convert.ToInt32(nodeItem.Attributes["time"].InnerText);

                        zoomInfo.rcZoomPos.X = Convert.ToInt32(nodeItem.Attributes["x"].InnerText);
                        zoomInfo.rcZoomPos.Y = Convert.ToInt32(nodeItem.Attributes["y"].InnerText);
                        zoomInfo.rcZoomPos.Width = Convert.ToInt32(nodeItem.Attributes["width"].InnerText);
                        zoomInfo.rcZoomPos.Height = Convert.ToInt32(nodeItem.Attributes["height"].InnerText);

                        if (nodeItem.HasAttribute("StartZoomDur"))
                            zoomInfo.nStartZoomDuration = Convert.ToInt32(nodeItem.Attributes["StartZoomDur"].InnerText);

                        ZoomList.Add(zoomInfo);
                    }
                }


                // The files section is optional. GetAttribute returns an empty string for a
                // missing attribute, and Convert.ToInt32 throws on that, so begin, end and in are
                // required for each item.
                strErrPos = "files";
                FileList.Clear();
                subNode = rootNode.SelectSingleNode(strProjectAlias + "files");
                if (subNode != null)
                {
                    for (int i = 0; i < subNode.ChildNodes.Count; i++)
                    {
                        ProjectFileInfo fileInfo = new ProjectFileInfo();
                        XmlElement nodeItem = (XmlElement)subNode.ChildNodes[i];

                        fileInfo.nSrcPos = Convert.ToInt32(nodeItem.GetAttribute("begin"));
                        fileInfo.nSrcPosEnd = Convert.ToInt32(nodeItem.GetAttribute("end"));
                        fileInfo.nMediaSrcPos = Convert.ToInt32(nodeItem.GetAttribute("in"));

                        fileInfo.strFsPath = nodeItem.GetAttribute("fs");

                        string sTemp = nodeItem.GetAttribute("fsSize");
                        // An fsSize that is missing or malformed leaves width and height at 0
                        // instead of failing the load.
                        GetResolution(sTemp, ref fileInfo.nFsWidth, ref fileInfo.nFsHeight);

                        fileInfo.strVideoPath = nodeItem.GetAttribute("video");
                        // videoin and videoSize are read only when the item names a video; then
                        // videoin is required.
                        if (fileInfo.strVideoPath.Length > 0)
                        {
                            fileInfo.nVideoSrcPos = Convert.ToInt32(nodeItem.GetAttribute("videoin"));

                            sTemp = nodeItem.GetAttribute("videoSize");
                            GetResolution(sTemp, ref fileInfo.nVideoWidth, ref fileInfo.nVideoHeight);
                        }

                        fileInfo.strCursorPath = nodeItem.GetAttribute("cursor");

                        if (nodeItem.HasAttribute("fps"))
                            fileInfo.fFrameRate = Convert.ToSingle(nodeItem.GetAttribute("fps"));
                        if(nodeItem.HasAttribute("KeyframeInterval"))
                            fileInfo.nKeyframeInterval = Convert.ToInt32(nodeItem.GetAttribute("KeyframeInterval"));
                        fileInfo.strEmbedCursorMode = nodeItem.GetAttribute("EmbedCursorMode");
                        fileInfo.strEmbedVideoMode = nodeItem.GetAttribute("EmbedVideoMode");

                        FileList.Add(fileInfo);
                    }
                }


                // The old project's note, note defaults, quiz, subtitle and theme elements are
                // deep-cloned, because Save reloads the document from the template and would
                // otherwise lose them.
                if (bOldProject)
                {
                    XmlElement eleNote = (XmlElement)m_xml.SelectSingleNode("powercam/project/note");
                    if (eleNote != null)
                    {
                        m_OldNotes = eleNote.CloneNode(true);
                    }

                    XmlElement eleNoteDefault = (XmlElement)m_xml.SelectSingleNode("powercam/project/CNoteObjectDefault");
                    if (eleNoteDefault != null)
                    {
                        m_OldNotesDefault = eleNoteDefault.CloneNode(true);
                    }

                    XmlElement eleQuiz = (XmlElement)m_xml.SelectSingleNode("powercam/project/quiz");
                    if (eleQuiz != null)
                    {
                        m_OldQuiz = eleQuiz.CloneNode(true);
                    }

                    XmlElement eleSubtitle = (XmlElement)m_xml.SelectSingleNode("powercam/project/subtitle");
                    if (eleSubtitle != null)
                    {
                        m_OldSubTitle = eleSubtitle.CloneNode(true);
                    }

                    XmlElement eleThemesCfg = (XmlElement)m_xml.SelectSingleNode("powercam/project/themescfg");
                    if (eleThemesCfg != null)
                    {
                        m_OldThemesCfg = eleThemesCfg.CloneNode(true);
                    }

                    XmlElement eleThemes = (XmlElement)m_xml.SelectSingleNode("powercam/project/themes");
                    if (eleThemes != null)
                    {
                        m_OldThemes = eleThemes.CloneNode(true);
                    }
                }

                // Old projects are never saved here, even after corrections; their next explicit
                // Save rebuilds the file from the template.
                if (!bOldProject)
                {
                    if (bNeedSave)
                    {
                        Save(fileName);
                    }
                }

                // Reached only on success, so a failed load keeps the previous FileName.
                m_file = fileName;

                return true;
            }
            catch
            {
                // Any exception outside the per-item index loop ends here; fields parsed so far
                // keep their new values even though false is returned.
                MessageBox.Show(Lang.GetResource(@"frmCommon", @"msgFspError", @"") + " " + strErrPos, Global.MsgTitle);
                return false;
            }
        }
        /// <param name="fileName">项目名</param>
        /// <returns>true：成功；false：失败</returns>
        public bool Save(string fileName = "")
        {
            // Without a name the file from the last successful Load is overwritten.
            if (fileName == "")
            {
                fileName = m_file;
            }

            // In old-project mode the loaded document is replaced by the default template, and all
            // values are written into the template's structure instead.
            if (m_bOldProject)
            {
                m_xml.Load(Global.AppPath + @"\default.fsp");
            }

            string strErrPos = "";
            XmlNode subNode = null;
            // Taken after the optional template load so it points at the current document's root.
            XmlElement nodeRoot = m_xml.DocumentElement;

            try
            {
                nodeRoot.SetAttribute("Attribute", Attribute.ToString());

                strErrPos = "abstract";
                // These indexer chains assume the abstract and configure elements with their
                // children exist; a missing one throws a NullReferenceException, reported with the
                // section name by the catch below.
                subNode = nodeRoot["project"]["abstract"];
                subNode["title"].InnerText = Title;
                subNode["author"].InnerText = Author;
                subNode["manager"].InnerText = Manager;
                subNode["company"].InnerText = Company;
                subNode["category"].InnerText = Category;
                subNode["keywords"].InnerText = Keywords;
                subNode["comments"].InnerText = Comments;

                strErrPos = "configure";
                subNode = nodeRoot["project"]["configure"];
                subNode["template"].InnerText = Template;
                subNode["photo"].InnerText = PhotoFile;
                subNode["photo"].Attributes["size"].InnerText = PhotoSize;
                subNode["sound"].InnerText = SoundFile;
                subNode["sound"].Attributes["volume"].InnerText = SoundVolume;
                subNode["sound"].SetAttribute("bitrate", SoundBitrate);
                subNode["sound"].SetAttribute("repeat", SoundRepeat);
                subNode["showcursor"].InnerText = ShowCursor;
                subNode["realcursor"].InnerText = RealCursor;

                // Elements that older files may lack are created before they are written, so
                // saving never fails on them.
                if (subNode["cursorYellowBG"] == null)
                {
                    subNode.AppendChild(m_xml.CreateElement("cursorYellowBG"));
                }
                subNode["cursorYellowBG"].InnerText = CursorYellowBG;

                if (subNode["cursorClickRedBorder"] == null)
                {
                    subNode.AppendChild(m_xml.CreateElement("cursorClickRedBorder"));
                }
                subNode["cursorClickRedBorder"].InnerText = CursorClickRedBorder;


                strErrPos = "configure.profile.audio";
                subNode = nodeRoot["project"]["configure"]["profile"]["audio"];
                subNode["bitrate"].InnerText = AudioBitrate;
                subNode["samplerate"].InnerText = AudioSampleRate;
                
                strErrPos = "configure.profile.video";
                subNode = nodeRoot["project"]["configure"]["profile"]["video"];
                subNode["bitrate"].InnerText = VideoBitrate;
                subNode["size"].InnerText = VideoSize;
                subNode["preview"].InnerText = VideoPreview;
                if (subNode["ratio"] == null)
                {
                    subNode.AppendChild(m_xml.CreateElement("ratio"));
                }
                if (subNode["position"] == null)
                {
                    subNode.AppendChild(m_xml.CreateElement("position"));
                }
                subNode["ratio"].InnerText = VideoRatio;
                subNode["position"].InnerText = VideoPosition;

                strErrPos = "configure.profile.screen";
                subNode = nodeRoot["project"]["configure"]["profile"]["screen"];
                // Load accepts a project without the screen node, so it is added here.
                if (subNode == null)
                {
                    subNode = nodeRoot["project"]["configure"]["profile"].AppendChild(m_xml.CreateElement("screen"));
                    subNode.AppendChild(m_xml.CreateElement("size"));
                }
                subNode["size"].InnerText = MaxScreenSize;

                // Server info is only updated when the element already exists; Save never creates
                // it.
                subNode = nodeRoot.SelectSingleNode("project/scipinfo/server");
                if(subNode != null)
                {
                    subNode["url"].InnerText = ScipServerUrl;
                    subNode["folderID"].InnerText = ScipServerFolderID;
                    subNode["contentID"].InnerText = ScipServerContentID;
                }
                //uuid
                subNode = nodeRoot.SelectSingleNode("project/uuid");
                if (subNode == null)
                {
                    nodeRoot["project"].AppendChild(m_xml.CreateElement("uuid"));
                }
                nodeRoot["project"]["uuid"].InnerText = ProjectUUID;

                strErrPos = "Remove all indexes";
                subNode = nodeRoot["project"]["index"];
                // Removes the index items from last to first so removal does not shift the
                // positions still to be visited.
                for (int i = subNode.ChildNodes.Count - 1; i >= 0; i--)
                {
                    subNode.RemoveChild(subNode.ChildNodes[i]);
                }
                subNode.Attributes["duration"].InnerText = m_duration;
                subNode.Attributes["type"].InnerText = IndexType;

                // Indexes at or past the end of the recording are deleted from IndexList itself,
                // not only left out of the file. Walking backwards and using PrependChild keeps
                // the written items in list order.
                int iDurationMSec = Duration;
                for (int i = IndexList.Count - 1; i >= 0; i--)
                {
                    if (IndexList[i].Pos >= iDurationMSec)
                    {
                        IndexList.RemoveAt(i);
                        continue;
                    }

                    XmlElement ele = m_xml.CreateElement("item");
                    ele.AppendChild(m_xml.CreateElement("title"));
                    ele["title"].InnerText = IndexList[i].Title.Trim();
                    ele.AppendChild(m_xml.CreateElement("recdate"));
                    ele["recdate"].InnerText = IndexList[i].RecDate.Trim();
                    ele.AppendChild(m_xml.CreateElement("pos"));
                    ele["pos"].InnerText = IndexList[i].Pos.ToString();
                    // url and size are written only when non-empty, which keeps time-based items
                    // free of a url element.
                    if (IndexList[i].Url != "")
                    {
                        ele.AppendChild(m_xml.CreateElement("url"));
                        ele["url"].InnerText = IndexList[i].Url.Trim();
                    }
                    if (IndexList[i].Size != "")
                    {
                        ele.AppendChild(m_xml.CreateElement("size"));
                        ele["size"].InnerText = IndexList[i].Size.Trim();
                    }
                    subNode.PrependChild(ele);
                }

                //Zoom
                strErrPos = "Remove all Zoom";
                subNode = nodeRoot["project"]["zoom"];
                if (subNode != null)
                {
                    // RemoveAll also drops the element's attributes; zoom data lives only in the
                    // items rebuilt below.
                    subNode.RemoveAll();
                }
                else
                {
                    subNode = m_xml.CreateElement("zoom");
                    m_xml.DocumentElement["project"].AppendChild(subNode);
                }

                foreach (ZoomPosInfo zoom in ZoomList)
                {
                    XmlElement ele = m_xml.CreateElement("item");
                    ele.SetAttribute("time", zoom.nTime.ToString());
                    ele.SetAttribute("x", zoom.rcZoomPos.X.ToString());
                    ele.SetAttribute("y", zoom.rcZoomPos.Y.ToString());
                    ele.SetAttribute("width", zoom.rcZoomPos.Width.ToString());
                    ele.SetAttribute("height", zoom.rcZoomPos.Height.ToString());
                    ele.SetAttribute("StartZoomDur", zoom.nStartZoomDuration.ToString());

                    subNode.AppendChild(ele);
                }

                //Files
                strErrPos = "Remove all files";
                subNode = nodeRoot["project"]["files"];
                if (subNode != null)
                {
                    subNode.RemoveAll();
                }
                else
                {
                    subNode = m_xml.CreateElement("files");
                    m_xml.DocumentElement["project"].AppendChild(subNode);
                }

                // Every file item gets all attributes, including videoin and videoSize written as
                // 0 and 0x0 for segments without video, so Load can read them back.
                foreach (ProjectFileInfo file in FileList)
                {
                    XmlElement ele = m_xml.CreateElement("item");
                    ele.SetAttribute("begin", file.nSrcPos.ToString());
                    ele.SetAttribute("end", file.nSrcPosEnd.ToString());
                    ele.SetAttribute("in", file.nMediaSrcPos.ToString());


                    ele.SetAttribute("fs", file.strFsPath);
                    ele.SetAttribute("fsSize", file.nFsWidth.ToString() + "x" + file.nFsHeight.ToString());

                    ele.SetAttribute("video", file.strVideoPath);
                    ele.SetAttribute("videoin", file.nVideoSrcPos.ToString());
                    ele.SetAttribute("videoSize", file.nVideoWidth.ToString() + "x" + file.nVideoHeight.ToString());

                    ele.SetAttribute("cursor", file.strCursorPath);

                    // av sync
                    ele.SetAttribute("fps", file.fFrameRate.ToString());
                    ele.SetAttribute("KeyframeInterval", file.nKeyframeInterval.ToString());
                    ele.SetAttribute("EmbedCursorMode", file.strEmbedCursorMode);
                    ele.SetAttribute("EmbedVideoMode", file.strEmbedVideoMode);

                    subNode.AppendChild(ele);
                }

                // Puts the cloned old sections back into the template, replacing any same-named
                // element the template already has, and then leaves old-project mode.
                if (m_bOldProject)
                {
                    XmlNode nodeProject = m_xml.SelectSingleNode("powercam/project");
                    if (m_OldNotes != null)
                    {
                        XmlNode nodeOldNote = nodeProject.SelectSingleNode("note");
                        if (nodeOldNote != null)
                        {
                            nodeProject.RemoveChild(nodeOldNote);
                        }
                        nodeProject.AppendChild(m_OldNotes);
                    }
                    if (m_OldNotesDefault != null)
                    {
                        XmlNode nodeOldNoteDefault = nodeProject.SelectSingleNode("CNoteObjectDefault");
                        if (nodeOldNoteDefault != null)
                        {
                            nodeProject.RemoveChild(nodeOldNoteDefault);
                        }
                        nodeProject.AppendChild(m_OldNotesDefault);
                    }
                    if (m_OldQuiz != null)
                    {
                        XmlNode nodeOldQuiz = nodeProject.SelectSingleNode("quiz");
                        if (nodeOldQuiz != null)
                        {
                            nodeProject.RemoveChild(nodeOldQuiz);
                        }
                        nodeProject.AppendChild(m_OldQuiz);
                    }
                    if (m_OldSubTitle != null)
                    {
                        XmlNode nodeOldSubTitle = nodeProject.SelectSingleNode("subtitle");
                        if (nodeOldSubTitle != null)
                        {
                            nodeProject.RemoveChild(nodeOldSubTitle);
                        }
                        nodeProject.AppendChild(m_OldSubTitle);
                    }
                    if (m_OldThemesCfg != null)
                    {
                        XmlNode nodeOldThemesCfg = nodeProject.SelectSingleNode("themescfg");
                        if (nodeOldThemesCfg != null)
                        {
                            nodeProject.RemoveChild(nodeOldThemesCfg);
                        }
                        nodeProject.AppendChild(m_OldThemesCfg);
                    }
                    if (m_OldThemes != null)
                    {
                        XmlNode nodeOldThemes = nodeProject.SelectSingleNode("themes");
                        if (nodeOldThemes != null)
                        {
                            nodeProject.RemoveChild(nodeOldThemes);
                        }
                        nodeProject.AppendChild(m_OldThemes);
                    }

                    m_bOldProject = false;
                }

                // Writes to a .tmp file first so a failed write cannot damage the existing project
                // file.
                Global.FsXmlSave(m_xml, fileName + ".tmp");
                FileInfo tmpFileInfo = new FileInfo(fileName + ".tmp");
                // A result under 500 bytes is treated as a failed write, and the original file is
                // kept.
                if (tmpFileInfo.Length < 500)
                {
                    MessageBox.Show(@"Save ""project.fsp"" error!", Global.MsgTitle);
                    return false;
                }

                // Only after the move succeeds does the project file contain the new content;
                // otherwise the update remains in the .tmp file, as the message says.
                if (!Global.FsMoveFile(fileName + ".tmp", fileName, true))
                {
                    MessageBox.Show(@"Save ""project.fsp"" error! The updated project is saved as ""project.fsp.tmp""", Global.MsgTitle);
                    return false;
                }

                return true;
            }
            catch (Exception err)
            {
                // Reports the exception text with the section name; the project file on disk is
                // left unchanged.
                MessageBox.Show(err.Message + ": \"" + strErrPos + "\"", "fsp.Save");
                return false;
            }
        }

        /// <summary>
        /// Reads only the root ver attribute without parsing the rest; any failure, including a
        /// missing file, returns an empty string.
        /// </summary>
        public static string GetFspVer(string fileName)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(fileName);
                return xml.DocumentElement.Attributes["ver"].InnerText;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Fills listInfo with the start and end times of each object under the loaded document's
        /// note element; pauseVideo is optional and start and end are required. The list is cleared
        /// first, so it ends empty when there are no notes.
        /// </summary>
        public void ExportNotePauseVideoInfo(List<NotePauseVideoInfo> listInfo)
        {
            listInfo.Clear();
            XmlElement eleNotes = (XmlElement)m_xml.SelectSingleNode("powercam/project/note");
            if (eleNotes == null || eleNotes.ChildNodes.Count == 0)
                return;

            XmlNodeList nodeList = eleNotes.SelectNodes("object");
            for(int i=0; i<nodeList.Count; ++i)
            {
                XmlElement eleObject = (XmlElement)nodeList.Item(i);
                NotePauseVideoInfo NoteInfo = new NotePauseVideoInfo();
                NoteInfo.m_nBeginTime = Convert.ToInt32(eleObject.GetAttribute("start"));
                NoteInfo.m_nEndTime = Convert.ToInt32(eleObject.GetAttribute("end"));
                if(eleObject.HasAttribute("pauseVideo"))
                {
                    NoteInfo.m_bPauseVideo = Convert.ToBoolean(eleObject.GetAttribute("pauseVideo"));
                }
                
                listInfo.Add(NoteInfo);
            }
        }

        /// <summary>
        /// Parses text such as "640x480" into 640 and 480. Both outputs are zeroed first, so any
        /// text without exactly one x or with non-numeric parts returns false with 0 and 0.
        /// </summary>
        public static bool GetResolution(string strRes, ref int width, ref int height)
        {
            width = 0;
            height = 0;
            try
            {
                string[] splitRes = strRes.Split('x');
                if (splitRes.Length == 2)
                {
                    width = Convert.ToInt32(splitRes[0]);
                    height = Convert.ToInt32(splitRes[1]);

                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reports the largest recorded screen size, kept in MaxScreenSize by UpdateMaxScreenSize
        /// or read from the screen profile.
        /// </summary>
        public bool GetFileHeaderDim(ref int width, ref int height)
        {
            return GetResolution(MaxScreenSize, ref width, ref height); 
        }

        public bool GetFreeTag()
        {
            return (Attribute & (int)SConstant.Attribute.FSA_EmbedCursorNeedRelease) > 0; 
        }

        public void SetFreeTag()
        {
            Attribute |= (int)SConstant.Attribute.FSA_EmbedCursorNeedRelease; 
        }

        /// <summary>
        /// Finds the segment that plays at nCurPos (the last one starting at or before it), then
        /// returns the start of the first later segment with a different screen size. With segments
        /// 800x600 [0,1000), 800x600 [1000,2000) and 1024x768 [2000,3000), nCurPos 500 gives 2000.
        /// No later change, or no segment before nCurPos, gives Int32.MaxValue.
        /// </summary>
        public int FindNextResChangeIndexPos(int nCurPos)
        {
            int nPos = Int32.MaxValue;
            int nIdx = -1;
            for (int i = FileList.Count - 1; i >= 0 ; i--)
            {
                if (FileList[i].nSrcPos <= nCurPos)
                {
                    nIdx = i;
                    break;
                }
            }

            if (nIdx >= 0 && nIdx < FileList.Count)
            {
                int nWidth = FileList[nIdx].nFsWidth;
                int nHeight = FileList[nIdx].nFsHeight;
                for (int j = nIdx + 1; j < FileList.Count; j++)
                {
                    if (nWidth != FileList[j].nFsWidth || nHeight != FileList[j].nFsHeight)
                    {
                        nPos = FileList[j].nSrcPos;
                        break;
                    }
                }
            }

            return nPos;
        }

        /// <summary>
        /// Uses the half-open range [nSrcPos, nSrcPosEnd), so a position exactly on a boundary
        /// belongs to the later segment. When no segment contains nPos, the outputs are left
        /// untouched, so callers should preset them.
        /// </summary>
        public void GetKeyframeDim(int nPos, ref int nWidth, ref int nHeight)
        {
            foreach(ProjectFileInfo info in FileList)
            {
                if (info.nSrcPos <= nPos && nPos < info.nSrcPosEnd)
                {
                    nWidth = info.nFsWidth;
                    nHeight = info.nFsHeight;
                    return;
                }
            }
        }

        /// <summary>
        /// Outputs stay unchanged for an empty FileList.
        /// </summary>
        public void GetLastKeyframeDim(ref int nWidth, ref int nHeight)
        {
            if (FileList.Count > 0)
            {
                nWidth = FileList[FileList.Count - 1].nFsWidth;
                nHeight = FileList[FileList.Count - 1].nFsHeight;
            }
        }

        /// <summary>
        /// The float frame rate is truncated, for example 29.97 becomes 29; 0 for an empty list.
        /// </summary>
        public int GetLastFrameRate()
        {
            if (FileList.Count == 0)
            {
                return 0;
            }
            return (int)(FileList[FileList.Count - 1].fFrameRate);
        }

        public int GetLastKeyframeInterval()
        {
            if (FileList.Count == 0)
            {
                return 0;
            }
            return FileList[FileList.Count - 1].nKeyframeInterval;
        }

        public string GetLastEmbedCursorMode()
        {
            if (FileList.Count == 0)
            {
                return "";
            }
            return FileList[FileList.Count - 1].strEmbedCursorMode;
        }

        public string GetLastEmbedVideoMode()
        {
            if (FileList.Count == 0)
            {
                return "";
            }
            return FileList[FileList.Count - 1].strEmbedVideoMode;
        }

        /// <summary>
        /// True as soon as any segment names a camera video file.
        /// </summary>
        public bool fsVideoExists()
        {
            foreach (ProjectFileInfo info in FileList)
            {
                if (!string.IsNullOrEmpty(info.strVideoPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Start positions use [begin, end) and end positions use (begin, end], so a cut point on a
        /// boundary picks the correct side. With segments [0,1000) and [1000,2500), position 1000
        /// as a start gives 1, and as an end gives 0. Returns -1 when nothing matches.
        /// </summary>
        private int FindSegmentIndex(int nSrcPos, Boolean bIsPosEnd)
        {
            for (int i = 0; i < FileList.Count; i++)
            {
                if(FileList[i].nSrcPos <= nSrcPos && nSrcPos < FileList[i].nSrcPosEnd)
                {
                    if(!bIsPosEnd)
                        return i;
                }
                if (FileList[i].nSrcPos < nSrcPos && nSrcPos <= FileList[i].nSrcPosEnd)
                {
                    if (bIsPosEnd)
                        return i;
                }
            }
            return -1;
        }
        //当Split或Trim时，设置新的projectFileinfo
        private void TrimSegment(ProjectFileInfo seg, int nTrimPos, Boolean bTrimBegin)
        {
            // Moving the start forward moves the media offsets by the same amount. For example,
            // nSrcPos 1000 and nMediaSrcPos 0 trimmed at 1400 give nMediaSrcPos 400 and nSrcPos
            // 1400; the video offset moves only when the segment has a video.
            if(bTrimBegin)
            {
                if (seg.nSrcPos == nTrimPos)
                    return;

                seg.nMediaSrcPos = seg.nMediaSrcPos + nTrimPos - seg.nSrcPos;
                if(seg.strVideoPath.Length > 0)
                {
                    seg.nVideoSrcPos = seg.nVideoSrcPos + nTrimPos - seg.nSrcPos;
                }
                seg.nSrcPos = nTrimPos;
            }
            else
            {
                // Ending trims move the media and video end offsets by the same difference between
                // the new and old timeline end.
                if (seg.nSrcPosEnd == nTrimPos)
                    return;

                seg.nMediaSrcPosEnd = seg.nMediaSrcPosEnd + nTrimPos - seg.nSrcPosEnd;
                if(seg.strVideoPath.Length > 0)
                {
                    seg.nVideoSrcPosEnd = seg.nVideoSrcPosEnd + nTrimPos - seg.nSrcPosEnd;
                }
                seg.nSrcPosEnd = nTrimPos;
            }
        }
        //根据split或trim后保留的各段，重建FileList并重新排列位置
        //注：position可能为split或trim后的视频起始位置或结束位置
        public void AdjustPosForSplit(List<FS_FrameSegment> listSeg)
        {
            // Built from copies made with the copy constructor, so FileList is replaced as a whole
            // rather than edited in place.
            List<ProjectFileInfo> listNewFileInfo = new List<ProjectFileInfo>();

            //找到向前包含此segment起点，向后包含此segment终点的两个segment
            foreach (FS_FrameSegment fs in listSeg)
            {
                int nFirstIdx = FindSegmentIndex((int)fs.srcPos, false);
                int nSecondIdx = FindSegmentIndex((int)fs.srcPosEnd, true);

                // When the kept range lies within one segment, a single copy is trimmed at both
                // ends. Otherwise the first segment is trimmed at its start, the last at its end,
                // and segments in between are copied whole.
                if (nFirstIdx == nSecondIdx)
                {
                    //说明被处理的这部分是一个segment
                    ProjectFileInfo newSegInfo = new ProjectFileInfo(FileList[nFirstIdx]);
                    TrimSegment(newSegInfo, (int)fs.srcPos, true);
                    TrimSegment(newSegInfo, (int)fs.srcPosEnd, false);
                    listNewFileInfo.Add(newSegInfo);
                }
                else
                {
                    int nIdx = nFirstIdx;
                    while (true)
                    {
                        ProjectFileInfo seg = new ProjectFileInfo(FileList[nIdx]);
                        if(nIdx == nFirstIdx)
                        {
                            TrimSegment(seg, (int)fs.srcPos, true);
                            listNewFileInfo.Add(seg);
                        }
                        else if(nIdx == nSecondIdx)
                        {
                            TrimSegment(seg, (int)fs.srcPosEnd, false);
                            listNewFileInfo.Add(seg);
                            break;
                        }
                        else
                        {
                            listNewFileInfo.Add(seg);
                        }
                        
                        nIdx++;
                    }
                }
            }

            // Closes the gaps left by removed parts. Kept lengths 400, 1000 and 300 become
            // [0,400), [400,1400) and [1400,1700), and Duration becomes 1700. Media offsets are
            // unchanged, so each segment still plays the same source material.
            int nOldSegLength;
            int nSrcPos = 0;

            foreach (ProjectFileInfo seg in listNewFileInfo)
            {
                nOldSegLength = seg.nSrcPosEnd - seg.nSrcPos;
                seg.nSrcPos = nSrcPos;
                seg.nSrcPosEnd = nSrcPos + nOldSegLength;
                nSrcPos = seg.nSrcPosEnd;
            }

            this.FileList = listNewFileInfo;

            this.Duration = nSrcPos;

            // A removed segment may have held the largest screen size, so the maximum is worked
            // out again.
            UpdateMaxScreenSize();
        }

        /// <summary>
        /// Width and height maxima are taken separately, so segments of 800x600 and 640x720 give
        /// "800x720"; an empty list gives "0x0".
        /// </summary>
        public void UpdateMaxScreenSize()
        {
            int maxWidth = 0;
            int maxHeight = 0;

            foreach (ProjectFileInfo info in FileList)
            {
                if (maxWidth < info.nFsWidth)
                {
                    maxWidth = info.nFsWidth;
                }
                if (maxHeight < info.nFsHeight)
                {
                    maxHeight = info.nFsHeight;
                }
            }

            MaxScreenSize = maxWidth.ToString() + "x" + maxHeight.ToString();
        }

        /// <summary>
        /// Like UpdateMaxScreenSize but only over segments with video, and the maxima are returned
        /// instead of stored; both are 0 when there is no video.
        /// </summary>
        public void GetVideoResolution(ref int nVideoWidth, ref int nVideoHeight)
        {
            nVideoWidth = 0;
            nVideoHeight = 0;
            foreach (ProjectFileInfo info in FileList)
            {
                if (!string.IsNullOrEmpty(info.strVideoPath))
                {
                    if (nVideoWidth < info.nVideoWidth)
                    {
                        nVideoWidth = info.nVideoWidth;
                    }
                    if (nVideoHeight < info.nVideoHeight)
                    {
                        nVideoHeight = info.nVideoHeight;
                    }
                }
            }
        }

        //获取最小的视频分辨率
        public bool GetVideoMinDim(ref int nVideoWidth, ref int nVideoHeight)
        {
            nVideoWidth = 0;
            nVideoHeight = 0;

            foreach (ProjectFileInfo info in FileList)
            {
                if (!string.IsNullOrEmpty(info.strVideoPath))
                {
                    // Chooses by area: a zero product means nothing has been chosen yet. 640x480
                    // and 320x240 give 320x240. Returns false when no segment has a video of
                    // non-zero size.
                    if (nVideoWidth * nVideoHeight == 0 || nVideoWidth * nVideoHeight > info.nVideoWidth * info.nVideoHeight)
                    {
                        nVideoWidth = info.nVideoWidth;
                        nVideoHeight = info.nVideoHeight;
                    }
                }
            }

            return nVideoWidth * nVideoHeight > 0;
        }

        public bool IsEmptyProject()
        {
            return FileList == null || FileList.Count == 0;
        }

        public int GetAudioBitrate()
        {
            int nAudioBitrate = 0;
            // A non-numeric or empty AudioBitrate gives 0, because TryParse sets the output to 0
            // on failure.
            Int32.TryParse(AudioBitrate, out nAudioBitrate);
            return nAudioBitrate;
        }

        public void AddFile(string strFsFileName
            , int nFsWidth
            , int nFsHeight
            , int nFsDuration
            , string strVideoFileName
            , int nVideoWidth
            , int nVideoHeight
            , string strCursorFileName
            , float fFrameRate
            , int nKeyframeInterval
            , string strEmbedCursorMode
            , string strEmbedVideoMode)
        {
            // Integer division truncates the length to whole 100 ms steps, for example 12345
            // becomes 12300, to match the timeline's 100 ms grid.
            nFsDuration = nFsDuration / 100 * 100;

            ProjectFileInfo newFileInfo = new ProjectFileInfo();
            // Only the file name is stored, so the media files are looked up relative to the
            // project folder.
            newFileInfo.strFsPath = Path.GetFileName(strFsFileName);
            newFileInfo.nFsWidth = nFsWidth;
            newFileInfo.nFsHeight = nFsHeight;

            if (strVideoFileName.Length > 0)
            {
                newFileInfo.strVideoPath = Path.GetFileName(strVideoFileName);
                newFileInfo.nVideoWidth = nVideoWidth;
                newFileInfo.nVideoHeight = nVideoHeight;
            }

            if (strCursorFileName.Length > 0)
            {
                newFileInfo.strCursorPath = Path.GetFileName(strCursorFileName);
            }

            // av sync
            newFileInfo.fFrameRate = fFrameRate;
            newFileInfo.nKeyframeInterval = nKeyframeInterval;
            newFileInfo.strEmbedCursorMode = strEmbedCursorMode;
            newFileInfo.strEmbedVideoMode = strEmbedVideoMode;

            // Appends right after the last segment's end. A 5000 ms file added after a segment
            // ending at 12300 covers [12300, 17300), and Duration becomes 17300.
            if (FileList.Count == 0)
            {
                newFileInfo.nSrcPos = 0;
                newFileInfo.nSrcPosEnd = nFsDuration;
            }
            else
            {
                newFileInfo.nSrcPos = FileList[FileList.Count - 1].nSrcPosEnd;
                newFileInfo.nSrcPosEnd = newFileInfo.nSrcPos + nFsDuration;
            }

            FileList.Add(newFileInfo);

            Duration = newFileInfo.nSrcPosEnd;

            UpdateMaxScreenSize();
        }

        ///正常情况下只要满足以下条件的工程就可以支持remux的操作
        ///1 fs视频分辨率一致
        ///2 没有视频
        ///3 没有note,subtitle,zoom
        public bool IsSupportRemuxMp4(bool bCheckVideo, int nFsWidth, int nFsHeight)
        {
            // Every segment must match the given screen size and have no cursor file, and when
            // bCheckVideo is set, no video. Then no note or subtitle content, no zoom keyframes
            // and no embedded-cursor flag may exist. An empty FileList passes the segment checks.
            foreach (ProjectFileInfo info in FileList)
            {
                if (nFsWidth != info.nFsWidth || nFsHeight != info.nFsHeight)
                {
                    return false;
                }

                if (bCheckVideo && !string.IsNullOrEmpty(info.strVideoPath))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(info.strCursorPath))
                {
                    return false;
                }
            }

            XmlElement eleNotes = (XmlElement)m_xml.SelectSingleNode("powercam/project/note");
            if (eleNotes != null && eleNotes.ChildNodes.Count > 0)
            {
                return false;
            }

            XmlElement eleSubtitle = (XmlElement)m_xml.SelectSingleNode("powercam/project/subtitle");
            if (eleSubtitle != null && eleSubtitle.ChildNodes.Count > 0)
            {
                return false;
            }

            if (ZoomList.Count != 0)
            {
                return false;
            }
            
            if (GetFreeTag())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same note, subtitle, zoom, flag and video checks as IsSupportRemuxMp4, but segments may
        /// differ in size as long as at least one matches the given size; cursor files are not
        /// checked. An empty FileList gives 0 == 0 and so returns false.
        /// </summary>
        public bool IsSupportResizeAndRemuxMp4(bool bCheckVideo, int nFsWidth, int nFsHeight)
        {
            XmlElement eleNotes = (XmlElement)m_xml.SelectSingleNode("powercam/project/note");
            if (eleNotes != null && eleNotes.ChildNodes.Count > 0)
            {
                //有note
                return false;
            }

            XmlElement eleSubtitle = (XmlElement)m_xml.SelectSingleNode("powercam/project/subtitle");
            if (eleSubtitle != null && eleSubtitle.ChildNodes.Count > 0)
            {
                //有subtitle
                return false;
            }

            if (ZoomList.Count != 0)
            {
                return false;
            }

            if (GetFreeTag())
            {
                return false;
            }

            int nOtherSizeCount = 0;
            foreach (ProjectFileInfo info in FileList)
            {
                if (nFsWidth != info.nFsWidth || nFsHeight != info.nFsHeight)
                {
                    nOtherSizeCount++;
                }

                if (bCheckVideo && !string.IsNullOrEmpty(info.strVideoPath))
                {
                    return false;
                }
            }

            if (nOtherSizeCount == FileList.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Maps a timeline time to a position in the segment's media. A segment [2000,3000) with
        /// nMediaSrcPos 500 maps 2400 to 900. bEnd selects the (begin, end] test so an end time on
        /// a boundary maps into the earlier segment; -1 when no segment matches.
        /// </summary>
        public int GetMediaSrcPos(int nSrcTime, Boolean bEnd)
        {
            foreach (ProjectFileInfo info in FileList)
            {
                if ((!bEnd && info.nSrcPos <= nSrcTime && nSrcTime < info.nSrcPosEnd) ||
                    (bEnd && info.nSrcPos < nSrcTime && nSrcTime <= info.nSrcPosEnd))
                {
                    int nDur = nSrcTime - info.nSrcPos;
                    return info.nMediaSrcPos + nDur;
                }
            }

            return -1;
        }

        /// <summary>
        /// Works on the file on disk, not on any loaded instance. An instance loaded before still
        /// has its ZoomList and m_xml content, and its next Save writes them back.
        /// </summary>
        public static void RemoveNoteZoomSubtitle(string strFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(strFilePath);
            XmlNode nodeProject = xmlDoc.SelectSingleNode("powercam/project");

            XmlNode nodeNote = nodeProject.SelectSingleNode("note");
            if(nodeNote != null)
            {
                nodeProject.RemoveChild(nodeNote);
            }

            XmlNode nodeZoom = nodeProject.SelectSingleNode("zoom");
            if(nodeZoom != null)
            {
                nodeProject.RemoveChild(nodeZoom);
            }

            XmlNode nodeSubtitle = nodeProject.SelectSingleNode("subtitle");
            if(nodeSubtitle != null)
            {
                nodeProject.RemoveChild(nodeSubtitle);
            }

            // Saves in place with XmlDocument.Save, without the temporary-file step that Save
            // uses.
            xmlDoc.Save(strFilePath);
        }
    }
}
