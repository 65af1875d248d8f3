using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Represents a control that presents a collection of items.
    /// </summary>
    public class C1TileListBox : C1ListBox
    {
        /// <summary>
        /// Kept as a field for the list box; it is never set inside this class.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TileListBox"/> class.
        /// </summary>
        public C1TileListBox()
            : base()
        {
            // Tells the control to look up its own default template instead of the one for
            // C1ListBox.
            DefaultStyleKey = typeof(C1TileListBox);
        }
    }
}
