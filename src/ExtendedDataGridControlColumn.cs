using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
}
