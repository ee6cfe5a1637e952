/*
 * Drives the PowerPoint add-in (Connect) and the zaldaTo assembly with the trial ended, checking
 * that recording, MP4 publishing and registering produce nothing. Each test runs in Ui.Run and
 * ends the trial through ExpiredTrial. It opens a presentation in a PowerPoint ApplicationClass,
 * loads the add-in through AddInTests.Load and presses a notes button by control id. Tool runs are
 * logged through PCSTUB_LOG and message boxes are captured, so each test checks exactly which
 * program ran and which text appeared.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PowerCamPPT;
using Xunit;

namespace PowerCam.Tests
{
    /// <summary>
    /// On a trial that ended 31 days after install, the add-in's gates (record, MP4 publish, register)
    /// and zaldaTo's own stay closed.
    /// </summary>
    public class TrialGateTests
    {
        /// <summary>
        /// A ribbon whose invalidation calls do nothing, passed to Ribbon_onLoad so the add-in has
        /// a ribbon object.
        /// </summary>
        class CRibbon : IRibbonUI
        {
            public void Invalidate() { }
            public void InvalidateControl(string ControlID) { }
        }

        /// <summary>Ends the trial as TrialRules does (install date 31 days back); Dispose puts the trial file back.</summary>
        static TrialFile ExpiredTrial()
        {
            // The TrialFile is made before the ini is deleted, so what it puts back is the ini as
            // it was before the test.
            TrialFile trial = new TrialFile();
            Global.FsDeleteFile(TrialFile.Path);
            Register.SetInstallDate(DateTime.Now.AddDays(-31).ToString("yyyy/M/d"));
            // Checking -1 here makes a setup fault fail at this point rather than look like a gate
            // that opened.
            Assert.Equal(-1, Register.CheckExpireDate());
            return trial;
        }

        // Record on an expired trial shows the trial dialog; Register there is refused, and closing the dialog
        // records nothing.
        [Fact]
        public void ExpiredTrialRecordsNothing()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strPres = Path.Combine(strDir, "talk.pptx");
                File.WriteAllText(strPres, "Welcome\nAgenda\n");
                string strLog = Path.Combine(strDir, "stubs.log");
                bool bDialogSeen = false;
                using (ExpiredTrial())
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (new RegSnapshot("configure", "tokens\\PowerPoint"))
                using (new EnvVar("PCSTUB_LOG", strLog))
                using (System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    // This setting is written inside the RegSnapshot of configure, so the change
                    // lasts only for the block.
                    FsRegistry.SaveSetting("configure", "chkLowVolDetect", "0");
                    // Every 300 ms the tick looks for a visible frmTrialMsg. The first time it
                    // presses Register and later times Cancel. BeginInvoke lets the tick return
                    // before the click runs.
                    tmr.Tick += (s, e) =>
                    {
                        Form frm = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "frmTrialMsg" && f.Visible);
                        if (frm == null)
                            return;
                        // First Register (register.exe refuses, the dialog stays), then Cancel.
                        string strButton = bDialogSeen ? "cmdCancel" : "cmdRegister";
                        bDialogSeen = true;
                        Button btn = DeviceTests.Ctl<Button>(frm, strButton);
                        frm.BeginInvoke(new Action(() => btn.PerformClick()));
                    };
                    tmr.Start();
                    ApplicationClass app = new ApplicationClass();
                    Presentation pres = app.Presentations.Open(strPres);
                    Connect addIn = AddInTests.Load(app);
                    pres.Slides[1].Select();
                    addIn.NotesButton(new AddInTests.CControl("rec"));
                    // Pumps messages for up to 3 s; recording must not start in that time.
                    Assert.False(Ui.PumpUntil(() => Global.IsRecording, 3000), "an expired trial recorded");
                    Assert.Empty(boxes.Texts);
                }
                Assert.True(bDialogSeen);
                // Exactly one program ran, register.exe with the argument "register", so Cancel
                // started nothing more.
                Assert.Equal("register.exe \"register\"", File.ReadAllLines(strLog).Single());
                // No .ecmx was created beside the presentation.
                Assert.False(File.Exists(Path.ChangeExtension(strPres, "ecmx")));
            });
        }

        // MP4 publishing on an expired trial is refused by the add-in before zaldaTo starts, and by zaldaTo
        // when it is started directly.
        [Fact]
        public void ExpiredTrialPublishesNoMp4()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strPres = Path.Combine(strDir, "talk.pptx");
                File.WriteAllText(strPres, "Welcome\n");
                string strEcmx = Path.ChangeExtension(strPres, "ecmx");
                // The project is built before the trial is ended, so only publishing meets the
                // gate.
                string strFolder = ZaldaToTests.MakeProject(strEcmx, 320, 240);

                // The add-in and zaldaTo are both expected to show this same text.
                string strExpired = Lang.GetResource("frmRegMp4", "msgExpired", "");
                using (ExpiredTrial())
                {
                    using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                    {
                        ApplicationClass app = new ApplicationClass();
                        app.Presentations.Open(strPres);
                        AddInTests.Load(app).NotesButton(new AddInTests.CControl("mnuMP4"));
                        Assert.Equal(new[] { strExpired }, boxes.Texts);
                    }
                    using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                    {
                        // zaldaTo's Main is invoked in this process with the fs2mp4 verb, the
                        // unpacked folder and the .ecmx, the same arguments the add-in uses.
                        typeof(zaldaTo.frmExportMp4).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "fs2mp4", strFolder, strEcmx } });
                        Assert.Equal(new[] { strExpired }, boxes.Texts);
                    }
                }
                // Neither refusal left a published .mp4 folder.
                Assert.False(Directory.Exists(strEcmx + ".mp4"));
            });
        }

        // Register runs the registration program, which refuses: the copy stays unregistered and no key is
        // written.
        [Fact]
        public void RegisterIsRefused()
        {
            Ui.Run(() =>
            {
                string strDir = TestDir.Make();
                string strPres = Path.Combine(strDir, "talk.pptx");
                File.WriteAllText(strPres, "Welcome\n");
                string strLog = Path.Combine(strDir, "stubs.log");
                using (ExpiredTrial())
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                using (new EnvVar("PCSTUB_LOG", strLog))
                {
                    ApplicationClass app = new ApplicationClass();
                    app.Presentations.Open(strPres);
                    Connect addIn = AddInTests.Load(app);
                    // Ribbon_onLoad runs before the button is pressed, so the add-in has its
                    // ribbon when Register is handled.
                    addIn.Ribbon_onLoad(new CRibbon());
                    addIn.NotesButton(new AddInTests.CControl("mnuRegister"));
                    // The Register menu stays visible after the refused run.
                    Assert.True(addIn.GetRegisterVisible(new AddInTests.CControl("mnuRegister")));
                    Assert.Equal(-1, Register.CheckExpireDate());
                    // No key is read back, either through ReadKey or from the activekey entry of
                    // the ini.
                    Assert.Equal("", Register.ReadKey());
                    Assert.Equal("", Register.ReadRegINI("activekey"));
                    Assert.Empty(boxes.Texts);
                }
                Assert.Equal("register.exe \"register\"", File.ReadAllLines(strLog).Single());
            });
        }
    }
}
