/*
 * Row header presenter for the filter row, picked up through its own default style key.
 */
using System.Windows;

namespace FennoRa.DataGrid.Filters
{
    public class DataGridFilterRowHeaderPresenter : DataGridRowHeaderPresenter
    {
        public DataGridFilterRowHeaderPresenter()
        {
            DefaultStyleKey = typeof(DataGridFilterRowHeaderPresenter);
        }
    }
}
