/*
 * Event data with one settable flag that starts false until a handler sets it.
 */
using System;

namespace PowerCam
{
    public class CheckCanEndZoomEventArgs : EventArgs
    {
        public bool bCan { get; set; }
        public CheckCanEndZoomEventArgs()
        {
            bCan = false;
        }
    }

}
