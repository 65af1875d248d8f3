/*
 * Chooses between comparing expressions by reference or by their content.
 */
namespace C1.LiveLinq.Expressions
{
	internal enum ExpressionEqualityComparison
	{
		Reference,
		Content
	}
}
