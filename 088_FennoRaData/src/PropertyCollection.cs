#region Using

using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Browser;
using System.Windows;
#endregion

namespace FennoRa.Data
{
    /// <summary>
    /// Represents a collection of key/value pairs that are associated with any dependent object.
    /// </summary>
    public class PropertyCollection : Dictionary<object, object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyCollection"/> class.
        /// </summary>
        public PropertyCollection() : base()
        { }
    }
}
