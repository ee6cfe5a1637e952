/*
 * Event data sending a chosen volume, an apply-to-all choice and the starting volume to handlers.
 * Its two public flags start false and are written by handlers, and frmSetVol closes only when
 * bWantCloseForm comes back true.
 */
using System;

namespace PowerCam
{
    public class SetVolEventArgs : EventArgs
    {
        public int Vol { get; private set; } // readonly
        public bool ApplyAll { get; private set; } // readonly
        public int InitVol { get; private set; } // readonly
        public bool bHandled;
        public bool bWantCloseForm;
        public SetVolEventArgs(int nVol, bool bApplyAll, int InitVol)
        {
            Vol = nVol;
            ApplyAll = bApplyAll;
            this.InitVol = InitVol;
            bHandled = false;
            bWantCloseForm = false;
        }
    }
}
