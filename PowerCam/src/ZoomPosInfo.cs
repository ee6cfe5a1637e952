using System;
using System.Drawing;

namespace PowerCam
{
    /// <summary>
    /// One zoom step of the project: at nTime (ms) the view zooms to rcZoomPos, taking
    /// nStartZoomDuration ms to get there. rcZoomPos is a field so that its X/Y/Width/Height can
    /// be set in place.
    /// </summary>
    public class ZoomPosInfo
    {
        public int nTime;
        public Rectangle rcZoomPos;
        public int nStartZoomDuration;

        public ZoomPosInfo()
        {
        }

        /// <summary>
        /// Copy for undo/redo snapshots; every member is a value, so the copy shares nothing.
        /// </summary>
        public ZoomPosInfo(ZoomPosInfo src)
        {
            nTime = src.nTime;
            rcZoomPos = src.rcZoomPos;
            nStartZoomDuration = src.nStartZoomDuration;
        }
    }
}
