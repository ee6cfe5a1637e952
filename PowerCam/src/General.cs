/*
 * Converts between millisecond or second counts and clock strings such as "mm:ss.fff", "h:mm:ss"
 * and the SRT "hh:mm:ss,fff" form, and holds three dialogs. frmVolSetting runs before recording.
 * CheckAndShowEx shows it modally, and its Load disables it and starts a one-shot timer. That
 * timer's SetDevice queries the audio device, fills the volume slider and mixer boxes, and starts
 * a meter timer, which FormClosing stops before the mixer is released. frmExecCmd starts a program
 * through CreateProcess from a timer and polls until it ends, so its static Start blocks until
 * then. frmDumpUpload sends a dump file with contact details and waits in a polling loop until the
 * upload reports done.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace PowerCam
{
    /// <summary>
    /// Each method takes a different unit. GetString and GetTime2(int) take milliseconds, and
    /// FormatTimeMs takes tenths of a second. FormatTime takes whole seconds, and GetTime,
    /// GetTime2(float) and GetTime_SRT take seconds as a float.
    /// </summary>
    public static class FsTime
    {
        /// <summary>
        /// "123.456" means 123.456 second
        /// </summary>
        public static string GetString(int ms, string precision = "ms", bool bLast100ms = false, bool bAlwaysShowDecimal = false)
        {
            // -1 is checked before any arithmetic and returns "-".
            if (ms == -1) return "-";

            // Example: 3723456 ms gives 3723.456 s, hour 1, minute 2 and 3.456 s left over, so the
            // result is "1:02:03.456". Minutes wrap at 60, and hours are shown only when above
            // zero.
            double nSec = ms / 1000.0; // 1.123

            // The (int) cast truncates, so this is the count of whole minutes taken modulo 60. The
            // hours are not wrapped.
            int nMinute = (int)(nSec / 60) % 60;
            int nHour = (int)(nSec / 3600);

            // fSec keeps its fraction here. Example: 3723.456 - (3600 + 120) = 3.456.
            double fSec = nSec - (nHour * 3600 + nMinute * 60);

            // The custom format rounds, so with bLast100ms 3.456 prints as "03.5" and without it
            // as "03.456". The integer part is always padded to two digits.
            string strFormat = bLast100ms ? "00.0" : "00.000";
            int n;
            // && binds tighter than ||, so "sec" alone forces whole seconds. Otherwise whole
            // seconds are used only when fSec has no fraction and bAlwaysShowDecimal is false.
            if (precision == "sec" ||
                int.TryParse(fSec.ToString(), out n) &&
                bAlwaysShowDecimal == false)
            {
                strFormat = "00";
                // fSec stays a double, so the "00" format set above prints the rounded value with
                // two digits.
                fSec = Convert.ToInt32(fSec);

                // Convert.ToInt32 rounds half to even, so 59.5 s or more becomes 60. That carries
                // into the minute, and then the hour, so "00:60" is never shown.
                if (fSec == 60)
                {
                    fSec = 0;
                    nMinute++;
                    if (nMinute == 60)
                    {
                        nMinute = 0;
                        nHour++;
                    }
                }
            }

            // Minutes are always two digits even when zero. Example: 5000 ms has no fraction, so
            // the result is "00:05".
            string str = nMinute.ToString("00") + ":" + fSec.ToString(strFormat);

            if (nHour > 0)
            {
                // The hour is not padded and appears only when above zero, so GetString yields two
                // or three fields.
                str = nHour.ToString() + ":" + str;
            }

            return str;
        }

        /// <summary>
        /// "123.456" to 123456 millisecond
        /// </summary>
        public static int GetMillisec(string timeString)
        {
            // Convert.ToInt32 rounds the float product to the nearest integer, so a product
            // slightly below a whole number still gives that number. A cast would truncate it.
            string[] strToken = timeString.Split(':');

            int ms;
            if (strToken.Length == 3)
            {
                // Accepts "h:mm:ss.fff" or "mm:ss.fff". Example: "1:02:03.456" gives 3600000 +
                // 120000 + 3456 = 3723456.
                ms = int.Parse(strToken[0]) * 3600000 + int.Parse(strToken[1]) * 60000 + Convert.ToInt32(float.Parse(strToken[2]) * 1000);
            }
            else
            {
                // The string needs at least one ':'. Without one, strToken[1] does not exist and
                // an IndexOutOfRangeException is thrown.
                ms = int.Parse(strToken[0]) * 60000 + Convert.ToInt32(float.Parse(strToken[1]) * 1000);
            }
            // A string made by GetString parses back to its millisecond count, for example
            // "1:02:03.456" gives 3723456. The "-" made for -1 does not parse, and int.Parse
            // throws on it.
            return ms;
        }

        public static string FormatTimeMs(int ms)
        {
            // Despite its name, the input here is in tenths of a second. Example: 37234 gives 1
            // hour, 62 % 60 = 2 minutes and 34 tenths, so the result is "1:02:03.4".
            int nTenths = ms % 600;
            double fSecond = nTenths / (double)10;
            string strSecond = fSecond.ToString("00.0");
            int minutes = (ms / 600) % 60;
            string strMinutes = minutes.ToString("00");
            // Hours are not wrapped. The result always has three fields, with "0" as the hour when
            // under an hour.
            int hours = ms / 36000;
            string strHours = hours.ToString();

            return strHours + ":" + strMinutes + ":" + strSecond;
        }

        /// <summary>
        /// Whole seconds become "h:mm:ss", with the hour always shown. Example: 3725 gives 1 hour,
        /// 62 % 60 = 2 minutes and 5 s, so the result is "1:02:05".
        /// </summary>
        public static string FormatTime(int nSec)
        {
            int nSecond = nSec % 60;
            int nMinute = (nSec / 60) % 60;
            int nHour = nSec / 3600;

            return nHour.ToString() + ":" + nMinute.ToString("00") + ":" + nSecond.ToString("00");
        }

        public static string GetTime(float fDuration)
        {
            int nHour = (int)Math.Floor(fDuration / 3600);
            int nMinute = (int)Math.Floor(fDuration / 60) % 60;
            // fSec is what is left under a minute, with its fraction, as in GetString.
            float fSec = fDuration - (nHour * 3600 + nMinute * 60);

            // Whole seconds print as "ss", otherwise as "ss.000". Example: 3723.5 gives
            // "1:02:03.500".
            if (Math.Floor(fSec) == fSec)
            {
                return nHour.ToString() + ":" + nMinute.ToString("00") + ":" + fSec.ToString("00");
            }
            else
            {
                return nHour.ToString() + ":" + nMinute.ToString("00") + ":" + fSec.ToString("00.000");
            }
        }

        public static string GetTime2(float fDuration)
        {
            // Same hour and minute split as GetTime. Only the seconds differ, being cut to one
            // decimal place.
            int nHour = (int)Math.Floor(fDuration / 3600);
            int nMinute = (int)Math.Floor(fDuration / 60) % 60;
            // Truncates to tenths rather than rounding. Example: 123.45 s gives floor(1234.5) =
            // 1234, 1234 % 600 = 34, 3.4 s, so the result is "0:02:03.4".
            float fSec = (int)Math.Floor(fDuration * 10) % 600 / (float)10;

            return nHour.ToString() + ":" + nMinute.ToString("00") + ":" + fSec.ToString("00.0");
        }

        /// <summary>
        /// Same layout as the float overload, but the input is in milliseconds.
        /// </summary>
        public static string GetTime2(int ms)
        {
            int nHour = ms / 3600000;
            int nMinute = (ms / 60000) % 60;
            // Integer division drops the last two digits first. Example: 123456 ms gives 1234
            // tenths, 1234 % 600 = 34, so the result is "0:02:03.4".
            float fSec = (ms / 100) % 600 / (float)10;

            return nHour.ToString() + ":" + nMinute.ToString("00") + ":" + fSec.ToString("00.0");
        }

        /// <summary>
        /// For SRT file, ex: "00:01:56,781"
        /// </summary>
        public static string GetTime_SRT(float fDuration)
        {
            int nHour = (int)Math.Floor(fDuration / 3600);
            int nMinute = (int)Math.Floor(fDuration / 60) % 60;
            // Hours are padded to two digits and the decimal dot becomes a comma, as SRT expects.
            // Example: 116.781 gives "00:01:56,781".
            float fSec = fDuration % 60;
            string str = fSec.ToString("00.000");

            // Unlike the other formatters, the hour here is padded to two digits.
            return nHour.ToString("00") + ":" + nMinute.ToString("00") + ":" + str.Replace('.', ',');
        }

        /// <summary>
        /// For SRT file, ex: "00:01:56,781"
        /// "123.456" to 123456 millisecond
        /// </summary>
        public static int GetMillisec_SRT(string timeString)
        {
            // SRT uses a comma before the milliseconds, so it is turned back into a dot before
            // float.Parse. Example: "00:01:56,781" gives 116781.
            string strTime = timeString.Replace(',', '.');
            string[] strToken = strTime.Split(':');

            int ms;
            // After the comma is replaced, the parsing matches GetMillisec, including the
            // two-field "mm:ss.fff" case.
            if (strToken.Length == 3)
            {
                ms = int.Parse(strToken[0]) * 3600000 + int.Parse(strToken[1]) * 60000 + Convert.ToInt32(float.Parse(strToken[2]) * 1000);
            }
            else
            {
                ms = int.Parse(strToken[0]) * 60000 + Convert.ToInt32(float.Parse(strToken[1]) * 1000);
            }
            return ms;
        }
    }

    /// <summary>
    /// Dialog shown before recording. It shows a live input-level meter, a slider for the volume
    /// scale, up to two mixer toggles and a "don't prompt" option.
    /// </summary>
    public class frmVolSetting : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox frameVolume;
        private System.Windows.Forms.TrackBar trackBarVolume;
        private System.Windows.Forms.Label lVolume;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.CheckBox chkPrompt;
        private System.Windows.Forms.Timer tmrInitDevice;
        private Timer tmrGetVol;
        private Panel panelVolume;
        /// <summary>
        /// Notice opened by chkPrompt_Click. It is null while none is open.
        /// </summary>
        private frmMsgBox _frmMsgBoxObj;
        /// <summary>
        /// Draws the level meter inside panelVolume. It is fed from tmrGetVol_Tick.
        /// </summary>
        VolumeBar _volBar;
        /// <summary>
        /// Set by SetDevice when EncoderQueryDevice returns -1. CheckAndShowEx reads it after
        /// ShowDialog returns.
        /// </summary>
        private bool m_bNoAudioDevice = false;

        /// <summary>
        /// Before recording: while the low-volume check is on (its "don't prompt" box turns it
        /// off) the dialog is shown. Cancel when it found no audio device, so recording stops;
        /// otherwise OK (its only button closes it, whatever its DialogResult says).
        /// </summary>
        public static DialogResult CheckAndShowEx()
        {
            // The default "1" means the check runs when the setting has never been saved.
            if (FsRegistry.GetSetting("configure", "chkLowVolDetect", "1") != "1")
                return DialogResult.OK;

            // The flag is read inside the using block, after ShowDialog returns and before the
            // form is disposed.
            using (frmVolSetting frmVolSettingObj = new frmVolSetting())
            {
                frmVolSettingObj.ShowDialog();
                return frmVolSettingObj.m_bNoAudioDevice ? DialogResult.Cancel : DialogResult.OK;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cmdOK is also the CancelButton, so Esc closes the dialog just as OK does. The 50 ms and
        /// 200 ms intervals set here pace device setup and meter polling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.frameVolume = new System.Windows.Forms.GroupBox();
            this.panelVolume = new System.Windows.Forms.Panel();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.trackBarVolume = new System.Windows.Forms.TrackBar();
            this.lVolume = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.chkPrompt = new System.Windows.Forms.CheckBox();
            this.tmrInitDevice = new System.Windows.Forms.Timer(this.components);
            this.tmrGetVol = new System.Windows.Forms.Timer(this.components);
            this.frameVolume.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
            this.SuspendLayout();
            // 
            // frameVolume
            // 
            this.frameVolume.Controls.Add(this.panelVolume);
            this.frameVolume.Controls.Add(this.checkBox2);
            this.frameVolume.Controls.Add(this.checkBox1);
            this.frameVolume.Controls.Add(this.trackBarVolume);
            this.frameVolume.Controls.Add(this.lVolume);
            this.frameVolume.Location = new System.Drawing.Point(12, 12);
            this.frameVolume.Name = "frameVolume";
            this.frameVolume.Size = new System.Drawing.Size(216, 170);
            this.frameVolume.TabIndex = 1;
            this.frameVolume.TabStop = false;
            this.frameVolume.Text = "Volume";
            // 
            // panelVolume
            // 
            this.panelVolume.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelVolume.Location = new System.Drawing.Point(22, 117);
            this.panelVolume.Name = "panelVolume";
            this.panelVolume.Size = new System.Drawing.Size(169, 17);
            this.panelVolume.TabIndex = 18;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.ForeColor = System.Drawing.Color.Teal;
            this.checkBox2.Location = new System.Drawing.Point(112, 145);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(77, 16);
            this.checkBox2.TabIndex = 17;
            this.checkBox2.Text = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.Visible = false;
            this.checkBox2.Click += new System.EventHandler(this.checkBox2_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.ForeColor = System.Drawing.Color.Teal;
            this.checkBox1.Location = new System.Drawing.Point(22, 145);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(77, 16);
            this.checkBox1.TabIndex = 16;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Visible = false;
            this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.Location = new System.Drawing.Point(15, 79);
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Size = new System.Drawing.Size(184, 45);
            this.trackBarVolume.TabIndex = 1;
            this.trackBarVolume.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarVolume.Scroll += new System.EventHandler(this.trackBarVolume_Scroll);
            // 
            // lVolume
            // 
            this.lVolume.AutoSize = true;
            this.lVolume.ForeColor = System.Drawing.Color.Teal;
            this.lVolume.Location = new System.Drawing.Point(5, 19);
            this.lVolume.Name = "lVolume";
            this.lVolume.Size = new System.Drawing.Size(144, 12);
            this.lVolume.TabIndex = 0;
            this.lVolume.Text = "1. using mic has better quality";
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdOK.Location = new System.Drawing.Point(165, 195);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(63, 26);
            this.cmdOK.TabIndex = 7;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // chkPrompt
            // 
            this.chkPrompt.ForeColor = System.Drawing.Color.Teal;
            this.chkPrompt.Location = new System.Drawing.Point(12, 189);
            this.chkPrompt.Name = "chkPrompt";
            this.chkPrompt.Size = new System.Drawing.Size(149, 36);
            this.chkPrompt.TabIndex = 6;
            this.chkPrompt.Text = "Don\'t prompt this dialog next time";
            this.chkPrompt.UseVisualStyleBackColor = true;
            this.chkPrompt.Click += new System.EventHandler(this.chkPrompt_Click);
            // 
            // tmrInitDevice
            // 
            this.tmrInitDevice.Interval = 50;
            this.tmrInitDevice.Tick += new System.EventHandler(this.tmrInitDevice_Tick);
            // 
            // tmrGetVol
            // 
            this.tmrGetVol.Interval = 200;
            this.tmrGetVol.Tick += new System.EventHandler(this.tmrGetVol_Tick);
            // 
            // frmVolMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdOK;
            this.ClientSize = new System.Drawing.Size(240, 232);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.chkPrompt);
            this.Controls.Add(this.frameVolume);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVolMsg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmVolMsg";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVolSetting_FormClosing);
            this.Load += new System.EventHandler(this.frmVolMsg_Load);
            this.frameVolume.ResumeLayout(false);
            this.frameVolume.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
            this.ResumeLayout(false);

        }
        public frmVolSetting()
        {
            InitializeComponent();
            // Runs after InitializeComponent, since the localized texts are applied to controls
            // that must already exist.
            Lang.FormCultureLanguage(this);

            // Makes the window layered at alpha 255, which is fully opaque.
            WinApi.SetWindowLong(this.Handle, WinApi.GWL_EXSTYLE, WinApi.WS_EX_LAYERED | WinApi.GetWindowLong(this.Handle, WinApi.GWL_EXSTYLE));
            WinApi.SetLayeredWindowAttributes(this.Handle, 0, 255, WinApi.LWA_ALPHA);

            // The mixer boxes stay hidden until SetDevice finds mixer names for them.
            checkBox1.Visible = false;
            checkBox2.Visible = false;

            _volBar = new VolumeBar(panelVolume);
        }

        /// <summary>
        /// The form stays disabled until SetDevice has run on the first 50 ms tick, after the
        /// dialog has been shown.
        /// </summary>
        private void frmVolMsg_Load(object sender, System.EventArgs e)
        {
            this.Enabled = false;
            tmrInitDevice.Enabled = true;
        }

        private void tmrInitDevice_Tick(object sender, System.EventArgs e)
        {
            // Stopped first so device setup runs only once.
            tmrInitDevice.Enabled = false;
            SetDevice();
            this.Enabled = true;
        }

        /// <summary>
        /// The flow depends on the status from EncoderQueryDevice. On -1 the dialog closes, and on
        /// 2 only the meter runs. Any other positive value runs the full slider and mixer setup.
        /// Zero and other negatives match no branch, so the slider keeps its default and no meter
        /// runs.
        /// </summary>
        private void SetDevice()
        {
            try
            {
                // Buffer of 1024 chars that CreateAudioMixer fills with ';'-separated mixer names.
                char[] buf = new char[1024];
                int index;
                // Filling with spaces means a '\0' appears only if CreateAudioMixer writes one.
                // The search for the end marker below relies on this.
                for (index = 0; index < buf.Length; ++index) buf[index] = ' ';

                if (Global.WinVersion < 60)
                {
                    FsApi.CreateAudioMixer(buf);
                }
                else
                {
                    // Here no mixer names are read, so an empty list is marked and no mixer
                    // checkboxes appear.
                    buf[0] = '\0'; //mark end
                }

                int status = FsApi.EncoderQueryDevice();

                if (status == -1)
                {
                    m_bNoAudioDevice = true;
                    MessageBox.Show(Lang.GetResource("frmConfig", "msgNoAudio", ""), Global.MsgTitle);
                    // Closing from inside the timer tick still raises FormClosing, which stops the
                    // meter timer and deletes the mixer.
                    this.Close();
                    return;
                }
                else if (status == 2)
                {
                    // With status 2 the slider cannot be changed, but the meter is still polled.
                    this.trackBarVolume.Enabled = false;
                    this.tmrGetVol.Enabled = true;
                    return;
                }
                else if (status > 0)
                {
                    bool bFindEnd = false;
                    for (index = 0; index < buf.Length; ++index)
                    {
                        if (buf[index] == '\0')
                        {
                            bFindEnd = true;
                            break;
                        }
                    }

                    // Without an end marker the mixer list cannot be cut out of the buffer, so the
                    // slider is disabled and the meter is left off.
                    if (bFindEnd == false) //沒結束標記
                    {
                        this.trackBarVolume.Enabled = false;
                        this.trackBarVolume.Value = 0;
                        return;
                    }

                    // Runs before GetVolumeScale, so the slider shows the scale as it stands after
                    // this call.
                    Global.RestoreVolumeScale();

                    int nVol = FsApi.GetVolumeScale();
                    // A negative value means the scale could not be read. The instruction label is
                    // reused for the error text and moved to line up with the meter. The meter
                    // still runs.
                    if (nVol < 0)
                    {
                        this.lVolume.Text = Lang.GetResource("frmConfig", "msgGetVolumeError", "");
                        this.lVolume.ForeColor = System.Drawing.Color.Red;
                        this.lVolume.Left = panelVolume.Left;
                        this.trackBarVolume.Enabled = false;
                        this.trackBarVolume.Value = 0;

                        this.tmrGetVol.Enabled = true;
                        return;
                    }

                    // TrackBar's default Maximum is 10, and setting Value above Maximum throws
                    // ArgumentOutOfRangeException.
                    nVol = Math.Min(nVol, 10);
                    this.trackBarVolume.Value = nVol;

                    this.tmrGetVol.Enabled = true;

                    // Set the audio mixer
                    if (Global.WinVersion < 60)
                    {
                        string strB = new string(buf);
                        // IndexOf finds a '\0' here, because bFindEnd was true.
                        strB = strB.Substring(0, strB.IndexOf('\0'));
                        // Mixer names are ';'-separated. Only the first two are used, and their
                        // positions 0 and 1 are the indexes passed to MixerGet and MixerSet.
                        string[] arrayB = strB.Split(';');
                        // Splitting an empty string gives one empty element, so an empty list
                        // shows no boxes. Each box is also skipped when its own name is empty.
                        if (arrayB.Length > 0 && arrayB[0].Length > 0)
                        {
                            this.checkBox1.Text = arrayB[0];
                            // A nonzero value from MixerGet means the mixer input is on.
                            checkBox1.Checked = (FsApi.MixerGet(0) == 0) ? false : true;
                            this.checkBox1.Visible = true;
                        }
                        if (arrayB.Length > 1 && arrayB[1].Length > 0)
                        {
                            checkBox2.Text = arrayB[1];
                            checkBox2.Checked = (FsApi.MixerGet(1) == 0) ? false : true;
                            this.checkBox2.Visible = true;
                        }
                    }
                }
            }
            catch (Exception msg)
            {
                // Any exception is shown with "SetDevice" as the caption. The dialog stays open
                // and is enabled again by the tick that called this.
                MessageBox.Show(msg.Message, "SetDevice");
            }
        }

        /// <summary>
        /// Runs however the dialog closes: OK, Esc, the title bar, or the Close in SetDevice.
        /// </summary>
        private void frmVolSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The meter timer is stopped before the mixer is released so no later tick polls it.
            this.tmrGetVol.Enabled = false;
            FsApi.DeleteAudioMixer();

            if (this.chkPrompt.Checked)
            {
                // Ticking "don't prompt" turns off the low-volume check by saving "0".
                FsRegistry.SaveSetting("configure", "chkLowVolDetect", "0");
            }

            if (_frmMsgBoxObj != null)
            {
                _frmMsgBoxObj.Close();
                _frmMsgBoxObj = null;
            }
        }

        private void tmrGetVol_Tick(object sender, System.EventArgs e)
        {
            // Runs every 200 ms and passes the current input level to the meter.
            _volBar.SetVolume(FsApi.GetAudioVolume());
        }

        private void trackBarVolume_Scroll(object sender, System.EventArgs e)
        {
            // Scroll fires for each step of a drag. Every value is applied to the device at once
            // and also saved.
            FsApi.SetVolumeScale(this.trackBarVolume.Value);
            Global.SaveVolumeScale(this.trackBarVolume.Value);
        }

        private void checkBox1_Click(object sender, System.EventArgs e)
        {
            // Click is raised after the box has toggled, so Checked already holds the new state.
            // That state is sent as 1 or 0 for mixer index 0.
            FsApi.MixerSet(0, checkBox1.Checked ? 1 : 0);
        }

        private void checkBox2_Click(object sender, System.EventArgs e)
        {
            FsApi.MixerSet(1, checkBox2.Checked ? 1 : 0);
        }

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The notice is shown only on WinVersion 60 and up. Only one is open at a time, and it is
        /// closed when unticked or when the dialog closes.
        /// </summary>
        private void chkPrompt_Click(object sender, System.EventArgs e)
        {
            if (Global.WinVersion >= 60)
            {
                if (chkPrompt.Checked)
                {
                    if (_frmMsgBoxObj == null)
                    {
                        bool bMsgBoxSelect1 = false;
                        _frmMsgBoxObj = new frmMsgBox(Lang.GetResource("frmVolMsg", "msgLowVolDetect", ""), ref bMsgBoxSelect1, MessageBoxButtons.OK, "Low Volume Detection", "", false, true, "", "");
                        _frmMsgBoxObj.TopMost = true;
                        // Show(this) opens the notice without blocking, with this dialog as its
                        // owner, so the user can still untick the box or press OK.
                        _frmMsgBoxObj.Show(this);
                    }
                }
                else
                {
                    if (_frmMsgBoxObj != null)
                    {
                        _frmMsgBoxObj.Close();
                        _frmMsgBoxObj = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A borderless form that is transparent through TransparencyKey. Shown modally, it blocks the
    /// caller until the started program ends.
    /// </summary>
    public class frmExecCmd : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Timer tmrExec;
        private System.Windows.Forms.Timer tmrCheckExec;
        private System.ComponentModel.IContainer components;

        private string _execFile;
        private string _param;

        /// <summary>
        /// Filled by CreateProcess with the child's process and thread handles and its process id.
        /// tmrCheckExec_Tick uses all of these.
        /// </summary>
        private PROCESS_INFORMATION m_pInfo = new PROCESS_INFORMATION();
        private bool m_bCancelExec;
        /// <summary>
        /// IntPtr.Zero until EnumWindowsProc finds a window owned by the child process.
        /// </summary>
        private IntPtr m_hExecMainWindowHandle;
        /// <summary>
        /// Cached in a field, so one delegate instance is reused across ticks and stays referenced
        /// while EnumWindows calls back into it.
        /// </summary>
        private WinApi.EnumWindowsProc m_procEnumWindow;

        private System.Diagnostics.Process _exeProcess;


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Neither timer sets Interval, so both use the WinForms default of 100 ms. The borderless
        /// form uses the Control color as its TransparencyKey, so areas painted in that color are
        /// see-through.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrExec = new System.Windows.Forms.Timer(this.components);
            this.tmrCheckExec = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrExec
            // 
            this.tmrExec.Tick += new System.EventHandler(this.tmrExec_Tick);
            // 
            // tmrCheckExec
            // 
            this.tmrCheckExec.Tick += new System.EventHandler(this.tmrCheckExec_Tick);
            // 
            // frmExecCmd
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(1, 0);
            this.Name = "frmExecCmd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmExecCmd";
            this.TransparencyKey = System.Drawing.SystemColors.Control;
            this.Load += new System.EventHandler(this.frmExecCmd_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Private, so instances are created only through Start.
        /// </summary>
        private frmExecCmd(string execFile, string param)
        {
            InitializeComponent();
            _execFile = execFile;
            _param = param;
        }

        /// <summary>
        /// The launch is left to tmrExec, so it happens once the form is shown and its message loop
        /// is running.
        /// </summary>
        private void frmExecCmd_Load(object sender, System.EventArgs e)
        {
            this.Location = new System.Drawing.Point(0, 0);
            this.tmrExec.Enabled = true;
        }

        private void tmrCheckExec_Tick(object sender, System.EventArgs e)
        {
            // While this form has focus, the child's window is found by process id and then kept
            // topmost so it is not hidden behind the caller.
            if (WinApi.GetForegroundWindow() == this.Handle)
            {
                if (m_hExecMainWindowHandle == IntPtr.Zero)
                {
                    if (m_procEnumWindow == null) m_procEnumWindow = new WinApi.EnumWindowsProc(this.EnumWindowsProc);
                    // The child's process id is passed as lParam, and EnumWindowsProc compares
                    // each window's owner against it.
                    WinApi.EnumWindows(m_procEnumWindow, m_pInfo.dwProcessId);
                }
                else
                {
                    // SWP_NOMOVE and SWP_NOSIZE keep the window's position and size, so only its
                    // z-order changes.
                    WinApi.SetWindowPos(m_hExecMainWindowHandle, WinApi.HWND_TOPMOST, 0, 0, 0, 0, WinApi.SWP_NOMOVE | WinApi.SWP_NOSIZE);
                }
            }

            if (m_bCancelExec)
            {
                tmrCheckExec.Enabled = false;
                WinApi.TerminateProcess(m_pInfo.hProcess, 0);
                this.Close();
                return;
            }

            // exitCode starts at 0, so if the query fails the form closes on the first tick. This
            // happens when CreateProcess failed and hProcess is zero.
            uint exitCode = 0;
            WinApi.GetExitCodeProcess(m_pInfo.hProcess, out exitCode);
            // The child's handles are closed only on this exit path.
            if (exitCode != WinApi.STILL_ACTIVE)
            {
                tmrCheckExec.Enabled = false;
                WinApi.CloseHandle(m_pInfo.hThread);
                WinApi.CloseHandle(m_pInfo.hProcess);
                this.Close();
            }
        }

        /// <summary>
        /// Stopped first so the program is started only once, after the form is shown.
        /// </summary>
        private void tmrExec_Tick(object sender, System.EventArgs e)
        {
            tmrExec.Enabled = false;

            // Only the empty string is caught here. A null path fails the File.Exists check below,
            // because File.Exists returns false for null.
            if (_execFile == "")
            {
                MessageBox.Show("Execution failed because command is empty!");
                this.Close();
                return;
            }

            if (System.IO.File.Exists(_execFile) == false)
            {
                MessageBox.Show("Execution failed because \"" + _execFile + "\" does not exist!");
                this.Close();
                return;
            }

            STARTUPINFO sInfo = new STARTUPINFO();
            m_bCancelExec = false;
            // STARTF_USESHOWWINDOW makes CreateProcess honour wShowWindow, so the child opens with
            // SW_SHOW.
            sInfo.dwFlags = WinApi.STARTF_USESHOWWINDOW;
            sInfo.wShowWindow = WinApi.SW_SHOW;
            // STARTUPINFO.cb must hold the structure's size before CreateProcess is called.
            sInfo.cb = Marshal.SizeOf(sInfo);

            // The path is quoted so paths with spaces parse as one argument.
            string str = "\"" + _execFile + "\" " + _param;
            // The application name is null, so the executable is taken from the quoted start of
            // the command line. A null current directory and IntPtr.Zero environment make the
            // child use the caller's.
            WinApi.CreateProcess(null, str, IntPtr.Zero, IntPtr.Zero, true,
                WinApi.NORMAL_PRIORITY_CLASS,
                IntPtr.Zero, null, ref sInfo, out m_pInfo);
            tmrCheckExec.Enabled = true;
        }

        private void exeProcess_Exited(object sender, System.EventArgs e)
        {
            _exeProcess = null;

            // Process.Exited can run on another thread, so Close is marshalled to the UI thread.
            if (this.InvokeRequired == true)
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => { this.Close(); }));
                return;
            }

            this.Close();
        }

        public static void Start(string execFile, string param)
        { // execFile: executable 執行程式全名, param: parameter參數列
            frmExecCmd frmObj = new frmExecCmd(execFile, param);
            // ShowDialog returns only after the form closes, that is when the child exits or fails
            // to start.
            frmObj.ShowDialog();
        }

        /// <summary>
        /// Called by EnumWindows once for each top-level window. lParam carries the child's process
        /// id.
        /// </summary>
        private bool EnumWindowsProc(IntPtr hWnd, Int32 lParam)
        {
            uint processId;
            uint dwThreadId = WinApi.GetWindowThreadProcessId(hWnd, out processId);

            if (processId == (uint)lParam)
            {
                m_hExecMainWindowHandle = hWnd;
            }
            // Returning true keeps enumeration going, so the last matching window of the process
            // is the one kept.
            return true;
        }
    }

    /// <summary>
    /// Form that collects a name, an email and a phone number, then uploads a crash dump file with
    /// them and the serial data.
    /// </summary>
    public class frmDumpUpload : System.Windows.Forms.Form
    {
        /// <summary>
        /// Path given to the constructor and passed unchanged to UploadDumpFile.
        /// </summary>
        private string m_strDumpFile;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lText;
        private System.Windows.Forms.Label lUserName;
        private System.Windows.Forms.Label lUserEmail;
        private System.Windows.Forms.Label lUserPhone;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtUserEmail;
        private System.Windows.Forms.TextBox txtUserPhone;
        private System.Windows.Forms.Label lEmailHelp;
        private System.Windows.Forms.Button cmdSubmit;

        public frmDumpUpload(string strDumpFile)
        {
            InitializeComponent();
            m_strDumpFile = strDumpFile;
        }

        private void frmDumpUpload_Load(object sender, System.EventArgs e)
        {
            // The designer texts are defaults, and the localized texts are applied when the form
            // loads.
            Lang.FormCultureLanguage(this);
        }

        private void cmdSubmit_Click(object sender, EventArgs e)
        {
            // Email is required and whitespace-only is rejected. Name and phone may be empty.
            if (string.IsNullOrWhiteSpace(txtUserEmail.Text) == true)
            {
                MessageBox.Show("please enter email.");
                return;
            }

            this.Enabled = false;
            string sn = "";
            // The serial is sent only when sn1 is non-empty, as "sn1-sn2-sn3-sn4 activekey".
            // Otherwise an empty string is sent.
            string sn1 = Register.ReadRegINI("sn1");
            if (sn1 != "")
            {
                sn = sn1 + "-" + Register.ReadRegINI("sn2") + "-" + Register.ReadRegINI("sn3") + "-" + Register.ReadRegINI("sn4") + " " + Register.ReadRegINI("activekey");
            }

            // The project version is read from default.fsp in the application folder.
            FsApi.UploadDumpFile(m_strDumpFile, sn, txtUserName.Text, txtUserEmail.Text, txtUserPhone.Text, ProjectFsp.GetFspVer(Global.AppPath + "\\default.fsp"));
            // Polls every 100 ms, with DoEvents keeping the window painted. The form is disabled
            // so Submit cannot be pressed again. The loop ends only when the upload reports
            // finished.
            while (FsApi.IsUploadDumpFileFinish() == 0)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            this.Enabled = true;
            // Close runs only after the polling loop ends, so the dialog stays open for the whole
            // upload.
            this.Close();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MaxLength caps the name and email at 50 characters and the phone at 20, before anything
        /// is sent.
        /// </summary>
        private void InitializeComponent()
        {
            this.lText = new System.Windows.Forms.Label();
            this.lUserName = new System.Windows.Forms.Label();
            this.lUserEmail = new System.Windows.Forms.Label();
            this.lUserPhone = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtUserEmail = new System.Windows.Forms.TextBox();
            this.txtUserPhone = new System.Windows.Forms.TextBox();
            this.lEmailHelp = new System.Windows.Forms.Label();
            this.cmdSubmit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lText
            // 
            this.lText.Location = new System.Drawing.Point(12, 9);
            this.lText.Name = "lText";
            this.lText.Size = new System.Drawing.Size(420, 48);
            this.lText.TabIndex = 0;
            this.lText.Text = "非常感謝您願意協助！！我們會傳送系統錯誤紀錄 (dump 傾印檔) 到 DalvoTro 公司協助分析問題，以下" +
    "內容僅會用於除錯，不會用於任何其他地方。";
            // 
            // lUserName
            // 
            this.lUserName.Location = new System.Drawing.Point(-4, 52);
            this.lUserName.Name = "lUserName";
            this.lUserName.Size = new System.Drawing.Size(86, 23);
            this.lUserName.TabIndex = 1;
            this.lUserName.Text = "姓名：";
            this.lUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lUserEmail
            // 
            this.lUserEmail.Location = new System.Drawing.Point(3, 80);
            this.lUserEmail.Name = "lUserEmail";
            this.lUserEmail.Size = new System.Drawing.Size(79, 23);
            this.lUserEmail.TabIndex = 2;
            this.lUserEmail.Text = "email：";
            this.lUserEmail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lUserPhone
            // 
            this.lUserPhone.Location = new System.Drawing.Point(-2, 117);
            this.lUserPhone.Name = "lUserPhone";
            this.lUserPhone.Size = new System.Drawing.Size(84, 23);
            this.lUserPhone.TabIndex = 3;
            this.lUserPhone.Text = "電話：";
            this.lUserPhone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(88, 54);
            this.txtUserName.MaxLength = 50;
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(344, 22);
            this.txtUserName.TabIndex = 4;
            // 
            // txtUserEmail
            // 
            this.txtUserEmail.Location = new System.Drawing.Point(88, 82);
            this.txtUserEmail.MaxLength = 50;
            this.txtUserEmail.Name = "txtUserEmail";
            this.txtUserEmail.Size = new System.Drawing.Size(344, 22);
            this.txtUserEmail.TabIndex = 5;
            // 
            // txtUserPhone
            // 
            this.txtUserPhone.Location = new System.Drawing.Point(88, 119);
            this.txtUserPhone.MaxLength = 20;
            this.txtUserPhone.Name = "txtUserPhone";
            this.txtUserPhone.Size = new System.Drawing.Size(344, 22);
            this.txtUserPhone.TabIndex = 6;
            // 
            // lEmailHelp
            // 
            this.lEmailHelp.AutoSize = true;
            this.lEmailHelp.Font = new System.Drawing.Font("PMingLiU", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.lEmailHelp.ForeColor = System.Drawing.Color.Red;
            this.lEmailHelp.Location = new System.Drawing.Point(86, 107);
            this.lEmailHelp.Name = "lEmailHelp";
            this.lEmailHelp.Size = new System.Drawing.Size(77, 9);
            this.lEmailHelp.TabIndex = 7;
            this.lEmailHelp.Text = "回報處理進度用途";
            // 
            // cmdSubmit
            // 
            this.cmdSubmit.Location = new System.Drawing.Point(357, 147);
            this.cmdSubmit.Name = "cmdSubmit";
            this.cmdSubmit.Size = new System.Drawing.Size(75, 23);
            this.cmdSubmit.TabIndex = 8;
            this.cmdSubmit.Text = "傳送";
            this.cmdSubmit.UseVisualStyleBackColor = true;
            this.cmdSubmit.Click += new System.EventHandler(this.cmdSubmit_Click);
            // 
            // frmDumpUpload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 180);
            this.Controls.Add(this.cmdSubmit);
            this.Controls.Add(this.lEmailHelp);
            this.Controls.Add(this.txtUserPhone);
            this.Controls.Add(this.txtUserEmail);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lUserPhone);
            this.Controls.Add(this.lUserEmail);
            this.Controls.Add(this.lUserName);
            this.Controls.Add(this.lText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDumpUpload";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "非常感謝您願意協助！！";
            this.Load += new System.EventHandler(this.frmDumpUpload_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
