/*
 * Base user control that ExtendedDataGridControlColumn creates per row number and lays over the
 * cell on each paint, handing it the row number, the row object and the cell value. A click on a
 * writable cell goes through SetEditMode and OnBeginEdit to ColumnStyle.SetEdit, which starts the
 * grid's edit. Leaving the control runs SetNormalMode, which clears IsEditing before calling the
 * grid's EndEdit. Subclasses show the value by overriding RefreshValues.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lanreria.ExtendedDataGrid
{
	public class ExtendedDataGridControl : System.Windows.Forms.UserControl
	{
		#region -- Events --
		public delegate void BeginEditDelegate(Object sender, EventArgs e);
		public event BeginEditDelegate BeginEdit;
		public delegate void EndEditDelegate(Object sender, EventArgs e);
		public event EndEditDelegate EndEdit;
		#endregion
		#region -- Properties --
		/// <summary>
		/// Read-only here; the column assigns it through SetRowValue on every paint.
		/// </summary>
		public object RowValue
		{
			get { return this._rowValue; }
		}
		public object CellValue
		{
			get { return this._cellValue; }
			// Stores the value and, when a row object is set, writes it by reflection to the row's
			// public property named by ColumnStyle.MappingName; since the column's Paint assigns
			// it on each repaint, that property gets its current value written back.
			set
			{
				this._cellValue = value;
				if(this.RowValue != null)
					this.RowValue.GetType().GetProperty(this.ColumnStyle.MappingName).SetValue(this.RowValue, this.CellValue, new object[0]);
			}
		}
		internal int RowNumber
		{
			get { return this._rowNumber; }
			set { this._rowNumber = value; }
		}
		public bool IsEditing
		{
			get { return this._isEditing; }
		}
		public ExtendedDataGridControlColumn ColumnStyle
		{
			get { return this._columnStyle; }
			set { this._columnStyle = value; }
		}
		#endregion
		#region -- Member variables --
		private int _rowNumber = -1;
		private object _rowValue = null;
		private object _cellValue = null;
		private bool _isEditing = false;
		#endregion
		#region -- Internal methods --
		internal void SetIsEditing(bool isEditing)
		{
			this._isEditing = isEditing;
		}
		internal void SetRowValue(object rowValue)
		{
			this._rowValue = rowValue;
		}
		#endregion

		private ExtendedDataGridControlColumn _columnStyle;


		/// <summary>
		/// Raises BeginEdit before asking the column to start the grid's edit; without a
		/// ColumnStyle only the event fires.
		/// </summary>
		public void SetEditMode()
		{
			OnBeginEdit();
			if(this.ColumnStyle != null)
				this.ColumnStyle.SetEdit(this);
		}

		internal void OnBeginEdit()
		{
			this.SetIsEditing(true);
			if(this.BeginEdit != null)
				this.BeginEdit(this, EventArgs.Empty);
		}

		/// <summary>
		/// Leaves editing, ends the grid's edit for this column and row without aborting, then raises
		/// EndEdit. ColumnStyle must be attached to a table style hosted in a grid.
		/// </summary>
		public void SetNormalMode()
		{			
			this.SetIsEditing(false);
			this.ColumnStyle.DataGridTableStyle.DataGrid.EndEdit(this.ColumnStyle, this.RowNumber, false);
			if(this.EndEdit != null)
				this.EndEdit(this, EventArgs.Empty);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public ExtendedDataGridControl()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
			// Keeps hosted controls out of the tab order.
			base.TabStop = false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.Name = "ExtendedDataGridControl";
			this.Click += new System.EventHandler(this.ExtendedDataGridControl_Click);
			this.Leave += new System.EventHandler(this.ExtendedDataGridControl_Leave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ExtendedDataGridControl_MouseMove);
		}
		#endregion

		private void ExtendedDataGridControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Cursor = Cursors.Default;
		}

		private void ExtendedDataGridControl_Click(object sender, System.EventArgs e)
		{
			// A writable column and table style start editing; otherwise a click only makes this
			// row the grid's current row.
			if(!this.ColumnStyle.ReadOnly && !this.ColumnStyle.DataGridTableStyle.ReadOnly)
				this.SetEditMode();
			else
				this.ColumnStyle.DataGridTableStyle.DataGrid.CurrentRowIndex = this.RowNumber;
		}

		private void ExtendedDataGridControl_Leave(object sender, System.EventArgs e)
		{
			// Any loss of focus ends the edit and raises EndEdit, even if no edit was open.
			this.SetNormalMode();
		}


		/// <summary>
		/// When overridden, this method refreshes the graphical value that is displayed to the user.
		/// To set the actual "cell value", use the CellValue property.
		/// </summary>
		public virtual void RefreshValues()
		{}
	}
}
