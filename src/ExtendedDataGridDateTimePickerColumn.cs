/*
 * Edits date cells through one hidden picker control, placed over whichever cell is being edited,
 * and paints all other cells as plain text. SetDataGridInColumn adds the picker to the grid's
 * controls. Edit sizes and shows it, loads the cell's text into it and sets InEdit. Commit writes
 * the picker's Value back to the row only while InEdit is set, and Abort and ConcedeFocus hide it
 * without writing. The public properties pass straight through to the picker, so they apply to
 * every cell it edits.
 */
using System;

using System.Windows.Forms;

using System.Drawing;

using System.ComponentModel;

using System.Drawing.Design;



namespace Lanreria.ExtendedDataGrid

{

    public class ExtendedDataGridDateTimePickerColumn : DataGridColumnStyle

    {

        /// <summary>
        /// The single picker used for every row. It is created in the constructor and is a child of
        /// the grid once SetDataGridInColumn has run.
        /// </summary>
        private ExtendedDataGridDateTimePicker _DateTimePick;



        /// <summary>
        /// Both margins are zero and nothing here changes them, so the offset and shrink steps
        /// below leave the cell bounds as they are.
        /// </summary>
        private int xMargin = 0, yMargin = 0;



        private string _OldVal = new string(String.Empty.ToCharArray());

        /// <summary>
        /// Set by each Edit overload and cleared by EndEdit. Commit writes to the row only while it
        /// is true.
        /// </summary>
        private bool InEdit = false;





        /// <summary>
        /// This and the following properties read and write the picker itself, so a value set here
        /// holds for every cell it later edits.
        /// </summary>
        public Font CalendarFont

        {

            get { return _DateTimePick.CalendarFont; }

            set { _DateTimePick.CalendarFont = value; }

        }

        public Color CalendarForeColour

        {

            get { return _DateTimePick.CalendarForeColor; }

            set { _DateTimePick.CalendarForeColor = value; }

        }

        public Color CalendarMonthBackground

        {

            get { return _DateTimePick.CalendarMonthBackground; }

            set { _DateTimePick.CalendarMonthBackground = value; }

        }

        public Color CalendarTitleBackColour

        {

            get { return _DateTimePick.CalendarTitleBackColor; }

            set { _DateTimePick.CalendarTitleBackColor = value; }

        }

        public Color CalendarTitleForeColour

        {

            get { return _DateTimePick.CalendarTitleForeColor; }

            set { _DateTimePick.CalendarTitleForeColor = value; }

        }

        public Color CalendarTrailingForeColour

        {

            get { return _DateTimePick.CalendarTrailingForeColor; }

            set { _DateTimePick.CalendarTrailingForeColor = value; }

        }

        public Cursor Cursor

        {

            get { return _DateTimePick.Cursor; }

            set { _DateTimePick.Cursor = value; }

        }

        public LeftRightAlignment DropDownAlign

        {



            get { return _DateTimePick.DropDownAlign; }

            set { _DateTimePick.DropDownAlign = value; }



        }

        public RightToLeft RightToLeft

        {

            get { return _DateTimePick.RightToLeft; }

            set { _DateTimePick.RightToLeft = value; }

        }

        public DateTimePickerFormat Format

        {

            get { return _DateTimePick.Format; }

            set { _DateTimePick.Format = value; }

        }

        public bool ShowCheckBox

        {

            get { return _DateTimePick.ShowCheckBox; }

            set { _DateTimePick.ShowCheckBox = value; }

        }

        public bool ShowUpDown

        {

            get { return _DateTimePick.ShowUpDown; }

            set { _DateTimePick.ShowUpDown = value; }

        }

        public bool Checked

        {

            get { return _DateTimePick.Checked; }

            set { _DateTimePick.Checked = value; }

        }

        public string CustomFormat

        {

            get { return _DateTimePick.CustomFormat; }

            set { _DateTimePick.CustomFormat = value; }

        }



        public DateTime MaxDate

        {

            get { return _DateTimePick.MaxDate; }

            set { _DateTimePick.MaxDate = value; }

        }



        public DateTime MinDate

        {

            get { return _DateTimePick.MinDate; }

            set { _DateTimePick.MinDate = value; }

        }



        /// <summary>
        /// The picker starts hidden and only becomes visible when Edit runs for a visible cell.
        /// </summary>
        public ExtendedDataGridDateTimePickerColumn()

        {

            _DateTimePick = new ExtendedDataGridDateTimePicker();

            _DateTimePick.Visible = false;

        }



        /// <summary>
        /// Writes nothing to the row. The picker's value is dropped, the picker is hidden and
        /// InEdit is cleared.
        /// </summary>
        protected override void Abort(int RowNum)

        {



            RollBack();

            HideDateTimePicker();

            EndEdit();



        }



        /// <summary>
        /// Returns true without writing when no edit is active. A failure while writing clears
        /// InEdit and returns false, which tells the grid the commit failed.
        /// </summary>
        protected override bool Commit(CurrencyManager DataSource, int RowNum)

        {

            // Hiding comes first, so the picker is hidden even when the commit is skipped or
            // fails.
            HideDateTimePicker();



            if (!InEdit) return true;



            object val = null;



            try

            {



                // Value is a DateTime, boxed here into an object.
                val = _DateTimePick.Value;



                if (val == null)

                    RollBack();

                else

                    SetColumnValueAtRow(DataSource, RowNum, val);



            }

            catch

            {



                RollBack();

                return false;

            }



            // Clears InEdit and invalidates the column so the cell repaints with the stored value.
            EndEdit();

            return true;

        }



        /// <summary>
        /// Hides the picker, moving focus back to the grid first if the picker held it.
        /// </summary>
        protected override void ConcedeFocus()

        {

            HideDateTimePicker();



            _DateTimePick.Visible = false;

        }



        /// <summary>
        /// Main edit path. It marks the column as editing, disables the picker for read-only cells,
        /// places it over the cell or keeps it hidden when the cell is off screen, then loads the
        /// cell's value and focuses it.
        /// </summary>
        protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)

        {



            _DateTimePick.Select();

            InEdit = true;



            // Disabled when the column's ReadOnly property or the ReadOnly argument of this call is
            // set.
            if (this.ReadOnly || ReadOnly)

                _DateTimePick.Enabled = false;

            else

                _DateTimePick.Enabled = true;







            // Keeps the unshrunk bounds for the branch where the cell is not visible.
            Rectangle orig = Bounds;







            if (CellIsVisible)

            {



                // With nonzero margins, this would shift the picker right by xMargin and down by
                // yMargin, then narrow it by 2 × xMargin and shorten it by yMargin.
                Bounds.Offset(xMargin, yMargin);

                Bounds.Width -= xMargin * 2;

                Bounds.Height -= yMargin;



                _DateTimePick.Bounds = Bounds;

                _DateTimePick.Visible = true;

            }

            else

            {

                _DateTimePick.Bounds = orig;

                _DateTimePick.Visible = false;

            }



            // The cell value reaches the picker as text parsed into Value. Text that does not parse,
            // such as an empty cell's, shows the present date.
            DateTime date;

            // A parsed date outside MinDate to MaxDate makes the Value setter throw
            // ArgumentOutOfRangeException.
            _DateTimePick.Value = DateTime.TryParse(GetText(GetColumnValueAtRow(Source, Rownum)), out date) ? date : DateTime.Now;



            // The grid's RightToLeft replaces the column's RightToLeft property at every edit.
            _DateTimePick.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;



            _DateTimePick.Focus();

        }



        /// <summary>
        /// The base overload forwards to the six-argument Edit above with no instant text and the
        /// cell treated as visible.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly)

        {

            base.Edit(source, rowNum, bounds, readOnly);



            _DateTimePick.Select();

            InEdit = true;

        }



        /// <summary>
        /// The base overload forwards to the six-argument Edit with this instantText.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)

        {

            base.Edit(source, rowNum, bounds, readOnly, instantText);



            _DateTimePick.Select();

            InEdit = true;

        }



        /// <summary>
        /// Tall enough for the picker's preferred height plus the margin and one extra pixel.
        /// </summary>
        protected override int GetMinimumHeight()

        {



            return _DateTimePick.PreferredHeight + yMargin + 1;

        }



        /// <summary>
        /// Counts lines by CRLF pairs. For "a\r\nb", the first search finds index 1 and the second
        /// returns -1, giving 2 lines and a height of 2 × FontHeight. Empty or null text counts as
        /// one line.
        /// </summary>
        protected override int GetPreferredHeight(Graphics g, object Value)

        {



            int counter = -1;

            int lines = 0;

            string text = GetText(Value);

            do

            {



                counter = text.IndexOf("\r\n", counter + 1);

                lines++;



            } while (counter != -1);



            return FontHeight * lines + yMargin;

        }



        /// <summary>
        /// Measures the cell text in the grid's font and rounds up, then adds both side margins
        /// plus one pixel when grid lines are solid.
        /// </summary>
        protected override Size GetPreferredSize(Graphics g, object Value)

        {

            Size size = Size.Ceiling(g.MeasureString(this.GetText(Value), this.DataGridTableStyle.DataGrid.Font));



            size.Width += ((xMargin * 2) + DataGridTableGridLineWidth);

            size.Height += yMargin;



            return size;

        }



        /// <summary>
        /// Forwards with AlignToRight false.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum)
        {



            this.Paint(g, Bounds, Source, RowNum, false);



        }



        /// <summary>
        /// Fills the cell with the table style's back colour and draws its text 2 pixels down in
        /// the fore colour. It creates both brushes itself, so it disposes them.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, bool AlignToRight)

        {



            Brush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);

            Brush foreBrush = new SolidBrush(this.DataGridTableStyle.ForeColor);



            string text = GetText(GetColumnValueAtRow(Source, RowNum));







            g.FillRectangle(backBrush, Bounds);



            g.DrawString(text, this.DataGridTableStyle.DataGrid.Font, foreBrush, new Rectangle(Bounds.X, Bounds.Y + 2, Bounds.Width, Bounds.Height));

            backBrush.Dispose();

            foreBrush.Dispose();



        }



        /// <summary>
        /// Uses the brushes the grid supplies and does not dispose them.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)

        {



            string text = GetText(GetColumnValueAtRow(Source, RowNum));





            g.FillRectangle(BackBrush, Bounds);



            g.DrawString(text, this.DataGridTableStyle.DataGrid.Font, ForeBrush, new Rectangle(Bounds.X, Bounds.Y + 2, Bounds.Width, Bounds.Height));







        }



        /// <summary>
        /// Moves the picker from its old grid to the new one. A null grid removes it without
        /// re-adding it.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid Value)

        {

            base.SetDataGridInColumn(Value);



            if (_DateTimePick.Parent != Value && _DateTimePick.Parent != null)

                _DateTimePick.Parent.Controls.Remove(_DateTimePick);



            if (Value != null) Value.Controls.Add(_DateTimePick);

        }



        /// <summary>
        /// Shows the cell's text in the picker, replaced by InstantText when one is given.
        /// </summary>
        protected override void UpdateUI(CurrencyManager Source, int RowNum, string InstantText)

        {

            _DateTimePick.Text = GetText(GetColumnValueAtRow(Source, RowNum));

            if (InstantText != null) _DateTimePick.Text = InstantText;

        }







        /// <summary>
        /// One pixel for solid grid lines, else zero.
        /// </summary>
        private int DataGridTableGridLineWidth

        {

            get

            {

                if (this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid)

                    return 1;

                else

                    return 0;

            }

        }



        /// <summary>
        /// Public, so callers outside the grid can end an edit. It clears InEdit and repaints.
        /// </summary>
        public void EndEdit()

        {

            InEdit = false;

            Invalidate();

        }



        /// <summary>
        /// DBNull shows the column's NullText and null shows an empty string. Anything else uses
        /// ToString, so dates follow the current culture's format.
        /// </summary>
        private string GetText(object Value)

        {



            if (Value == DBNull.Value)

                return NullText;

            else if (Value != null)

                return Value.ToString();

            else

                return String.Empty;

        }



        /// <summary>
        /// Moving focus to the grid before hiding keeps keyboard input in the grid.
        /// </summary>
        private void HideDateTimePicker()

        {

            if (_DateTimePick.Focused)

                DataGridTableStyle.DataGrid.Focus();



            _DateTimePick.Visible = false;

        }



        /// <summary>
        /// Only ends the edit. The picker's value never reaches the row.
        /// </summary>
        private void RollBack()

        {

            EndEdit();



        }

    }

}
