using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PowerCam.Tests
{
    /// <summary>
    /// zaldaTo.exe run as the add-in runs it (verb, unpacked project folder, .ecmx), its Main called in this process
    /// while a timer plays the user.
    /// </summary>
    public class ZaldaToTests
    {
        static void Ffmpeg(string strArgs)
        {
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error " + strArgs) { UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>
        /// A project of one recording (a test picture with a tone) and two chapters, saved as an .ecmx through the
        /// library, then unpacked into a temporary folder as the add-in does before it starts zaldaTo.
        /// Returns that folder.
        /// </summary>
        internal static string MakeProject(string strEcmx, int nWidth, int nHeight)
        {
            using (new RegSnapshot("lastOpenedProj", "tokens\\PowerCam"))
            {
                Assert.True(Project.OpenProject(strEcmx));
                string strRec = Path.Combine(Global.ProjectFolder, "rec_1.mp4");
                Ffmpeg("-f lavfi -i testsrc=size=" + nWidth + "x" + nHeight + ":rate=5 -f lavfi -i sine=frequency=440:sample_rate=48000 -t 2 "
                    + "-c:v libx264 -preset ultrafast -pix_fmt yuv420p -g 10 -c:a aac -ac 2 \"" + strRec + "\"");
                Global.Fsp.AddFile(strRec, nWidth, nHeight, 2000, "", 0, 0, "", 5f, 10, "1", "0");
                Global.Fsp.AddIndex("Intro", "0", "2024/3/1");
                Global.Fsp.AddIndex("Details", "1000", "2024/3/1");
                Global.FspSaveInSingleProj();
                Global.FsDeleteFolder(Global.ProjectFolder);
            }
            Global.SingleProjectFile = strEcmx;
            Global.ProjectFolder = Path.Combine(Path.GetDirectoryName(strEcmx), "_fsproj_1");
            Global.ProjectName = "project.fsp";
            bool bConfirm = false;
            Assert.True(Global.InitProjectFolder(false, ref bConfirm));
            return Global.ProjectFolder;
        }

        static object Field(object obj, string strName)
        {
            return obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>
        /// Clicks a button of the form after the timer's handler has returned (a click that opens a modal dialog
        /// would otherwise stop the timers).
        /// </summary>
        static void Click(Form frm, string strButton)
        {
            Button btn = (Button)Field(frm, strButton);
            frm.BeginInvoke(new Action(() => btn.PerformClick()));
        }

        /// <summary>
        /// Runs zaldaTo's Main with these arguments; every 200 ms onTick sees each visible form but message boxes.
        /// Message boxes are closed (a question counts as No). Returns their texts.
        /// </summary>
        static List<string> RunZaldaTo(string[] aryArgs, Action<Form> onTick)
        {
            Assembly zaldaTo = typeof(zaldaTo.frmExportMp4).Assembly;
            using (MsgBoxCatcher boxes = new MsgBoxCatcher())
            using (Timer tmr = new Timer { Interval = 200 })
            {
                tmr.Tick += (s, e) =>
                {
                    foreach (Form frm in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name != "MessageBoxForm").ToList())
                        onTick(frm);
                };
                tmr.Start();
                zaldaTo.EntryPoint.Invoke(null, new object[] { aryArgs });
                return boxes.Texts;
            }
        }

        /// <summary>
        /// Clicks Exit once a form has ended its work without closing itself: the button has read Exit for three
        /// ticks with no message box open (a form that closes itself after its message is left alone).
        /// </summary>
        static Action<Form> ExitWhenDone()
        {
            int nTicks = 0;
            return frm =>
            {
                if (frm.GetType().Assembly != typeof(zaldaTo.frmExportMp4).Assembly)
                    return;
                bool bDone = ((Button)Field(frm, "cmdCancel")).Text == (string)Field(frm, "m_strExit")
                    && !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm");
                nTicks = bDone ? nTicks + 1 : 0;
                if (nTicks == 3)
                    Click(frm, "cmdCancel");
            };
        }

        // fs2mp4: Publish makes the <ecmx>.mp4 folder with the media, its cover and the player's files.
        [Fact]
        public void Mp4PublishMakesPlayerFolder()
        {
            Ui.Run(() =>
            {
                string strEcmx = Path.Combine(TestDir.Make(), "lesson.ecmx");
                string strFolder = MakeProject(strEcmx, 320, 240);
                bool bClicked = false;
                List<string> listBoxes = RunZaldaTo(new[] { "fs2mp4", strFolder, strEcmx }, frm =>
                {
                    if (!bClicked && frm.Name == "frmExportMp4")
                    {
                        bClicked = true;
                        Click(frm, "cmdPublish");
                    }
                });
                Assert.Equal(new[] { Lang.GetResource("frmExportMp4", "msgExportMp4Success", "") }, listBoxes);
                foreach (string strFile in new[] { "media.mp4", "cover.jpg", "config.js", "config_quiz.js", "index.html" })
                    Assert.True(File.Exists(Path.Combine(strEcmx + ".mp4", strFile)), strFile);
                Assert.True(new FileInfo(Path.Combine(strEcmx + ".mp4", "media.mp4")).Length > 0);
            });
        }

        // fs2mp3 works by itself: one mp3 per chapter, named after the chapter.
        [Fact]
        public void Mp3OnePerChapter()
        {
            Ui.Run(() =>
            {
                string strEcmx = Path.Combine(TestDir.Make(), "lesson.ecmx");
                string strFolder = MakeProject(strEcmx, 320, 240);
                List<string> listBoxes = RunZaldaTo(new[] { "fs2mp3", strFolder, strEcmx }, ExitWhenDone());
                Assert.Equal(new[] { Lang.GetResource("frmMp3", "frmMp3", "") + " ... " + Lang.GetResource("frmCommon", "msgFinish", "") }, listBoxes);
                Assert.Equal(new[] { "1_Intro.mp3", "2_Details.mp3" },
                    Directory.GetFiles(strEcmx + ".mp3", "*.mp3").Select(Path.GetFileName).OrderBy(s => s));
                Assert.All(Directory.GetFiles(strEcmx + ".mp3", "*.mp3"), f => Assert.True(new FileInfo(f).Length > 0));
            });
        }

        // fs2ec9 writes the older format's project beside the .ecmx.
        [Fact]
        public void DalvoTro9ExportWritesEcm()
        {
            Ui.Run(() =>
            {
                string strEcmx = Path.Combine(TestDir.Make(), "lesson.ecmx");
                string strFolder = MakeProject(strEcmx, 320, 240);
                List<string> listBoxes = RunZaldaTo(new[] { "fs2ec9", strFolder, strEcmx }, ExitWhenDone());
                Assert.Equal(new[] { Lang.GetResource("frmExportDalvoTro9", "msgExportDalvoTro9Success", "") }, listBoxes);
                Assert.True(new FileInfo(strEcmx + ".ecm").Length > 0);
            });
        }

        // fs2ec7 refuses a recording larger than 1920x1080 with its message and makes no package.
        [Fact]
        public void DalvoTro7RefusesHighResolution()
        {
            Ui.Run(() =>
            {
                string strEcmx = Path.Combine(TestDir.Make(), "wide.ecmx");
                string strFolder = MakeProject(strEcmx, 2560, 1440);
                List<string> listBoxes = RunZaldaTo(new[] { "fs2ec7", strFolder, strEcmx }, ExitWhenDone());
                Assert.Equal(new[] { Lang.GetResource("frmExportDalvoTro7", "msgNotSupportHighRes", "") }, listBoxes);
                Assert.False(Directory.Exists(strEcmx + ".e7"));
            });
        }

        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control ctl in parent.Controls)
            {
                T found = (ctl is T && match((T)ctl)) ? (T)ctl : Find(ctl, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        // music: a sound file over 6 minutes is refused with its message; a short one is transcoded, and Save
        // stores it as the project's BGM.mp3.
        [Fact]
        public void MusicRefusesLongFileAndSavesShortOne()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strEcmx = Path.Combine(strDir, "lesson.ecmx");
                string strFolder = MakeProject(strEcmx, 320, 240);
                string strLong = Path.Combine(strDir, "long.mp3"), strShort = Path.Combine(strDir, "short.mp3");
                Ffmpeg("-f lavfi -i anullsrc=r=8000:cl=mono -t 361 -c:a libmp3lame -b:a 8k \"" + strLong + "\"");
                Ffmpeg("-f lavfi -i sine=frequency=300:sample_rate=22050 -t 2 -c:a libmp3lame \"" + strShort + "\"");
                // Steps: browse the long file, browse the short one, save; each once the window has been idle.
                int nStep = 0, nDialogTicks = 0, nIdle = 0;
                List<string> listBoxes;
                using (new RegSnapshot("configure"))
                {
                    // The folder the dialog opens in (the last music file's place).
                    FsRegistry.USaveSetting("configure", "bgMusic", strDir);
                    listBoxes = RunZaldaTo(new[] { "music", strFolder, strEcmx }, frm =>
                    {
                        if (frm.GetType().FullName.Contains("DialogForm") && ++nDialogTicks % 5 == 3)
                        {
                            // Mono's file dialog, once it has settled: type the name, press Open.
                            Find<ComboBox>(frm, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = (nStep == 1) ? strLong : strShort;
                            Button btnOpen = Find<Button>(frm, b => b.Text.Contains("Open"));
                            frm.BeginInvoke(new Action(() => btnOpen.PerformClick()));
                        }
                        if (frm.Name != "frmConfigSound")
                            return;
                        nIdle = (frm.Enabled && Application.OpenForms.Cast<Form>().Count(f => f.Visible) == 1) ? nIdle + 1 : 0;
                        if (nIdle == 3)
                        {
                            nIdle = 0;
                            nStep++;
                            Click(frm, (nStep <= 2) ? "cmdBrowse" : "cmdSave");
                        }
                    });
                }
                Assert.Equal(new[] { Lang.GetResource("frmConfigSound", "FileDurationWarning", "").Replace("%s", "6") }, listBoxes);
                Assert.Equal("BGM.mp3", Global.Fsp.SoundFile);
                Assert.True(new FileInfo(Path.Combine(strFolder, "BGM.mp3")).Length > 0);
            });
        }

        // A verb with no handler is refused with one message.
        [Fact]
        public void UnknownVerbRefused()
        {
            Ui.Run(() =>
            {
                List<string> listBoxes = RunZaldaTo(new[] { "fs2wmv", Path.GetTempPath(), "x.ecmx" }, frm => { });
                Assert.Single(listBoxes);
                Assert.Contains("fs2wmv", listBoxes[0]);
            });
        }
    }
}
