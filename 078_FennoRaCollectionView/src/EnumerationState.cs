/*
 * Marks an enumeration as not started, started or finished.
 */
namespace FennoRa.CollectionView
{
    internal enum EnumerationState
    {
        NotStarted, Started, Finished
    }
}
