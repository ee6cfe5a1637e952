/*
 * Event data carrying one integer seek position, read-only after construction.
 */
using System;

namespace PowerCam
{
    public class SetPosEventArgs : EventArgs
    {
        public int SeekPos { get; private set; } // readonly

        public SetPosEventArgs(int nSeekPos)
        {
            SeekPos = nSeekPos;
        }
    }
}
