/*
 * Column style that draws each cell's value as text and, during an edit, lays one shared
 * ExtendedDataGridButton over the cell, raising ButtonColumnClick when it is clicked.
 * SetDataGridInColumn puts the button into the grid's controls and Edit places and shows it.
 * Commit, Abort and ConcedeFocus hide it, and Commit also writes the button's caption back to the
 * row. InEdit marks an open edit, and the click handler is hooked up on the first Paint that gets
 * brushes from the grid.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Lanreria.ExtendedDataGrid
{
	public class ExtendedDataGridButtonColumn : DataGridColumnStyle
	{
		//member variables
		private ExtendedDataGridButton _Button;
		/// <summary>
		/// Both margins are 0, so the button exactly covers the cell; Edit and the sizing methods
		/// fold them in.
		/// </summary>
		private int xMargin = 0;
		private int yMargin = 0;
		/// <summary>
		/// Set by every Edit overload and cleared by EndEdit; Commit writes nothing while it is
		/// false.
		/// </summary>
		private bool InEdit = false;
		private bool attachedToEvent = false;

		//our custom delegate and event args
		public delegate void ButtonColumnClickDelegate(Object sender, ButtonColumnEventArgs e);
		public event ButtonColumnClickDelegate ButtonColumnClick;

		private string _linkLabelText = string.Empty;

		public ExtendedDataGridButtonColumn() : base()
		{
			// One button serves all rows and stays hidden until Edit places it.
			this._Button = new ExtendedDataGridButton();
			this._Button.Visible = false;
		}

		public System.Drawing.Color BackColour
		{
			get { return this._Button.BackColor; }
			set { this._Button.BackColor = value; }
		}

		public System.Drawing.Image BackGroundImage
		{
			get { return this._Button.BackgroundImage; }
			set { this._Button.BackgroundImage = value; }
		}

		public FlatStyle FlatStyle
		{
			get { return this._Button.FlatStyle; }
			set { this._Button.FlatStyle = value; }
		}
 
		public System.Drawing.Image Image
		{
			get { return this._Button.Image; }
			set { this._Button.Image = value; }
		}

		public ContentAlignment ImageAlign
		{
			get { return this._Button.ImageAlign; }
			set { this._Button.ImageAlign = value; }
		}

		public ContentAlignment TextAlign
		{
			get { return this._Button.TextAlign; }
			set { this._Button.TextAlign = value; }
		}

		#region Overridden methods

		protected override void Abort(int RowNum)
		{
			RollBack();
			this.HideButton();
			EndEdit();
		}

		protected override bool Commit(CurrencyManager DataSource, int RowNum)
		{
			this.HideButton();

			if(!this.InEdit)
				return true;

			object Value = null;

			try
			{
				//Update Value from UI to the object
				Value = this._Button.Text;
				if(Value == null)
				{
					RollBack();
				}
				else
				{
					// The caption becomes the cell value; a conversion failure lands in the catch
					// and Commit returns false.
					this.SetColumnValueAtRow(DataSource, RowNum, Value);
				}
			}
			catch //Data conversion errors etc.
			{
				RollBack();
				return false;
			}

			EndEdit();
			return true;
		}

		protected override void ConcedeFocus()
		{
			this.HideButton();
			this._Button.Visible = false;
		}
        
		/// <summary>
		/// The button is enabled only if neither the column nor this call is read-only, and it is
		/// shown only for a visible cell.
		/// </summary>
		protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)
		{
			this.InEdit = true;

			if(this.ReadOnly || ReadOnly)
				this._Button.Enabled = false;
			else
				this._Button.Enabled = true;

			Rectangle newRect = Bounds;
    
			if(CellIsVisible)
			{
				// With margins xm and ym the button moves right by xm and down by ym, and loses
				// 2*xm in width and ym in height; at 0 nothing changes.
				Bounds.Offset(this.xMargin,this.yMargin);
				Bounds.Width -= this.xMargin * 2;
				Bounds.Height -= this.yMargin;
				this._Button.Bounds = Bounds;
				this._Button.Visible = true;
			}
			else
			{
				this._Button.Bounds = newRect;
				this._Button.Visible = false;
			}

			//The text is set here instead of in UpdateUI so that backspace is handled correctly
			this._Button.Text = GetText(this.GetColumnValueAtRow(Source,Rownum));
 
			this._Button.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;

			this._Button.Focus();
		}

		/// <summary>
		/// These overloads only add the InEdit flag after the base call.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly)
		{
			base.Edit(source, rowNum, bounds, readOnly);
			this.InEdit = true;
		}
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText);
			this.InEdit = true;
		}

		protected override int GetMinimumHeight()
		{
			// Button height plus yMargin plus one; a 23-pixel button gives 24.
			return this._Button.Height + this.yMargin + 1;
		}

		/// <summary>
		/// Lines are the "\r\n" matches plus one: for "a\r\nb" IndexOf gives 1, then -1, so lines
		/// is 2 and the result is 2 * FontHeight; an empty text gives one line.
		/// </summary>
		protected override int GetPreferredHeight(Graphics g, object Value)
		{
			int counter=-1;
			int lines=0;
			string tmp =GetText(Value);
			
			do
			{
				counter = tmp.IndexOf("\r\n",counter+1);
				lines++;
			}while(counter != -1);

			return (this.FontHeight * lines) + this.yMargin;
		}

		protected override Size GetPreferredSize(Graphics g, object Value)
		{
			Size size  = Size.Ceiling(g.MeasureString( GetText( Value ), this.DataGridTableStyle.DataGrid.Font ));
			// Adds both margins to the rounded-up text size, plus one pixel when grid lines are
			// solid.
			size.Width  += this.xMargin * 2 + this.DataGridTableGridLineWidth;
			size.Height += this.yMargin;
			return size;
		}

		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum)
		{
			this.Paint(g,Bounds,Source,RowNum,false);
		}

		/// <summary>
		/// Brushes are made from the table style's colors on each call and disposed at the end;
		/// text starts 2 pixels below the cell top.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, bool AlignToRight)
		{
			//Must allocate since we cant store it as a field
            //It doesnt recieve Dispose events
			Brush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);
			Brush foreBrush = new SolidBrush(this.DataGridTableStyle.ForeColor);

			string text = this.GetText(this.GetColumnValueAtRow(Source,RowNum));

			g.FillRectangle(backBrush, Bounds);	
			g.DrawString(text, 
				this.DataGridTableStyle.DataGrid.Font, 
				foreBrush, 
				new Rectangle(Bounds.X, Bounds.Y+2, Bounds.Width, Bounds.Height));
			backBrush.Dispose();
			foreBrush.Dispose();
		}

		protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)
		{
			//atach an event to the button (in the paint) and only do it once!
			if(!this.attachedToEvent)
			{
				// Paint runs on every repaint, so the flag keeps MouseUp from being subscribed
				// more than once.
				this.attachedToEvent = true;
				this._Button.MouseUp += new MouseEventHandler(_Button_MouseUp);
			}

			string text = this.GetText(this.GetColumnValueAtRow(Source,RowNum));

			g.FillRectangle(BackBrush,Bounds);
			g.DrawString(text, 
				this.DataGridTableStyle.DataGrid.Font, 
				ForeBrush, 
				new Rectangle(Bounds.X, Bounds.Y+2, Bounds.Width, Bounds.Height));
		}

		/// <summary>
		/// This method is what handles the bind between properties and the behavior in the DataGridCell
		/// </summary>
		/// <param name="Value">The DataGrid that hosts the column.</param>
		protected override void SetDataGridInColumn(DataGrid Value)
		{
			base.SetDataGridInColumn (Value);
			
			// A button held by an old grid is removed first; a null grid only detaches it.
			if(this._Button.Parent !=  Value && this._Button.Parent != null)
				this._Button.Parent.Controls.Remove( this._Button );

			if( Value != null )
			{
				Value.Controls.Add(this._Button);
			}
		}

		protected override void UpdateUI(CurrencyManager Source, int RowNum, string InstantText)
		{
			this._Button.Text = GetText(this.GetColumnValueAtRow(Source,RowNum));
			// Typed text from the grid replaces the stored value's text.
			if( InstantText != null )
				this._Button.Text = InstantText;
		}

		#endregion

		#region Own functions

		private int DataGridTableGridLineWidth
		{
			get
			{
				if(this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid)
					return 1;
				else
					return 0;
			}
		}

		/// <summary>
		/// Clears InEdit and repaints the column; RollBack calls only this.
		/// </summary>
		public void EndEdit()
		{
			this.InEdit = false;
			this.Invalidate();
		}

		/// <summary>
		/// DBNull shows as NullText, null as an empty string, and anything else via ToString.
		/// </summary>
		private string GetText(object Value)
		{
			if(Value == DBNull.Value)
				return this.NullText;
			if(Value != null)
				return Value.ToString();
			else
				return "";
		}

		private void RollBack()
		{
			EndEdit();
		}

		private void HideButton()
		{
			// Focus goes back to the grid before the button is hidden.
			if( this._Button.Focused )
				this.DataGridTableStyle.DataGrid.Focus();
			this._Button.Visible = false;
		}
		#endregion

		#region EventHandlers

		private void _Button_MouseUp(object sender, MouseEventArgs e)
		{
			BindingManagerBase cm;
			// The argument is the current item of the binding for the grid's DataSource and
			// DataMember, not a value read from the button.
			cm = this.DataGridTableStyle.DataGrid.BindingContext[this.DataGridTableStyle.DataGrid.DataSource, this.DataGridTableStyle.DataGrid.DataMember];
			ButtonColumnEventArgs bcea = new ButtonColumnEventArgs(cm.Current);

			//call our event handler
			if(ButtonColumnClick != null)
				ButtonColumnClick(this, bcea);
		}
		#endregion
	}

	/// <summary>
	/// Carries that row object to click handlers, which may also replace it.
	/// </summary>
	public class ButtonColumnEventArgs : EventArgs
	{
		private object rowValue;

		public ButtonColumnEventArgs(object rowValue)
		{
			this.rowValue = rowValue;
		}

		public object RowValue
		{
			get { return this.rowValue; }
			set { this.rowValue = value; }
		}
	}
}
