/*
 * A Button subclass with no added members, shown by the button column.
 */
using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
	public class ExtendedDataGridButton : Button
	{
		public ExtendedDataGridButton() : base()
		{
		}
	}
}
