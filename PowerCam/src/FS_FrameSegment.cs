using System;
using System.Runtime.InteropServices;

namespace PowerCam
{
    /// <summary>
    /// One kept piece of the source: source range srcPos..srcPosEnd placed at pos..posEnd on the
    /// edited timeline (ms). Blittable, five 4-byte fields in this order with no padding (20
    /// bytes), because CGrid copies an array of them byte for byte into the buffer given to the
    /// native saver.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FS_FrameSegment
    {
        public uint pos;
        public uint posEnd;
        public uint srcPos;
        public uint srcPosEnd;
        public int isBeginOfSlide;
    }
}
