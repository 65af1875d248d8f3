using System;
using System.ComponentModel;

namespace C1.LiveLinq.Metadata
{
    /// <summary>
    /// Indicates how to process a property or field for live changes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PropertyDescriptorAttribute : Attribute
    {
        public bool Ignore { get; set; }
        /// <summary>
        /// A non-empty Name replaces the member name used for the descriptor.
        /// </summary>
        public string Name { get; set; }
    }
}
