using System;
using System.ComponentModel; 
using System.Windows.Forms;
using System.Drawing;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a T:System.Windows.Forms.DataGridColumnStyle that hosts a numeric up-down control in T:System.Windows.Form.DataGrid table cells.
	/// </summary>
	public class ExtendedDataGridNumericUpDownColumn :DataGridColumnStyle
	{
		/// <summary>
		/// One editor is shared by all rows and moved over whichever cell is being edited. The
		/// properties below forward to it, so a change applies to the next edit.
		/// </summary>
		private ExtendedDataGridNumericUpDown _UpDown;
		/// <summary>
		/// The number of decimen places to display in
		/// the up-down control. The default is 0 decimal places.
		/// </summary>
		public int DecimalPlaces
		{
			get{return _UpDown.DecimalPlaces;}
			set{_UpDown.DecimalPlaces= value;}
		}
		/// <summary>
		/// The amount that is incremented or decremented
		/// each time an up or down arrow click occurs. The default is 1.00.
		/// </summary>
		public decimal Increment
		{
			get{return _UpDown.Increment;}
			set{_UpDown.Increment= value;}
		}

		/// <summary>
		/// The maximum possible value the up-down control can
		/// display. The default is 100.
		/// </summary>
		public decimal Maximum
		{
			get{return _UpDown.Maximum;}
			set{_UpDown.Maximum= value;}
		}

		/// <summary>
		/// The minimum possible value the up-down control can
		/// display. The default is 0.
		/// </summary>
		public decimal Minimum
		{
			get{return _UpDown.Minimum;}
			set{_UpDown.Minimum= value;}
		}

		/// <summary>
		/// Indicates whether a thousand separator should
		/// be displayed in the control. The default is false.
		/// </summary>
		public bool ThousandsOperator
		{
			// Maps to the control's ThousandsSeparator.
			get{return 	_UpDown.ThousandsSeparator;}
			set{	_UpDown.ThousandsSeparator= value;}
		}

		/// <summary>
		/// Both margins are 0, so the editor covers the cell exactly. Sizing methods still add them
		/// in.
		/// </summary>
		private int xMargin=0;
		private int yMargin=0;
		private string _OldVal= new string(string.Empty.ToCharArray());
		/// <summary>
		/// True from an Edit call until EndEdit. Commit writes nothing while this is false.
		/// </summary>
		private bool InEdit= false;

		/// <summary>
		/// Create a new instance of ExtendedDataGridNumericUpDownColumn with default settings.
		/// </summary>
		public ExtendedDataGridNumericUpDownColumn() : base()
		{
			this._UpDown= new ExtendedDataGridNumericUpDown();
			_UpDown.Visible= false;
		}

		/// <summary>
		/// Nothing is written to the source, so the cell keeps its stored value.
		/// </summary>
		protected override void Abort(int RowNum)
		{
			RollBack();
			HideNumericUpDown();
			EndEdit();
		}
		protected override bool Commit(System.Windows.Forms.CurrencyManager DataSource, int RowNum)
		{
			// The editor is hidden first so focus goes back to the grid before the value is
			// written.
			HideNumericUpDown();
			if(!InEdit)
				return true;
			object newValue = null;
			try
			{
				// Value is a decimal. If writing it to the source throws, the edit ends and Commit
				// returns false.
				newValue= _UpDown.Value;

				if(newValue== null)
					RollBack();
				else
					this.SetColumnValueAtRow(DataSource, RowNum, newValue);
			}
			catch
			{
				RollBack();
				return false;
			}
			EndEdit();
			return true;
		}
		/// <summary>
		/// Called when the grid moves focus elsewhere. The editor is hidden.
		/// </summary>
		protected override void ConcedeFocus()
		{
			HideNumericUpDown ();
			_UpDown.Visible = false;
		}
		protected override void Edit(System.Windows.Forms.CurrencyManager Source, int Rownum, System.Drawing.Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)
		{
			// Clears any selection before the new cell's text is loaded.
			_UpDown.Select(0,0);			
			InEdit = true;
			// The editor is disabled when the column or the grid is read-only.
			if(this.ReadOnly || ReadOnly)
				_UpDown.Enabled = false;			
			else
				_UpDown.Enabled = true;			
			
			System.Drawing.Rectangle _orgBounds = Bounds; 
			// For a cell that is not visible, the editor takes the raw bounds but stays hidden.
			if(CellIsVisible)
			{
				Bounds.Offset(xMargin, yMargin);
				Bounds.Width -= xMargin * 2;
				Bounds.Height -= yMargin;
				_UpDown.Bounds = Bounds;
				_UpDown.Visible = true;
			}
			else
			{
				_UpDown.Bounds = _orgBounds;
				_UpDown.Visible = false;
			}
			
			// DBNull is shown as NullText, null as empty, and anything else through ToString.
			_UpDown.Text = GetText(this.GetColumnValueAtRow(Source, Rownum));
			// Text typed to start the edit replaces the stored value's text.
			if(InstantText != null)
				_UpDown.Text = InstantText;
			// Text that parses also becomes Value, kept within Minimum and Maximum, since Mono's
			// Text setter leaves Value as it was.
			decimal number;
			if(decimal.TryParse(_UpDown.Text, out number))
				_UpDown.Value = Math.Min(Math.Max(number, _UpDown.Minimum), _UpDown.Maximum);

			// Follows the grid's right-to-left setting.
			_UpDown.RightToLeft = DataGridTableStyle.DataGrid.RightToLeft;
			_UpDown.Focus();
		}
		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly)
		{
			base.Edit (source, rowNum, bounds, readOnly);
			_UpDown.Select(0,0);			
			InEdit = true;
		}
		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)
		{
			base.Edit (source, rowNum, bounds, readOnly, instantText);
			_UpDown.Select(0,0);			
			InEdit = true;
		}

		protected override int GetMinimumHeight()
		{
			// For example, a PreferredHeight of 20 with yMargin 0 gives 21.
			return _UpDown.PreferredHeight + yMargin + 1;
		}
		/// <summary>
		/// At least one line is counted, because the loop runs once before its test. A text with no
		/// match gives FontHeight + yMargin.
		/// </summary>
		protected override int GetPreferredHeight(Graphics g, object Value)
		{
			int CurLoc = -1;
			int RetVal = 0;
			string Text = GetText(Value);
			do
			{
				CurLoc = Text.IndexOf("\r\n",CurLoc + 1);
				RetVal ++;
			}while (CurLoc != -1);
			return (base.FontHeight * RetVal) + yMargin;
		}
		/// <summary>
		/// Width adds both margins plus the grid line width. For example, a text measuring
		/// 40.3x13.2 becomes 41x14, then 42 wide with solid grid lines.
		/// </summary>
		protected override Size GetPreferredSize(Graphics g, object Value)
		{
			Size RetVal = Size.Ceiling(g.MeasureString(GetText(Value), DataGridTableStyle.DataGrid.Font));
			RetVal.Width += xMargin * 2 + DataGridTableGridLineWidth;
			RetVal.Height += yMargin;
			return RetVal;		
		}

		protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle Bounds, System.Windows.Forms.CurrencyManager Source, int RowNum)
		{
			Paint (g, Bounds, Source, RowNum, false);  
		}
		/// <summary>
		/// Uses new brushes in the table style's colors instead of brushes passed in.
		/// </summary>
		protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle Bounds, System.Windows.Forms.CurrencyManager Source, int RowNum, bool AlignToRight)
		{
			System.Drawing.Brush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);
			System.Drawing.Brush ForeBrush = new SolidBrush(this.DataGridTableStyle.ForeColor);
			string Text = GetText(GetColumnValueAtRow(Source, RowNum));
			g.FillRectangle(backBrush, Bounds);
			// The text sits 2 pixels below the cell top and is laid out within the cell rectangle.
			g.DrawString(Text, DataGridTableStyle.DataGrid.Font , ForeBrush, new Rectangle(Bounds.X, Bounds.Y + 2, Bounds.Width, Bounds.Height));
			backBrush.Dispose();
			ForeBrush.Dispose();
		}
		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)
		{			
			string Text = GetText(GetColumnValueAtRow(Source, RowNum));
			g.FillRectangle(BackBrush, Bounds);
			g.DrawString(Text, DataGridTableStyle.DataGrid.Font , ForeBrush, new Rectangle(Bounds.X, Bounds.Y + 2, Bounds.Width, Bounds.Height));
			
		}

		/// <summary>
		/// The shared editor moves to the new grid's Controls and leaves any other parent first. A
		/// null grid only removes it.
		/// </summary>
		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid Value)
		{
			base.SetDataGridInColumn (Value);
			if(_UpDown.Parent != Value && _UpDown.Parent != null)
				_UpDown.Parent.Controls.Remove(_UpDown);
			if(Value != null)
				Value.Controls.Add(_UpDown);
		}
		/// <summary>
		/// Non-null InstantText replaces the stored value in the editor.
		/// </summary>
		protected override void UpdateUI(System.Windows.Forms.CurrencyManager Source, int RowNum, string InstantText)
		{
			_UpDown.Text = GetText(GetColumnValueAtRow(Source, RowNum));
			if(InstantText != null)
				_UpDown.Text = InstantText;
		}

		/// <summary>
		/// 1 pixel for solid grid lines, 0 otherwise. It is added to the preferred width.
		/// </summary>
		private int DataGridTableGridLineWidth
		{
			get
			{
				if (this.DataGridTableStyle.GridLineStyle == System.Windows.Forms.DataGridLineStyle.Solid)
					return 1;			
				return 0;
			}
		}

		/// <summary>
		/// Public so callers can end the edit state. The column is repainted afterwards.
		/// </summary>
		public void EndEdit()
		{
			InEdit = false;
			Invalidate();
		}
		private string GetText(object Value)
		{
			if (Value == System.DBNull.Value)
				return NullText;
			if (Value != null)
				return Value.ToString();
			return string.Empty;
		}

		/// <summary>
		/// If the editor has focus, focus moves to the grid before hiding, so it is not left on a
		/// hidden control.
		/// </summary>
		private void HideNumericUpDown()
		{
			if(this._UpDown.Focused)
				DataGridTableStyle.DataGrid.Focus();
			this._UpDown.Visible = false;
		}

		/// <summary>
		/// Ends the edit without writing, so the source keeps its value.
		/// </summary>
		private void RollBack()
		{
			EndEdit();
		}	
	}
}
