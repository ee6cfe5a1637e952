/*
 * Event data carrying a custom flag and an integer direction, both fixed when constructed and
 * read-only to handlers.
 */
using System;

namespace PowerCam
{
    public class SwitchQuizPosEventArgs : EventArgs
    {
        public bool bCustom { get; private set; } // readonly
        public int nDirection { get; private set; } // readonly

        public SwitchQuizPosEventArgs(bool bCustom, int nDirection)
        {
            this.bCustom = bCustom;
            this.nDirection = nDirection;
        }
    }
}
