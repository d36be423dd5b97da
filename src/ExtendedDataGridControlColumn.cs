using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a column in a DataGrid control that can host controls in its cells.
	/// </summary>
	public class ExtendedDataGridControlColumn : DataGridColumnStyle
	{
		/// <summary>
		/// The a control instance per row number.
		/// </summary>
		private Hashtable controls;
		/// <summary> 
		/// A horizoantal margin for the control in the column cell. Default is 0.
		/// </summary>
		private int xMargin = 0;

		/// <summary>
		/// A vertical margin for the control in the column cell. Default is 0.
		/// </summary>
		private int yMargin = 0;
		
		/// <summary>
		/// If true is the columnstyle already attached to DataGrid events.
		/// </summary>
		private bool attachedToDataGridEvents = false;

		/// <summary>
		/// The T:System.Type of the control to host in the column cells.
		/// </summary>
		private System.Type _controlType;

		/// <summary>
		/// Returned by GetMinimumHeight. Rows using this column are at least this many pixels tall,
		/// and 0 sets no lower limit of its own.
		/// </summary>
		private int _minimumHeight= 0;

		/// <summary>
		/// When null, Paint uses the parameterless constructor of the control type. Otherwise
		/// Activator picks the constructor that matches the runtime types of these arguments.
		/// </summary>
		private object[] _controlConstructorArguments= null;

		/// <summary>
		/// Create a new instance of ExtendedDataGridControlColumn with default values.
		/// </summary>
		public ExtendedDataGridControlColumn()
		{
			try
			{
				// Keys are row numbers and values are ExtendedDataGridControl instances. Paint
				// creates one per row the first time it paints that row, then reuses it.
				controls= new Hashtable();
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in constructor.", ex);
			}
		}

		#region Methods/functions
		/// <summary>
		/// Call the DataGridColumnStyle edit method from within the hosted control button softly.
		/// </summary>
		/// <param name="control">The control instance from in the cell to call from.</param>
		internal void SetEdit(ExtendedDataGridControl control)
		{
			try
			{
				// The grid is first put into edit mode on the control's row, and only then does
				// the column report that editing started.
				base.DataGridTableStyle.DataGrid.BeginEdit(this, control.RowNumber);
				this.ColumnStartedEditing(control);
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in SetEdit.", ex);
			}
		}
		internal void EndEdit(ExtendedDataGridControl control)
		{
			try
			{
				// Passing false asks the table style to commit the edit rather than abort it.
				base.DataGridTableStyle.EndEdit(this, control.RowNumber, false);
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in EndEdit.", ex);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Constructor arguments used for creating an instance at runtime. The types will be resolved from the arguments passed.
		/// </summary>
		[Browsable(false)]
		public object[] ControlConstructorArguments
		{
			get{return _controlConstructorArguments;}
			set{_controlConstructorArguments= value;}
		}

		/// <summary>
		/// Gets or sets the minimum height of the control in the cell.
		/// </summary>
		[DefaultValue(0)]
		public int MinumumHeight
		{
			get{return _minimumHeight;}
			set{_minimumHeight= value;}
		}

		/// <summary>
		/// Gets or sets the T:System.Type of the control to host in the column cells.
		/// </summary>
		[Browsable(false)]
		public System.Type Control
		{
			get{return _controlType;}
			set{_controlType= value;}
		}
		#endregion
		
		#region Overrides
		/// <summary>
		/// This column never draws a cell itself. Each row has its own hosted control, which is
		/// created on first paint and then only recolored, refilled and moved. The control type
		/// must derive from ExtendedDataGridControl, or the cast fails and is wrapped like every
		/// other exception here.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			try
			{
				ExtendedDataGridControl ctl= null;

				// Create a new control if one doesn't exist
				if(!controls.Contains(rowNum))
				{
					if(_controlConstructorArguments== null)
						ctl= (ExtendedDataGridControl)Activator.CreateInstance(_controlType);
					else
						ctl= (ExtendedDataGridControl)Activator.CreateInstance(_controlType, ControlConstructorArguments);

					// The control stays hidden until its bounds and values are set below, so it
					// never shows at its default position.
					ctl.Visible= false;
					ctl.ColumnStyle= this;
	
					// Add the control to the DataGrid's control collection
					base.DataGridTableStyle.DataGrid.Controls.Add(ctl);
	
					// Set the RowIndex
					ctl.RowNumber= rowNum;

					// Add the control to our hashtable
					controls.Add(rowNum, ctl);
				}
				else 
				{
					// Reference the control from the Hashtable
					ctl= controls[rowNum] as ExtendedDataGridControl;
				}

				// Set the background color
				if(source.Current == source.List[rowNum])
					if(base.DataGridTableStyle.DataGrid.IsSelected(rowNum))
						if(ctl.IsEditing)
						{
							// Selection colors apply only to the current row when it is selected
							// and its control is not editing. An editing control, like any other
							// row, gets the table colors.
							ctl.BackColor= base.DataGridTableStyle.BackColor;
							ctl.ForeColor= base.DataGridTableStyle.DataGrid.ForeColor;
						}
						else
						{
							ctl.BackColor= base.DataGridTableStyle.DataGrid.SelectionBackColor;
							ctl.ForeColor= base.DataGridTableStyle.DataGrid.SelectionForeColor;
						}
					else
					{
						ctl.BackColor= base.DataGridTableStyle.BackColor;
						ctl.ForeColor= base.DataGridTableStyle.DataGrid.ForeColor;
					}
				else
				{
					ctl.BackColor= base.DataGridTableStyle.BackColor;
					ctl.ForeColor= base.DataGridTableStyle.DataGrid.ForeColor;
				}

				// The control receives the whole row object first, then this column's value for
				// the row.
				ctl.SetRowValue(source.List[rowNum]);
				ctl.CellValue = this.GetColumnValueAtRow(source, rowNum);
				// Set the size of the control to the current cell
				bounds.Offset(xMargin, yMargin);
				// Width shrinks by the margin on both sides, height only by the top margin. For
				// example, xMargin 2 and yMargin 1 on a 100x20 cell give a 96x19 control at +2,+1.
				// With both margins at 0, the cell bounds are used as they are.
				bounds.Width -= (xMargin * 2);
				bounds.Height -= yMargin;
				ctl.Bounds= bounds;

				// Do something in the implementation of the control
				ctl.RefreshValues();
				// Controls are only placed during Paint. Showing the control last, and hiding all
				// controls again on scroll or resize, keeps none visible at bounds it no longer
				// matches.
				ctl.Visible= true;
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception while painting.", ex);
			}
		}
		/// <summary>
		/// Assumes Paint has already created a control for rowNum. Only an editing control is
		/// returned to normal mode, as the grid's EndEdit comes back here.
		/// </summary>
		protected override void Abort(int rowNum)
		{
			try
			{
				if(((ExtendedDataGridControl)controls[rowNum]).IsEditing)
					((ExtendedDataGridControl)controls[rowNum]).SetNormalMode();
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception while aborting.", ex);
			}
		}
		/// <summary>
		/// The hosted control owns the value. Committing only returns an editing control to normal
		/// mode and refreshes it, and always reports success.
		/// </summary>
		protected override bool Commit(CurrencyManager source, int rowNum)
		{
			try
			{
				if(((ExtendedDataGridControl)controls[rowNum]).IsEditing)
					((ExtendedDataGridControl)controls[rowNum]).SetNormalMode();
				((ExtendedDataGridControl)controls[rowNum]).RefreshValues();
				return true;
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception while committing.", ex);
			}
		}
		/// <summary>
		/// The bounds, readOnly and instantText arguments are ignored. Editing is handed to the
		/// row's control, which then takes focus.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			try
			{
				((ExtendedDataGridControl)controls[rowNum]).OnBeginEdit();
				((ExtendedDataGridControl)controls[rowNum]).Focus();
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception while editing.", ex);
			}
		}
		protected override int GetMinimumHeight()
		{
			return MinumumHeight;
		}
		/// <summary>
		/// No preferred height or size is reported, so row height rests on GetMinimumHeight.
		/// </summary>
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 0;
		}
		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size();
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			// Just to overwrite the obsolete, non-implemented Paint
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// Just to overwrite the obsolete, non-implemented Paint
		}
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly)
		{
			base.Edit (source, rowNum, bounds, readOnly);
		}
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)
		{
			base.Edit (source, rowNum, bounds, readOnly, instantText);
		}
		/// <summary>
		/// Runs on the grid's Scroll and SizeChanged events. Every hosted control is hidden until
		/// the next Paint positions the visible ones again.
		/// </summary>
		private void HideAllControls(object sender, EventArgs e)
		{
			// Hide every control while scrolling
			try
			{
				if(controls!= null)
				{
					foreach(ExtendedDataGridControl ctl in controls.Values)
						ctl.Visible= false;
				}
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in HideAllControls.", ex);
			}
		}

		/// <summary>
		/// Assoicating the column style with a T:System.Windows.Forms.DataGrid control.
		/// </summary>
		/// <param name="value"></param>
		protected override void SetDataGrid(DataGrid value)
		{ 
			try
			{
				base.SetDataGrid(value);
				if(!attachedToDataGridEvents)
				{
					// Scroll and resize both hide every hosted control.
					base.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HideAllControls);
					base.DataGridTableStyle.DataGrid.SizeChanged += new EventHandler(HideAllControls);
				}
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in SetDataGrid.", ex);
			}
		}

		/// <summary>
		/// Assoicating the column style with a T:System.Windows.Forms.DataGrid control.
		/// </summary>
		/// <param name="value"></param>
		protected override void SetDataGridInColumn(DataGrid value)
		{
			try
			{
				// In design mode the base association and all event handlers are skipped.
				if(!base.DesignMode)
				{
					base.SetDataGridInColumn (value);
					if(!attachedToDataGridEvents)
					{
						base.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HideAllControls);
						base.DataGridTableStyle.DataGrid.SizeChanged += new EventHandler(HideAllControls);
						// Only this path listens for DataSourceChanged.
						base.DataGridTableStyle.DataGrid.DataSourceChanged+=new EventHandler(DataGrid_DataSourceChanged);
						attachedToDataGridEvents= true;
					}
				}
			}
			catch(Exception ex)
			{
				// Wrap the exception in an application exception
				throw new ApplicationException("Exception in SetDataGridInColumn.", ex);
			}
		}

		/// <summary>
		/// Row numbers of a new source no longer refer to the same rows. Disposing the controls
		/// takes them off the grid, and clearing the table lets Paint build fresh ones.
		/// </summary>
		private void DataGrid_DataSourceChanged(object sender, System.EventArgs e)
		{
			// Clear controls, if the datasource is changed in runtime
			foreach(ExtendedDataGridControl ctl in this.controls.Values)
			{	
				// Gid rid of the control
				ctl.Visible= false;
				ctl.Dispose();
			}
			this.controls.Clear();
		}
		#endregion
	}
}
