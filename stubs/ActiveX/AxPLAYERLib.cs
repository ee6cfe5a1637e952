// Stand-in for AxPLAYERLib, the aximp wrapper of the maker's media player ActiveX control (ocxPlayer).
// It plays nothing: it keeps the player's state (position on the project's timeline, play state) and raises
// OnPlayStateChange when the state changes. Mono's AxHost cannot create a window off Windows
// (its CreateHandle throws NotSupportedException) and a made-up CLSID could not be created on Windows either, so
// the wrapper is a plain Control that keeps the wrapper's initialisation surface: ISupportInitialize and OcxState.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace AxPLAYERLib
{
    public class _IocxPlayerEvents_OnPlayStateChangeEvent
    {
        public int nPlayState;

        public _IocxPlayerEvents_OnPlayStateChangeEvent(int nPlayState)
        {
            this.nPlayState = nPlayState;
        }
    }

    public delegate void _IocxPlayerEvents_OnPlayStateChangeEventHandler(object sender, _IocxPlayerEvents_OnPlayStateChangeEvent e);

    public class AxocxPlayer : Control, ISupportInitialize
    {
        /// <summary>
        /// PlayState values: stopped (also at the end of the timeline), playing, paused.
        /// </summary>
        private const int STATE_STOPPED = 0;
        private const int STATE_PLAYING = 1;
        private const int STATE_PAUSED = 2;

        private Timer m_tmrPlay = new Timer();
        private int m_nDuration = 0;
        private int m_nPos = 0;
        private int m_nStartTick = 0;
        private int m_nPlayState = STATE_STOPPED;

        public event _IocxPlayerEvents_OnPlayStateChangeEventHandler OnPlayStateChange;

        public AxocxPlayer()
        {
            BackColor = Color.Black;
            m_tmrPlay.Interval = 100;
            m_tmrPlay.Tick += new EventHandler(tmrPlay_Tick);
        }

        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public int PlayState
        {
            get { return m_nPlayState; }
        }

        /// <summary>
        /// Opens a project file: the timeline is its index duration ("h:mm:ss.fff"); the position goes to 0.
        /// </summary>
        public void SetFile(string fspFile)
        {
            Stop();
            m_nDuration = 0;
            m_nPos = 0;
            XmlDocument doc = new XmlDocument();
            using (FileStream fs = File.OpenRead(fspFile))
            {
                doc.Load(fs);
            }
            XmlNode nodeIndex = doc.SelectSingleNode("/*/project/index");
            if (nodeIndex != null && nodeIndex.Attributes["duration"] != null)
            {
                double dSeconds = 0;
                foreach (string strPart in nodeIndex.Attributes["duration"].Value.Split(':'))
                {
                    dSeconds = dSeconds * 60 + double.Parse(strPart, CultureInfo.InvariantCulture);
                }
                m_nDuration = (int)Math.Round(dSeconds * 1000);
            }
        }

        /// <summary>
        /// The background music, its volume, the video window and its size: the player shows and sounds nothing.
        /// </summary>
        public void SetBGMFile(string bgmFile, int volume, int bitrate, int repeat)
        {
        }

        public void SetAutoVideoWindow(int b)
        {
        }

        public void ResizeTo(int width, int height)
        {
        }

        /// <summary>
        /// Position on the timeline in milliseconds.
        /// </summary>
        public int GetPos()
        {
            if (m_nPlayState == STATE_PLAYING)
            {
                return Math.Min(m_nDuration, m_nPos + (Environment.TickCount - m_nStartTick));
            }
            return m_nPos;
        }

        public void SetPos(int pos)
        {
            m_nPos = Math.Max(0, Math.Min(m_nDuration, pos));
            m_nStartTick = Environment.TickCount;
        }

        public void Play()
        {
            if (m_nPlayState == STATE_PLAYING)
            {
                return;
            }
            m_nStartTick = Environment.TickCount;
            m_tmrPlay.Enabled = true;
            ChangeState(STATE_PLAYING);
        }

        public void Pause()
        {
            if (m_nPlayState != STATE_PLAYING)
            {
                return;
            }
            m_nPos = GetPos();
            m_tmrPlay.Enabled = false;
            ChangeState(STATE_PAUSED);
        }

        private void Stop()
        {
            m_tmrPlay.Enabled = false;
            if (m_nPlayState != STATE_STOPPED)
            {
                ChangeState(STATE_STOPPED);
            }
        }

        private void tmrPlay_Tick(object sender, EventArgs e)
        {
            // At the end of the timeline the player stops there.
            if (GetPos() >= m_nDuration)
            {
                m_nPos = m_nDuration;
                Stop();
            }
        }

        private void ChangeState(int nState)
        {
            m_nPlayState = nState;
            if (OnPlayStateChange != null)
            {
                OnPlayStateChange(this, new _IocxPlayerEvents_OnPlayStateChangeEvent(nState));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_tmrPlay.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
