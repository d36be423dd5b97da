/*
 * Shows cell values as a progress bar, using one bar control that is a child of the grid. Edit
 * moves the bar over the edited cell and loads its integer value. Each Paint fills the cell
 * background and asks ReDrawControl whether the bar should be moved to that cell's bounds. Commit
 * and Abort do nothing, so this column never writes to the data source. The public members act on
 * that one bar, not on any row's data.
 */
using System;

using System.Collections.Generic;


using System.Windows.Forms;

using System.Drawing;



namespace Lanreria.ExtendedDataGrid

{
    public class ExtendedDataGridProgressBarColumn : DataGridColumnStyle

    {

        /// <summary>
        /// The single bar shared by all rows. It is added to the grid by SetDataGridInColumn.
        /// </summary>
        private ProgressBar _Bar;



        /// <summary>
        /// Both margins are zero and nothing here changes them, so the offset and shrink steps
        /// leave bounds unchanged.
        /// </summary>
        private int xMargin = 0, yMargin = 0;

        /// <summary>
        /// Updated by Edit and ReDrawControl with the last size given to the bar.
        /// </summary>
        private int _Width = 0;

        private int _Height = 0;

        private bool firstdraw = true;

        private int count = 2;

        /// <summary>
        /// Counts ReDrawControl calls until the count matches the grid's VisibleRowCount.
        /// </summary>
        private int currentcount = 0;





        public Cursor Cursor

        {

            get { return _Bar.Cursor; }

            set { _Bar.Cursor = value; }

        }

        public bool Enabled

        {

            get { return _Bar.Enabled; }

            set { _Bar.Enabled = value; }

        }

        public int Maximum

        {

            get { return _Bar.Maximum; }

            set { _Bar.Maximum = value; }

        }

        public int Minimum

        {

            get { return _Bar.Minimum; }

            set { _Bar.Minimum = value; }

        }

        public int Step

        {

            get { return _Bar.Step; }

            set { _Bar.Step = value; }

        }

        /// <summary>
        /// Steps the shared bar only. No row value changes.
        /// </summary>
        public void PerformStep()

        {

            _Bar.PerformStep();

        }

        public void Increment(int value)

        {

            _Bar.Increment(value);

        }



        /// <summary>
        /// The bar starts hidden until Edit places it.
        /// </summary>
        public ExtendedDataGridProgressBarColumn()

        {

            _Bar = new ProgressBar();

            _Bar.Visible = false;

        }



        /// <summary>
        /// Nothing to undo, since no value is ever written.
        /// </summary>
        protected override void Abort(int RowNum)

        {



        }



        /// <summary>
        /// Always reports success without writing, so edits leave the data source unchanged.
        /// </summary>
        protected override bool Commit(CurrencyManager DataSource, int RowNum)

        {



            return true;

        }



        /// <summary>
        /// Leaves the bar visible when focus moves away.
        /// </summary>
        protected override void ConcedeFocus()

        {

            _Bar.Visible = true;

        }



        /// <summary>
        /// Places the bar over the cell, shows it and sets its value, then records the cell size.
        /// </summary>
        protected override void Edit(CurrencyManager Source, int Rownum, Rectangle Bounds, bool ReadOnly, string InstantText, bool CellIsVisible)

        {

            Bounds.Offset(xMargin, yMargin);

            Bounds.Width -= xMargin * 2;

            Bounds.Height -= yMargin;



            _Bar.Bounds = Bounds;

            _Bar.Visible = true;

            // A boxed int must lie within Minimum to Maximum, or it throws here; null, DBNull and
            // other types show Minimum.
            _Bar.Value = GetColumnValueAtRow(Source, Rownum) as int? ?? _Bar.Minimum;



            _Width = Bounds.Width;

            _Height = Bounds.Height;

        }



        /// <summary>
        /// The base forwards to the six-argument Edit above, with the cell treated as visible.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly)

        {



            base.Edit(source, rowNum, bounds, readOnly);

        }



        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText)

        {

            base.Edit(source, rowNum, bounds, readOnly, instantText);

        }



        /// <summary>
        /// Uses the bar's current height plus the margin and one pixel.
        /// </summary>
        protected override int GetMinimumHeight()

        {

            return _Bar.Height + yMargin + 1;

        }



        /// <summary>
        /// One line per CRLF-separated segment; empty text counts as one line.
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
        /// Sized as text, with side margins and one pixel added for solid grid lines.
        /// </summary>
        protected override Size GetPreferredSize(Graphics g, object Value)

        {

            Size size = Size.Ceiling(g.MeasureString(this.GetText(Value), this.DataGridTableStyle.DataGrid.Font));



            size.Width += ((xMargin * 2) + DataGridTableGridLineWidth);

            size.Height += yMargin;



            return size;

        }



        /// <summary>
        /// Fills the cell with the table's back colour. The bar is moved and repainted only when
        /// ReDrawControl allows it, so a single bar ends up over whichever cell moved it last.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum)
        {



            Brush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);





            g.FillRectangle(backBrush, Bounds);



            if (ReDrawControl(Bounds.Height, Bounds.Width))

            {

                Bounds.Offset(xMargin, yMargin);

                Bounds.Width -= xMargin * 2;

                Bounds.Height -= yMargin;



                _Bar.Bounds = Bounds;



                // Update makes the bar repaint at once rather than waiting for the message queue.
                _Bar.Update();

            }

            backBrush.Dispose();

        }



        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, bool AlignToRight)

        {

            Brush backBrush = new SolidBrush(this.DataGridTableStyle.BackColor);





            g.FillRectangle(backBrush, Bounds);



            if (ReDrawControl(Bounds.Height, Bounds.Width))

            {

                Bounds.Offset(xMargin, yMargin);

                Bounds.Width -= xMargin * 2;

                Bounds.Height -= yMargin;



                _Bar.Bounds = Bounds;



                _Bar.Update();

            }

            backBrush.Dispose();

        }



        /// <summary>
        /// Uses the grid's own brushes and does not dispose them.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle Bounds, CurrencyManager Source, int RowNum, Brush BackBrush, Brush ForeBrush, bool AlignToRight)

        {



            g.FillRectangle(BackBrush, Bounds);



            if (ReDrawControl(Bounds.Height, Bounds.Width))

            {

                Bounds.Offset(xMargin, yMargin);

                Bounds.Width -= xMargin * 2;

                Bounds.Height -= yMargin;



                _Bar.Bounds = Bounds;



                _Bar.Update();

            }

        }



        /// <summary>
        /// Moves the bar to the new grid. A null grid removes it without re-adding it.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid Value)

        {

            base.SetDataGridInColumn(Value);



            if (_Bar.Parent != Value && _Bar.Parent != null)

                _Bar.Parent.Controls.Remove(_Bar);



            if (Value != null) Value.Controls.Add(_Bar);

        }



        protected override void UpdateUI(CurrencyManager Source, int RowNum, string InstantText)

        {



            base.UpdateUI(Source, RowNum, InstantText);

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

        /// This method serves to avoid flickering of the progres bar control while still refreshing it

        /// </summary>

        private bool ReDrawControl(int Height, int Width)

        {

            // Until currentcount equals VisibleRowCount, each call increments the count and
            // returns true. After that, it returns true only when the size differs from the bar's
            // size. With 3 visible rows, the first three calls return true; if VisibleRowCount
            // later falls below the count, every call returns true.
            bool ret = false;

            if (this.DataGridTableStyle.DataGrid.VisibleRowCount == currentcount)//Only do it for the first time we display the control due to flickering

            {

                if ((Width != _Bar.Width) || (Height != _Bar.Height))

                {

                    _Width = Width;

                    _Height = Height;

                    ret = true;

                }

            }

            else

            {

                currentcount++;

                return true;

            }

            return ret;

        }



        /// <summary>
        /// DBNull shows NullText, null shows an empty string, and anything else uses ToString.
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

    }

}
