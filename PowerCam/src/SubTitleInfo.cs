using System;

namespace PowerCam
{
    /// <summary>
    /// One subtitle line shown from m_nBeginTime to m_nEndTime (ms); an end of -1 means open,
    /// and m_nDrawEndTime then holds the end worked out for the player.
    /// </summary>
    public class SubTitleInfo
    {
        /// <summary>
        /// Display type of a chapter's subtitles, stored in the project as its int value.
        /// </summary>
        public enum SubTitleType
        {
        }

        public int m_nBeginTime;
        public int m_nEndTime;
        public int m_nDrawEndTime;
        public string m_strText = "";

        public SubTitleInfo()
        {
        }

        /// <summary>
        /// Copy for undo/redo snapshots.
        /// </summary>
        public SubTitleInfo(SubTitleInfo src)
        {
            m_nBeginTime = src.m_nBeginTime;
            m_nEndTime = src.m_nEndTime;
            m_nDrawEndTime = src.m_nDrawEndTime;
            m_strText = src.m_strText;
        }
    }
}
