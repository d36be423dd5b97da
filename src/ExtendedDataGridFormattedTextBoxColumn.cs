using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a DataGridColumnStyle control that hosts a formatted textbox in cells for editing string values.
	/// </summary>
	public class ExtendedDataGridFormattedTextBoxColumn : DataGridTextBoxColumn
	{
		#region Fields
		/// <summary>
		/// Pixels added to the text's Y position only. The background still fills the whole cell.
		/// </summary>
		private int _offSet= 0;
		#endregion


		#region ctor+dtor
		public ExtendedDataGridFormattedTextBoxColumn() : base()
		{
			
		}
		#endregion 

		#region Delegates
		/// <summary>
		/// FormatRequested is raised once for every painted cell, before anything is drawn.
		/// </summary>
		public delegate void FormatRequestedDelegate(object sender, FormattedTextBoxColumnEventArgs e);
		#endregion

		#region Events
		/// <summary>
		/// Handlers may replace TextFont, BackBrush and ForeBrush on the event arguments to style a
		/// single cell.
		/// </summary>
		public event FormatRequestedDelegate FormatRequested;
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the vertical paint offset of the text into the cell (for small fonts).
		/// </summary>
		[DefaultValue(0)]
		public int OffSet
		{
			get{return _offSet;}
			set{_offSet= value;}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Paints the column in a cell
		/// </summary>
		/// <param name="g">The Graphics instance to paint on.</param>
		/// <param name="bounds">The bounds of the cell.</param>
		/// <param name="source">The source of the column cell.</param>
		/// <param name="rowNum">The row number of the column cell to be painted.</param>
		/// <param name="backBrush">The background brush.</param>
		/// <param name="foreBrush">The text brush.</param>
		/// <param name="alignToRight">Align the column right or left?</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// The defaults are the grid font and the brushes the grid passed in. The cell value
			// and row object let a handler decide per row.
			FormattedTextBoxColumnEventArgs fmtEventArgs= new FormattedTextBoxColumnEventArgs(base.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush, GetColumnValueAtRow(source, rowNum), source.List[rowNum]);
			if(FormatRequested!= null)
				FormatRequested(this, fmtEventArgs);
			g.FillRectangle(fmtEventArgs.BackBrush, bounds);
			// The drawn text always comes from the column value, so CellValue changes made in a
			// handler are not shown. The column value must not be null.
			g.DrawString(GetColumnValueAtRow(source, rowNum).ToString(), fmtEventArgs.TextFont, fmtEventArgs.ForeBrush, bounds.X, bounds.Y+OffSet);
			// Any font other than the grid font is disposed after drawing. A handler must
			// therefore supply a new Font each time, not a cached one. Brushes are never disposed
			// here.
			if(fmtEventArgs.TextFont!= base.DataGridTableStyle.DataGrid.Font)
				fmtEventArgs.TextFont.Dispose();
		}
		#endregion

	}
}
