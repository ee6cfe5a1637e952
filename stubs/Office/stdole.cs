// Stand-in for the stdole interop assembly: the OLE picture that Office ribbon image callbacks return.
using System;
using System.Drawing;

namespace stdole
{
    public interface IPictureDisp
    {
    }

    /// <summary>
    /// A picture made from a .NET image (OLE pictures do not exist under Mono).
    /// </summary>
    public class StdPictureClass : IPictureDisp
    {
        private Image m_image;

        public StdPictureClass(Image image)
        {
            m_image = image;
        }

        public Image Image
        {
            get { return m_image; }
        }
    }
}
