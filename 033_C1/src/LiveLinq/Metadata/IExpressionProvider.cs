/*
 * Supplies its implementer as a LambdaExpression on request.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.Metadata
{
	internal interface IExpressionProvider
	{
		LambdaExpression AsExpression();
	}
}
