/*
 * Event data carrying the mark-in and mark-out float values together, so a handler receives the
 * pair in one event; neither can change afterwards.
 */
using System;

namespace PowerCam
{
    public class ProgCtrlMoveMarkInOutEventArgs : EventArgs
    {
        public float MarkInValue { get; private set; } // readonly
        public float MarkOutValue { get; private set; } // readonly

        public ProgCtrlMoveMarkInOutEventArgs(float fMarkInValue, float fMarkOutValue)
        {
            MarkInValue = fMarkInValue;
            MarkOutValue = fMarkOutValue;
        }
    }
}
