/*
 * Declares reference-preservation queries, asked by property path, by argument ordinal or overall.
 * Also declares a binary transformation that updates a result row after outer or inner edits.
 */
namespace C1.LiveLinq.LiveViews.Transformation
{
	internal interface IArgRefPreservation
	{
		bool DoesResultPreserveArgRef(PropertyPath property);

		bool DoesResultPreserveArgRef(int argOrdinal);

		bool IsResultPreservesArgRef
		{ get; }
	}

	internal interface IBinaryTransformation<T>
	{
		bool PreservesRefToOuterArg
		{ get; }

		bool PreservesRefToInnerArg
		{ get; }

		bool UpdateRowAfterOuterEdit(ViewRow<T> row, int ordinal, bool isModification);

		bool UpdateRowAfterInnerEdit(ViewRow<T> row, int ordinal, bool isModification);
	}
}
