using System;

namespace PowerCam
{
    public static class SConstant
    {
        /// <summary>
        /// Bits of the project's Attribute value.
        /// </summary>
        [Flags]
        public enum Attribute
        {
            FSA_EmbedCursorNeedRelease = 0x1
        }
    }
}
