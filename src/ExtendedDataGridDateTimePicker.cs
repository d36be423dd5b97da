/*
 * Declares a date-time picker subclass that adds no members of its own.
 */
using System.Windows.Forms;



namespace Lanreria.ExtendedDataGrid

{
    public class ExtendedDataGridDateTimePicker : DateTimePicker

    {

    }

}
