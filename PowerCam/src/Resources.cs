using System;
using System.Drawing;

namespace PowerCam.Properties
{
    /// <summary>
    /// The library's button images (stop, play, record). The art is not in the tree, so each is a
    /// blank (transparent) placeholder of the button-image size, made once.
    /// </summary>
    internal class Resources
    {
        private static Bitmap m_bmpStop;
        private static Bitmap m_bmpPlay;
        private static Bitmap m_bmpRecorder;

        internal static Bitmap stop
        {
            get
            {
                if (m_bmpStop == null)
                    m_bmpStop = new Bitmap(24, 24);
                return m_bmpStop;
            }
        }

        internal static Bitmap play
        {
            get
            {
                if (m_bmpPlay == null)
                    m_bmpPlay = new Bitmap(24, 24);
                return m_bmpPlay;
            }
        }

        internal static Bitmap recorder
        {
            get
            {
                if (m_bmpRecorder == null)
                    m_bmpRecorder = new Bitmap(24, 24);
                return m_bmpRecorder;
            }
        }
    }
}
