using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a DataGridColumnStyle that paints its cells like a link label and raises a click event for the clicked row.
	/// </summary>
	public class ExtendedDataGridLinkLabelColumn : DataGridTextBoxColumn
	{ 
		/// <summary>
		/// The grid's mouse events are subscribed on the first Paint, once the column can reach its
		/// grid. This flag keeps that to a single subscription.
		/// </summary>
		private bool attachedToEvent= false;
		private string _linkLabelText= string.Empty;

		#region Fields
		private int _offSet= 0;
		#endregion

		#region ctor+dtor
		public ExtendedDataGridLinkLabelColumn() : base()
		{
			
		}
		#endregion 

		#region Delegates
		public delegate void LinkLabelColumnClickDelegate(object sender, LinkLabelColumnEventArgs e);
		#endregion

		#region Events
		public event LinkLabelColumnClickDelegate LinkLabelColumnClick;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or set the caption of the label. If empty, the underlying value will be showed.
		/// </summary>
		[DefaultValue("")]
		[Description("The caption of the label. If empty, the value of the underlying item will be showed.")]
		public string LinkLabelText
		{
			get{return _linkLabelText;}
			set{_linkLabelText= value;}
		}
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
		/// Casts the column cell to a LinkLabel like display style.
		/// </summary>
		/// <param name="g">The Graphics instance of the source.</param>
		/// <param name="bounds">The bounds of the cell to be paint.</param>
		/// <param name="source">The DataGrid source.</param>
		/// <param name="rowNum">The cell row number to be paint.</param>
		/// <param name="backBrush">The background color.</param>
		/// <param name="foreBrush">The foreground color.</param>
		/// <param name="alignToRight">Align to right?</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if(!attachedToEvent)
			{
				attachedToEvent= true;
				base.DataGridTableStyle.DataGrid.MouseMove+= new MouseEventHandler(DataGrid_MouseMove);
				base.DataGridTableStyle.DataGrid.MouseUp+= new MouseEventHandler(DataGrid_MouseUp);
			}
			// Drawn in the text box's font family and size, underlined and blue, to look like a
			// link.
			Font fnt= new Font(this.TextBox.Font.FontFamily, this.TextBox.Font.Size, FontStyle.Underline);
			Brush fore= new SolidBrush(Color.Blue);
			
			g.FillRectangle(backBrush, bounds);
			// An empty LinkLabelText shows the column value, a null one as empty text. Any other
			// text is shown the same on every row.
			if(LinkLabelText== string.Empty)
				g.DrawString(Convert.ToString(GetColumnValueAtRow(source, rowNum)), fnt, fore, bounds.X, bounds.Y +OffSet);
			else
				g.DrawString(LinkLabelText, fnt, fore, bounds.X, bounds.Y +OffSet);
			fnt.Dispose();
			fore.Dispose();
		}
		/// <summary>
		/// Empty so clicking a cell never opens the text box and the text stays painted as a link.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			// Overwrite the default editing of the text box
		}
		#endregion
		/// <summary>
		/// The cursor is set on the grid's parent, so the grid must have one. The hand cursor
		/// appears only over cells whose column index equals this style's position in
		/// GridColumnStyles.
		/// </summary>
		private void DataGrid_MouseMove(object sender, MouseEventArgs e)
		{
			Point pnt= new Point(e.X, e.Y);
			System.Windows.Forms.DataGrid.HitTestInfo hitInfo= base.DataGridTableStyle.DataGrid.HitTest(pnt);
			if(hitInfo.Type== System.Windows.Forms.DataGrid.HitTestType.Cell)
			{
				int CurrentColumn = base.DataGridTableStyle.GridColumnStyles.IndexOf(this);
				if(CurrentColumn == hitInfo.Column)
					base.DataGridTableStyle.DataGrid.Parent.Cursor= System.Windows.Forms.Cursors.Hand;
				else
					base.DataGridTableStyle.DataGrid.Parent.Cursor= System.Windows.Forms.Cursors.Default;
			}
			else
				base.DataGridTableStyle.DataGrid.Parent.Cursor= System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Fires on mouse up with any button over a cell of this column.
		/// </summary>
		private void DataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point pnt= new Point(e.X, e.Y);
			System.Windows.Forms.DataGrid.HitTestInfo hitInfo= base.DataGridTableStyle.DataGrid.HitTest(pnt);
			if(hitInfo.Type== System.Windows.Forms.DataGrid.HitTestType.Cell)
			{
				int CurrentColumn = base.DataGridTableStyle.GridColumnStyles.IndexOf(this);
				if(CurrentColumn == hitInfo.Column)
				{
					// The row is taken from the binding manager's Current, not from hitInfo.Row,
					// so it is whichever row is current when the mouse is released.
					BindingManagerBase bmgr= base.DataGridTableStyle.DataGrid.BindingContext [base.DataGridTableStyle.DataGrid.DataSource, base.DataGridTableStyle.DataGrid.DataMember];
					LinkLabelColumnEventArgs eArgs= new LinkLabelColumnEventArgs(bmgr.Current);
					if(LinkLabelColumnClick!= null)
						LinkLabelColumnClick(this, eArgs);
				}
			}
		}
	}

	/// <summary>
	/// Carries the row object of the clicked link cell.
	/// </summary>
	public class LinkLabelColumnEventArgs: EventArgs
	{
		private object rowValue;
		public LinkLabelColumnEventArgs(object rowValue)
		{
			this.rowValue= rowValue;
		}
		public object RowValue
		{
			get{return rowValue;}
			set{rowValue= value;}
		}
	} 
}
