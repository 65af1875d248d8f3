/*
 * Declares a one-method internal contract, InsertItem, taking an object and returning bool.
 */
namespace FennoRa.Data
{
    internal interface IIndexList
    {
        bool InsertItem(object item);
    }
}
