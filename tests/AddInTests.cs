/*
 * Drives the add-in end to end through the same calls a host makes: each test loads Connect with
 * OnConnection, presses ribbon commands through NotesButton with a control id, and then checks
 * files, registry settings, ribbon XML, command bars or the project reopened from the .ecmx. Every
 * test body goes through Ui.Run, so the bodies run one after another on a single STA thread and
 * the forms the add-in creates live on the thread that pumps their messages. The add-in and the
 * assertions share state through Global: the tests set Global.ProjectFolder and related fields and
 * then read Global.Fsp back. Environment variables changed here are put back by EnvVar when its
 * using block ends.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PowerCamPPT;
using SymeRex;
using Xunit;
using Application = System.Windows.Forms.Application;
using Timer = System.Windows.Forms.Timer;

namespace PowerCam.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Passed to OnConnection as the add-in instance; the ProgId is the only member this class
        /// supplies.
        /// </summary>
        class CAddInInst : COMAddIn
        {
            public string ProgId { get { return "PowerCamPPT_v10.Connect"; } }
        }

        /// <summary>
        /// Carries nothing but Id, which is all NotesButton is given to choose its command, such as
        /// "rec", "mnuEdit", "mnuAudio" or "mnuConfigure".
        /// </summary>
        internal class CControl : IRibbonControl
        {
            public CControl(string strId) { Id = strId; }
            public string Id { get; }
        }

        /// <summary>
        /// Connects with ext_cm_Startup and an empty custom array, as at host start; the returned
        /// instance is the one Unload later disconnects.
        /// </summary>
        internal static Connect Load(ApplicationClass app)
        {
            Connect addIn = new Connect();
            // OnConnection takes the custom array by ref, so it needs a variable even though the
            // array is empty.
            Array custom = new object[0];
            addIn.OnConnection(app, ext_ConnectMode.ext_cm_Startup, new CAddInInst(), ref custom);
            return addIn;
        }

        static void Unload(Connect addIn)
        {
            Array custom = new object[0];
            // Disconnects with ext_dm_HostShutdown, which the load test expects to remove every
            // button the load added.
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>
        /// Handles two ways of signalling a missing control: a null result from the caption
        /// indexer, or an ArgumentException from it. Both give false.
        /// </summary>
        static bool HasControl(CommandBar bar, string strCaption)
        {
            try
            {
                return bar.Controls[strCaption] != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        // Loading on 2010 puts the record button into the quick-access file and serves the ribbon; on 2003 it
        // adds the toolbar button and the menu. Unloading takes both away again.
        [Fact]
        public void LoadAndUnloadOnBothHostKinds()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                // Seeded with an empty mso:qat element; after the load the file must hold
                // idQ="fsp10:rec", and after the unload no "fsp10" at all.
                string strQat = Path.Combine(strDir, "Microsoft", "Office", "PowerPoint.officeUI");
                Directory.CreateDirectory(Path.GetDirectoryName(strQat));
                File.WriteAllText(strQat, "<mso:customUI xmlns:mso=\"http://schemas.microsoft.com/office/2009/07/customui\"><mso:ribbon><mso:qat/></mso:ribbon></mso:customUI>");
                // XDG_DATA_HOME points at the temporary folder only during the 14.0 part, and
                // EnvVar puts the earlier value back at the end of the block.
                using (new EnvVar("XDG_DATA_HOME", strDir))
                {
                    Connect addIn = Load(new ApplicationClass { Version = "14.0" });
                    Assert.Contains("idQ=\"fsp10:rec\"", File.ReadAllText(strQat));
                    XmlDocument ribbon = new XmlDocument();
                    // The ribbon XML for the presentation window must parse; its first tab label
                    // is checked, and then the ids of all its buttons.
                    ribbon.LoadXml(addIn.GetCustomUI("Microsoft.PowerPoint.Presentation"));
                    Assert.Equal("DalvoTro10", ((XmlElement)ribbon.GetElementsByTagName("tab")[0]).GetAttribute("label"));
                    string[] aryIds = ribbon.GetElementsByTagName("button").Cast<XmlElement>().Select(e => e.GetAttribute("id")).ToArray();
                    Assert.Contains("rec", aryIds);
                    Assert.Contains("mnuMP4", aryIds);
                    Unload(addIn);
                    Assert.DoesNotContain("fsp10", File.ReadAllText(strQat));
                }

                // With Version "11.0" the checks move to command bars: a record button on
                // "Standard" and a menu on the active menu bar, both present after the load and
                // both gone after the unload.
                ApplicationClass app11 = new ApplicationClass { Version = "11.0" };
                Connect addIn11 = Load(app11);
                Assert.True(HasControl(app11.CommandBars["Standard"], "DalvoTro Record"));
                Assert.True(HasControl(app11.CommandBars.ActiveMenuBar, "DalvoTro"));
                Unload(addIn11);
                Assert.False(HasControl(app11.CommandBars["Standard"], "DalvoTro Record"));
                Assert.False(HasControl(app11.CommandBars.ActiveMenuBar, "DalvoTro"));
            });
        }

        // Edit unpacks the presentation's project into a temporary folder, runs the editor on it
        // and deletes the folder afterwards.
        [Fact]
        public void EditRunsEditorOnUnpackedProject()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strPres = Path.Combine(strDir, "talk.pptx");
                // Each line of this text becomes a slide title, as the chapter titles asserted in
                // the recording tests show.
                File.WriteAllText(strPres, "Welcome\nAgenda\n");
                string strEcmx = Path.ChangeExtension(strPres, "ecmx");
                using (new RegSnapshot("lastOpenedProj", "tokens\\PowerCam"))
                {
                    // The .ecmx is built first: open the project, write a media file into its
                    // folder, register it with AddFile, pack it with FspSaveInSingleProj, then
                    // delete the working folder so that Edit has to unpack it again.
                    Assert.True(Project.OpenProject(strEcmx));
                    File.WriteAllText(Path.Combine(Global.ProjectFolder, "rec_1.mp4"), "recorded media");
                    Global.Fsp.AddFile("rec_1.mp4", 640, 480, 3000, "", 0, 0, "", 10f, 20, "", "");
                    Global.FspSaveInSingleProj();
                    Global.FsDeleteFolder(Global.ProjectFolder);
                }

                string strLog = Path.Combine(strDir, "stubs.log");
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (new EnvVar("PCSTUB_LOG", strLog))
                {
                    ApplicationClass app = new ApplicationClass();
                    app.Presentations.Open(strPres);
                    Connect addIn = Load(app);
                    addIn.NotesButton(new CControl("mnuEdit"));
                    Assert.Empty(boxes.Texts);
                }
                // Single throws unless the log holds exactly one line.
                string strLine = File.ReadAllLines(strLog).Single();
                // The expected line is the editor name, then the quoted .ecmx, then the quoted
                // unpack folder, for example fseditor.exe "…/talk.ecmx" "<temp>_fsproj_…".
                string strPrefix = "fseditor.exe \"" + strEcmx + "\" \"";
                Assert.StartsWith(strPrefix, strLine);
                // The text after the prefix, without its closing quote, is the unpack folder; it
                // must lie under the temp path with the _fsproj_ prefix and must already be
                // deleted.
                string strTmp = strLine.Substring(strPrefix.Length).TrimEnd('"');
                Assert.StartsWith(Path.GetTempPath() + "_fsproj_", strTmp);
                Assert.False(Directory.Exists(strTmp));
            });
        }

        // Record on the selected first slide runs the show and records it; each slide change adds a chapter with
        // the slide's title, and the show's end saves the media and chapters into the presentation's .ecmx.
        [Fact]
        public void RecordSlideShowIntoProject()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strPres = Path.Combine(strDir, "talk.pptx");
                File.WriteAllText(strPres, "Welcome\nAgenda\nSummary\n");
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (new RegSnapshot("configure", "tokens\\PowerPoint", "tokens\\PowerCam", "lastOpenedProj"))
                {
                    // Both settings are set to "0" before the add-in loads, inside the RegSnapshot
                    // block.
                    FsRegistry.SaveSetting("configure", "chkLowVolDetect", "0");
                    FsRegistry.SaveSetting("configure", "chkRecPathPromote", "0");
                    ApplicationClass app = new ApplicationClass();
                    Presentation pres = app.Presentations.Open(strPres);
                    Connect addIn = Load(app);
                    // Recording starts from the selected slide, so slide 1 is selected before
                    // "rec" is pressed.
                    pres.Slides[1].Select();
                    addIn.NotesButton(new CControl("rec"));
                    // PumpUntil keeps this thread's messages moving while it polls
                    // Global.IsRecording, and gives up after 30 s.
                    Assert.True(Ui.PumpUntil(() => Global.IsRecording, 30000), "recording did not start");
                    // Two Next calls with 1.2 s pumped pauses show all three slides in turn, which
                    // is why three chapters with strictly growing positions are expected below.
                    for (int i = 0; i < 2; i++)
                    {
                        Ui.PumpUntil(() => false, 1200);
                        pres.SlideShowWindow.View.Next();
                    }
                    Ui.PumpUntil(() => false, 1200);
                    pres.SlideShowWindow.View.Exit();
                    Assert.True(Ui.PumpUntil(() => !Global.IsRecording, 30000), "recording did not stop");
                    Assert.Empty(boxes.Texts);
                }

                // The packed .ecmx is reopened into a separate "unpacked" folder; passing false to
                // InitProjectFolder opens the existing project.
                Global.SingleProjectFile = Path.ChangeExtension(strPres, "ecmx");
                Global.ProjectFolder = Path.Combine(strDir, "unpacked");
                Global.ProjectName = "project.fsp";
                bool bConfirm = false;
                Assert.True(Global.InitProjectFolder(false, ref bConfirm));
                Assert.Equal(new[] { "Welcome", "Agenda", "Summary" }, Global.Fsp.IndexList.ConvertAll(i => i.Title));
                // The chapter positions must grow from Welcome to Agenda to Summary, following the
                // order of the slide changes.
                Assert.True(Global.Fsp.IndexList[1].Pos > Global.Fsp.IndexList[0].Pos && Global.Fsp.IndexList[2].Pos > Global.Fsp.IndexList[1].Pos);
                Assert.NotEmpty(Global.Fsp.FileList);
                Assert.True(File.Exists(Path.Combine(Global.ProjectFolder, Global.Fsp.FileList[0].strFsPath)));
            });
        }

        // A show started from the host is recorded only with chkAutoRecord=1; with chkShowRecStatus=1 the
        // REC clock shows while it records. F12, through the keyboard hook, ends the show and closes the clock, and
        // the recording is saved into the .ecmx.
        [Fact]
        public void AutoRecordWithClockStoppedByF12()
        {
            Ui.Run(() =>
            {
                string strPres = Path.Combine(TestDir.Make(), "talk.pptx");
                File.WriteAllText(strPres, "Welcome\nAgenda\nSummary\n");
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (new RegSnapshot("configure", "tokens\\PowerPoint", "tokens\\PowerCam", "lastOpenedProj"))
                {
                    FsRegistry.SaveSetting("configure", "chkLowVolDetect", "0");
                    FsRegistry.SaveSetting("configure", "chkRecPathPromote", "0");
                    FsRegistry.SaveSetting("configure", "chkShowRecStatus", "1");
                    // With chkAutoRecord at "0", a show started from the host must not record;
                    // here the pass is PumpUntil returning false after 3 s.
                    FsRegistry.SaveSetting("configure", "chkAutoRecord", "0");
                    ApplicationClass app = new ApplicationClass();
                    Presentation pres = app.Presentations.Open(strPres);
                    Load(app);
                    pres.SlideShowSettings.Run();
                    Assert.False(Ui.PumpUntil(() => Global.IsRecording, 3000), "recorded without auto-record");
                    pres.SlideShowWindow.View.Exit();
                    // The test waits until the first show has fully ended before it starts the
                    // second one.
                    Assert.True(Ui.PumpUntil(() => app.SlideShowWindows.Count == 0, 5000), "the show did not end");

                    // The setting is changed without reloading the add-in, so it is read again
                    // when the next show starts.
                    FsRegistry.SaveSetting("configure", "chkAutoRecord", "1");
                    pres.SlideShowSettings.Run();
                    Assert.True(Ui.PumpUntil(() => Global.IsRecording, 30000), "recording did not start");
                    // Exactly one frmRecStatus must exist, and it must be visible, because
                    // chkShowRecStatus is "1".
                    Assert.True(Application.OpenForms.OfType<frmRecStatus>().Single().Visible);
                    Ui.PumpUntil(() => false, 1200);
                    pres.SlideShowWindow.View.Next();
                    Ui.PumpUntil(() => false, 1200);
                    // The F12 press (flag 0) and release (flag 2) are sent through the keyboard
                    // hook; the second argument is passed unchanged as the scan code.
                    DeviceTests.keybd_event((byte)Keys.F12, 0x58, 0, UIntPtr.Zero);
                    DeviceTests.keybd_event((byte)Keys.F12, 0x58, 2, UIntPtr.Zero);
                    Assert.True(Ui.PumpUntil(() => !Global.IsRecording, 30000), "recording did not stop");
                    // After F12, no show window may remain and the clock form must be closed.
                    Assert.Equal(0, app.SlideShowWindows.Count);
                    Assert.Empty(Application.OpenForms.OfType<frmRecStatus>());
                    Assert.Empty(boxes.Texts);
                }

                DeviceTests.OpenAsAddIn(Path.ChangeExtension(strPres, "ecmx"));
                // The show reached only Agenda before F12, so only two chapters are expected.
                Assert.Equal(new[] { "Welcome", "Agenda" }, Global.Fsp.IndexList.ConvertAll(i => i.Title));
                Assert.True(File.Exists(Path.Combine(Global.ProjectFolder, Global.Fsp.FileList[0].strFsPath)));
            });
        }

        // MP3 Audio runs zaldaTo.exe (its own process) on the unpacked project; the MP3s appear beside the .ecmx
        // and the temporary folder is gone afterwards.
        [Fact]
        public void PublishMp3RunsZaldaTo()
        {
            Ui.Run(() =>
            {
                string strPres = Path.Combine(TestDir.Make(), "lesson.pptx");
                File.WriteAllText(strPres, "Intro\nDetails\n");
                string strEcmx = Path.ChangeExtension(strPres, "ecmx");
                ZaldaToTests.MakeProject(strEcmx, 320, 240);
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (XBoxCloser closer = new XBoxCloser(Lang.GetResource("frmMp3", "frmMp3", "")))
                {
                    ApplicationClass app = new ApplicationClass();
                    app.Presentations.Open(strPres);
                    Load(app).NotesButton(new CControl("mnuAudio"));
                    Assert.Empty(boxes.Texts);
                    Assert.Equal(1, closer.Count);
                }
                // The MP3s go into a folder named after the .ecmx plus ".mp3", and are named by
                // chapter number and title; the names are sorted because GetFiles returns them in
                // no fixed order.
                Assert.Equal(new[] { "1_Intro.mp3", "2_Details.mp3" },
                    Directory.GetFiles(strEcmx + ".mp3", "*.mp3").Select(Path.GetFileName).OrderBy(s => s));
                // Global.ProjectFolder still names the temporary unpack folder after the command,
                // which lets the test check that the folder was removed.
                Assert.StartsWith(Path.GetTempPath() + "_fsproj_", Global.ProjectFolder);
                Assert.False(Directory.Exists(Global.ProjectFolder));
            });
        }

        // Configure opens the recording options on the presentation's project; the camera size saved there
        // goes into the registry and the .ecmx beside the presentation.
        [Fact]
        public void ConfigureSavesIntoRegistryAndProject()
        {
            Ui.Run(() =>
            {
                string strPres = Path.Combine(TestDir.Make(), "talk.pptx");
                File.WriteAllText(strPres, "Welcome\n");
                using (new RegSnapshot("configure"))
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (Timer tmr = new Timer { Interval = 200 })
                {
                    // NotesButton returns only after the dialog has saved, so the dialog is driven
                    // from this 200 ms timer, which fires on the message loop that runs while the
                    // dialog is open.
                    tmr.Tick += (s, e) =>
                    {
                        frmConfig frm = Application.OpenForms.OfType<frmConfig>().SingleOrDefault();
                        // Ticks do nothing until cmdSave is enabled; the timer is stopped before
                        // the clicks so that the sequence runs only once.
                        if (frm == null || !DeviceTests.Ctl<Button>(frm, "cmdSave").Enabled)
                            return;
                        tmr.Stop();
                        DeviceTests.Click(DeviceTests.Ctl<CheckBox>(frm, "chkVideo"));
                        DeviceTests.PickSize(DeviceTests.Ctl<ComboBox>(frm, "cmbVideoSize"), "320x240");
                        DeviceTests.Click(DeviceTests.Ctl<Button>(frm, "cmdSave"));
                    };
                    tmr.Start();
                    ApplicationClass app = new ApplicationClass();
                    app.Presentations.Open(strPres);
                    Load(app).NotesButton(new CControl("mnuConfigure"));
                    Assert.Empty(boxes.Texts);
                    Assert.Equal("320x240", FsRegistry.GetSetting("configure", "videoSize"));
                }
                // The project is reopened into a fresh folder to prove that the size reached the
                // .ecmx and not only the registry.
                DeviceTests.OpenAsAddIn(Path.ChangeExtension(strPres, "ecmx"));
                Assert.Equal("320x240", Global.Fsp.VideoSize);
            });
        }
    }

    /// <summary>
    /// Sets an environment variable (read by the code under test and inherited by the programs it starts) and puts
    /// the old value back on Dispose.
    /// </summary>
    sealed class EnvVar : IDisposable
    {
        /// <summary>
        /// m_strOld is null when the variable was unset; SetEnvironmentVariable with null deletes
        /// the variable, so Dispose also removes a variable that did not exist before.
        /// </summary>
        readonly string m_strName, m_strOld;

        public EnvVar(string strName, string strValue)
        {
            m_strName = strName;
            m_strOld = Environment.GetEnvironmentVariable(strName);
            Environment.SetEnvironmentVariable(strName, strValue);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(m_strName, m_strOld);
        }
    }

    /// <summary>
    /// Runs the test bodies one after another on one UI thread, as the host has one (the library keeps forms made on
    /// it, such as the recording frames), and fails a test when it takes longer than the limit, so that a window
    /// left open fails the test instead of hanging the run.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Created on first use of Ui; all test bodies share this one queue and its one thread.
        /// </summary>
        static readonly BlockingCollection<Action> s_queue = NewUiThread();

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive, and it is STA
        /// for the Windows Forms and COM objects. The foreach blocks while the queue is empty.
        /// </summary>
        static BlockingCollection<Action> NewUiThread()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action body in queue.GetConsumingEnumerable())
                    body();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        /// <summary>
        /// The wrapper records any exception and signals done. If the wait times out, the assertion
        /// fails while the body keeps running on the UI thread, and later bodies queue up behind
        /// it.
        /// </summary>
        public static void Run(Action body, int nTimeoutMs = 120000)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            s_queue.Add(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
                // Set on both the normal path and the exception path, so a throwing body never
                // counts as a timeout.
                done.Set();
            });
            // The message gives whole seconds by integer division: the default of 120000 ms gives
            // "120 s".
            Assert.True(done.WaitOne(nTimeoutMs), "the test did not end within " + nTimeoutMs / 1000 + " s");
            if (error != null)
            {
                // Rethrows on the test thread and keeps the body's original stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Pumps this thread's messages until the condition holds or the time is up.</summary>
        public static bool PumpUntil(Func<bool> condition, int nTimeoutMs)
        {
            // The condition is checked before any pumping, so a condition that already holds
            // returns true at once; PumpUntil(() => false, 1200) serves as a 1.2 s wait that keeps
            // messages moving and always returns false.
            DateTime end = DateTime.Now.AddMilliseconds(nTimeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                // Each round pumps pending messages with DoEvents, then sleeps 20 ms.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
