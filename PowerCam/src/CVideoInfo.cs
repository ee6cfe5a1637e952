using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace PowerCam
{
    public class CVideoInfo
    {
        public string FilePath;
        public string FormatString = "";
        public bool Interlaced;
        public int Width;
        public int Height;
        public int DisplayRatioW;
        public int DisplayRatioH;
        public int BitRateInKb;
        /// <summary>
        /// Stays -1 until GetInfo parses a Duration field; GetInfo fails when it ends up at or
        /// below zero.
        /// </summary>
        public int DurationInSec = -1;
        public int DurationInMs = -1;
        public int Rotate; // 0, 90, -90, 180
        public float FPS;

        public string AudioFormatString = "";
        public int AudioSampleRate;
        public int AudioChannel; // number of audio channels
        /// <summary>
        /// The raw text after "Audio: " on the first audio line; AudioFormatString, AudioSampleRate
        /// and AudioChannel are split out of it.
        /// </summary>
        public string strAudioInfo = "";

        /// <summary>
        /// Accumulated redirected stdout and stderr of the last RunCmd, one line per received
        /// record; each is reset only when that run redirects its stream.
        /// </summary>
        string g_strCmdOutput;
        string g_strCmdError;
        private readonly object CmdErrorLastLineLock = new object(); // synchronizes access to g_strCmdErrorLastLine
        /// <summary>
        /// The newest stderr line on its own, written on the handler's thread and read by
        /// GetNormalizeVideoProgress, hence the lock.
        /// </summary>
        string g_strCmdErrorLastLine;
        /// <summary>
        /// Set by the handlers when the null end-of-stream record arrives; RunCmd waits on these
        /// after exit so trailing lines are not lost.
        /// </summary>
        bool g_bOutputReceivedFinished;
        bool g_bErrorReceivedFinished;
        /// <summary>
        /// The last time= value in seconds that parsed; it is kept between polls, so a line without
        /// a usable time leaves progress unchanged.
        /// </summary>
        float fNormalizeCurTime;

        public CVideoInfo()
        {
        }

        /// <summary>
        /// Returns false when ffmpeg writes nothing to stderr, reports one of the listed errors, or
        /// gives no usable duration or bit rate. With bCheckStreamNum set, it also requires exactly
        /// one video stream and a parsable WxH size, and only then parses size, display ratio and
        /// frame rate.
        /// </summary>
        public bool GetInfo(string strVideoFile, bool bCheckStreamNum)
        {
            // With only -i and no output, ffmpeg prints the input description to stderr, which is
            // why only stderr is redirected.
            string strArguments = "-i \"" + strVideoFile + "\"";
            RunCmd(Global.AppPath + "\\ffmpeg.exe", strArguments, false, true);
            
            string strInfo = g_strCmdError;
            if (g_strCmdError == "")
                return false;
            // The start index of 1 searches from the second character on; each phrase is an ffmpeg
            // message for input it could not open.
            if (strInfo.IndexOf("UnKnown format", 1) > 0 || strInfo.IndexOf("no such file", 1) > 0 || strInfo.IndexOf("Invalid data found when processing input", 1) > 0
                || strInfo.IndexOf("Error opening filters", 1) > 0 || strInfo.IndexOf("does not contain any stream", 1) > 0)
                return false;
            if (bCheckStreamNum)
            {
                int nStreamNum = GetVideoStreamNum(strInfo);
                if (nStreamNum != 1)
                    return false;
            }
            Interlaced = false;
            // Any occurrence anywhere in the output, not only on the video line, sets Interlaced.
            if (strInfo.IndexOf("i:P",1) > 0) // check mbaff
                Interlaced = true;

            // Both durations come from the same "Duration: hh:mm:ss.xx," field and round up; for
            // example 00:01:02.50 gives 63 s and 62500 ms.
            DurationInSec = GetVideoDurationInSec(strInfo);
            DurationInMs = GetVideoDurationInMs(strInfo);
            if (DurationInSec <= 0)
                return false;

            // This is the container-level "bitrate: N kb/s" value; a missing or non-integer value
            // makes GetInfo fail.
            BitRateInKb = GetVideoBitRate(strInfo);
            if (BitRateInKb < 0)
                return false;

            if (bCheckStreamNum)
            {
                // Stream details are parsed only under bCheckStreamNum, so otherwise Width,
                // Height, FormatString and FPS keep their earlier values.
                if (GetVideoStreamInfo(strInfo) == false)
                    return false;
            }

            // "Stream #0:0(eng): Video: h264 (Main) (avc1 / 0x31637661), yuv420p(tv, bt709/unknown/unknown, progressive), 1920x1080 [SAR 1:1 DAR 16:9], 2161 kb/s, 59.94 fps, 59.94 tbr, 60k tbn, 119.88 tbc (default)"

            Rotate = GetVideoRotate(strInfo);

            // Audio is optional: without an "Audio: " line the audio fields keep their previous
            // values and GetInfo still succeeds.
            GetAudioInfo(strInfo);

            // FilePath is set only on success, so NormalizeVideo works on the last file that
            // parsed.
            FilePath = strVideoFile;

            return true;
        }
        /// <summary>
        /// Starts the program and blocks until it exits, polling every 500 ms and calling
        /// Application.DoEvents so the UI keeps handling messages. With no redirection the shell
        /// launches it hidden; otherwise UseShellExecute must be false for redirection, and the
        /// chosen streams are read asynchronously into the g_ fields. Any exception, including a
        /// missing executable, is swallowed.
        /// </summary>
        public void RunCmd(string strExecFilename, string strArguments, bool bGetStandardOutput, bool bGetStandardError)
        {
            ProcessStartInfo PSI = new ProcessStartInfo();
            PSI.FileName = strExecFilename;
            PSI.Arguments = strArguments;

            // The Process is created before Start so the data handlers can be attached in the
            // branches below.
            Process exeProcess = new Process();

            if (bGetStandardOutput == false && bGetStandardError == false)
            {
                PSI.UseShellExecute = true;
                PSI.WindowStyle = ProcessWindowStyle.Hidden;
            }
            else
            {
                PSI.UseShellExecute = false;
                PSI.CreateNoWindow = true;

                if (bGetStandardOutput)
                {
                    PSI.RedirectStandardOutput = true;
                    g_strCmdOutput = "";
                    g_bOutputReceivedFinished = false;
                    exeProcess.OutputDataReceived += new DataReceivedEventHandler(exeProcess_OutputDataReceived);
                }
                if (bGetStandardError)
                {
                    PSI.RedirectStandardError = true;
                    g_strCmdError = "";
                    lock (CmdErrorLastLineLock)
                    {
                        g_strCmdErrorLastLine = "";
                    }
                    g_bErrorReceivedFinished = false;
                    exeProcess.ErrorDataReceived += new DataReceivedEventHandler(exeProcess_ErrorDataReceived);
                }
            }

            try
            {
                exeProcess.StartInfo = PSI;
                exeProcess.Start();

                // Asynchronous reading can begin only after Start; reading the pipes this way
                // keeps the child from stalling on a full buffer while this thread waits.
                if (bGetStandardOutput)
                    exeProcess.BeginOutputReadLine();
                if (bGetStandardError)
                    exeProcess.BeginErrorReadLine();

                while (exeProcess.WaitForExit(500) == false) Application.DoEvents();

                // Exit can be reported before a handler has seen its final null record, so this
                // waits up to about five seconds for it.
                if (bGetStandardOutput && g_bOutputReceivedFinished==false)
                {
                    WaitForReceivedFinished(ref g_bOutputReceivedFinished);
                }
                if (bGetStandardError && g_bErrorReceivedFinished == false)
                {
                    WaitForReceivedFinished(ref g_bErrorReceivedFinished);
                }
                exeProcess.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the flag up to 10 times, 500 ms apart (about 5 s), and returns early once a
        /// handler sets it; on timeout it simply returns. The ref parameter refers to the field
        /// itself rather than a copy.
        /// </summary>
        static void WaitForReceivedFinished(ref bool receivedFinished)
        {
            int i;
            for (i=0; i<10; ++i)
            {
                if (receivedFinished == true)
                    return;
                Thread.Sleep(500);
            }
        }

        // a STDERR record has arrived
        // the event arguments allow us to access it
        void exeProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                g_bErrorReceivedFinished = true;
                return; // the closedown record
            }
            // The last line is replaced under the same lock GetNormalizeVideoProgress takes to
            // copy it.
            lock (CmdErrorLastLineLock)
            {   
                g_strCmdErrorLastLine = e.Data;
                g_strCmdError += g_strCmdErrorLastLine + Environment.NewLine;
            }
        }
        // a STDOUT record has arrived
        // the event arguments allow us to access it
        void exeProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                g_bOutputReceivedFinished = true;
                return; // the closedown record
            }
            g_strCmdOutput += e.Data + Environment.NewLine;
        }
        /// <summary>
        /// Splits the text after "Video: " on ", ", stores the first piece as the codec
        /// description, and searches the rest for the first WxH piece. For example, "1920x1080 [SAR
        /// 1:1 DAR 16:9]" is cut at " [" to "1920x1080" and split on 'x' into 1920 and 1080. Pieces
        /// such as "bt709/unknown/unknown" fail the parse and are skipped.
        /// </summary>
        private bool GetVideoFormatAndSize(string strVideoStreamInfo)
        {
            string[] strArrInfo = strVideoStreamInfo.Split(new string[] { ", " }, StringSplitOptions.None);

            // The whole first piece is kept, such as "h264 (Main) (avc1 / 0x31637661)", so
            // IsSupportedFormat and NormalizeVideo test it with IndexOf.
            FormatString = strArrInfo[0];

            bool bGetWidthAndHeight = false;

            for (int i = 1; i < strArrInfo.Length; ++i)
            {
                string strInfo = strArrInfo[i];
                int nPos = strInfo.IndexOf(" [", 1);
                if (nPos > 0)
                    strInfo = strInfo.Substring(0, nPos);
                string[] strInfo2 = strInfo.Split('x');
                if (strInfo2.Length == 2 && int.TryParse(strInfo2[0], out Width) && int.TryParse(strInfo2[1], out Height))
                {
                    bGetWidthAndHeight = true;
                    break;
                }
            }
            return bGetWidthAndHeight;
        }
        /// <summary>
        /// Only the first "Video: " occurrence is used, sliced up to the end of its line.
        /// </summary>
        private bool GetVideoStreamInfo(string strVideoInfo)
        {
            int nStart = strVideoInfo.IndexOf("Video: ") + 7;
            // IndexOf gives -1 when the marker is absent, which becomes 6 after adding its length
            // of 7.
            if (nStart < 7)
                return false;
            int nEnd = strVideoInfo.IndexOf(Environment.NewLine, nStart);
            if (nEnd < nStart)
                return false;
            string strVideoStreamInfo = strVideoInfo.Substring(nStart, nEnd - nStart);

            if (GetVideoFormatAndSize(strVideoStreamInfo) == false)
                    return false;

            // Both use Width and Height set just above, so they must run after
            // GetVideoFormatAndSize.
            GetDisplayRatio(strVideoStreamInfo);
            GetVideoFrameRate(strVideoStreamInfo);

            return true;
        }
        /// <summary>
        /// Starts from the pixel size, then takes the "DAR a:b" numbers up to the next "]"; for
        /// example "DAR 16:9]" gives 16 and 9. wmv3 streams keep the pixel size.
        /// </summary>
        private void GetDisplayRatio(string strVideoStreamInfo)
        {
            DisplayRatioW = Width;
            DisplayRatioH = Height;

            if (FormatString == "wmv3")
                return;

            int nStart = strVideoStreamInfo.IndexOf("DAR ", 1) + 4;
            if (nStart < 0)
                return;
            int nEnd = strVideoStreamInfo.IndexOf("]", nStart);
            if (nEnd < 0)
                return;
            string strDAR = strVideoStreamInfo.Substring(nStart, nEnd - nStart);
            string[] strDAR2 = strDAR.Split(':');
            if (strDAR2.Length < 2)
                return;
            // A failed TryParse zeroes its out field, so both fields are restored to the pixel
            // size.
            if (!int.TryParse(strDAR2[0], out DisplayRatioW) || !int.TryParse(strDAR2[1], out DisplayRatioH))
            {
                DisplayRatioW = Width;
                DisplayRatioH = Height;
            }
        }
        /// <summary>
        /// Reads the integer between "bitrate: " and " kb", so "bitrate: 2300 kb/s" gives 2300; it
        /// returns -1 when a marker is missing or the number does not parse.
        /// </summary>
        private int GetVideoBitRate(string strVideoInfo)
        {
            int nStart = strVideoInfo.IndexOf("bitrate: ", 1) + 9;
            if (nStart < 9)
                return -1;
            int nEnd = strVideoInfo.IndexOf(" kb", nStart);
            if (nEnd < nStart)
                return -1;
            string strBitRate = strVideoInfo.Substring(nStart, nEnd - nStart);
            int nBitRate;
            if (!int.TryParse(strBitRate, out nBitRate))
                return -1;
            
            return nBitRate;
        }
        /// <summary>
        /// Converts hh:mm:ss.xx to whole seconds with the fraction rounded up: "00:12:34.53" gives
        /// 720 + 35 = 755.
        /// </summary>
        private int GetVideoDurationInSec(string strVideoInfo)
        {
            int nStart = strVideoInfo.IndexOf("Duration: ", 1) + 10;
            if (nStart < 10)
                return -1;
            int nEnd = strVideoInfo.IndexOf(",", nStart);
            if (nEnd < nStart)
                return -1;
            string strDuration = strVideoInfo.Substring(nStart, nEnd - nStart); // 00:12:34.53
            string[] strTime = strDuration.Split(':');
            if (strTime.Length < 3)
                return -1;
            int nHour, nMinute;
            float fSec;
            // Seconds are parsed with the invariant culture so the "." decimal separator works
            // under any locale.
            if (!int.TryParse(strTime[0], out nHour) || !int.TryParse(strTime[1], out nMinute) || !float.TryParse(strTime[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fSec))
                return -1;
            int nDurationInSec = nHour * 3600 + nMinute * 60 + (int)Math.Ceiling(fSec);
            return nDurationInSec;
        }
        /// <summary>
        /// Same parse as GetVideoDurationInSec but in milliseconds, rounded up: "00:01:02.50" gives
        /// 60000 + 2500 = 62500.
        /// </summary>
        private int GetVideoDurationInMs(string strVideoInfo)
        {
            int nStart = strVideoInfo.IndexOf("Duration: ", 1) + 10;
            if (nStart < 10)
                return -1;
            int nEnd = strVideoInfo.IndexOf(",", nStart);
            if (nEnd < nStart)
                return -1;
            string strDuration = strVideoInfo.Substring(nStart, nEnd - nStart); // 00:12:34.53
            string[] strTime = strDuration.Split(':');
            if (strTime.Length < 3)
                return -1;
            int nHour, nMinute;
            float fSec;
            if (!int.TryParse(strTime[0], out nHour) || !int.TryParse(strTime[1], out nMinute) || !float.TryParse(strTime[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fSec))
                return -1;
            int nDurationInMs = ((nHour*3600+nMinute*60)*1000) + (int)Math.Ceiling(fSec * 1000);
            return nDurationInMs;
        }
        /// <summary>
        /// Counts "Stream #" lines containing "Video:" between "Input #" and "Output #" (or the end
        /// of the text), so output streams are not counted; it returns -1 when "Input #" is absent.
        /// </summary>
        private int GetVideoStreamNum(string strVideoInfo)
        {
            int nVideoStreamNum = 0;
            string strInputInfo;
            int nStart = strVideoInfo.IndexOf("Input #", 1);
            if (nStart < 0)
                return -1;
            int nEnd = strVideoInfo.IndexOf("Output #",nStart);
            if (nEnd < nStart)
                strInputInfo = strVideoInfo.Substring(nStart);
            else
                strInputInfo = strVideoInfo.Substring(nStart, nEnd - nStart);

            int nEnd1 = 1, nStart1 = 1;
            while (true)
            {
                // Each search starts at the previous line end, so every stream line is visited
                // once.
                nStart1 = strInputInfo.IndexOf("Stream #", nEnd1);
                if (nStart1 < 0 || strInputInfo == string.Empty)
                    break;
                nEnd1 = strInputInfo.IndexOf(Environment.NewLine, nStart1);
                string strInfo1 = strInputInfo.Substring(nStart1, nEnd1 - nStart1);
                if (strInfo1.IndexOf("Video:", 1) > 0)
                    nVideoStreamNum++;
            }
            return nVideoStreamNum;
        }
        /// <summary>
        /// Finds the first "rotate" anywhere in the text and parses the integer after the next ':'
        /// up to the line end, so a value of -90 gives -90; anything unparsable gives 0.
        /// </summary>
        private static int GetVideoRotate(string strVideoInfo)
        {
            int nRotatePos = strVideoInfo.IndexOf("rotate");
            if (nRotatePos == -1)
                return 0;
            int nStart = strVideoInfo.IndexOf(":", nRotatePos) + 1;
            if (nStart == -1)
                return 0;
            int nEnd = strVideoInfo.IndexOf(Environment.NewLine, nStart);
            // Also rejects the case where no line break follows, because nEnd is then -1.
            if (nRotatePos < nStart && nStart < nEnd) // like: "rotate          : 90"
            {
                string strRotate = strVideoInfo.Substring(nStart, nEnd - nStart).Trim();
                int nRotate = 0;
                if (int.TryParse(strRotate, out nRotate))
                    return nRotate;
            }
            return 0;
        }
        /// <summary>
        /// Sets FPS from the first ", " piece whose second word is "fps", so "59.94 fps" gives
        /// 59.94; if none matches, FPS keeps its previous value. It also writes the same first
        /// piece into FormatString that GetVideoFormatAndSize stored.
        /// </summary>
        private float GetVideoFrameRate(string strVideoStreamInfo)
        {
            string[] strArrInfo = strVideoStreamInfo.Split(new string[] { ", " }, StringSplitOptions.None);

            FormatString = strArrInfo[0];

            for (int i = 1; i < strArrInfo.Length; ++i)
            {
                string[] strArrWord = strArrInfo[i].Split(' ');
                if ((strArrWord.Length >= 2) && (strArrWord[1].ToLower() == "fps"))
                {
                    if (float.TryParse(strArrWord[0], NumberStyles.Float, CultureInfo.InvariantCulture, out FPS))
                        break;
                }
            }
            return 0;
        }
        /// <summary>
        /// Splits the first audio line on ", ": pieces such as "48000 Hz" and "stereo" give 48000
        /// and 2 channels. Layouts other than mono and stereo give 0 channels, and with fewer than
        /// three pieces the rate and channel count are left unchanged.
        /// </summary>
        private void GetAudioInfo(string strVideoInfo)
        {
            int nStart = strVideoInfo.IndexOf("Audio: ") + 7;
            if (nStart < 7)
                return;
            int nEnd = strVideoInfo.IndexOf(Environment.NewLine, nStart);
            if (nEnd < nStart)
                return;

            strAudioInfo = strVideoInfo.Substring(nStart, nEnd - nStart);
            string[] strArrInfo = strAudioInfo.Split(new string[] { ", " }, StringSplitOptions.None);

            AudioFormatString = strArrInfo[0];
            if (strArrInfo.Length >= 3)
            {
                strArrInfo[1] = strArrInfo[1].Replace(" Hz", "");
                int.TryParse(strArrInfo[1], out AudioSampleRate);
                switch (strArrInfo[2])
                {
                    case "mono":
                        AudioChannel = 1;
                        break;
                    case "stereo":
                        AudioChannel = 2;
                        break;
                    default:
                        AudioChannel = 0;
                        break;
                }
            }
        }
        /// <summary>
        /// True only for h264 video with two-channel 48000 Hz AAC audio, which matches the audio
        /// settings NormalizeVideo writes.
        /// </summary>
        public bool IsSupportedFormat()
        {
            if (FormatString.IndexOf("h264") >= 0 && AudioFormatString.IndexOf("aac") >= 0 && AudioChannel == 2
                && AudioSampleRate == 48000)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes FilePath to strVideoTargetPath. h264 video is copied, other video is encoded as
        /// ffmpeg picks for the target, and audio becomes stereo 48 kHz AAC at 96 kb/s. "-r 30"
        /// comes before "-i", so it applies to the input and makes ffmpeg read it as 30 fps when
        /// FPS is 0 or above 60.
        /// </summary>
        public void NormalizeVideo(string strVideoTargetPath)
        {
            string strFrameRate = (FPS == 0 || FPS > 60) ? "-r 30 " : "";
            string strVideoCodec = (FormatString.IndexOf("h264") >= 0) ? "-c:v copy " : "";
            string strArguments = strFrameRate + "-i \"" + FilePath + "\" -max_muxing_queue_size 9999 -reset_timestamps 1 " + strVideoCodec
                + "-acodec aac -ac 2 -ab 96k -ar 48000 \"" + strVideoTargetPath + "\"";
            RunCmd(Global.AppPath + "\\ffmpeg.exe", strArguments, false, true);

            // On this ffmpeg read error the partly written output is deleted.
            if (g_strCmdError.IndexOf("Error in the pull function") >= 0)
                File.Delete(strVideoTargetPath);
        }
        /// <summary>
        /// Estimates progress as processed seconds divided by DurationInSec, so "time=00:01:30.00"
        /// with a 300 s duration gives 0.3.
        /// </summary>
        public float GetNormalizeVideoProgress()
        {
            string strCmdErrorLastLine = "";
            lock (CmdErrorLastLineLock)
            {
                strCmdErrorLastLine = g_strCmdErrorLastLine;
            }

            try
            {
                // A line without a usable time= either throws in Substring or yields -1 below;
                // both leave fNormalizeCurTime as it was.
                int nStart = strCmdErrorLastLine.LastIndexOf("time=") + 5;
                int nEnd = strCmdErrorLastLine.IndexOf(" ", nStart);
                string strTime = strCmdErrorLastLine.Substring(nStart, nEnd - nStart); // 00:12:34.53
                float fCurTime = TimeStringToFloat(strTime);
                if (fCurTime >= 0)
                    fNormalizeCurTime = fCurTime;
            }
            catch { }

            // A zero duration returns 0 rather than an infinite ratio.
            if (DurationInSec != 0)
                return (fNormalizeCurTime / DurationInSec);
            else
                return 0;
        }
        /// <summary>
        /// Parses "hh:mm:ss.xx" into seconds with the fraction kept, so "00:12:34.53" gives 754.53;
        /// it returns -1 for fewer than three parts or numbers that do not parse.
        /// </summary>
        public float TimeStringToFloat(string strTime)
        {
            string[] strArray = strTime.Split(':');
            int h, m;
            float s;
            if (strArray.Length >= 3 && int.TryParse(strArray[0], out h) && int.TryParse(strArray[1], out m) && float.TryParse(strArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
            {
                return h * 3600 + m * 60 + s;
            }
            return -1;
        }
    }
}
