/*
 * Kinds of change a view row can undergo, including a Skip value.
 */
namespace C1.LiveLinq.LiveViews
{
	internal enum RowChangeType
	{
		Add, Modify, Replace, Remove, Reset, Skip
	}
}
