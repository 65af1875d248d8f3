/*
 * Describes where a result value comes from: either a property path or a lambda, with
 * ResultBinding supplying the lambda. ToString prints the path when one is set. Otherwise it
 * prints the lambda in parentheses, or "(.)" when the lambda's body is just one of its own
 * parameters, as in x => x.
 */
namespace C1.LiveLinq.LiveViews.Transformation
{
	using C1.LiveLinq.Optimization.LogicalOperators;
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;

	internal abstract class ExpressionBinding
	{
		public abstract LambdaExpression SourceFunction { get; }
		public PropertyPath SourceProperty { get; protected set; }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			BuildString(builder);
			return builder.ToString();
		}
		protected virtual void BuildString(StringBuilder builder)
		{
			if (SourceProperty != null)
			{
				builder.Append(SourceProperty);
				return;
			}

			builder.Append("(");
			// When the body is not a parameter, the cast gives null, and the parameter list never
			// contains null, so the whole lambda is printed.
			if (SourceFunction.Parameters.Contains(SourceFunction.Body as ParameterExpression))
			{
				builder.Append(".");
			}
			else
			{
				builder.Append(SourceFunction);
			}
			builder.Append(")");
		}

		public int? UserPropertyOrdinal { get; set; }
	}

	internal class ResultBinding : ExpressionBinding
	{
		private LambdaExpression _expression;

		public ResultBinding(LambdaExpression expression)
		{
			_expression = expression;
		}

		public override LambdaExpression SourceFunction { get { return _expression; } }
	}
}
