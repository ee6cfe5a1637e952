/*
 * Cuts a millisecond range out of a video file by running ffmpeg on a background thread, and
 * reports progress that a caller can poll. SplitVideo stores the request in fields and starts
 * DoSplitVideo, which picks a strategy from where the range sits relative to keyframes: a plain
 * stream copy when the range starts at zero or on a keyframe, a B-frame-free re-encode when no
 * keyframe falls inside the range (with a freeze-frame rebuild for very short clips), or otherwise
 * a re-encode, MPEG-TS join and audio mux in several steps. Each ffmpeg run goes through RunCmd,
 * whose stderr handler parses "time=" into the current step's progress. After each counted step,
 * DoSplitVideo adds the whole span to the completed total. GetProcessedTime scales that sum by a
 * per-strategy ratio, and IsSplitFinished reports whether the worker thread has ended.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace PowerCam
{
    /// <summary>
    /// One instance handles one split at a time; its fields carry the request and the progress
    /// between the caller's thread, the worker thread and the process output handlers.
    /// </summary>
    public class CSplitVideoHandler
    {
        /// <summary>
        /// Stays null until the first SplitVideo call, and IsSplitFinished treats null as finished.
        /// </summary>
        private Thread m_thSplitVideo = null;
        private string m_strSrcFile;
        private string m_strDstFile;
        /// <summary>
        /// Range bounds in milliseconds; DoSplitVideo divides them by 1000 to get ffmpeg's seconds
        /// and passes them unchanged to the native freeze-frame call.
        /// </summary>
        private int m_nVideoBeginPos;
        private int m_nVideoEndPos;

        // To show the process percentage
        // Each command cannot be processed at the same time
        // So counting only one command's process at any time
        private int m_nCurProcessTime = 0;
        private int m_nProcessedTime = 0;// Counting processed command
        /// <summary>
        /// Multiplier applied to the progress sum: 1 on the single-command paths, and 1/3 or 1/4 on
        /// the multi-step path, where the span is added once per counted step, so the scaled total
        /// ends near the span length.
        /// </summary>
        private double m_dRatio = 1;
        /// <summary>
        /// Chooses between the 3-step tail (copy) and the 4-step tail (extract and mux audio) of
        /// the multi-step path.
        /// </summary>
        private bool m_bNoAudio = false;
        /// <summary>
        /// Accumulates redirected lines, each followed by a newline, for the current RunCmd call;
        /// it is reset at the start of each call that redirects that stream.
        /// </summary>
        private string m_strCmdOutput = "";
        private string m_strCmdError = "";
        /// <summary>
        /// Set by the data handlers when they receive the null end-of-stream line; RunCmd polls
        /// these flags after the process exits.
        /// </summary>
        private bool m_bOutputReceivedFinished = false;
        private bool m_bErrorReceivedFinished = false;

        // For deal with SPLIT the BFRAME, we must first create a one I Frame video
        [DllImport("fsAdvEditEx.dll", EntryPoint = "GenerateFreezeFrameVideo", CharSet = CharSet.Unicode)]
        private static extern void GenerateFreezeFrameVideo_32bit(string strSrc, string strDst, int nMediaTime, int nDuration);

        /// <summary>
        /// Same entry point as the import above, taken from the 64-bit build of the library.
        /// </summary>
        [DllImport("fsAdvEditEx_x64.dll", EntryPoint = "GenerateFreezeFrameVideo", CharSet = CharSet.Unicode)]
        private static extern void GenerateFreezeFrameVideo_64bit(string strSrc, string strDst, int nMediaTime, int nDuration);

        /// <summary>
        /// Routes to the import that matches the process bitness, since a process can only load a
        /// native DLL built for its own bitness.
        /// </summary>
        private static void GenerateFreezeFrameVideo(string strSrc, string strDst, int nMediaTime, int nDuration)
        {
            if (Global.Is64bitApp())
            {
                GenerateFreezeFrameVideo_64bit(strSrc, strDst, nMediaTime, nDuration);
            }
            else
            {
                GenerateFreezeFrameVideo_32bit(strSrc, strDst, nMediaTime, nDuration);
            }
        }


        /// <summary>
        /// The parameters go into fields because the worker thread method takes none. The progress
        /// counters and ratio are reset before Start, so polling during the new split begins at
        /// zero. The call returns at once; poll IsSplitFinished and GetProcessedTime for the
        /// result.
        /// </summary>
        public void SplitVideo(string strSrcFile, string strDstFile, int nVideoBeginPos, int nVideoEndPos, bool bNoAudio)
        {
            m_strSrcFile = strSrcFile;
            m_strDstFile = strDstFile;
            m_nVideoBeginPos = nVideoBeginPos;
            m_nVideoEndPos = nVideoEndPos;
            m_bNoAudio = bNoAudio;

            m_dRatio = 1.0;
            m_nProcessedTime = 0;
            m_nCurProcessTime = 0;

            m_thSplitVideo = new Thread(new ThreadStart(DoSplitVideo));
            m_thSplitVideo.Start();
        }

        private void DoSplitVideo()
        {
            // With a zero start there is no leading partial group of frames to deal with, so a
            // stream copy whose output duration equals the end position is enough.
            if (m_nVideoBeginPos == 0)
            {
                // Only split video end to the new start. Begin pos is 0.
                string strCommand = "-i \"" + m_strSrcFile + "\" -c copy -t " + FsTime.GetString(m_nVideoEndPos, "ms", false, false) + " \"" + m_strDstFile + "\"";
                RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand, false, true);
                return;
            }

            // We should get the keyframe in advancee
            m_KeyframeInfo.GetKeyframe(m_strSrcFile);
            // Positions are converted to seconds, e.g. 12500 ms becomes 12.5. The keyframe comes
            // back as text, is parsed with the invariant culture so a '.' decimal point reads
            // correctly, and the text "-1" is handled below as a separate case.
            double nBeginTime = m_nVideoBeginPos / 1000.0;
            double nEndTime = m_nVideoEndPos / 1000.0;
            string strNearestKeyframeAfter = m_KeyframeInfo.GetNearestKeyframeAfter(nBeginTime);
            double nNearestKeyframePosAfter = Convert.ToDouble(strNearestKeyframeAfter, CultureInfo.InvariantCulture);

            // This is an exact double comparison: only when the keyframe time parses to exactly
            // the begin time does input seeking with stream copy start directly on that keyframe.
            if (nBeginTime == nNearestKeyframePosAfter)
            {
                // Special situation about the position = keyframe position
                string strCommand = "-ss %btime -to %etime -i \"%in\" -c copy \"%out\"";

                strCommand = strCommand.Replace("%in", m_strSrcFile);
                strCommand = strCommand.Replace("%btime", nBeginTime.ToString(CultureInfo.InvariantCulture));
                strCommand = strCommand.Replace("%etime", nEndTime.ToString(CultureInfo.InvariantCulture));
                strCommand = strCommand.Replace("%out", m_strDstFile);
                RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand, false, true);
            }
            else
            {
                // Have no keyframe after begin pos or keyframe algo behind end time. So only split BFrame pos to end pos.
                if (strNearestKeyframeAfter == "-1" || (nEndTime <= nNearestKeyframePosAfter))
                {
                    // Without a keyframe inside the range, the whole range is re-encoded (there is
                    // no -c copy) with -bf 0, so the output has no B-frames.
                    string strCommand = "-ss %btime -to %etime -i \"%in\" -bf 0 \"%out\"";

                    strCommand = strCommand.Replace("%in", m_strSrcFile);
                    strCommand = strCommand.Replace("%btime", nBeginTime.ToString(CultureInfo.InvariantCulture));
                    strCommand = strCommand.Replace("%etime", nEndTime.ToString(CultureInfo.InvariantCulture));
                    strCommand = strCommand.Replace("%out", m_strDstFile);
                    RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand, false, true);

                    // If the file is below .25s can not to make a freezeframe video file and can not read the audio.
                    // So copy the file to project folder and make a new one freezeframe video file according temp file
                    if ((!FsApi.CheckVideoFile(m_strDstFile)) && ((nEndTime - nBeginTime) <= 0.25))
                    {
                        // Current in project folder
                        string strTempDstFile = Global.GenerateFileName(Global.ProjectFolder, "internal", Path.GetExtension(m_strDstFile));
                        // The output is copied first because that copy is the audio source for the
                        // rebuild, and the original is deleted before the merge writes the final
                        // file at the same path.
                        File.Copy(m_strDstFile, strTempDstFile);

                        // Generate a temp i frame freezeframe covering the split range.
                        string strTempIFrameFile2 = Global.GenerateFileName(Global.ProjectFolder, "internal", Path.GetExtension(strTempDstFile));
                        // The native call takes the range in milliseconds as given. For
                        // example, 12.5 s to 12.7 s gives media time 12500 and duration 200.
                        GenerateFreezeFrameVideo(m_strSrcFile, strTempIFrameFile2, m_nVideoBeginPos, m_nVideoEndPos - m_nVideoBeginPos);

                        // remove the dst file from result folder, it is rebuilt from the freezeframe and the audio.
                        File.Delete(m_strDstFile);
                        // Writes the final destination from the freeze-frame video plus the audio
                        // of the copied output; both temporaries are removed afterwards.
                        Global.MergeAudioIntoVideo(strTempIFrameFile2, strTempDstFile, m_strDstFile);

                        File.Delete(strTempDstFile);
                        File.Delete(strTempIFrameFile2);
                    }
                }
                else
                {
                    // Only steps 3 onward capture stderr and add to m_nProcessedTime: three
                    // counted steps without audio, four with audio. E.g. a 10000 ms span with
                    // audio sums to 40000, and 40000 × 1/4 gives 10000.
                    m_dRatio = m_bNoAudio ? (1.0 / 3.0) : (1.0 / 4.0);

                    // Need to consider no audio and audio condition
                    // NoAudio : 3 steps 
                    // Audio : 4 steps
                    // Step 1: Generate from video Bframe to next keyframe as a MP4 file
                    string strCommand = "-ss %btime -to %etime -i \"%in\" -bf 0 -an \"%out\"";
                    // Step 1 re-encodes only the head, from the begin time to the next keyframe,
                    // as video only; its end is the keyframe string unchanged. Steps 1 and 2 run
                    // without redirection, so GetProcessedTime stays at zero while they run.
                    string strTempMP4File = Global.GenerateFileName(Global.ProjectFolder, "internal", ".m4v");

                    strCommand = strCommand.Replace("%in", m_strSrcFile);
                    strCommand = strCommand.Replace("%btime", nBeginTime.ToString(CultureInfo.InvariantCulture));
                    strCommand = strCommand.Replace("%etime", strNearestKeyframeAfter);
                    strCommand = strCommand.Replace("%out", strTempMP4File);
                    RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand, false, false);

                    // Step2: Convert the temp file to ts format
                    string strCommand2 = "-i \"%in\" -c copy -bsf:v h264_mp4toannexb -f mpegts \"%out\"";
                    // Step 2 remuxes the head to MPEG-TS; h264_mp4toannexb rewrites the H.264
                    // stream to Annex B start codes, which the byte-level concat in step 4 needs.
                    string strTempTSFile = Global.GenerateFileName(Global.ProjectFolder, "internal", ".ts");

                    strCommand2 = strCommand2.Replace("%in", strTempMP4File);
                    strCommand2 = strCommand2.Replace("%out", strTempTSFile);
                    RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand2, false, false);

                    // The head m4v is no longer needed once its TS copy exists.
                    File.Delete(strTempMP4File);

                    // Step3: Convert the remaining video from next keyframe to end to a ts file
                    string strCommand3 = "-i \"%in\" -ss %btime -to %etime -c copy -bsf:v h264_mp4toannexb -f mpegts -an \"%out\"";
                    // Step 3 stream-copies from the keyframe to the end time, without audio; here
                    // -ss comes after -i, so it applies as an output option.
                    string strTempTS2File = Global.GenerateFileName(Global.ProjectFolder, "internal", ".ts");

                    strCommand3 = strCommand3.Replace("%in", m_strSrcFile);
                    strCommand3 = strCommand3.Replace("%btime", strNearestKeyframeAfter);
                    strCommand3 = strCommand3.Replace("%etime", nEndTime.ToString(CultureInfo.InvariantCulture));
                    strCommand3 = strCommand3.Replace("%out", strTempTS2File);
                    RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand3, false, true);

                    // After each counted step the full span is added and the live value is
                    // cleared, so the next step's time= readings add on top of finished work
                    // instead of replacing it.
                    m_nProcessedTime += m_nVideoEndPos - m_nVideoBeginPos;
                    m_nCurProcessTime = 0;

                    // Step4: Concatenate temp1.ts and temp2.ts
                    string strCommand4 = "-i \"concat:%1|%2\" -c copy \"%out\"";
                    // Step 4 joins the two TS files with the concat protocol, which reads them
                    // back to back as one input, and stream-copies the result into an m4v.
                    string strTempMP4File2 = Global.GenerateFileName(Global.ProjectFolder, "internal", ".m4v");

                    strCommand4 = strCommand4.Replace("%1", strTempTSFile);
                    strCommand4 = strCommand4.Replace("%2", strTempTS2File);
                    strCommand4 = strCommand4.Replace("%out", strTempMP4File2);
                    RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand4, false, true);

                    m_nProcessedTime += m_nVideoEndPos - m_nVideoBeginPos;
                    m_nCurProcessTime = 0;

                    File.Delete(strTempTSFile);
                    File.Delete(strTempTS2File);

                    // Both tails leave m_nProcessedTime at three or four times the span, which
                    // matches m_dRatio.
                    if (m_bNoAudio)
                    {
                        // Step5: Copy temp3.mp4 TO dst
                        string strCommand5 = "-i \"%v\" -c copy \"%out\"";

                        // Step 5 without audio is a plain remux of the joined video into the
                        // destination path and format.
                        strCommand5 = strCommand5.Replace("%v", strTempMP4File2);
                        strCommand5 = strCommand5.Replace("%out", m_strDstFile);
                        RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand5, false, true);

                        m_nProcessedTime += m_nVideoEndPos - m_nVideoBeginPos;
                        m_nCurProcessTime = 0;
                        // Delete the temp file
                        File.Delete(strTempMP4File2);
                    }
                    else
                    {
                        // Have audio
                        // Step5: Generate the temp aac from src video
                        string strCommand5 = "-ss %btime -to %etime -i \"%in\" \"%out\"";
                        // Audio is taken from the source over the full begin-to-end range, since
                        // both video parts were made with -an; the output format follows the .aac
                        // extension.
                        string strTempAACFile = Global.GenerateFileName(Global.ProjectFolder, "internal", ".aac");

                        strCommand5 = strCommand5.Replace("%in", m_strSrcFile);
                        strCommand5 = strCommand5.Replace("%btime", nBeginTime.ToString(CultureInfo.InvariantCulture));
                        strCommand5 = strCommand5.Replace("%etime", nEndTime.ToString(CultureInfo.InvariantCulture));
                        strCommand5 = strCommand5.Replace("%out", strTempAACFile);
                        RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand5, false, true);

                        m_nProcessedTime += m_nVideoEndPos - m_nVideoBeginPos;
                        m_nCurProcessTime = 0;

                        // Step6 : Combine temp3.mp4 & temp.aac to dst
                        string strCommand6 = "-i \"%v\" -i \"%a\" -c copy \"%out\"";

                        // Step 6 muxes the joined video and the extracted audio into the
                        // destination by stream copy.
                        strCommand6 = strCommand6.Replace("%v", strTempMP4File2);
                        strCommand6 = strCommand6.Replace("%a", strTempAACFile);
                        strCommand6 = strCommand6.Replace("%out", m_strDstFile);
                        RunCmd(Global.AppPath + "\\ffmpeg.exe", strCommand6, false, true);

                        m_nProcessedTime += m_nVideoEndPos - m_nVideoBeginPos;
                        m_nCurProcessTime = 0;

                        File.Delete(strTempMP4File2);
                        File.Delete(strTempAACFile);
                    }
                }
            }
        }

        /// <summary>
        /// Sum of the finished steps and the current step's time= reading, scaled by m_dRatio and
        /// truncated. E.g. with ratio 1/4 and a span of 8000 ms, two finished steps (16000) plus
        /// 4000 into the third give 20000 × 0.25 = 5000.
        /// </summary>
        public int GetProcessedTime()
        {
            return (int)((m_nProcessedTime + m_nCurProcessTime) * m_dRatio);
        }

        /// <summary>
        /// Also returns true before any split has started, since the thread field is still null
        /// then.
        /// </summary>
        public bool IsSplitFinished()
        {
            if ((m_thSplitVideo != null) && (m_thSplitVideo.IsAlive))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs one external command and blocks until it exits. If no stream is wanted it uses
        /// shell execute with a hidden window. Otherwise shell execute is turned off, as .NET
        /// requires for redirection, and each wanted stream's buffer and end flag are reset and its
        /// handler attached before Start.
        /// </summary>
        private void RunCmd(string strExecFilename, string strArguments, bool bGetStandardOutput, bool bGetStandardError)
        {
            ProcessStartInfo exeStartInfo = new ProcessStartInfo();

            exeStartInfo.FileName = strExecFilename;
            exeStartInfo.Arguments = strArguments;

            Process exeProcess = new Process();

            if ((!bGetStandardOutput) && (!bGetStandardError))
            {
                // Not get standard output and standard error, just run it
                exeStartInfo.UseShellExecute = true;
                exeStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            else
            {
                exeStartInfo.UseShellExecute = false;
                exeStartInfo.CreateNoWindow = true;



                if (bGetStandardOutput)
                {
                    exeStartInfo.RedirectStandardOutput = true;
                    m_strCmdOutput = "";
                    m_bOutputReceivedFinished = false;
                    exeProcess.OutputDataReceived += new DataReceivedEventHandler(exeProcess_OutputDataReceived);
                }

                if (bGetStandardError)
                {
                    exeStartInfo.RedirectStandardError = true;
                    m_strCmdError = "";
                    m_bErrorReceivedFinished = false;
                    exeProcess.ErrorDataReceived += new DataReceivedEventHandler(exeProcess_ErrorDataReceived);
                }
            }

            try
            {
                exeProcess.StartInfo = exeStartInfo;
                exeProcess.Start();

                if (bGetStandardOutput)
                {
                    // Asynchronous reads can only begin after Start; lines then arrive through the
                    // handlers on thread-pool threads.
                    exeProcess.BeginOutputReadLine();
                }

                if (bGetStandardError)
                {
                    exeProcess.BeginErrorReadLine();
                }

                // The timed WaitForExit overload does not wait for asynchronous output to drain,
                // hence the separate end-of-stream waits below.
                while (!exeProcess.WaitForExit(500)) // Short exit waiting keeps the percentage smooth.
                {
                    // While not exited, sleep
                    Thread.Sleep(1);
                }

                // Gives the handler up to 5 seconds (10 × 500 ms) to see the null line; the call
                // continues whether or not it arrived.
                if (bGetStandardOutput && (!m_bOutputReceivedFinished))
                {
                    WaitForReceivedFinished(ref m_bOutputReceivedFinished);
                }

                if (bGetStandardError && (!m_bErrorReceivedFinished))
                {
                    WaitForReceivedFinished(ref m_bErrorReceivedFinished);
                }

                // Close releases the Process resources; the child has already exited at this
                // point.
                exeProcess.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Takes the flag by ref so each check reads the field that the handler sets, not a copy.
        /// It returns early once the flag is true, otherwise after 10 sleeps of 500 ms.
        /// </summary>
        private void WaitForReceivedFinished(ref bool receivedFinished)
        {
            for (int i = 0; i < 10; i++)
            {
                if (receivedFinished)
                {
                    break;
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Collects ffmpeg's stderr, where its status lines appear, and updates the current step's
        /// progress from those lines.
        /// </summary>
        void exeProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of the redirected stream.
            if (e.Data == null)
            {
                m_bErrorReceivedFinished = true;
                return;
            }

            m_strCmdError += e.Data + Environment.NewLine;

            // Get the processed time
            try
            {
                // time=00:01:16.18
                int nPosition = e.Data.LastIndexOf("time=");

                // E.g. "time=00:01:16.18 bitrate=..." yields "00:01:16.18", the text between
                // "time=" and the next space, which FsTime.GetMillisec converts. LastIndexOf takes
                // the final occurrence in the line. A line with no space after the value makes
                // Substring throw; the catch absorbs it and the progress keeps its last value.
                if (nPosition >= 0)
                {
                    nPosition += 5;
                    int nStopPos = e.Data.IndexOf(" ", nPosition);
                    string strProcessedTime = e.Data.Substring(nPosition, nStopPos - nPosition);
                    m_nCurProcessTime = FsTime.GetMillisec(strProcessedTime);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends stdout lines to m_strCmdOutput; no progress is parsed from stdout.
        /// </summary>
        void exeProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                // No data to received, received finished
                m_bOutputReceivedFinished = true;
                return;
            }

            m_strCmdOutput += e.Data + Environment.NewLine;
        }

        /// <summary>
        /// Static, so every instance shares one keyframe reader; DoSplitVideo loads the source's
        /// keyframes into it before each query.
        /// </summary>
        static private CKeyframeInfo m_KeyframeInfo = new CKeyframeInfo();

    }
}
