using System;

namespace AudioTesting.Properties
{
    /// <summary>
    /// Default texts for the device dialog's messages, used when the language file has none.
    /// </summary>
    internal class Resources
    {
        internal static string AudioDevice
        {
            get { return "Audio Device"; }
        }

        internal static string DvExists
        {
            get { return "A DV device is connected. Its audio will be recorded with its video."; }
        }

        internal static string GetVolumeError
        {
            get { return "Cannot get the microphone volume."; }
        }

        internal static string NoAudio
        {
            get { return "No usable audio device was found."; }
        }
    }
}
