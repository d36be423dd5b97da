/*
 * Drives each extended column type through a TestGrid on a shown form, checking both what is
 * painted and what the editors write back into the row objects. Each test builds its columns with
 * Column<T> and attaches handlers that record the row they receive. It then constructs the grid
 * and moves the current cell with Goto or feeds it mouse events. Messages are pumped after each
 * step, so the grid has settled before anything is asserted. Pixel checks crop the painted grid to
 * one cell and count dark pixels as text. ValueControl stands in for a program's own cell control
 * and records what the grid asked it to show.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static Lanreria.ExtendedDataGrid.Tests.TestGrid;

namespace Lanreria.ExtendedDataGrid.Tests
{
	/// <summary>
	/// The program's own cell control: it keeps what RefreshValues showed.
	/// </summary>
	public class ValueControl : ExtendedDataGridControl
	{
		/// <summary>
		/// Text from the latest RefreshValues call; it stays null until the grid first refreshes
		/// the control.
		/// </summary>
		public string Shown;

		public override void RefreshValues()
		{
			// Convert.ToString turns a null cell value into an empty string instead of throwing.
			Shown = Convert.ToString(CellValue);
		}

		public void RaiseClick()
		{
			// Raises Click as a user click would; the read-only test uses it to check that no edit
			// starts.
			OnClick(EventArgs.Empty);
		}
	}

	public class ColumnTests
	{
		/// <summary>
		/// Returns a fresh array on each call, so values one test's editors write back never reach
		/// another test.
		/// </summary>
		static Row[] Rows()
		{
			return new Row[] {
				new Row { Name = "one", Amount = 7, Due = new DateTime(2026, 1, 2), Done = 30, Note = "x" },
				new Row { Name = "two", Amount = 8, Due = new DateTime(2026, 1, 3), Done = 60, Note = "y" } };
		}

		/// <summary>
		/// Colors are compared by ToArgb because a named Color such as Color.Red is not Equal to
		/// the unnamed color GetPixel returns.
		/// </summary>
		static bool Has(Bitmap cell, Color color)
		{
			for(int x = 0; x < cell.Width; x++)
				for(int y = 0; y < cell.Height; y++)
					if(cell.GetPixel(x, y).ToArgb() == color.ToArgb())
						return true;
			return false;
		}

		[Fact]
		public void FormatRequestedStylesItsCellOnly()
		{
			ExtendedDataGridFormattedTextBoxColumn formatted = Column<ExtendedDataGridFormattedTextBoxColumn>("Name");
			formatted.FormatRequested += delegate(object sender, FormattedTextBoxColumnEventArgs e)
			{
				if(((Row)e.RowValue).Name == "two")
				{
					e.BackBrush = Brushes.Yellow;
					e.ForeBrush = Brushes.Red;
					e.TextFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
				}
			};
			using(TestGrid grid = new TestGrid(Rows(), formatted))
			{
				Bitmap styled = grid.Cell(1, 0);
				// The pixel near the right edge, two rows down, lies in the background away from
				// the text, so it shows the back brush alone.
				Assert.Equal(Color.Yellow.ToArgb(), styled.GetPixel(styled.Width - 3, 2).ToArgb());
				Assert.True(Has(styled, Color.Red));
				// Row 0's name is not "two", so its cell keeps the default background.
				Assert.False(Has(grid.Cell(0, 0), Color.Yellow));
			}
		}

		[Fact]
		public void ImageColumnPaintsTheImageThenTheTextAndIsNeverEdited()
		{
			ExtendedDataGridImageColumn image = Column<ExtendedDataGridImageColumn>("Name");
			// A 20-pixel image slot is wider than the 10-pixel image, so the text starts after x
			// 15, where the text checks below begin.
			image.DefaultImageWidth = 20;
			image.ImageRequested += delegate(object sender, object cellValue, object row)
			{
				if((string)cellValue == "two")
					return null;
				Bitmap red = new Bitmap(10, 10);
				using(Graphics g = Graphics.FromImage(red))
					g.Clear(Color.Red);
				return red;
			};
			using(TestGrid grid = new TestGrid(Rows(), image))
			{
				Bitmap withImage = grid.Cell(0, 0);
				// At x 5 and mid-height the pixel lies inside the 10-pixel red image.
				Assert.Equal(Color.Red.ToArgb(), withImage.GetPixel(5, withImage.Height / 2).ToArgb());
				// Red has brightness 0.5, above Dark's 0.3 cutoff, so the image area counts no
				// dark pixels while the text after it does.
				Assert.Equal(0, TestGrid.Dark(withImage, 0, 15));
				Assert.NotEqual(0, TestGrid.Dark(withImage, 15, 60));

				// No image leaves DefaultImageWidth and Space blank before the text.
				Bitmap gap = grid.Cell(1, 0);
				Assert.Equal(0, TestGrid.Dark(gap, 0, 25));
				Assert.NotEqual(0, TestGrid.Dark(gap, 25, 70));

				// Entering the image cell must leave its text box hidden.
				grid.Goto(1, 0);
				Assert.False(image.TextBox.Visible);

				image.DrawText = false;
				grid.Invalidate();
				// With DrawText off, nothing dark remains across the whole 120-pixel column.
				Assert.Equal(0, TestGrid.Dark(grid.Cell(1, 0), 0, 120));
			}
		}

		[Fact]
		public void LinkLabelClickRaisesTheCurrentRowOverItsColumnOnly()
		{
			ExtendedDataGridLinkLabelColumn link = Column<ExtendedDataGridLinkLabelColumn>("Name");
			object clicked = null;
			link.LinkLabelColumnClick += delegate(object sender, LinkLabelColumnEventArgs e) { clicked = e.RowValue; };
			Row[] rows = Rows();
			rows[0].Name = null;
			using(TestGrid grid = new TestGrid(rows, link, Column<DataGridTextBoxColumn>("Note")))
			{
				// A row with no value paints an empty link.
				grid.Cell(0, 0);

				// A release over the plain Note column must neither raise the click nor switch to
				// the hand cursor, even while that row is current.
				grid.Goto(1, 1);
				grid.MouseUpAt(1, 1);
				Assert.Null(clicked);
				grid.MouseMoveAt(1, 1);
				Assert.Equal(Cursors.Default, grid.Form.Cursor);

				// Over the link column the click carries row 1's object and the cursor becomes a
				// hand.
				grid.MouseUpAt(1, 0);
				Assert.Same(rows[1], clicked);
				grid.MouseMoveAt(1, 0);
				Assert.Equal(Cursors.Hand, grid.Form.Cursor);
			}
		}

		[Fact]
		public void MultiLineTextBoxCommitsLineBreaks()
		{
			ExtendedDataGridMultiLineTextBoxColumn note = Column<ExtendedDataGridMultiLineTextBoxColumn>("Note");
			// Turned off, so entering the cell leaves no text selected.
			note.SelectTextOnFocus = false;
			Row[] rows = Rows();
			using(TestGrid grid = new TestGrid(rows, note, Column<DataGridTextBoxColumn>("Name")))
			{
				grid.Goto(0, 0);
				Assert.True(note.TextBox.Multiline);
				Assert.Equal(ScrollBars.Vertical, note.TextBox.ScrollBars);
				Assert.Equal(0, note.TextBox.SelectionLength);

				note.TextBox.Text = "first\r\nsecond";
				// Moving to another row commits the text box, line break included, into the first
				// row.
				grid.Goto(1, 1);
				Assert.Equal("first\r\nsecond", rows[0].Note);
			}
		}

		[Fact]
		public void ObjectColumnShowsCSharpResultsOnMemberAndRow()
		{
			ExtendedDataGridObjectColumn member = Column<ExtendedDataGridObjectColumn>("Value");
			member.CodeToEvaluate = "item * 3";
			ExtendedDataGridObjectColumn row = Column<ExtendedDataGridObjectColumn>("Key");
			row.EvaluateItem = EvaluateItemType.RowItem;
			row.CodeToEvaluate = "item.Key + \"=\" + item.Value";
			// The single DictionaryEntry has Value 2.5, so "item * 3" gives 7.5; with RowItem,
			// item is the whole entry, giving "k=2.5".
			using(TestGrid grid = new TestGrid(new DictionaryEntry[] { new DictionaryEntry("k", 2.5m) }, member, row))
			{
				Assert.Equal("7.5", grid[0, 0]);
				Assert.Equal("k=2.5", grid[0, 1]);
				// An evaluated column stays read-only whatever is assigned to ReadOnly.
				member.ReadOnly = false;
				Assert.True(member.ReadOnly);
			}
		}

		[Fact]
		public void ObjectColumnShowsVBNetResult()
		{
			ExtendedDataGridObjectColumn amount = Column<ExtendedDataGridObjectColumn>("Amount");
			amount.ExpressionLanguage = CodeLanguage.VBNet;
			// Row 1's Amount is 8, so the expression yields "16 in VB".
			amount.CodeToEvaluate = "CStr(item * 2) & \" in VB\"";
			using(TestGrid grid = new TestGrid(Rows(), amount))
				Assert.Equal("16 in VB", grid[1, 0]);
		}

		[Theory]
		[InlineData(CodeLanguage.CSharp)]
		[InlineData(CodeLanguage.VBNet)]
		public void ExpressionThatDoesNotCompileThrows(CodeLanguage language)
		{
			// Evaluate is called directly, and an unknown member must fail to compile in either
			// language with the same exception type and message prefix.
			ApplicationException error = Assert.Throws<ApplicationException>(() => ExpressionEngine.Evaluate("item.Nope", 1m, language));
			Assert.StartsWith("Could not compile:", error.Message);
		}

		[Fact]
		public void ButtonLiesOverTheCellRaisesClickAndWritesItsCaption()
		{
			ExtendedDataGridButtonColumn button = Column<ExtendedDataGridButtonColumn>("Name");
			object clicked = null;
			button.ButtonColumnClick += delegate(object sender, ButtonColumnEventArgs e) { clicked = e.RowValue; };
			Row[] rows = Rows();
			using(TestGrid grid = new TestGrid(rows, button, Column<DataGridTextBoxColumn>("Note")))
			{
				grid.Goto(1, 0);
				ExtendedDataGridButton editor = grid.Editor<ExtendedDataGridButton>();
				Assert.True(editor.Visible);
				Assert.Equal(grid.GetCellBounds(1, 0), editor.Bounds);
				Assert.Equal("two", editor.Text);

				// OnMouseUp is protected, so reflection raises a left-button release at (3, 3),
				// inside the button.
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 3, 3, 0) });
				Assert.Same(rows[1], clicked);

				// The edited caption reaches row 1's Name once the grid leaves the cell.
				editor.Text = "pressed";
				grid.Goto(0, 1);
				Assert.Equal("pressed", rows[1].Name);

				// An empty caption sizes its row.
				rows[0].Name = "";
				grid.DoubleClickRowBorder(0);
			}
		}

		[Fact]
		public void ProgressBarShowsTheCellValueAndSteps()
		{
			ExtendedDataGridProgressBarColumn bar = Column<ExtendedDataGridProgressBarColumn>("Done");
			bar.Step = 5;
			using(TestGrid grid = new TestGrid(Rows(), bar))
			{
				grid.Goto(1, 0);
				ProgressBar editor = grid.Editor<ProgressBar>();
				Assert.True(editor.Visible);
				Assert.Equal(60, editor.Value);
				// From the cell's 60, one step of 5 gives 65, and Increment(10) then gives 75.
				bar.PerformStep();
				bar.Increment(10);
				Assert.Equal(75, editor.Value);
			}

			// A value that is not an int shows Minimum.
			ExtendedDataGridProgressBarColumn note = Column<ExtendedDataGridProgressBarColumn>("Note");
			note.Minimum = 10;
			using(TestGrid grid = new TestGrid(Rows(), Column<DataGridTextBoxColumn>("Name"), note))
			{
				// Row 0's Note is "x", so the editor shows the Minimum of 10.
				grid.Goto(0, 1);
				Assert.Equal(10, grid.Editor<ProgressBar>().Value);
			}
		}

		[Fact]
		public void ControlColumnGivesEachRowItsControlAndRebuildsThemForANewSource()
		{
			ExtendedDataGridControlColumn column = Column<ExtendedDataGridControlColumn>("Name");
			column.Control = typeof(ValueControl);
			using(TestGrid grid = new TestGrid(Rows(), Column<DataGridTextBoxColumn>("Note"), column))
			{
				ValueControl[] old = grid.Controls.OfType<ValueControl>().ToArray();
				// The shown values are sorted before comparing because the order of the controls
				// in the grid's Controls is not relied on.
				Assert.Equal(new[] { "one", "two" }, old.Select(c => c.Shown).OrderBy(s => s));
				Assert.All(old, c => Assert.Equal(((Row)c.RowValue).Name, c.Shown));

				// Replacing the DataSource must dispose the old per-row controls and create one
				// for the single new row; Pump lets that rebuild finish.
				grid.DataSource = new Row[] { new Row { Name = "three" } };
				TestGrid.Pump();
				Assert.All(old, c => Assert.True(c.IsDisposed));
				Assert.Equal("three", grid.Controls.OfType<ValueControl>().Single().Shown);
			}
		}

		[Fact]
		public void ComboBoxShowsTheCellItemAndWritesTheChosenOne()
		{
			ExtendedDataGridComboBoxColumn combo = Column<ExtendedDataGridComboBoxColumn>("Note");
			combo.DataSource = new string[] { "A", "B", "C" };
			Row[] rows = Rows();
			rows[0].Note = "B";
			using(TestGrid grid = new TestGrid(rows, Column<DataGridTextBoxColumn>("Name"), combo))
			{
				grid.Goto(0, 1);
				ExtendedDataGridComboBox editor = grid.Editor<ExtendedDataGridComboBox>();
				Assert.Equal("B", editor.Text);
				// Leaving the row without a change keeps "B" in the row.
				grid.Goto(1, 0);
				Assert.Equal("B", rows[0].Note);

				grid.Goto(0, 1);
				// Index 2 is "C", which is written back when the grid moves on.
				editor.SelectedIndex = 2;
				grid.Goto(1, 0);
				Assert.Equal("C", rows[0].Note);

				// With a DisplayMember and no ValueMember, the cell text is matched against the items.
				combo.DisplayMember = "Length";
				grid.Goto(0, 1);
				Assert.Equal("C", editor.SelectedItem);

				// A read-only grid disables the editor when the cell is entered again.
				grid.ReadOnly = true;
				grid.Goto(1, 1);
				Assert.False(editor.Enabled);
			}
		}

		[Fact]
		public void NumericUpDownStepsFromTheCellNumber()
		{
			ExtendedDataGridNumericUpDownColumn upDown = Column<ExtendedDataGridNumericUpDownColumn>("Amount");
			// One step up from 7 by 5 gives 12 once the grid moves on.
			upDown.Increment = 5;
			Row[] rows = Rows();
			using(TestGrid grid = new TestGrid(rows, Column<DataGridTextBoxColumn>("Name"), upDown))
			{
				grid.Goto(0, 1);
				ExtendedDataGridNumericUpDown editor = grid.Editor<ExtendedDataGridNumericUpDown>();
				Assert.Equal(7m, editor.Value);
				editor.UpButton();
				grid.Goto(1, 0);
				Assert.Equal(12m, rows[0].Amount);

				// Visiting row 1 without touching the editor leaves its 8 unchanged.
				grid.Goto(1, 1);
				grid.Goto(0, 0);
				Assert.Equal(8m, rows[1].Amount);

				grid.ReadOnly = true;
				grid.Goto(1, 1);
				Assert.False(editor.Enabled);
			}
		}

		[Fact]
		public void DateTimePickerShowsAndWritesTheDate()
		{
			Row[] rows = Rows();
			using(TestGrid grid = new TestGrid(rows, Column<DataGridTextBoxColumn>("Name"), Column<ExtendedDataGridDateTimePickerColumn>("Due")))
			{
				grid.Goto(0, 1);
				ExtendedDataGridDateTimePicker editor = grid.Editor<ExtendedDataGridDateTimePicker>();
				Assert.Equal(new DateTime(2026, 1, 2), editor.Value);
				// The new date reaches the row's Due once the grid moves to another row.
				editor.Value = new DateTime(2026, 1, 14);
				grid.Goto(1, 0);
				Assert.Equal(new DateTime(2026, 1, 14), rows[0].Due);

				grid.ReadOnly = true;
				grid.Goto(1, 1);
				Assert.False(editor.Enabled);
			}

			// A cell whose text is no date shows today's.
			using(TestGrid grid = new TestGrid(Rows(), Column<DataGridTextBoxColumn>("Name"), Column<ExtendedDataGridDateTimePickerColumn>("Note")))
			{
				grid.Goto(0, 1);
				// Only the date part is compared, since the shown value may carry a time of day.
				Assert.Equal(DateTime.Today, grid.Editor<ExtendedDataGridDateTimePicker>().Value.Date);
			}
		}

		[Fact]
		public void ControlEditsItsRowAndEndsWhenTheGridMovesOn()
		{
			ExtendedDataGridControlColumn column = Column<ExtendedDataGridControlColumn>("Name");
			column.Control = typeof(ValueControl);
			Row[] rows = Rows();
			using(TestGrid grid = new TestGrid(rows, Column<DataGridTextBoxColumn>("Note"), column))
			{
				// Sorting by Shown puts the control for "one", which belongs to row 0, first.
				ValueControl[] controls = grid.Controls.OfType<ValueControl>().OrderBy(c => c.Shown).ToArray();
				ValueControl one = controls[0];
				bool? editingAtBegin = null, editingAtEnd = null;
				// Each handler records IsEditing at the moment its event fires: the test expects
				// true during BeginEdit and false during EndEdit.
				one.BeginEdit += delegate { editingAtBegin = one.IsEditing; };
				one.EndEdit += delegate { editingAtEnd = one.IsEditing; };

				// Pump lets the edit mode take effect before the asserts run.
				one.SetEditMode();
				TestGrid.Pump();
				Assert.True(editingAtBegin);
				Assert.True(one.IsEditing);
				// Setting CellValue writes straight into the row object.
				one.CellValue = "changed";
				Assert.Equal("changed", rows[0].Name);

				grid.Goto(1, 0);
				Assert.False(editingAtEnd);
				Assert.False(one.IsEditing);

				// On a read-only column a click only makes the row current.
				column.ReadOnly = true;
				editingAtBegin = null;
				// Row 1 is current before the click, so a current row of 0 afterwards shows that
				// the click moved to the control's row without starting an edit.
				grid.Goto(1, 0);
				one.RaiseClick();
				TestGrid.Pump();
				Assert.Null(editingAtBegin);
				Assert.Equal(0, grid.CurrentRowIndex);
			}
		}
	}
}
