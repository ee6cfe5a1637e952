/*
 * Drives the library's dialogs through their named controls, raising click, key and scroll
 * handlers by reflection so the handlers run as they would for real input. The results are then
 * read back from the registry, from event arguments or from the project file. Each test that
 * writes settings snapshots those registry sections first, so they are restored on dispose.
 * Message boxes are collected, so their texts can be asserted. The upload test starts a local
 * Python HTTPS server on a free port and kills it afterwards.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PowerCam.Tests
{
    /// <summary>
    /// The library's dialogs, used as a user would: values put into their controls,
    /// their buttons clicked; the settings they write are put back afterwards.
    /// </summary>
    public class LibraryDialogTests
    {
        // The style chosen is written as the two registry flags.
        [Fact]
        public void CursorStyleSaved()
        {
            using RegSnapshot reg = new RegSnapshot("configure");
            // The custom-cursor flag starts on, so the "0" read afterwards shows that choosing the
            // real cursor turned it off.
            FsRegistry.SaveSetting("configure", "chkSymeRexCursor", "1");
            using (frmCursorConfig frm = new frmCursorConfig())
            {
                frm.Show();
                Ctl<RadioButton>(frm, "rdoRealCursorWithYellowBG").Checked = true;
                Click(Ctl<Button>(frm, "cmdOK"));
            }
            Assert.Equal("0", FsRegistry.GetSetting("configure", "chkSymeRexCursor"));
            Assert.Equal("1", FsRegistry.GetSetting("configure", "chkCursorYellowBG"));
        }

        // A missing field is named; the folders come from the upload server stand-in, the
        // searchable list filters them, and Save stores the choice hex-encoded.
        // (Needs stubs/upload/make_cert.sh run once, as root.)
        [Fact]
        public void UploadFolderChosenAndSaved()
        {
            using RegSnapshot reg = new RegSnapshot("upload");
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            // The section is wiped after the snapshot so the dialog starts with no saved server,
            // account or folder; the later check for an empty serverIP relies on this.
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\SymeRex\\DalvoTro_MP4\\upload", false);
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the server script can bind that port.
            TcpListener lsn = new TcpListener(IPAddress.Loopback, 0);
            lsn.Start();
            int nPort = ((IPEndPoint)lsn.LocalEndpoint).Port;
            lsn.Stop();
            string strServer = Path.Combine(Global.AppPath, "..", "stubs", "upload", "upload_server.py");
            // Starting python3 directly, with the script path in quotes, keeps paths with spaces
            // working.
            using (Process procServer = Process.Start(new ProcessStartInfo("python3", "\"" + strServer + "\" " + nPort) { UseShellExecute = false }))
            {
                try
                {
                    WaitForServer(nPort);
                    using (frmDalvoTroUploadConfig frm = new frmDalvoTroUploadConfig())
                    {
                        frm.Show();
                        Ctl<TextBox>(frm, "txtServerIP").Text = "localhost:" + nPort;
                        Ctl<TextBox>(frm, "txtAccount").Text = "teacher";
                        // With no password, fetching folders shows exactly one box, and its text
                        // ends with the password label's text.
                        Click(Ctl<Label>(frm, "lGetFolder"));
                        Assert.EndsWith(Ctl<Label>(frm, "lPassword").Text, Assert.Single(boxes.Texts));
                        boxes.Texts.Clear();
                        Ctl<TextBox>(frm, "txtPassword").Text = "class2024";
                        Click(Ctl<Label>(frm, "lGetFolder"));
                        Assert.Equal(4, Ctl<ComboBox>(frm, "cmbFolder").Items.Count);

                        // Save checks the account again: a wrong password, or an account without folders,
                        // saves nothing and keeps the dialog open.
                        Ctl<TextBox>(frm, "txtPassword").Text = "wrong";
                        // A wrong password gives the first box and an account with no folders
                        // gives the msgFail text; after both, the dialog is still open and no
                        // server address is saved.
                        Click(Ctl<Button>(frm, "cmdSave"));
                        Ctl<TextBox>(frm, "txtAccount").Text = "guest";
                        Ctl<TextBox>(frm, "txtPassword").Text = "guest";
                        Click(Ctl<Button>(frm, "cmdSave"));
                        Assert.Equal(new[] { "Wrong account or password.", Lang.GetResource(frm.Name, "msgFail", "") }, boxes.Texts);
                        Assert.True(frm.Visible);
                        Assert.Equal("", FsRegistry.GetSetting("upload", "serverIP"));
                        boxes.Texts.Clear();
                        Ctl<TextBox>(frm, "txtAccount").Text = "teacher";
                        Ctl<TextBox>(frm, "txtPassword").Text = "class2024";
                        Click(Ctl<Label>(frm, "lGetFolder"));

                        // The private click handler is invoked with a null sender; it opens the
                        // searchable drop-down form, which is then found by name among the open
                        // forms.
                        frm.GetType().GetMethod("cmbFolder_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });
                        TextBox txtInput = Ctl<TextBox>(Application.OpenForms["frmSearchableDropDown"], "txtInput");
                        txtInput.Text = "sales";
                        // The list filters on KeyUp, not on the text change, so setting Text alone
                        // would leave all four folders listed.
                        KeyUp(txtInput, Keys.S);
                        Assert.Equal(2, Ctl<ListBox>(Application.OpenForms["frmSearchableDropDown"], "listResults").Items.Count);
                        // Down then Return picks a result and copies its text into cmbFolder.
                        KeyUp(txtInput, Keys.Down);
                        KeyUp(txtInput, Keys.Return);
                        Assert.Equal("# c03e9b5 Sales reports", Ctl<ComboBox>(frm, "cmbFolder").Text);

                        Click(Ctl<Button>(frm, "cmdSave"));
                    }
                    // The server and folder ID are stored hex-encoded through StrToHex, while the
                    // folder name is read back through UGetSetting as plain text.
                    Assert.Equal(Global.StrToHex("localhost:" + nPort), FsRegistry.GetSetting("upload", "serverIP"));
                    Assert.Equal(Global.StrToHex("c03e9b5"), FsRegistry.GetSetting("upload", "folderID"));
                    Assert.Equal("# c03e9b5 Sales reports", FsRegistry.UGetSetting("upload", "folderName"));
                    Assert.Empty(boxes.Texts);
                }
                finally
                {
                    // Running in finally stops the server even when an assert above fails.
                    if (!procServer.HasExited)
                        procServer.Kill();
                }
            }
        }

        // The frame window covers the rectangle given.
        [Fact]
        public void MonitorAreaPlacedOnRectangle()
        {
            using (frmMonitorArea frm = new frmMonitorArea())
            {
                // The arguments are left, top, right and bottom: 508-92 gives width 416 and
                // 428-112 gives height 316.
                Assert.True(frm.SetWndRect(92, 112, 508, 428));
                frm.Show();
                Assert.Equal(new Rectangle(92, 112, 416, 316), frm.Bounds);
            }
        }

        // The volume slider and "don't prompt" are saved.
        [Fact]
        public void VolumeAndDontPromptSaved()
        {
            using RegSnapshot reg = new RegSnapshot("configure");
            // Both starting values differ from what the test sets, so the later reads show the
            // dialog wrote them.
            FsRegistry.SaveSetting("configure", "volumeScale", "3");
            FsRegistry.SaveSetting("configure", "chkLowVolDetect", "1");
            using (frmVolSetting frm = new frmVolSetting())
            {
                frm.Show();
                Stopwatch sw = Stopwatch.StartNew();
                // The message queue is pumped until the form enables itself, for at most 5 s;
                // after that the test goes on either way.
                while (!frm.Enabled && sw.ElapsedMilliseconds < 5000)
                    Application.DoEvents();
                TrackBar trk = Ctl<TrackBar>(frm, "trackBarVolume");
                trk.Value = 7;
                // Setting Value raises ValueChanged but not Scroll, so OnScroll is called as a
                // drag by the user would.
                typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(trk, new object[] { EventArgs.Empty });
                Click(Ctl<CheckBox>(frm, "chkPrompt"));
                Click(Ctl<Button>(frm, "cmdOK"));
            }
            Assert.Equal("7", FsRegistry.GetSetting("configure", "volumeScale"));
            Assert.Equal("0", FsRegistry.GetSetting("configure", "chkLowVolDetect"));
        }

        // Set reports the time entered, in ms.
        [Fact]
        public void SetPosReportsTimeEntered()
        {
            int nPos = -1;
            using (frmSetPos frm = new frmSetPos())
            {
                frm.TimespanChanged += (s, e) => nPos = e.SeekPos;
                frm.Show();
                // 83.5 s is expected back as 83500 ms.
                Ctl<NumericUpDown>(frm, "numSec").Value = 83.5m;
                Click(Ctl<Button>(frm, "cmdSet"));
            }
            Assert.Equal(83500, nPos);
        }

        // Set reports the volume typed, the scope chosen and the starting volume.
        [Fact]
        public void SetVolReportsVolumeAndScope()
        {
            SetVolEventArgs ev = null;
            using (frmSetVol frm = new frmSetVol(80, false))
            {
                // The handler asks the form to close, and the form then ends with DialogResult OK.
                frm.OnSetVol += (s, e) => { ev = e; e.bWantCloseForm = true; };
                frm.Show();
                Ctl<TextBox>(frm, "txtVolPct").Text = "150";
                Ctl<RadioButton>(frm, "optApplyAllSlide").Checked = true;
                Click(Ctl<Button>(frm, "cmdSet"));
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            Assert.Equal(new object[] { 150, true, 80 }, new object[] { ev.Vol, ev.ApplyAll, ev.InitVol });
        }

        // The email is asked for; with it, Submit hands the dump and the email to the upload
        // and closes once the upload finished.
        [Fact]
        public void DumpUploadSubmitted()
        {
            string strDir = TestDir.Make();
            string strLog = Path.Combine(strDir, "stubs.log");
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            using EnvVar log = new EnvVar("PCSTUB_LOG", strLog);
            using (frmDumpUpload frm = new frmDumpUpload(Path.Combine(strDir, "crash.dmp")))
            {
                frm.Show();
                Click(Ctl<Button>(frm, "cmdSubmit"));
                // Submitting with an empty email shows one box and leaves the form open.
                Assert.Equal(new[] { "please enter email." }, boxes.Texts);
                Assert.False(frm.IsDisposed);
                Ctl<TextBox>(frm, "txtUserEmail").Text = "ann@example.com";
                Click(Ctl<Button>(frm, "cmdSubmit"));
                Assert.True(frm.IsDisposed);
            }
            // The stand-in's line: dump, serial, name, email, phone, version.
            string strLine = File.ReadAllLines(strLog).Single();
            Assert.StartsWith("UploadDumpFile \"" + Path.Combine(strDir, "crash.dmp") + "\" ", strLine);
            // Name and phone go as empty quoted arguments on either side of the email.
            Assert.Contains(" \"\" \"ann@example.com\" \"\" ", strLine);
        }

        // A title is required; the attributes entered are saved into the project file.
        [Fact]
        public void AbstractSavedIntoProject()
        {
            using RegSnapshot reg = new RegSnapshot("lastOpenedProj", "tokens\\PowerCam");
            using MsgBoxCatcher boxes = new MsgBoxCatcher();
            string strEcmx = Path.Combine(TestDir.Make(), "talk.ecmx");
            // OpenProject returns true for this path, where no file exists yet.
            Assert.True(Project.OpenProject(strEcmx));
            using (frmAbstract frm = new frmAbstract())
            {
                frm.Show();
                // A title made only of spaces counts as missing.
                Ctl<TextBox>(frm, "txtTitle").Text = " ";
                Click(Ctl<Button>(frm, "cmdSave"));
                Assert.Equal(new[] { Lang.GetResource("frmAbstract", "msgTitle", "") }, boxes.Texts);
                Ctl<TextBox>(frm, "txtTitle").Text = "Quarterly review";
                Ctl<TextBox>(frm, "txtAuthor").Text = "Ann Lee";
                Click(Ctl<Button>(frm, "cmdSave"));
            }
            // Unpacked afresh from the file.
            Assert.True(Project.OpenProject(strEcmx));
            Assert.Equal("Quarterly review", Global.Fsp.Title);
            Assert.Equal("Ann Lee", Global.Fsp.Author);
            // Removes the folder the project was unpacked into.
            Global.FsDeleteFolder(Global.ProjectFolder);
        }

        static T Ctl<T>(Form frm, string strName) where T : Control
        {
            // Find searches nested containers too; indexing [0] throws if no control has that
            // name.
            return (T)frm.Controls.Find(strName, true)[0];
        }

        static void Click(Control ctl)
        {
            // OnClick is protected, so it is reached by reflection; this raises Click on labels
            // and check boxes too, and works without focus.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctl, new object[] { EventArgs.Empty });
        }

        static void KeyUp(Control ctl, Keys key)
        {
            // The key is sent with no modifier keys held.
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctl, new object[] { new KeyEventArgs(key) });
        }

        // Waits up to 10 s for the stand-in to start answering; an untrusted certificate fails here
        // with its own error.
        static void WaitForServer(int nPort)
        {
            NameValueCollection form = new NameValueCollection();
            // Any answer from the server, even an HTTP error, ends the wait, but only a refused
            // connection is retried. The 50 tries 200 ms apart give up to 10 s, after which the
            // exception fails the test.
            for (int i = 0; ; i++)
            {
                try
                {
                    new WebClient().UploadValues("https://localhost:" + nPort + "/service/dalvotro/getFolder", form);
                    return;
                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure && i < 50)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }
}
