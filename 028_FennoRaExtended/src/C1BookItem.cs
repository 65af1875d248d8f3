using System.Windows.Controls;

namespace FennoRa.Extended
{
    /// <summary>
    /// One page of a <see cref="C1Book"/>.
    /// </summary>
    public class C1BookItem : ContentControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1BookItem"/> class.
        /// </summary>
        public C1BookItem()
        {
            DefaultStyleKey = typeof(C1BookItem);
        }
    }
}
