using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a T:System.Windows.Forms.DataGridColumnStyle control that hosts a multi line text in a T:System.Windows.Forms.DataGrid control.
	/// </summary>
	public class ExtendedDataGridMultiLineTextBoxColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// Multi-line text usually needs taller rows, and this value is returned as the column's
		/// minimum row height.
		/// </summary>
		private int _minimumHeight= 0;
		private bool _selectTextOnFocus= true;

		#region ctor+dtor
		/// <summary>
		/// Intializes a new instance of ExtendedDataGridMultiLineTextBoxColumn with default settings.
		/// </summary>
		public ExtendedDataGridMultiLineTextBoxColumn() : base()
		{
			// Set once on the column's editing text box, so every edit in this column is
			// multi-line with a vertical scroll bar.
			this.TextBox.Multiline= true;
			this.TextBox.ScrollBars= System.Windows.Forms.ScrollBars.Vertical;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the minimum height of the cell when the T:System.Windows.Forms.DataGrid control initialize the height.
		/// </summary>
		/// <value>The height in pixels with a default value of 0.</value>
		[DefaultValue(0)]
		public int MinimumHeight
		{
			get{return _minimumHeight;}
			set{_minimumHeight= value;}
		}
		/// <summary>
		/// Gets or sets whether to select the text when the control are focused or not.
		/// </summary>
		[DefaultValue(true)]
		public bool SelectTextOnFocus
		{
			get{return _selectTextOnFocus;}
			set{_selectTextOnFocus= value;}
		}
		#endregion 

		/// <summary>
		/// Gets the minimum height of the T:System.Windows.Forms.DataGridColumnStyle in pixels.
		/// </summary>
		/// <returns>The minimum height in pixels as an Integer.</returns>
		protected override int GetMinimumHeight()
		{
			return MinimumHeight;
		}
		
		/// <summary>
		/// Prepares a cell for editing a value.
		/// </summary>
		/// <param name="source">The instance of T:System.Windows.Forms.CurrencyManager the column are related.</param>
		/// <param name="rowNum">The row number of the cell.</param>
		/// <param name="bounds">The bounds of the cell.</param>
		/// <param name="readOnly">Is the cell read-only?</param>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly)
		{
			// The base call selects the text, so clearing the selection must come after it.
			// Select(0,0) puts the caret at the start with nothing selected.
			base.Edit (source, rowNum, bounds, readOnly);
			if(!SelectTextOnFocus)
				this.TextBox.Select(0,0);
		}
		/// <summary>
		/// Prepares the cell for editing a value.
		/// </summary>
		/// <param name="source">The instance of T:System.Windows.Forms.CurrencyManager the column are related.</param>
		/// <param name="rowNum">The row number of the cell.</param>
		/// <param name="bounds">The boudns of the cell.</param>
		/// <param name="readOnly">Is the cell read-only?</param>
		/// <param name="instantText">The text that are shown then the control is showed.</param>
		/// <param name="cellIsVisible">Is the cell visible at the moment.</param>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			// Only applied when the cell is visible, because otherwise the text box is not shown.
			if(cellIsVisible && !SelectTextOnFocus)
				this.TextBox.Select(0,0);
		}
		/// <summary>
		/// Prepares the cell for editing a value.
		/// </summary>
		/// <param name="source">The instance of T:System.Windows.Forms.CurrencyManager the column are related.</param>
		/// <param name="rowNum">The row number of the cell.</param>
		/// <param name="bounds">The boudns of the cell.</param>
		/// <param name="readOnly">Is the cell read-only?</param>
		/// <param name="instantText">The text that are shown then the control is showed.</param>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)
		{
			// Same rule as the other overloads: the selection is cleared only after the base call.
			base.Edit (source, rowNum, bounds, readOnly, instantText);
			if(!SelectTextOnFocus)
				this.TextBox.Select(0,0);
		}
	}
}
