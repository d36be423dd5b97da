/*
 * Windows Forms DataGrid that can select a whole row on click, turns off its own key preview, and
 * gives the designer a TableStyles editor that creates ExtendedDataGridTableStyle items.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Lanreria.ExtendedDataGrid
{
	public class ExtendedDataGrid : System.Windows.Forms.DataGrid
	{
		[DefaultValue( false ), Category( "Behavior" )]
		public bool FullRowSelect
		{
			get{ return _fullRowSelect; }
			set{ _fullRowSelect = value; }
		}
	
		/// <summary>
		/// Hides the base property only to attach the collection editor; the collection returned is
		/// still the base one.
		/// </summary>
		[System.ComponentModel.Editor(typeof(TableStylesCollectionEditor), typeof(UITypeEditor))]
		public new GridTableStylesCollection TableStyles
		{
			get{ return base.TableStyles; }
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// If full row select, than chnge the current cell on mouse down.
			if( FullRowSelect )
			{
				Point pt = new Point(e.X,e.Y);
				DataGrid.HitTestInfo hti = this.HitTest(pt);
				// Only a hit on a cell moves the current cell and selects its row.
				if( hti.Type == DataGrid.HitTestType.Cell )
				{					
					this.CurrentCell = new DataGridCell(hti.Row, hti.Column);
					this.Select( hti.Row );
				}
			}
		}

		/// <summary>
		/// Returns false without calling base, so the grid skips its own preview of keys sent to
		/// child controls.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			return false;
		}


		private bool _fullRowSelect = false;


		private class TableStylesCollectionEditor : CollectionEditor
		{
			public TableStylesCollectionEditor( Type type ) : base( type )
			{}
			protected override Type[] CreateNewItemTypes()
			{
				return new Type[]{ typeof( ExtendedDataGridTableStyle ) };
			}
		}
	}

}
