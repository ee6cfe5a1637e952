/*
 * Runs an external program to completion and, when asked, collects its standard output and
 * standard error into protected fields that subclasses read afterwards. RunCmd sets up the
 * process, attaches the DataReceived handlers and blocks until the program exits. It then waits up
 * to about five seconds per stream for each handler's end-of-stream signal, so that the captured
 * text is complete. If neither stream is requested, the program is launched through the shell in a
 * hidden window and nothing is collected. Exceptions are swallowed, so a caller sees only whatever
 * output was gathered.
 */
using System;
using System.Diagnostics;

namespace PowerCam
{
    public class CRunCmd
    {
        /// <summary>
        /// Each stdout line followed by a newline; reset to empty at the start of every run that
        /// captures stdout.
        /// </summary>
        protected string g_strCmdOutput;
        protected string g_strCmdError;
        /// <summary>
        /// The most recent stderr line; the lock is taken both when it is reset and when the
        /// handler writes to it.
        /// </summary>
        protected string g_strCmdErrorLastLine;
        protected bool g_bOutputReceivedFinished;
        protected bool g_bErrorReceivedFinished;
        protected readonly object CmdErrorLastLineLock = new object();

        protected void RunCmd(string strExecFilename, string strArguments, Boolean bGetStandardOutput, Boolean bGetStandardError)
        {
            ProcessStartInfo exeProcessInfo = new ProcessStartInfo();
            exeProcessInfo.FileName = strExecFilename;
            exeProcessInfo.Arguments = strArguments;

            Process exeProcess = new Process();

            // Redirection requires UseShellExecute to be false, so the shell path is used only
            // when no output is wanted.
            if (!bGetStandardOutput && !bGetStandardError)
            {
                exeProcessInfo.UseShellExecute = true;
                exeProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            else
            {
                exeProcessInfo.UseShellExecute = false;
                exeProcessInfo.CreateNoWindow = true;

                if (bGetStandardOutput)
                {
                    exeProcessInfo.RedirectStandardOutput = true;
                    // Reset before the handler is attached, so that text from an earlier run on
                    // this object does not carry over.
                    g_strCmdOutput = "";
                    g_bOutputReceivedFinished = false;
                    exeProcess.OutputDataReceived += new DataReceivedEventHandler(this.exeProcess_OutputDataReceived);
                }

                if (bGetStandardError)
                {
                    exeProcessInfo.RedirectStandardError = true;
                    g_strCmdError = "";
                    lock (CmdErrorLastLineLock)
                    {
                        g_strCmdErrorLastLine = "";
                    }
                    g_bErrorReceivedFinished = false;
                    exeProcess.ErrorDataReceived += new DataReceivedEventHandler(this.exeProcess_ErrorDataReceived);
                }
            }

            try
            {
                exeProcess.StartInfo = exeProcessInfo;
                exeProcess.Start();

                if (bGetStandardOutput)
                    exeProcess.BeginOutputReadLine();

                if (bGetStandardError)
                    exeProcess.BeginErrorReadLine();

                // Loops in 50 ms waits until the process exits, with no overall timeout.
                while (!exeProcess.WaitForExit(50)) { }

                // 若有 event handler (指定 DataReceived event)，當 process 偵測到有 output 時，
                //    會呼叫外層的 event handler，parent process 即可由外部 (此處是用 global var.) 取得 output
                // **** 但是 WaitForExit() 只會等待 process 執行終止，可能會比 event handler 更早執行終止
                //    (舉 sample 來說: mp4creator.exe，在執行 xml file 1,088 kB 時經常會發生此現象)，
                //    因此，需要再加上 (在此偵測) event handler 是否也已執行終止
                //    (判斷 e.Data 是否為空值，空值時表示 event handler 已 reach End of Stream)，
                //    否則會造成外部取不到完整的 output
                if (bGetStandardOutput && !g_bOutputReceivedFinished)
                    WaitForReceivedFinished(ref g_bOutputReceivedFinished);

                if (bGetStandardError && !g_bErrorReceivedFinished)
                    WaitForReceivedFinished(ref g_bErrorReceivedFinished);

                exeProcess.Close();
            }
            catch { }
        }

        /// <summary>
        /// At most 10 checks 500 ms apart. The ref parameter aliases the field, so a write from a
        /// handler thread ends the wait early.
        /// </summary>
        private static void WaitForReceivedFinished(ref bool receivedFinished)
        {
            for (int i = 0; i < 10; i++)
            {
                if (receivedFinished) break;
                System.Threading.Thread.Sleep(500);
            }
        }

        private void exeProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks end of stream.
            if (e.Data == null)
            {
                g_bErrorReceivedFinished = true;
                return;
            }

            lock (CmdErrorLastLineLock)
            {
                g_strCmdErrorLastLine = e.Data;
                // Both fields are updated inside one lock, so the last line and the full text stay
                // consistent with each other.
                g_strCmdError += (g_strCmdErrorLastLine + Environment.NewLine);
            }
        }

        private void exeProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                g_bOutputReceivedFinished = true;
                return;
            }

            // Text is built by concatenation, and each line gets a newline, so non-empty output
            // always ends with one.
            g_strCmdOutput += e.Data + Environment.NewLine;
        }
    }
}
