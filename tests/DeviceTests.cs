/*
 * Drives frmConfig, frmDevice, frmStatus and KeyHook as a user would, finding controls by name and
 * raising their events through reflection; it also holds the helpers AddInTests uses: OpenAsAddIn,
 * PickSize, Ctl, Click and keybd_event. Form tests run inside Ui.Run on the shared UI thread,
 * while the key hook test runs on the calling thread. Project state passes through Global: a test
 * opens an .ecmx with OpenAsAddIn, changes settings through a form, and reopens the .ecmx to read
 * what was saved.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace PowerCam.Tests
{
    /// <summary>
    /// The recording dialogs on the stand-in devices, the status strip and the keyboard hook, used as a
    /// user would.
    /// </summary>
    public class DeviceTests
    {
        // The devices are listed; the camera size chosen is saved into the registry and the project.
        [Fact]
        public void ConfigSavesVideoSize()
        {
            Ui.Run(() =>
            {
                string strEcmx = Path.Combine(TestDir.Make(), "talk.ecmx");
                using (new RegSnapshot("configure"))
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                {
                    OpenAsAddIn(strEcmx);
                    using (frmConfig frm = new frmConfig())
                    {
                        frm.Show();
                        // An enabled cmdSave is taken as the sign that device probing has
                        // finished.
                        Assert.True(Ui.PumpUntil(() => Ctl<Button>(frm, "cmdSave").Enabled, 30000), "devices not probed");
                        Assert.Equal("Camera 1", Ctl<ComboBox>(frm, "cmbVideoDevice").Text);
                        Assert.Equal("Microphone 1", Ctl<ComboBox>(frm, "cmbAudioDevice").Text);
                        Click(Ctl<CheckBox>(frm, "chkVideo"));
                        PickSize(Ctl<ComboBox>(frm, "cmbVideoSize"), "640x480");
                        Click(Ctl<Button>(frm, "cmdSave"));
                    }
                    Assert.Empty(boxes.Texts);
                    Assert.Equal("640x480", FsRegistry.GetSetting("configure", "videoSize"));
                    OpenAsAddIn(strEcmx);
                    Assert.Equal("640x480", Global.Fsp.VideoSize);
                    // VideoBitrate is checked alongside the size; the test expects "1536" after
                    // 640x480 is picked.
                    Assert.Equal("1536", Global.Fsp.VideoBitrate);
                }
            });
        }

        // A project with chapters keeps its camera size (the change is refused); one without
        // takes the new size.
        [Fact]
        public void DeviceSizeChangeRefusedOnlyWithIndexes()
        {
            Ui.Run(() =>
            {
                using (new RegSnapshot("configure"))
                using (MsgBoxCatcher boxes = new MsgBoxCatcher())
                {
                    // The loop runs the true case first and then the false case, each on a new
                    // folder and project; only the true case adds a file and an index, which gives
                    // the project a chapter.
                    foreach (bool bIndexes in new[] { true, false })
                    {
                        string strEcmx = Path.Combine(TestDir.Make(), "talk.ecmx");
                        OpenAsAddIn(strEcmx);
                        Global.Fsp.VideoSize = "320x240";
                        if (bIndexes)
                        {
                            Global.Fsp.AddFile("rec_1.mp4", 1024, 768, 5000, "cam_1.mp4", 320, 240, "", 10f, 20, "", "");
                            Global.Fsp.AddIndex("Welcome", "0", "2024/3/1");
                        }
                        Global.FspSaveInSingleProj();
                        using (frmDevice frm = new frmDevice(frmDevice.LayoutType.VIDEO_ONLY, false))
                        {
                            frm.Show();
                            // The test waits until the video device list has items before it picks
                            // a size.
                            Assert.True(Ui.PumpUntil(() => Ctl<ComboBox>(frm, "cmbVideoDevice").Items.Count > 0, 30000), "devices not probed");
                            PickSize(Ctl<ComboBox>(frm, "cmbVideoSize"), "640x480");
                            Click(Ctl<Button>(frm, "cmdSave"));
                        }
                        string strSaved = bIndexes ? "320x240" : "640x480";
                        // In the true case, exactly one message is expected: the localized text
                        // with %s replaced by the kept size 320x240. In the false case no message
                        // is expected. The list is cleared so the next round starts empty.
                        Assert.Equal(bIndexes ? new[] { Lang.GetResource("frmCommon", "msgCannotChangeVideoSize", "").Replace("%s", "320x240") } : new string[0], boxes.Texts);
                        boxes.Texts.Clear();
                        Assert.Equal(strSaved, FsRegistry.GetSetting("configure", "videoSize"));
                        OpenAsAddIn(strEcmx);
                        Assert.Equal(strSaved, Global.Fsp.VideoSize);
                    }
                }
            });
        }

        // The text shows with the spinner; Cancel raises its event once and is then disabled.
        [Fact]
        public void StatusSpinsAndCancelsOnce()
        {
            Ui.Run(() =>
            {
                int nCancels = 0;
                using (frmStatus frm = new frmStatus("Saving project"))
                {
                    frm.ClickCancel += (s, e) => nCancels++;
                    frm.Show();
                    frm.ShowCancelBtn();
                    frm.EnableAnime(true);
                    Label lStatus = Ctl<Label>(frm, "lStatus");
                    // The spinner adds one character to the text, so "Saving project" (14
                    // characters) is expected to grow to 15.
                    Assert.True(Ui.PumpUntil(() => lStatus.Text.Length == "Saving project".Length + 1, 5000), "no spinner");
                    Assert.StartsWith("Saving project", lStatus.Text);
                    Button btnCancel = Ctl<Button>(frm, "btnCancel");
                    // The second click must not raise ClickCancel again; the count stays at 1 and
                    // the button ends up disabled.
                    btnCancel.PerformClick();
                    btnCancel.PerformClick();
                    Assert.Equal(1, nCancels);
                    Assert.False(btnCancel.Enabled);
                }
            });
        }

        /// <summary>
        /// Imported from the native library libuser32.so. dwFlags 0 sends a key press and 2 sends a
        /// key release.
        /// </summary>
        [DllImport("libuser32.so")]
        internal static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        // A key released while hooked raises KeyUp with that key; after unhook nothing is raised.
        [Fact]
        public void KeyHookRaisesKeyUpUntilUnhooked()
        {
            KeyHook hook = new KeyHook();
            int nEvents = 0;
            Keys keyUp = Keys.None;
            hook.KeyUp += (s, e) => { nEvents++; keyUp = e.KeyCode; };
            // Until unhook is called, every key release raises KeyUp with that key.
            hook.hook(IntPtr.Zero);
            keybd_event((byte)Keys.F9, 0x43, 0, UIntPtr.Zero);
            keybd_event((byte)Keys.F9, 0x43, 2, UIntPtr.Zero);
            // The press and release after unhook must leave the count at 1.
            hook.unhook();
            keybd_event((byte)Keys.F9, 0x43, 0, UIntPtr.Zero);
            keybd_event((byte)Keys.F9, 0x43, 2, UIntPtr.Zero);
            Assert.Equal(1, nEvents);
            Assert.Equal(Keys.F9, keyUp);
        }

        // Opens the presentation's project into a fresh folder as the add-in's Configure does.
        internal static void OpenAsAddIn(string strEcmx)
        {
            // The project folder is always a fresh temporary one. Passing true to
            // InitProjectFolder when no .ecmx exists lets the same call serve both a first open
            // and a reopen.
            Global.SingleProjectFile = strEcmx;
            Global.ProjectFolder = TestDir.Make();
            Global.ProjectName = "project.fsp";
            bool bConfirm = false;
            Assert.True(Global.InitProjectFolder(!File.Exists(strEcmx), ref bConfirm));
        }

        // Picks a size from the drop-down and closes it, as a user would.
        internal static void PickSize(ComboBox cmb, string strSize)
        {
            // IndexOf returns -1 for a size not in the list, and SelectedIndex -1 clears the
            // selection.
            cmb.SelectedIndex = cmb.Items.IndexOf(strSize);
            // Invoking the protected OnDropDownClosed runs the DropDownClosed handlers, which
            // setting SelectedIndex alone does not do.
            typeof(ComboBox).GetMethod("OnDropDownClosed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmb, new object[] { EventArgs.Empty });
        }

        internal static T Ctl<T>(Form frm, string strName) where T : Control
        {
            // Find searches child controls recursively. Index 0 throws when no control has that
            // name, and the cast throws when the control is of another type.
            return (T)frm.Controls.Find(strName, true)[0];
        }

        internal static void Click(Control ctl)
        {
            // Calls the protected OnClick through reflection, which runs the Click handlers of any
            // Control type without a mouse event.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctl, new object[] { EventArgs.Empty });
        }
    }
}
