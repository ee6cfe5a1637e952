using System;
using System.Drawing;
using System.Windows.Forms;

namespace PowerCamPPT
{
    /// <summary>
    /// Reaches AxHost's protected picture conversion, which turns an image into the OLE picture
    /// that the ribbon's getImage callback returns.
    /// </summary>
    internal class PictureConverter : AxHost
    {
        private PictureConverter() : base("")
        {
        }

        public static stdole.IPictureDisp ImageToIPicture(Image image)
        {
            try
            {
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
            }
            catch (NotImplementedException)
            {
                // Mono has no OLE pictures; the stdole picture class holds the image instead.
                return new stdole.StdPictureClass(image);
            }
        }
    }
}
