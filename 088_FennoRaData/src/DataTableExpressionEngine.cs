/*
 * Evaluates parsed expressions against one row of a table: identifiers resolve to that table's
 * columns while parsing, and column references read their value from the row last passed to
 * Evaluate.
 */
using System;

namespace FennoRa.Data
{
	internal class DataTableExpressionEngine : ExpressionEngine
	{
		DataTable _dt;
		DataRow _currentRow;

		internal DataTableExpressionEngine(DataTable dt)
		{
			_dt = dt;
		}

		internal override object GetObjectByName(string name)
		{
			return _dt.Columns.Contains(name)
				? _dt.Columns[name]
				: null;
		}
		internal override object GetObjectValue(UserExpression expr)
		{
			var dc = expr.UserObject as DataColumn;
			if (dc == null || _currentRow == null)
			{
				return base.GetObjectValue(expr);
			}
			return _currentRow[dc];
		}
		public object Evaluate(string expression, DataRow row)
		{
			return Evaluate(ParseExpression(expression), row);
		}
		public object Evaluate(Expression expression, DataRow row)
		{
			// Stored before evaluating so GetObjectValue can read column values from this row.
			_currentRow = row;
			return expression.Evaluate();
		}
	}
}
