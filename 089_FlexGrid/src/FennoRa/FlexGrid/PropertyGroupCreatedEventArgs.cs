using System;
using System.Windows.Data;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Provides data for the <see cref="C1FlexGridGroupPanel.PropertyGroupCreated"/> event.
    /// </summary>
    public class PropertyGroupCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the <see cref="PropertyGroupDescription"/> to use when grouping.
        /// </summary>
        public PropertyGroupDescription PropertyGroupDescription { get; set; }

        /// <summary>
        /// Gets the <see cref="Type"/> of the property that is being grouped.
        /// </summary>
        public Type DataType { get; private set; }

        //-------------------------------------------------
        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGroupCreatedEventArgs"/> class.
        /// </summary>
        /// <param name="propName">Name of the property being grouped.</param>
        /// <param name="dataType">Type of the property being grouped.</param>
        public PropertyGroupCreatedEventArgs(string propName, Type dataType)
        {
            // A default description is made from the property name; handlers of
            // PropertyGroupCreated can replace it, and the panel uses whatever is left here after
            // the event.
            this.PropertyGroupDescription = new PropertyGroupDescription(propName);
            // The type is passed on so handlers can choose grouping by type, such as a converter
            // for dates.
            this.DataType = dataType;
        }
        #endregion
    }
}
