using System.Collections;
using System.Windows.Data;
using System.Windows.Controls;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides a mechanism for supporting complex object types as permissible
    /// values in a data driven <see cref="ComboBox"/>.
    /// </summary>
    /// <remarks>
    /// <p>The basic conversion to and from string is accomplished through the
    /// <see cref="IValueConverter"/> interfaces inherited by the
    /// <b>IEditValueConverter</b> interface. The addition of the
    /// <see cref="Values"/> and <see cref="Exclusive"/> properties inform a
    /// parent <see cref="C1FlexGrid"/> control of the permissible values for
    /// edit and whether to restrict the cell contents to those values.</p>
    /// <p>If a cell in a grid has a value converter and a list of permissible
    /// values, then the grid's editor is automatically converted to a
    /// <see cref="ComboBox"/> with those values.</p>
    /// </remarks>
    public interface IEditValueConverter : IValueConverter
    {
        /// <summary>
        /// Gets the list of valid values to select from during edit mode. The
        /// content of these items are converted to string by C1FlexGrid
        /// internally to call the appropriate method in the edit value
        /// converter.
        /// </summary>
        ICollection Values { get; }

        /// <summary>
        /// Gets a value indicating whether the cell must only accept values in
        /// Values.
        /// </summary>
        bool Exclusive { get; }
    }
}
