/*
 * Builds a form holding one extended grid bound to three Order objects, with one column of each
 * extended kind mapped onto an Order property. The table style gets its DataGrid before its
 * columns are added. It then joins the grid's TableStyles, and only after that does the array
 * become the DataSource. Handlers on the formatted, link, image and button columns run per row and
 * cast RowValue back to Order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lanreria.ExtendedDataGrid;

namespace Example
{
	/// <summary>
	/// One row of the sample grid.
	/// </summary>
	public class Order
	{
		/// <summary>
		/// The name is copied into five properties and the quantity into two, so every mapped
		/// column has a value to show.
		/// </summary>
		public Order(string name, decimal quantity, DateTime due, int done, string size, string note)
		{
			Name = Link = Kind = Action = Owner = name;
			// Price equals Quantity, so the computed column shows twice the quantity: an order of
			// 7 shows 14.
			Quantity = Price = quantity; Due = due; Done = done; Size = size; Note = note;
		}
		public string Name { get; set; }
		public string Link { get; set; }
		public string Kind { get; set; }
		public string Action { get; set; }
		public string Owner { get; set; }
		public decimal Price { get; set; }
		public decimal Quantity { get; set; }
		public DateTime Due { get; set; }
		public int Done { get; set; }
		public string Size { get; set; }
		public string Note { get; set; }
	}

	/// <summary>
	/// The program's own cell control: a label showing the cell's value.
	/// </summary>
	public class NameControl : ExtendedDataGridControl
	{
		/// <summary>
		/// The label fills the whole control, so the bracketed value is all the cell shows.
		/// </summary>
		private Label label = new Label();

		public NameControl()
		{
			label.Dock = DockStyle.Fill;
			Controls.Add(label);
		}

		public override void RefreshValues()
		{
			// Wraps whatever CellValue holds in brackets, so the Pears row shows "[Pears]".
			label.Text = "[" + CellValue + "]";
		}
	}

	public static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on its UI thread.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Order[] orders = {
				new Order("Apples", 7, new DateTime(2026, 1, 2), 40, "B", "Two\r\nlines"),
				new Order("Pears", 12, new DateTime(2026, 2, 3), 75, "A", "Ripe"),
				new Order("Plums", 3, new DateTime(2026, 3, 4), 10, "C", "Late") };

			Form form = new Form();
			form.Text = "Lanreria.ExtendedDataGrid example";
			form.Size = new Size(1200, 240);
			ExtendedDataGrid grid = new ExtendedDataGrid();
			grid.Dock = DockStyle.Fill;

			ExtendedDataGridTableStyle style = new ExtendedDataGridTableStyle();
			// For an array source the grid matches table styles by the array's type name, here
			// "Order[]".
			style.MappingName = orders.GetType().Name;
			style.PreferredRowHeight = 24;
			// Set before the columns are added, as designer code does.
			style.DataGrid = grid;

			ExtendedDataGridFormattedTextBoxColumn formatted = new ExtendedDataGridFormattedTextBoxColumn();
			formatted.MappingName = "Name";
			formatted.FormatRequested += delegate(object sender, FormattedTextBoxColumnEventArgs e)
			{
				// Only the Pears order, with 12, is above 10, so only its name cell gets a yellow
				// background.
				if(((Order)e.RowValue).Quantity > 10)
					e.BackBrush = Brushes.Yellow;
			};
			ExtendedDataGridNumericUpDownColumn upDown = new ExtendedDataGridNumericUpDownColumn();
			upDown.MappingName = "Quantity";
			ExtendedDataGridDateTimePickerColumn picker = new ExtendedDataGridDateTimePickerColumn();
			picker.MappingName = "Due";
			picker.Width = 140;
			ExtendedDataGridProgressBarColumn bar = new ExtendedDataGridProgressBarColumn();
			bar.MappingName = "Done";
			ExtendedDataGridComboBoxColumn combo = new ExtendedDataGridComboBoxColumn();
			combo.MappingName = "Size";
			// The combo offers these three sizes, and each sample order's Size is one of them.
			combo.DataSource = new string[] { "A", "B", "C" };
			ExtendedDataGridMultiLineTextBoxColumn multiLine = new ExtendedDataGridMultiLineTextBoxColumn();
			multiLine.MappingName = "Note";
			ExtendedDataGridLinkLabelColumn link = new ExtendedDataGridLinkLabelColumn();
			link.MappingName = "Link";
			link.LinkLabelColumnClick += delegate(object sender, LinkLabelColumnEventArgs e)
			{
				Console.WriteLine("Link: " + ((Order)e.RowValue).Name);
			};
			ExtendedDataGridObjectColumn computed = new ExtendedDataGridObjectColumn();
			computed.MappingName = "Price";
			computed.HeaderText = "Price * 2";
			// Here item is the Price value, so a price of 3 evaluates to 6.
			computed.CodeToEvaluate = "item * 2";
			ExtendedDataGridImageColumn image = new ExtendedDataGridImageColumn();
			image.MappingName = "Kind";
			image.ImageRequested += delegate(object sender, object cellValue, object currentRow)
			{
				// Each request draws a new 12-by-12 bitmap with a green circle, whatever the cell
				// value or row.
				Bitmap bitmap = new Bitmap(12, 12);
				using(Graphics g = Graphics.FromImage(bitmap))
					g.FillEllipse(Brushes.Green, 0, 0, 11, 11);
				return bitmap;
			};
			ExtendedDataGridButtonColumn button = new ExtendedDataGridButtonColumn();
			button.MappingName = "Action";
			button.ButtonColumnClick += delegate(object sender, ButtonColumnEventArgs e)
			{
				Console.WriteLine("Button: " + ((Order)e.RowValue).Name);
			};
			ExtendedDataGridControlColumn control = new ExtendedDataGridControlColumn();
			control.MappingName = "Owner";
			control.Control = typeof(NameControl);

			style.GridColumnStyles.AddRange(new DataGridColumnStyle[] {
				formatted, upDown, picker, bar, combo, multiLine, link, computed, image, button, control });
			// Columns without a header take their property name, while the computed column keeps
			// the header it was given.
			foreach(DataGridColumnStyle column in style.GridColumnStyles)
				if(column.HeaderText == string.Empty)
					column.HeaderText = column.MappingName;
			grid.TableStyles.Add(style);
			grid.DataSource = orders;
			form.Controls.Add(grid);
			Application.Run(form);
		}
	}
}
