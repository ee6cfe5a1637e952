using System;

namespace PowerCam
{
    /// <summary>
    /// A capture device: its name, its category ("DV" for a camcorder that also gives the
    /// audio) and, for cameras, the sizes it offers as space-separated "WxH" texts.
    /// </summary>
    public class AVDevice
    {
        public string Name = "";
        public string Category = "";
        public string VideoResolution = "";
    }
}
