/*
 * Event data carrying one integer position, fixed at construction and read-only to handlers.
 */
using System;

namespace PowerCam
{
    public class DeleteZoomPosEventArgs : EventArgs
    {
        public int DeletePos { get; private set; } // readonly

        public DeleteZoomPosEventArgs(int nDeletePos)
        {
            DeletePos = nDeletePos;
        }
    }
}
