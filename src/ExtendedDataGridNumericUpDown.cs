using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a class that T:System.Windows.Forms.DataGridColumnStyle control is hosting in T:System.Windows.Form.DataGrid table cells.
	/// </summary>
	public class ExtendedDataGridNumericUpDown:NumericUpDown
	{ 
		/// <summary>
		/// A plain NumericUpDown type, used as the single editor of
		/// ExtendedDataGridNumericUpDownColumn.
		/// </summary>
		public ExtendedDataGridNumericUpDown()
		{

		}
	}
}
