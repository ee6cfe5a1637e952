using System;

namespace PowerCam
{
    /// <summary>
    /// Times (ms) of one note object and whether the video pauses while it is shown; a note
    /// without the pauseVideo attribute does not pause.
    /// </summary>
    public class NotePauseVideoInfo
    {
        public int m_nBeginTime;
        public int m_nEndTime;
        public bool m_bPauseVideo = false;
    }
}
