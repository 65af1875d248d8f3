using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Provides a pixel-rounding behavior for elements. 
    /// </summary>
    public sealed class C1LayoutRounder : ContentPresenter
    {
        /// <summary>
        /// Override base element measure method
        /// </summary>
        /// <param name="constraint">Available size</param>
        /// <returns>Element size</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            //measure content
            Size size = base.MeasureOverride(constraint);

            //change the item size using ceiling
            size.Width = Math.Min(constraint.Width, Math.Ceiling(size.Width));
            // Rounding up keeps both sizes on whole pixels, and the Min keeps them within the
            // constraint. For example, 10.2 becomes 11, but with only 10.5 available it stays
            // 10.5.
            size.Height = Math.Min(constraint.Height, Math.Ceiling(size.Height));

            return size; //return new size
        }
    }
}
