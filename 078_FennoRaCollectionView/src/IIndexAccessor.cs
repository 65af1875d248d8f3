using System.Windows;

namespace FennoRa.CollectionView
{
    /// <summary>
    /// Collection of elements. Supports indexing.
    /// </summary>
    internal interface IIndexAccessor
    {
        /// <summary>
        /// The index is expected to be in the range 0 to Count - 1.
        /// </summary>
        object GetAt(int index);
        int Count { get; }
    }
}
