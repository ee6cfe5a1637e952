/*
 * Event data pairing a float value with a flag choosing between the mark-in and the other mark;
 * both are fixed at construction.
 */
using System;

namespace PowerCam
{
    public class ProgCtrlModifyMarkInOutEventArgs : EventArgs
    {
        public float Value { get; private set; } // readonly
        public bool IsMarkIn { get; private set; } // readonly

        public ProgCtrlModifyMarkInOutEventArgs(float fValue, bool bIsMarkIn)
        {
            Value = fValue;
            IsMarkIn = bIsMarkIn;
        }
    }
}
