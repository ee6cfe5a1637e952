/*
 * Exports the project's media to a single media.mp4 in a chosen folder on a background thread,
 * while another thread polls its progress. ExportMp4 resets the counters and starts the worker.
 * IsExportFinished and GetProgress read the state that DoExportMp4 writes. A project with one file
 * is copied byte for byte. With several files, ffmpeg remuxes each into a numbered .ts file, joins
 * those files into media.mp4, and the .ts files are then deleted. Progress on that path comes from
 * the "time=" value in the last command output line that the base class captures.
 */
using System;
using System.IO;
using System.Threading;

namespace zaldaTo
{
    class CExportMp4Handler : PowerCam.CRunCmd
    {
        /// <summary>
        /// Null until the first ExportMp4 call; IsExportFinished treats null as finished.
        /// </summary>
        private Thread m_thExportMp4 = null;
        private String m_strMp4Folder;
        /// <summary>
        /// Time of media already fully handled, in the same units as Duration. Each finished remux
        /// adds its segment length, and the join adds Duration.
        /// </summary>
        private int m_nProcessedTime = 0;    //teacher time
        /// <summary>
        /// Time reached by the running ffmpeg command, parsed from its output; reset to 0 after
        /// each command.
        /// </summary>
        private int m_nCurProcessTime = 0;   //teacher time
        /// <summary>
        /// Percent (0 to 100) of the single-file copy, written by the worker and read by
        /// GetProgress.
        /// </summary>
        private float m_fCopyProgress = 0;

        public void ExportMp4(string strMp4Folder)
        {
            m_strMp4Folder = strMp4Folder;
            m_nProcessedTime = 0;
            m_nCurProcessTime = 0;
            m_fCopyProgress = 0;
            // A failed copy (media.mp4 already there, or any I/O error) ends the worker and must
            // not end the whole program.
            m_thExportMp4 = new Thread(new ThreadStart(() => { try { DoExportMp4(); } catch { } }));
            m_thExportMp4.Start();
        }

        public double GetProgress()
        {
            // Picks the same branch as DoExportMp4, which also tests for exactly one file.
            if (PowerCam.Global.Fsp.FileList.Count == 1)
                return m_fCopyProgress;

            double dbReturn;
            string cmdLastLine;
            lock (CmdErrorLastLineLock)
            {
                cmdLastLine = g_strCmdErrorLastLine;
            }
            //解析當前轉換的時間
            try
            {
                {
                    // The last "time=" is taken because the line can hold several progress
                    // updates. If no space follows the value, Substring gets a negative length and
                    // throws, and the catch keeps the previous m_nCurProcessTime.
                    int timeStart = cmdLastLine.LastIndexOf("time=");
                    if (timeStart >= 0)
                    {
                        timeStart += "time=".Length;
                        int timeEnd = cmdLastLine.IndexOf(" ", timeStart);
                        string strTime = cmdLastLine.Substring(timeStart, timeEnd - timeStart);
                        m_nCurProcessTime = PowerCam.FsTime.GetMillisec(strTime);
                    }
                }

            }
            catch
            {
            }

            // A full run counts every segment once in the remux pass and Duration once more in the
            // join, so the denominator is twice Duration when the segments add up to it. Example:
            // Duration 60000 with two 30000 segments, the first done and the second at 15000,
            // gives 45000 / 120000, which is 37.5%.
            dbReturn = (double)(m_nProcessedTime + m_nCurProcessTime) / (PowerCam.Global.Fsp.Duration * 2);
            dbReturn = Math.Max(dbReturn, 0);
            dbReturn = Math.Min(dbReturn, 1);
            return dbReturn * 100;
        }

        public bool IsExportFinished()
        {
            if (m_thExportMp4 != null)
            {
                // Also true after the worker ended through the swallowed exception, so finished
                // does not mean succeeded.
                if (m_thExportMp4.IsAlive)
                    return false;
            }
            return true;
        }

        private void DoExportMp4()
        {
            if (PowerCam.Global.Fsp.FileList.Count == 1)
            {
                const int nBuffSize = 1048576;
                byte[] btData = new byte[nBuffSize];
                using (FileStream fsSrc = new FileStream(PowerCam.Global.ProjectFolder + "\\" + PowerCam.Global.Fsp.FileList[0].strFsPath, FileMode.Open, FileAccess.Read))
                {
                    System.Int64 lFileLen = fsSrc.Length;

                    using (System.IO.FileStream fsDest = new FileStream(m_strMp4Folder + "\\media.mp4", FileMode.CreateNew, FileAccess.Write))
                    {
                        System.Int64 lReadLen = 0;
                        int nRead = 0;
                        // An empty source skips the loop, so lFileLen is never used as a zero
                        // divisor.
                        while ((nRead = fsSrc.Read(btData, 0, btData.Length)) > 0)
                        {
                            lReadLen += nRead;
                            m_fCopyProgress = (float)(lReadLen * 100.0f / lFileLen);
                            fsDest.Write(btData, 0, nRead);
                        }
                    }
                }
            }
            else
            {
                int i = 0;
                // Each file is remuxed without re-encoding (-c copy) into i.ts, with
                // h264_mp4toannexb rewriting H.264 into the Annex B form that MPEG-TS carries; i
                // ends as the file count that step 2 uses to name them.
                foreach (PowerCam.ProjectFileInfo item in PowerCam.Global.Fsp.FileList)
                {
                    //1. fs2ts
                    base.RunCmd(PowerCam.Global.AppPath + "\\ffmpeg.exe",
                                "-i \"" + PowerCam.Global.ProjectFolder + "\\" + item.strFsPath + "\"" +
                                " -c copy -bsf:v h264_mp4toannexb -f mpegts" +
                                " \"" + m_strMp4Folder + "\\" + i.ToString() + ".ts" + "\"",
                                                false,
                                                true);
                    i++;
                    // Moved here only after RunCmd returns, and m_nCurProcessTime is zeroed so
                    // that time is not counted twice.
                    m_nProcessedTime += (item.nSrcPosEnd - item.nSrcPos);
                    m_nCurProcessTime = 0;
                }

                //2. concat .ts
                string strParam;
                {
                    // The concat: protocol joins the .ts files byte by byte in index order, e.g.
                    // "concat:F\0.ts|F\1.ts", and aac_adtstoasc turns the ADTS AAC in the stream
                    // into the form MP4 stores.
                    strParam = "-i \"concat:";
                    for (int j = 0; j < i; j++)
                    {
                        if (j != 0) strParam += "|";
                        strParam += m_strMp4Folder + "\\" + j.ToString() + ".ts";
                    }
                    strParam += "\"" +
                                " -c copy -bsf:a aac_adtstoasc" +
                                " \"" + m_strMp4Folder + "\\media.mp4" + "\"";
                    base.RunCmd(PowerCam.Global.AppPath + "\\ffmpeg.exe",
                                strParam,
                                false,
                                true);
                    m_nProcessedTime += PowerCam.Global.Fsp.Duration;
                    m_nCurProcessTime = 0;

                    //3. by product
                    for (int j = 0; j < i; j++)
                    {
                        System.IO.File.Delete(m_strMp4Folder + "\\" + j.ToString() + ".ts");
                    }
                }
            }
        }
    }
}
