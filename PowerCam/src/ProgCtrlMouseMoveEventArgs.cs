/*
 * Event data carrying a single float hover value, fixed when the event object is built.
 */
using System;

namespace PowerCam
{
    public class ProgCtrlMouseMoveEventArgs : EventArgs
    {
        public float HoverValue { get; private set; } // readonly

        public ProgCtrlMouseMoveEventArgs(float fHoverValue)
        {
          HoverValue = fHoverValue;       
        }
    }
}
