// Stand-in for AxFSEDITORLib, the aximp wrapper of the maker's editor ActiveX control (Editor).
// Split works through a split list in the background of the UI thread: each line "begin,end,output" gives one part,
// SplitFrameTime follows the end of the last part written, and OnSplitFinished is raised after the last one.
// The plain editor cuts no media: each part is written as a copy of the whole project. Like the player, the wrapper
// is a plain Control with ISupportInitialize and OcxState, since Mono's AxHost cannot create a window off Windows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxFSEDITORLib
{
    public class AxEditor : Control, ISupportInitialize
    {
        private Timer m_tmrSplit = new Timer();
        private Queue<string[]> m_queueParts = new Queue<string[]>();
        private string m_strProjectFile = "";
        private int m_nSplitFrameTime = 0;

        public event EventHandler OnSplitFinished;

        public AxEditor()
        {
            m_tmrSplit.Interval = 100;
            m_tmrSplit.Tick += new EventHandler(tmrSplit_Tick);
        }

        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Position (ms) up to which the project has been split.
        /// </summary>
        public int SplitFrameTime
        {
            get { return m_nSplitFrameTime; }
        }

        public void Split(string projectFile, string splitListFile)
        {
            if (!File.Exists(projectFile))
            {
                throw new FileNotFoundException("The project file does not exist.", projectFile);
            }
            m_queueParts.Clear();
            foreach (string strLine in File.ReadAllLines(splitListFile))
            {
                string[] aryPart = strLine.Split(new char[] { ',' }, 3);
                if (aryPart.Length == 3)
                {
                    m_queueParts.Enqueue(aryPart);
                }
            }
            m_strProjectFile = projectFile;
            m_nSplitFrameTime = 0;
            m_tmrSplit.Enabled = true;
        }

        public void CancelSplit()
        {
            m_tmrSplit.Enabled = false;
            m_queueParts.Clear();
        }

        private void tmrSplit_Tick(object sender, EventArgs e)
        {
            if (m_queueParts.Count > 0)
            {
                string[] aryPart = m_queueParts.Dequeue();
                File.Copy(m_strProjectFile, aryPart[2], true);
                m_nSplitFrameTime = Convert.ToInt32(aryPart[1]);
                return;
            }
            m_tmrSplit.Enabled = false;
            if (OnSplitFinished != null)
            {
                OnSplitFinished(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_tmrSplit.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
