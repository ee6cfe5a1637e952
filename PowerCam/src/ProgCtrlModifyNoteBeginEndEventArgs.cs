/*
 * Event data pairing an integer value with a flag set when that value is the note begin rather
 * than the end; both are read-only after construction.
 */
using System;

namespace PowerCam
{
    public class ProgCtrlModifyNoteBeginEndEventArgs : EventArgs
    {
        public int Value { get; private set; } // readonly
        public bool IsNoteBegin { get; private set; } // readonly

        public ProgCtrlModifyNoteBeginEndEventArgs(int nValue, bool bIsNoteBegin)
        {
            Value = nValue;
            IsNoteBegin = bIsNoteBegin;
        }
    }
}
