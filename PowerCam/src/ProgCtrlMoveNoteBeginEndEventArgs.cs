/*
 * Event data carrying integer note-begin and note-end values together, so a handler gets both in
 * one event; each is read-only after construction.
 */
using System;

namespace PowerCam
{
    public class ProgCtrlMoveNoteBeginEndEventArgs : EventArgs
    {
        public int NoteBeginValue { get; private set; } // readonly
        public int NoteEndValue { get; private set; } // readonly

        public ProgCtrlMoveNoteBeginEndEventArgs(int nNoteBeginValue, int nNoteEndValue)
        {
            NoteBeginValue = nNoteBeginValue;
            NoteEndValue = nNoteEndValue;
        }
    }
}
