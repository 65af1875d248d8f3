/*
 * Numeric filter from the base class that uses its own default style key.
 */
namespace FennoRa.DataGrid.Ria
{
    public class DataGridRiaNumericFilter : DataGridNumericFilter
    {
        public DataGridRiaNumericFilter():base()
        {
            DefaultStyleKey = typeof(DataGridRiaNumericFilter);
        }
    }
}
