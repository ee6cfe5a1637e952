using System.Windows.Forms;

namespace SymeRex
{
  public partial class frmRecStatus : Form
  {
  }
}
