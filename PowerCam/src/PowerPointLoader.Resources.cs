using System;

namespace PowerPointLoader.Properties
{
    /// <summary>
    /// Default text used when the language file has none; %s is replaced by the project's video
    /// size.
    /// </summary>
    internal class Resources
    {
        internal static string CannotChangeVideoSize
        {
            get { return "The project already holds video of size %s. The video size cannot be changed."; }
        }
    }
}
