using System.Windows.Forms;

namespace PowerCam
{
    /// <summary>
    /// Template settings; no command opens it, so it holds nothing.
    /// </summary>
    public class frmConfigTemplate : Form
    {
    }
}
