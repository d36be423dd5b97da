/*
 * ComboBox subclass hosted by the combo column; it adds one protected flag, initially true.
 */
using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
	public class ExtendedDataGridComboBox : ComboBox
	{
		protected bool isInEditOrNavigateMode = true;

		public ExtendedDataGridComboBox() : base()
		{}
	}
}
