/*
 * Tests grid and table-style features that are not tied to one column kind: full-row selection on
 * mouse down, the collection editors the designer offers, FillColumn and AutoSizeColumn. Each test
 * builds its own three-row TestGrid of text columns, calls the feature and checks the resulting
 * selection, type list or widths.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static Lanreria.ExtendedDataGrid.Tests.TestGrid;

namespace Lanreria.ExtendedDataGrid.Tests
{
	public class GridTests
	{
		static Row[] Rows()
		{
			return new Row[] {
				new Row { Name = "a", Amount = 7 },
				new Row { Name = "bb", Amount = 8 },
				new Row { Name = "a much longer name", Amount = 9 } };
		}

		[Fact]
		public void FullRowSelectSelectsTheClickedRowOnlyWhenOn()
		{
			using(TestGrid grid = new TestGrid(Rows(), Column<DataGridTextBoxColumn>("Name"), Column<DataGridTextBoxColumn>("Amount")))
			{
				// With FullRowSelect off, a click in a cell must not select its row.
				grid.MouseDownAt(1, 1);
				Assert.False(grid.IsSelected(1));

				grid.FullRowSelect = true;
				grid.MouseDownAt(2, 1);
				Assert.Equal(new DataGridCell(2, 1), grid.CurrentCell);
				Assert.True(grid.IsSelected(2));
			}
		}

		static Type[] Offered(Type owner, string property)
		{
			// The property's UITypeEditor is a collection editor whose protected NewItemTypes
			// lists the types the designer may create; reflection reads it.
			object editor = TypeDescriptor.GetProperties(owner)[property].GetEditor(typeof(UITypeEditor));
			return (Type[])editor.GetType().GetProperty("NewItemTypes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor, null);
		}

		[Fact]
		public void DesignerEditorsOfferTheExtendedTypes()
		{
			Assert.Equal(new[] { typeof(ExtendedDataGridTableStyle) }, Offered(typeof(ExtendedDataGrid), "TableStyles"));

			Type[] columns = Offered(typeof(ExtendedDataGridTableStyle), "GridColumnStyles");
			// Thirteen column types are offered, the extended ones among them.
			Assert.Equal(13, columns.Length);
			Assert.Contains(typeof(ExtendedDataGridControlColumn), columns);
			Assert.Contains(typeof(ExtendedDataGridProgressBarColumn), columns);
		}

		[Fact]
		public void FillColumnWidensTheColumnToTheClientArea()
		{
			using(TestGrid grid = new TestGrid(Rows(), Column<DataGridTextBoxColumn>("Name"), Column<DataGridTextBoxColumn>("Amount")))
			{
				grid.Style.GridColumnStyles[0].Width = 90;
				grid.Style.FillColumn(1);
				// The width left for the filled column is the client width less the vertical
				// scroll bar, 4 pixels, the row header and the other column's 90.
				int expected = grid.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4 - grid.Style.RowHeaderWidth - 90;
				Assert.Equal(expected, grid.Style.GridColumnStyles[1].Width);

				// A grid already wider than its client area is left as it is.
				grid.Style.GridColumnStyles[0].Width = 2000;
				grid.Style.FillColumn(1);
				Assert.Equal(expected, grid.Style.GridColumnStyles[1].Width);

				// Filling a column that is not the last leaves out its own width, not the last one's.
				grid.Style.GridColumnStyles[1].Width = 90;
				grid.Style.FillColumn(0);
				Assert.Equal(expected, grid.Style.GridColumnStyles[0].Width);
			}
		}

		[Fact]
		public void AutoSizeColumnTakesTheWidestTextPlusEight()
		{
			Row[] rows = Rows();
			// A null name adds nothing, so the widest text is the third row's.
			rows[0].Name = null;
			using(TestGrid grid = new TestGrid(rows, Column<DataGridTextBoxColumn>("Name"), Column<DataGridTextBoxColumn>("Amount")))
			using(Graphics g = grid.CreateGraphics())
			{
				grid.Style.AutoSizeColumn(0);
				SizeF widest = g.MeasureString("a much longer name", grid.Font, 500, StringFormat.GenericTypographic);
				// The typographic width is truncated to an int, and then 8 is added.
				Assert.Equal((int)widest.Width + 8, grid.Style.GridColumnStyles[0].Width);
			}
		}
	}
}
