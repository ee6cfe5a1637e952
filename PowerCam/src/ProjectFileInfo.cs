using System;

namespace PowerCam
{
    /// <summary>
    /// One recorded clip of the project (an item of project/files): its place on the project
    /// timeline (nSrcPos..nSrcPosEnd, ms), its offsets in the screen media and camera video files,
    /// their names and sizes, and the recording settings. Sizes are fields because they are
    /// passed by ref. Names start as "" because callers read their Length.
    /// </summary>
    public class ProjectFileInfo
    {
        public int nSrcPos;
        public int nSrcPosEnd;
        public int nMediaSrcPos;
        public int nMediaSrcPosEnd;

        public string strFsPath = "";
        public int nFsWidth;
        public int nFsHeight;

        public string strVideoPath = "";
        public int nVideoSrcPos;
        public int nVideoSrcPosEnd;
        public int nVideoWidth;
        public int nVideoHeight;

        public string strCursorPath = "";

        public float fFrameRate;
        public int nKeyframeInterval;
        public string strEmbedCursorMode = "";
        public string strEmbedVideoMode = "";

        public ProjectFileInfo()
        {
        }

        /// <summary>
        /// Copy used when clips are split or trimmed; all members are values or immutable strings,
        /// so changing the copy leaves the source as it is.
        /// </summary>
        public ProjectFileInfo(ProjectFileInfo src)
        {
            nSrcPos = src.nSrcPos;
            nSrcPosEnd = src.nSrcPosEnd;
            nMediaSrcPos = src.nMediaSrcPos;
            nMediaSrcPosEnd = src.nMediaSrcPosEnd;

            strFsPath = src.strFsPath;
            nFsWidth = src.nFsWidth;
            nFsHeight = src.nFsHeight;

            strVideoPath = src.strVideoPath;
            nVideoSrcPos = src.nVideoSrcPos;
            nVideoSrcPosEnd = src.nVideoSrcPosEnd;
            nVideoWidth = src.nVideoWidth;
            nVideoHeight = src.nVideoHeight;

            strCursorPath = src.strCursorPath;

            fFrameRate = src.fFrameRate;
            nKeyframeInterval = src.nKeyframeInterval;
            strEmbedCursorMode = src.strEmbedCursorMode;
            strEmbedVideoMode = src.strEmbedVideoMode;
        }
    }
}
