using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// This class inherits a normal DataGridColumnStyle and add a combo box functionality when a cell is clicked.
	/// </summary>
	public class ExtendedDataGridComboBoxColumn : DataGridColumnStyle
	{
		#region -- Member variables --
		private ExtendedDataGridComboBox Combo;
		private int xMargin = 0;
		/// <summary>
		/// A margin of -1 moves the combo up one pixel and, because Height -= yMargin, makes it one
		/// pixel taller. Example: bounds (0,20,100,18) become (0,19,100,19).
		/// </summary>
		private int yMargin = -1;
		private string OldVal = new string("".ToCharArray());
		private bool InEdit = false;
		#endregion

		#region -- Properties --

		[Browsable( false )]
		public object DataSource
		{
			get{ return Combo.DataSource; }
			set{ Combo.DataSource = value; }
		}
		public string DisplayMember
		{
			get{ return Combo.DisplayMember; }
			set{ Combo.DisplayMember = value; }
		}
		public string ValueMember
		{
			get{ return Combo.ValueMember; }
			set{ Combo.ValueMember = value; }
		}
		public ComboBoxStyle DropDownStyle
		{
			get{ return Combo.DropDownStyle; }
			set{ Combo.DropDownStyle = value; }
		}
		public int MaxDropDownItems
		{
			get{ return Combo.MaxDropDownItems; }
			set{ Combo.MaxDropDownItems = value; }
		}
		public bool Sorted
		{
			get{ return Combo.Sorted; }
			set{ Combo.Sorted = value; }
		}
		public RightToLeft RightToLeft
		{
			get{ return Combo.RightToLeft; }
			set{ Combo.RightToLeft = value; }
		}
		#endregion

		#region -- Constructor --

		public ExtendedDataGridComboBoxColumn() : base()
		{
			Combo = new ExtendedDataGridComboBox();
			Combo.Visible = false;
		}

		#endregion

		#region -- Events --

		protected override void Abort( int RowNum )
		{
			RollBack();
			HideComboBox();
			
			EndEdit();
		}

		/// <summary>
		/// The combo is hidden first, and nothing is written unless Edit has set InEdit. With a
		/// ValueMember, SelectedValue is stored. Otherwise the stored item is the one FindString
		/// matches by prefix to the typed text. No match rolls back but still returns true. An
		/// exception returns false and leaves InEdit set.
		/// </summary>
		protected override bool Commit(CurrencyManager DataSource, int RowNum)
		{
			HideComboBox();

			// Nothing to commit unless the cell is being edited
			if( !InEdit )
				return true;
			
			object myValue = null;

			// Test if we have a Value Member
			try
			{
				if( Combo.ValueMember != string.Empty )
					myValue = Combo.SelectedValue;
				else
				{
					int item = this.Combo.FindString( this.Combo.Text );
					if( item >= 0 )
						myValue = this.Combo.Items[item];
				}
				
				if( myValue == null )
					RollBack();
				else
					SetColumnValueAtRow(DataSource,RowNum, myValue );
			}
			catch
			{
				RollBack();
				return false;
			}	

			EndEdit();
			return true;
			}


		protected override void ConcedeFocus()
		{
            Combo.Visible = false;
		}
	
		protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)
		{
			if( this.ReadOnly || ReadOnly )
				Combo.Enabled = false;
			else
				Combo.Enabled = true;

			Combo.Text = string.Empty;	
			Combo.SelectedIndex = -1;
			Rectangle newRect = Bounds;

			// This is to remember the value to rollback incase of an esc key
			OldVal = Combo.Text;
			 
			// An off-screen cell still gets its bounds, but the combo stays hidden.
			if(CellIsVisible)
			{
				Bounds.Offset(this.xMargin, this.yMargin);
				Bounds.Width -= this.xMargin * 2;
				Bounds.Height -= this.yMargin;
				Combo.Bounds = Bounds;
				Combo.Visible = true;
			}
			else
			{
				Combo.Bounds = newRect;
				Combo.Visible = false;
			}
			
			// With a ValueMember, the cell text is matched through SelectedValue; without one,
			// it is matched against the items themselves.
			if( Combo.ValueMember != string.Empty )
				Combo.SelectedValue = this.GetText(this.GetColumnValueAtRow(Source, Rownum));
			else
				Combo.SelectedItem = this.GetText(this.GetColumnValueAtRow(Source, Rownum));
			
			// If we got input from the DataGridCell, than we want to handle that here (so it one will be able to type in the cell)
			if( InstantText != null )
			{
				if( Combo.ValueMember != string.Empty )
					Combo.SelectedValue = InstantText;
				else
					Combo.SelectedIndex = Combo.FindString( InstantText );
			}

			Combo.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;
			Combo.Focus();
			
			
			// When typing started the edit, the caret goes to the end so further keys append.
			if( InstantText == null )
				Combo.SelectAll();
			else
			{
				int textPos = Combo.Text.Length;
				Combo.Select(textPos,0);
			}

			if( Combo.Visible==true )
				DataGridTableStyle.DataGrid.Invalidate( newRect );

			// Set last; Commit writes to the row only while this is true.
			InEdit = true;
		}

		protected override int GetMinimumHeight()
		{
			return Combo.PreferredHeight + this.yMargin + 1;
		}

		/// <summary>
		/// Counts lines by "\r\n", searching from index 0. Example: "a\r\nb" gives 2 lines and a
		/// height of 2 * FontHeight - 1.
		/// </summary>
		protected override int GetPreferredHeight(Graphics g, object Value)
		{
			int counter=-1;
			int lines=0;
			string tmp = GetText(Value);
			
			do{
				counter = tmp.IndexOf("\r\n",counter+1);
				lines++;
			}while(counter != -1);
			
			return (this.FontHeight * lines) + this.yMargin;
		}

		protected override Size GetPreferredSize(Graphics g, object Value)
		{
			Size size  = Size.Ceiling(g.MeasureString( GetText( Value ), this.DataGridTableStyle.DataGrid.Font ));
			size.Width  += this.xMargin * 2 + this.DataGridTableGridLineWidth;
			size.Height += this.yMargin;
			return size;
		}

		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum)
		{
			Paint( g, Bounds, Source, RowNum, false );
		}

		/// <summary>
		/// Uses the table style's normal colours, not the selection colours that the other overload
		/// receives.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, bool AlignToRight)
		{
			// Must allocate since we can not store it as a field
			// It does not recieve Dispose events
			Brush backBrush = new SolidBrush( this.DataGridTableStyle.BackColor );
			Brush foreBrush = new SolidBrush( this.DataGridTableStyle.ForeColor );

			string text = this.GetText(this.GetColumnValueAtRow(Source, RowNum));

			g.FillRectangle(backBrush, Bounds);
			g.DrawString(text, this.DataGridTableStyle.DataGrid.Font, foreBrush, new Rectangle(Bounds.X, Bounds.Y+2, Bounds.Width, Bounds.Height));
			backBrush.Dispose();
			foreBrush.Dispose();
		}

		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)
		{
			string text = this.GetText(this.GetColumnValueAtRow(Source, RowNum));

			g.FillRectangle(BackBrush, Bounds);
			g.DrawString(text, this.DataGridTableStyle.DataGrid.Font, ForeBrush, new Rectangle(Bounds.X, Bounds.Y+2, Bounds.Width, Bounds.Height));
		}

		/// <summary>
		/// This method is what handles the bind between properties and the behavior in the DataGridCell
		/// </summary>
		/// <param name="Value">The DataGrid that hosts the column.</param>
		protected override void SetDataGridInColumn(DataGrid Value)
		{
			// Moves the combo from its previous grid to the new one, so it is always a child of
			// the grid that hosts the column.
			base.SetDataGridInColumn (Value);
			
			if( this.Combo.Parent != Value && this.Combo.Parent != null )
				this.Combo.Parent.Controls.Remove( this.Combo );

			if( Value != null )
			{
				Value.Controls.Add(this.Combo);
			}
		}

		protected override void UpdateUI(CurrencyManager Source, int RowNum, string InstantText)
		{
			this.Combo.Text = this.GetText(this.GetColumnValueAtRow(Source, RowNum));
			if( InstantText != null )
				this.Combo.Text = InstantText;
		}

		#endregion

		#region -- Private helper methods --

		private int DataGridTableGridLineWidth
		{
			get{ if( this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid ) return 1; else return 0; }
		}

		public void EndEdit()
		{
			InEdit = false;
			Invalidate();
		}

		private string GetText(object Value)
		{
			if( Value == DBNull.Value )
				return this.NullText;
			if( Value != null )
				return Value.ToString();
			else
				return "";
		}

		private void RollBack()
		{
			this.Combo.Text = OldVal;
		}

		private void HideComboBox()
		{
			// Must first move focus away, then set visible
			// to false
			if( this.Combo.Focused )
				this.DataGridTableStyle.DataGrid.Focus();
			this.Combo.Visible = false;
		}

		#endregion
	}
}
