/*
 * Exposes the underlying list an adapter wraps, typed as object.
 */
namespace C1.LiveLinq
{
	internal interface IListAdapter
	{
		object OriginalList
		{
			get;
		}

	}
}
