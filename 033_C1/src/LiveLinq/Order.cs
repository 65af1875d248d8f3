/*
 * Public sort direction; Unordered is 0, so it is the default value.
 */
namespace C1.LiveLinq
{
	public enum Order
	{
		Unordered, Ascending, Descending
	}
}
