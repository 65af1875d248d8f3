/*
 * Small view enums for update side, ordering, row state and view type.
 */
namespace C1.LiveLinq.LiveViews
{
	internal enum UpdateSide
	{
		None, Outer, Inner
	}

	/// <summary>
	/// The explicit values rise with how much order is preserved, so they compare numerically.
	/// </summary>
	public enum ViewOrder
	{
		Preserved = 2, PartiallyPreserved = 1, NotPreserved = 0
	}

	public enum ViewRowState
	{
		Unmodified, Modified, New, Detached
	}

	internal enum ViewType
	{
		List, Set
	}
}
