using System;



using System.ComponentModel.Design;

using System.Windows.Forms;

using System.Drawing;

using System.Drawing.Design;

using System.ComponentModel;



namespace Lanreria.ExtendedDataGrid

{
    public class ExtendedDataGridTableStyle : DataGridTableStyle

    {

        private class DataGridColumnStylesCollectionEditor : CollectionEditor

        {

            public DataGridColumnStylesCollectionEditor(Type type)

                : base(type)

            {

            }



            /// <summary>
            /// Only these types appear in the designer's Add drop-down, so a new column type must
            /// be listed here to be offered.
            /// </summary>
            protected override Type[] CreateNewItemTypes()

            {

                Type[] types = new Type[] {typeof(DataGridTextBoxColumn),typeof(DataGridBoolColumn),typeof(ExtendedDataGridImageColumn),

                typeof(ExtendedDataGridComboBoxColumn),typeof(ExtendedDataGridMultiLineTextBoxColumn),typeof(ExtendedDataGridLinkLabelColumn),typeof(ExtendedDataGridObjectColumn),typeof(ExtendedDataGridFormattedTextBoxColumn),typeof(ExtendedDataGridControlColumn),typeof(ExtendedDataGridNumericUpDownColumn),typeof(ExtendedDataGridButtonColumn),typeof(ExtendedDataGridDateTimePickerColumn),typeof(ExtendedDataGridProgressBarColumn)};

                return types;

            }

        }







        /// <summary>
        /// Overridden only to attach the collection editor; the getter returns the base collection
        /// unchanged.
        /// </summary>
        [Editor(typeof(DataGridColumnStylesCollectionEditor), typeof(UITypeEditor))]

        public override GridColumnStylesCollection GridColumnStyles

        {

            get

            {

                return base.GridColumnStyles;

            }

        }



        // Method that takes one argument, the index of the column 

        // that you want to fill.

        public void FillColumn(int columnIndex)

        {

            // Determine the width of the client rectangle of the table.

            int total = DataGrid.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4;



            // Determine the row header width.

            int rowHeaderWidth = RowHeaderWidth;



            // Iterate through the column styles, adding their widths along 

            // with the width of the row header.

            int sumWidth = rowHeaderWidth;

            // The filled column's own width is left out. Example: client width 600 and scroll bar
            // 17 give a total of 579; a row header of 40 and other columns of 100 and 150 sum to
            // 290, so the filled column gets 289.
            for (int index = 0; index < GridColumnStyles.Count; index++)

                if (index != columnIndex)

                    sumWidth += GridColumnStyles[index].Width;



            // If the total column width and row header width are less than 

            // the total width of the client area, then increase the 

            // specified column width by the difference.

            if (sumWidth < total)

                GridColumnStyles[columnIndex].Width = total - sumWidth;

        }



        // Method that takes the column index as an argument. 

        // Presumes that graphics for DataGrid have already been set.

        public void AutoSizeColumn(int column)

        {



            float layoutrectwidth = 0;

            // Rows 0 to VisibleRowCount - 1 are measured by index, so rows outside that range
            // never count.
            int rows = DataGrid.VisibleRowCount;

            Graphics formGraphics = Graphics.FromHwnd(DataGrid.Handle);

            // GenericTypographic leaves out the padding GDI+ normally adds, so the width is close
            // to the ink width.
            StringFormat _sf = new StringFormat(StringFormat.GenericTypographic);

            SizeF sizeNeeded;

            for (int intCounter = 0; intCounter < rows; intCounter++)

            {

                // The 500 layout width makes longer text wrap, so no measured width exceeds 500.
                // A null cell measures as empty text.
                sizeNeeded = formGraphics.MeasureString(Convert.ToString(DataGrid[intCounter, column]), DataGrid.Font, 500, _sf);

                if (sizeNeeded.Width > layoutrectwidth)

                    layoutrectwidth = sizeNeeded.Width;

            }

            formGraphics.Dispose();

            _sf.Dispose();

            // Example: a widest text of 120.6 truncates to 120 and becomes 128. With no visible
            // rows the width becomes 8.
            GridColumnStyles[column].Width = (int)layoutrectwidth + 8;

        }

    }

}
