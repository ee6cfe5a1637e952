/*
 * Event data carrying one integer position, set once at construction and read-only afterwards.
 */
using System;

namespace PowerCam
{
    public class AdjustZoomDurationEventArgs : EventArgs
    {
        public int AdjustPos { get; private set; } // readonly

        public AdjustZoomDurationEventArgs(int nAdjustPos)
        {
            AdjustPos = nAdjustPos;
        }
    }
}
