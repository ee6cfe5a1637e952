/*
 * Converts a media file to 48 kHz two-channel audio by running ffmpeg as a child process, and
 * tracks progress by parsing the "time=" values ffmpeg writes to standard error. Start reads the
 * source duration, launches the process and begins asynchronous stderr reading. The stderr handler
 * runs on another thread and advances m_nConvertPosInSec, which GetProgress turns into a
 * percentage. A position of -1 is the failure flag shared by Start, the handler and GetProgress.
 * Stop belongs after Start: it waits up to about five seconds for the end-of-stream callback, then
 * closes the process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace PowerCam
{
    public class CFFmpegAudioDecoder
    {
        /// <summary>
        /// Starts at 1 so that GetProgress called before Start computes 0 * 100 / 1 = 0.
        /// </summary>
        private int m_nDurationInSec = 1;
        /// <summary>
        /// Stays -1 until Start reads the source info; GetDurationMs returns it unchanged.
        /// </summary>
        private int m_nDurationInMs = -1;
        /// <summary>
        /// Whole seconds converted so far, or -1 once anything has failed; the handler only moves
        /// it forward.
        /// </summary>
        private int m_nConvertPosInSec;
        /// <summary>
        /// Set by the stderr handler when the null end-of-stream line arrives; Stop polls it.
        /// </summary>
        private Boolean m_bErrorReceivedFinished;
        private Process m_exeProcess;

        public void Start(string strSrcFile, string strDstFile)
        {
            CVideoInfo info = new CVideoInfo();
            // If the source cannot be probed, no process is started and GetProgress reports -1.
            if (!info.GetInfo(strSrcFile, false))
            {
                m_nConvertPosInSec = -1;
                return;
            }
            m_nDurationInSec = info.DurationInSec;
            m_nDurationInMs = info.DurationInMs;

            ProcessStartInfo exeProcessInfo = new ProcessStartInfo();
            exeProcessInfo.FileName = Global.AppPath + "\\ffmpeg.exe";
            // -ar 48000 sets the sample rate and -ac 2 the channel count; ffmpeg picks the output
            // container from the destination path.
            exeProcessInfo.Arguments = "-i \"" + strSrcFile + "\" -ar 48000 -ac 2 \"" + strDstFile + "\"";

            exeProcessInfo.UseShellExecute = false;
            // Only stderr is redirected, because that is the stream the handler parses for
            // progress.
            exeProcessInfo.RedirectStandardError = true;
            exeProcessInfo.CreateNoWindow = true;

            // State is reset here so that an object reused for a second conversion starts again
            // from 0.
            m_nConvertPosInSec = 0;
            m_bErrorReceivedFinished = false;
            m_exeProcess = new Process();
            m_exeProcess.ErrorDataReceived += new DataReceivedEventHandler(exeProcess_FFmpegDataReceived);
            try
            {
                m_exeProcess.StartInfo = exeProcessInfo;
                m_exeProcess.Start();
                // Without this call the ErrorDataReceived handler never fires, and progress would
                // stay at 0.
                m_exeProcess.BeginErrorReadLine();
            }
            catch
            {
                // A failed launch, such as a missing executable, is reported as progress -1 rather
                // than as an exception.
                m_nConvertPosInSec = -1;
            }
        }

        public int GetProgress()
        {
            if (m_nConvertPosInSec < 0) return -1;
            // Example: 30 of 120 seconds gives 30 * 100 / 120 = 25; integer division truncates
            // toward zero.
            return (m_nConvertPosInSec * 100 / m_nDurationInSec);
        }

        public void Stop()
        {
            // Start returned before making a process when the media info could not be read.
            if (m_exeProcess == null)
                return;
            // Waiting lets the last stderr lines, and the final jump to full duration, be handled
            // before the process is closed.
            if (!m_bErrorReceivedFinished)
                WaitForReceivedFinished(ref m_bErrorReceivedFinished);

            m_exeProcess.Close();
            m_exeProcess = null;
        }

        public int GetDurationMs()
        {
            return m_nDurationInMs;
        }

        private void WaitForReceivedFinished(ref bool receivedFinished)
        {
            // At most 10 checks 500 ms apart. The ref parameter aliases the field, so a write from
            // the handler thread ends the wait early; if the flag never becomes true, the method
            // returns silently.
            for (int i = 0; i < 10; i++)
            {
                if (receivedFinished) break;
                System.Threading.Thread.Sleep(500);
            }
        }

        public void exeProcess_FFmpegDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                m_bErrorReceivedFinished = true;
                // End of stream counts as complete, so progress jumps to 100%, unless the
                // conversion has failed.
                if (m_nConvertPosInSec >= 0)
                    m_nConvertPosInSec = m_nDurationInSec;
                return;
            }

            // After a failure every later line is ignored, so the -1 sticks.
            if (m_nConvertPosInSec < 0) 
                return;
            else if (e.Data.IndexOf("Resampling with input channels greater than 2 unsupported") > 0
                || e.Data.IndexOf("non monotone timestamps") > 0)
            {
                m_nConvertPosInSec = -1;
                return;
            }
            
            // 5 is added before the check, so a missing "time=" (IndexOf -1) gives 4 and a match
            // at index 0 gives 5; both are skipped.
            int nStartPos = e.Data.IndexOf("time=") + 5;
            if (nStartPos <= 5) 
                return;
            int nEndPos = e.Data.IndexOf(" ", nStartPos);
            if (nEndPos <= 0)
                return;
            // For "time=00:01:23.45 bitrate=..." this extracts "00:01:23.45".
            string sCvtTime = e.Data.Substring(nStartPos, nEndPos - nStartPos);
            string[] sTime = sCvtTime.Split(':');
            if (sTime.Length < 3)
                return;
            int h, m;
            float s;
            if (!Int32.TryParse(sTime[0], out h) || !Int32.TryParse(sTime[1], out m) || !Single.TryParse(sTime[2], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
                return;
            // Continuing the example: 0 * 3600 + 1 * 60 + 23.45 = 83.45 seconds.
            float fCvtTimeInSecond = h * 3600 + m * 60 + s;
            
            // A decoding error counts as a failure only when it is reported more than two seconds
            // into the stream.
            if (fCvtTimeInSecond > 2.0 && e.Data.IndexOf("Error while decoding stream") > 0)
            {
                m_nConvertPosInSec = -1;
                return;
            }

            // Truncated to whole seconds, so 83.45 stores 83; a smaller time never moves progress
            // backward.
            if ((int)fCvtTimeInSecond > m_nConvertPosInSec)
                m_nConvertPosInSec = (int)fCvtTimeInSecond;
        }
    }
}
