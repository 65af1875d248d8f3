namespace C1.Win.C1FlexGrid
{
	using System;
	using System.Globalization;

	/// <summary>
	/// A filter that accepts the values that meet its condition.
	/// </summary>
	public class ConditionFilter
	{
		Condition _condition1 = new Condition();

		/// <summary>
		/// Gets the condition that values must meet.
		/// </summary>
		public Condition Condition1
		{
			get { return _condition1; }
		}

		/// <summary>
		/// Gets whether a value meets the filter's condition.
		/// </summary>
		public bool Apply(object value)
		{
			return _condition1.Apply(value);
		}
	}

	/// <summary>
	/// An operator and the parameter it compares values with.
	/// </summary>
	public class Condition
	{
		/// <summary>
		/// Gets or sets how values are compared with the parameter.
		/// </summary>
		public ConditionOperator Operator { get; set; }

		/// <summary>
		/// Gets or sets the value that values are compared with.
		/// </summary>
		public object Parameter { get; set; }

		internal bool Apply(object value)
		{
			string text = Convert.ToString(value, CultureInfo.CurrentCulture);
			string parameter = Convert.ToString(Parameter, CultureInfo.CurrentCulture);
			switch (Operator)
			{
				case ConditionOperator.Contains:
					// text search ignores case
					return text.IndexOf(parameter, StringComparison.CurrentCultureIgnoreCase) >= 0;
			}
			return false;
		}
	}

	/// <summary>
	/// Specifies how a <see cref="Condition"/> compares values with its parameter.
	/// </summary>
	public enum ConditionOperator
	{
		/// <summary>
		/// The value's text contains the parameter's text.
		/// </summary>
		Contains
	}
}
