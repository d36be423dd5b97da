using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lanreria.ExtendedDataGrid;

namespace Lanreria.ExtendedDataGrid.Tests
{
	/// <summary>
	/// A row object with one property for each kind of column.
	/// </summary>
	public class Row
	{
		public string Name { get; set; }
		public decimal Amount { get; set; }
		public DateTime Due { get; set; }
		public int Done { get; set; }
		public string Note { get; set; }
	}

	/// <summary>
	/// The grid as a program builds it: a shown Form, a table style whose DataGrid is set before
	/// its columns are added, and the rows as DataSource. The mouse is driven through the grid's
	/// own On* methods.
	/// </summary>
	public class TestGrid : ExtendedDataGrid, IDisposable
	{
		public readonly Form Form = new Form();
		public readonly ExtendedDataGridTableStyle Style = new ExtendedDataGridTableStyle();

		public TestGrid(object rows, params DataGridColumnStyle[] columns)
		{
			Form.Size = new Size(700, 300);
			Dock = DockStyle.Fill;
			Style.MappingName = rows.GetType().Name;
			Style.PreferredRowHeight = 24;
			Style.DataGrid = this;
			Style.GridColumnStyles.AddRange(columns);
			TableStyles.Add(Style);
			DataSource = rows;
			Form.Controls.Add(this);
			Form.Show();
			Pump();
		}

		public static T Column<T>(string mappingName) where T : DataGridColumnStyle, new()
		{
			T column = new T();
			column.MappingName = mappingName;
			column.Width = 120;
			return column;
		}

		public static void Pump()
		{
			for(int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		public MouseEventArgs At(int row, int column)
		{
			Rectangle cell = GetCellBounds(row, column);
			return new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + cell.Height / 2, 0);
		}

		public void MouseDownAt(int row, int column) { OnMouseDown(At(row, column)); Pump(); }
		public void MouseUpAt(int row, int column) { OnMouseUp(At(row, column)); Pump(); }
		public void MouseMoveAt(int row, int column) { OnMouseMove(At(row, column)); Pump(); }

		/// <summary>
		/// Double-clicks the lower border of a row's header, which sizes the row to its cells.
		/// </summary>
		public void DoubleClickRowBorder(int row)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 2, RowHeaderWidth / 2, GetCellBounds(row, 0).Bottom - 1, 0));
			Pump();
		}

		/// <summary>
		/// Makes a cell current, which starts its column's Edit, and lets the grid settle.
		/// </summary>
		public void Goto(int row, int column)
		{
			CurrentCell = new DataGridCell(row, column);
			Pump();
		}

		public T Editor<T>() where T : Control
		{
			return Controls.OfType<T>().Single();
		}

		/// <summary>
		/// The grid as painted, cropped to one cell.
		/// </summary>
		public Bitmap Cell(int row, int column)
		{
			Pump();
			using(Bitmap all = new Bitmap(Width, Height))
			{
				DrawToBitmap(all, new Rectangle(0, 0, Width, Height));
				return all.Clone(GetCellBounds(row, column), all.PixelFormat);
			}
		}

		/// <summary>
		/// Counts the pixels of a cell area that are dark, as text is.
		/// </summary>
		public static int Dark(Bitmap cell, int fromX, int toX)
		{
			int count = 0;
			for(int x = fromX; x < Math.Min(toX, cell.Width); x++)
				for(int y = 0; y < cell.Height; y++)
					if(cell.GetPixel(x, y).GetBrightness() < 0.3)
						count++;
			return count;
		}

		void IDisposable.Dispose()
		{
			Form.Dispose();
		}
	}
}
