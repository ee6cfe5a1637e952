/*
 * Exercises project files end to end. A project.fsp is built from the installed default.fsp,
 * loaded into Global.Fsp through InitProjectFolder, edited, saved and read back. A new .ecmx is
 * created, filled, reopened, and an old project folder is upgraded through Project. Both tests
 * share the process-wide Global state (ProjectFolder, ProjectName, Fsp, SingleProjectFile), so
 * each sets that state before opening anything. MsgBoxCatcher collects message box texts, so each
 * test can assert which texts appeared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace PowerCam.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// Builds one index entry with a fixed recdate; the title is concatenated as is, so it must
        /// hold no XML markup characters.
        /// </summary>
        static string Item(string strTitle, int nPos)
        {
            return "<item><title>" + strTitle + "</title><recdate>2024/3/1</recdate><pos>" + nPos + "</pos></item>";
        }

        // A project folder's project.fsp is loaded into Global.Fsp, edited, saved and read back.
        [Fact]
        public void FspLoadEditSaveRoundTrip()
        {
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            string strDir = TestDir.Make();
            string strFsp = Path.Combine(strDir, "project.fsp");
            XmlDocument doc = new XmlDocument();
            // Starting from the installed default.fsp keeps every other element in place, so only
            // index, files and configure differ from a fresh project.
            doc.Load(Path.Combine(Global.AppPath, "default.fsp"));
            XmlElement index = (XmlElement)doc.SelectSingleNode("powercam/project/index");
            // This attribute says 12.345 s, yet Duration is later 12300, the end of the one file
            // item below.
            index.SetAttribute("duration", "0:00:12.345");
            // 1250 rounds up to 1300, so the next item repeats its position and is dropped.
            index.InnerXml = Item("Intro", 0) + Item("Chart", 1250) + Item("Chart again", 1300) + Item("End", 5000);
            // One recording covering 0 to 12300 ms at 1024x768; its width and height feed
            // MaxScreenSize later.
            doc.SelectSingleNode("powercam/project/files").InnerXml =
                "<item begin=\"0\" end=\"12300\" in=\"0\" fs=\"rec_1.mp4\" fsSize=\"1024x768\" video=\"\" cursor=\"\" />";
            // An older project: no cursor setting (its script is already beside it) and no screen profile.
            XmlNode configure = doc.SelectSingleNode("powercam/project/configure");
            configure.RemoveChild(configure["showcursor"]);
            configure["profile"].RemoveChild(configure["profile"]["screen"]);
            File.WriteAllText(Path.Combine(strDir, "fsc.js"), "// cursor script");
            doc.Save(strFsp);

            // InitProjectFolder takes no path, so the folder and file name must be set on Global
            // before it runs.
            Global.ProjectFolder = strDir;
            Global.ProjectName = "project.fsp";
            Global.PowerCamInit();
            bool bNeedSave = false;
            Assert.True(Global.InitProjectFolder(false, ref bNeedSave));
            ProjectFsp fsp = Global.Fsp;
            // Trace: 0 stays, 1250 becomes 1300, the item already at 1300 repeats that position
            // and is dropped, and 5000 stays.
            Assert.Equal(new[] { 0, 1300, 5000 }, fsp.IndexList.ConvertAll(i => i.Pos));
            Assert.Equal(12300, fsp.Duration);
            // The dropped duplicate made Load write the file back.
            doc.Load(strFsp);
            Assert.Equal(3, doc.SelectNodes("powercam/project/index/item").Count);

            fsp.Title = "Quarterly report";
            // Position 20000 lies past even the later end of 15700, and the reread titles lack
            // this entry, so it is not kept.
            fsp.AddIndex("Past the end", "20000", "2024/3/2");
            // The full path is stored as the bare name rec_2.mp4. The new file starts at the
            // previous end, 12300, and ends at 15700, which is 3400 ms past that start rather than
            // its 3456 ms length.
            fsp.AddFile(@"C:\rec\rec_2.mp4", 1280, 720, 3456, "", 0, 0, "", 25f, 50, "", "");
            Assert.True(fsp.Save());

            // A fresh ProjectFsp shows these values came from the saved file and not from
            // Global.Fsp in memory.
            ProjectFsp back = new ProjectFsp();
            Assert.True(back.Load(strFsp));
            Assert.Equal("Quarterly report", back.Title);
            Assert.Equal(new[] { "Intro", "Chart", "End" }, back.IndexList.ConvertAll(i => i.Title));
            Assert.Equal(15700, back.Duration);
            // Widest width and tallest height are taken separately: 1280 from the new file, 768
            // from rec_1 at 1024x768.
            Assert.Equal("1280x768", back.MaxScreenSize);
            Assert.Equal(2, back.FileList.Count);
            ProjectFileInfo rec = back.FileList[1];
            Assert.Equal(new object[] { "rec_2.mp4", 12300, 15700, 1280, 720, 25f, 50 },
                new object[] { rec.strFsPath, rec.nSrcPos, rec.nSrcPosEnd, rec.nFsWidth, rec.nFsHeight, rec.fFrameRate, rec.nKeyframeInterval });

            // Only version 10 projects open unless they are loaded as old projects.
            doc.DocumentElement.SetAttribute("ver", "9.0.180601");
            doc.Save(strFsp);
            // The refusal shows no message box, which the next check confirms.
            Assert.False(new ProjectFsp().Load(strFsp));
            Assert.Empty(boxes.Texts);
        }

        // A new .ecmx is created through Project.OpenProject, then saved with media and reopened.
        [Fact]
        public void NewProjectSavedAndReopened()
        {
            string strDir = TestDir.Make();
            string strEcmx = Path.Combine(strDir, "Lesson 1.ecmx");
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            // Registry writes to the recent list and the current-project key are made inside this
            // RegSnapshot block.
            using (new RegSnapshot("lastOpenedProj", "tokens\\PowerCam"))
            {
                // A path with no file behind it creates the project: the file exists afterwards
                // and IsEmptyProject reports 1.
                Assert.True(Project.OpenProject(strEcmx));
                Assert.True(File.Exists(strEcmx));
                Assert.Equal(1, FsApi.IsEmptyProject(strEcmx));
                Assert.Equal(strEcmx, FsRegistry.GetSetting("tokens\\PowerCam", "project"));
                List<string> listRecent = new List<string>();
                FsRegistry.UGetAllProjSetting(listRecent, new List<string>());
                Assert.Equal(strEcmx, listRecent[0]);

                // Media is written into the working folder; after saving and reopening, the same
                // content is read from a different folder, so it travelled inside the .ecmx.
                File.WriteAllText(Path.Combine(Global.ProjectFolder, "rec_1.mp4"), "recorded media");
                Global.Fsp.Title = "Lesson 1";
                Global.Fsp.AddFile("rec_1.mp4", 1024, 768, 5000, "", 0, 0, "", 25f, 50, "", "");
                Global.Fsp.AddIndex("Welcome", "0", "2024/3/1");
                // Packing into the .ecmx turns IsEmptyProject from 1 to 0.
                Global.FspSaveInSingleProj();
                Assert.Equal(0, FsApi.IsEmptyProject(strEcmx));

                string strOldFolder = Global.ProjectFolder;
                // Opening the same file again unpacks into a new working folder and deletes the
                // previous one.
                Assert.True(Project.OpenProject(strEcmx));
                Assert.NotEqual(strOldFolder, Global.ProjectFolder);
                Assert.False(Directory.Exists(strOldFolder));
                Assert.Equal("Lesson 1", Global.Fsp.Title);
                Assert.Equal("Welcome", Global.Fsp.IndexList[0].Title);
                Assert.Equal("recorded media", File.ReadAllText(Path.Combine(Global.ProjectFolder, "rec_1.mp4")));

                // A project that fails to open leaves the open one in place, and saves still go to it.
                string strBroken = Path.Combine(strDir, "Broken.ecmx");
                File.WriteAllText(strBroken, "not a project");
                Assert.False(Project.OpenProject(strBroken));
                // Anything the failed open showed is cleared, so the next empty check covers only
                // the folder delete.
                boxes.Texts.Clear();
                Assert.Equal(strEcmx, Global.SingleProjectFile);
                Assert.Equal(strDir, Global.SingleProjectFolder);
                Global.FsDeleteFolder(Global.ProjectFolder);
                Assert.Empty(boxes.Texts);

                // An old project folder whose media is marked encrypted is reset by fsECT, which gets the
                // folder, spaces and all, as one argument, then converted.
                string strOld = Path.Combine(strDir, "Old lesson");
                Directory.CreateDirectory(strOld);
                File.WriteAllText(Path.Combine(strOld, "media.fs"), "FSMEDIA 0605 1\n");
                File.Copy(Path.Combine(Global.AppPath, "default.fsp"), Path.Combine(strOld, "project.fsp"));
                string strLog = Path.Combine(strDir, "stubs.log");
                string strUpgraded = "";
                // The tool-run log goes to strLog only while the upgrade runs; the finally clears
                // the variable so later runs log nowhere.
                Environment.SetEnvironmentVariable("PCSTUB_LOG", strLog);
                // The upgrade asks a question first; answering Yes lets it go on, and that prompt
                // is the only message shown.
                boxes.bAnswerYes = true;
                try
                {
                    Assert.True(Project.UpgradeProject(Path.Combine(strOld, "project.fsp"), ref strUpgraded));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PCSTUB_LOG", null);
                }
                Assert.Equal(new[] { Lang.GetResource("frmCommon", "msgNeedToUpgrade", "") }, boxes.Texts);
                Assert.Equal("fsECT.exe \"" + strOld + "\"", File.ReadAllLines(strLog)[0]);
                // The converted project is written beside the folder, named after it with .ecmx
                // added.
                Assert.Equal(strOld + ".ecmx", strUpgraded);
            }
        }
    }
}
