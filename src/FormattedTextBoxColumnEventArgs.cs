/*
 * Carries one cell's font, brushes, cell value and row object to FormatRequested handlers; the
 * formatted text box column builds it per painted cell, lets handlers swap the font or brushes,
 * then draws with whatever remains.
 */
using System;
using System.Drawing;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents an EventArgs class that parameterize a FormatRequested event for a FormattedTextBoxColumn event handler.
	/// </summary>
	public class FormattedTextBoxColumnEventArgs :EventArgs
	{
		private object _cellValue;
		private object _rowValue;
		private Font _font;
		private Brush _backBrush;
		private Brush _foreBrush;

		/// <summary>
		/// Values are stored as given, with no null checks.
		/// </summary>
		public FormattedTextBoxColumnEventArgs(Font font, Brush backBrush, Brush foreBrush, object cellValue, object rowValue)
		{
			_font= font;
			_backBrush= backBrush;
			_foreBrush= foreBrush;
			_cellValue= cellValue;
			_rowValue= rowValue;
		}
		public object CellValue
		{
			get{return _cellValue;}
			set{_cellValue= value;}
		}
		public object RowValue
		{
			get{return _rowValue;}
			set{_rowValue= value;}
		}
		/// <summary>
		/// A font other than the grid's is disposed by the column after drawing.
		/// </summary>
		public Font TextFont
		{
			get{return _font;}
			set{_font= value;}
		}
		public Brush BackBrush
		{
			get{return _backBrush;}
			set{_backBrush= value;}
		}
		public Brush ForeBrush
		{
			get{return _foreBrush;}
			set{
				_foreBrush= value;
			}
		}
	}
}
