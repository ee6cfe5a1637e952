/*
 * Runs an MP4 export on a worker thread in two steps and reports its progress as a percentage. In
 * step 0, each project file whose frame size differs from the export size is re-encoded through
 * FsApi.fs2H264 and muxed by ffmpeg with its original audio into a temporary MP4. In step 1, every
 * file is remuxed by ffmpeg to an MPEG-TS segment, and the segments are joined into media.mp4.
 * GetProgress gives step 0 the range 0 to 80 and step 1 the range 80 to 100, reading the fields
 * the worker thread updates. ExportMp4 must be called before the other methods.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using PowerCam;


namespace zaldaTo
{
	class CExportMp4Handler2 : CRunCmd
	{
		private Thread m_thExportMp4 = null;
		private string m_strMp4Folder;
		private int m_nProcessedTime;
		private int m_nCurProcessTime;
		private int m_nExportWidth;
		private int m_nExportHeight;
		private int m_nExportQPMax;
		/// <summary>
		/// 0 while files are resized and 1 during the ffmpeg remux and concat; it selects the
		/// formula in GetProgress and whether CancelExport has anything to stop.
		/// </summary>
		private int m_nStep;
		private int m_nStep0ProcessedTime;

		/// <summary>
		/// Resets all progress counters before the thread starts, so a new export does not carry
		/// over the previous one's progress.
		/// </summary>
		public void ExportMp4(string strMp4Folder, int nExportWidth, int nExportHeight, int nExportQPMax)
		{
			m_strMp4Folder = strMp4Folder;
			m_nProcessedTime = 0;
			m_nCurProcessTime = 0;
			m_nStep0ProcessedTime = 0;
			m_nExportWidth = nExportWidth;
			m_nExportHeight = nExportHeight;
			m_nExportQPMax = nExportQPMax;
			m_nStep = 0;
			m_thExportMp4 = new System.Threading.Thread(DoExportMp4);
			m_thExportMp4.Start();
		}

		public double GetProgress()
		{
			if (m_nStep == 0)
			{
				// Worked example: with Duration 100000 and 50000 reached, the result is 0.5 * 0.8
				// * 100 = 40.
				return m_nStep0ProcessedTime / (double)Global.Fsp.Duration * 0.8 * 100;
			}
			else
			{
				double nProgress;
				string strLastLine;

				lock (CmdErrorLastLineLock)
				{
					strLastLine = g_strCmdErrorLastLine;
				}

				try
				{
					// Takes the last "time=" value from ffmpeg's most recent status line, up to
					// the next space. A missing space makes Substring throw, and a null line also
					// throws; the catch keeps the previous m_nCurProcessTime.
					int nStartPos = strLastLine.LastIndexOf("time=");
					if (nStartPos >= 0)
					{
						nStartPos += 5;
						int nEndPos = strLastLine.IndexOf(" ", nStartPos);
						string strPTS = strLastLine.Substring(nStartPos, nEndPos - nStartPos);
						m_nCurProcessTime = FsTime.GetMillisec(strPTS);
					}
				}
				catch
				{
				}

				// The denominator is twice Duration because step 1 counts every file's span once
				// in the TS pass and the full Duration again for the concat. Example: with
				// Duration 60000, after the TS pass and 30000 into the concat, 90000 / 120000 =
				// 0.75, so the result is 80 + 15 = 95.
				nProgress = (double)(m_nProcessedTime + m_nCurProcessTime) / (Global.Fsp.Duration * 2);
				nProgress = Math.Max(nProgress, 0);
				nProgress = Math.Min(nProgress, 1);

				return 80 + nProgress * 20;
			}
		}

		public bool IsExportFinished()
		{
			if (m_thExportMp4 != null && m_thExportMp4.IsAlive)
			{
				return false;
			}

			return true;
		}

		public void CancelExport()
		{
			// The encoder runs only in step 0.
			if (m_nStep == 0)
			{
				FsApi.stopFs2H264();
			}
		}

		private void DoExportMp4()
		{
			List<ProjectFileInfo> MultiFile = new List<ProjectFileInfo>();
			List<string> ListOfFileToBeDelete = new List<string>();
			int nFileCounter = 0;

			foreach (ProjectFileInfo FsInfo in Global.Fsp.FileList)
			{
				// Files already at the export size are used as they are; only the others are
				// re-encoded. When fs2H264 returns 0, the file is added to neither list and is
				// left out of the export.
				if (FsInfo.nFsWidth == m_nExportWidth && FsInfo.nFsHeight == m_nExportHeight)
				{
					MultiFile.Add(FsInfo);
				}
				else
				{
					int nKeyFrameInterval = 5;
					int hResized = FsApi.fs2H264(Global.ProjectFolder + @"\project.fsp", m_strMp4Folder + @"\media.x264", m_nExportWidth, m_nExportHeight, nKeyFrameInterval, 1, 10, m_nExportQPMax, FsInfo.nSrcPos, FsInfo.nSrcPosEnd);
					int nStatus = 0;
					if (hResized != 0)
					{
						nStatus = FsApi.getFs2H264Status();
						// A negative status ends the encode; until then the status value is shown
						// as step-0 progress.
						while (nStatus >= 0)
						{
							m_nStep0ProcessedTime = nStatus;
							Thread.Sleep(100);
							nStatus = FsApi.getFs2H264Status();
						}

						string strResizedFile = Global.ProjectFolder + @"\" + "ResizedMp4_" + nFileCounter.ToString() + ".mp4";
						// Takes video from the new H.264 stream and audio from the source file,
						// copying both without re-encoding.
						Global.ShExecAndWait(Global.AppPath + @"\ffmpeg.exe", "-i \"" + m_strMp4Folder + "\\media.x264\" -i \"" + Global.ProjectFolder + "\\" + FsInfo.strFsPath + "\" -map 0:v -map 1:a -c copy -strict experimental \"" + strResizedFile + "\"", true);

						++nFileCounter;
						Global.FsDeleteFile(m_strMp4Folder + @"\media.x264");
						ListOfFileToBeDelete.Add(strResizedFile);
						// change file to be muxed
						ProjectFileInfo FsInfo2 = new ProjectFileInfo(FsInfo);
						// Only the file name is stored because step 1 prefixes ProjectFolder,
						// which is where the resized MP4 is written.
						FsInfo2.strFsPath = Path.GetFileName(strResizedFile);
						MultiFile.Add(FsInfo2);
					}
				}
				// Advances step-0 progress past this file even when no encoding was needed.
				m_nStep0ProcessedTime = FsInfo.nVideoSrcPosEnd;
			}
			m_nStep = 1;
			string strCmd;
			// TS
			int nMultiFileCount = 0;
			foreach (ProjectFileInfo Info in MultiFile)
			{
				// Segments are numbered by their index in MultiFile so that the concat list below
				// can rebuild the same names from 0 to nMultiFileCount-1.
				string strTSContent = m_strMp4Folder + @"\" + nMultiFileCount.ToString() + ".ts";
				strCmd = "-i \"" + Global.ProjectFolder + "\\" + Info.strFsPath + "\" " + "-c copy -bsf:v h264_mp4toannexb -f mpegts \"" + strTSContent + "\"";
				RunCmd(Global.AppPath + @"\ffmpeg.exe", strCmd, false, true);
				ListOfFileToBeDelete.Add(strTSContent);
				++nMultiFileCount;

				m_nProcessedTime += Info.nSrcPosEnd - Info.nSrcPos;
				m_nCurProcessTime = 0;
			}
			// Builds ffmpeg's concat protocol input as "concat:0.ts|1.ts|..." and converts the
			// ADTS audio back with aac_adtstoasc so it fits the MP4 container.
			strCmd = "-i \"concat:";
			for (int i = 0; i < nMultiFileCount; ++i)
			{
				if (i != 0)
				{
					strCmd += "|";
				}
				strCmd += m_strMp4Folder + "\\" + i.ToString() + ".ts";
			}
			strCmd += "\" " + "-c copy -bsf:a aac_adtstoasc \"" + m_strMp4Folder + @"\media.mp4"
				+ "\"";

			RunCmd(Global.AppPath + @"\ffmpeg.exe", strCmd, false, true);
			m_nProcessedTime += Global.Fsp.Duration;
			m_nCurProcessTime = 0;

			// clean
			foreach (string strFilePath in ListOfFileToBeDelete)
			{
				File.Delete(strFilePath);
			}
		}


	}
}
