using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Browser;

namespace FennoRa.Data
{
    /// <summary>
    /// Represents the method of serialization for a <see cref="DataColumn"/> value.
    /// </summary>
    public enum MappingType
    {
        /// <summary>
        /// Maps a <see cref="DataColumn"/>to a child node of the current <see cref="DataColumn"/>.
        /// </summary>
        Element, 
        /// <summary>
        /// Maps a <see cref="DataColumn"/> to an attribute exposed by the parent node of the current <see cref="DataColumn"/>.
        /// </summary>
        Attribute, 
        /// <summary>
        /// Maps a <see cref="DataColumn"/> to be ignored during serialization.
        /// </summary>
        Hidden
    }
}
