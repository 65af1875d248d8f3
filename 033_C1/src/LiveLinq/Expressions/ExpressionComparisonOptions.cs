/*
 * Declares bit flags, combinable with |, for expression comparison options; None clears all.
 */
using System;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Expressions
{
	[DoNotObfuscate, Flags]
	internal enum ExpressionComparisonOptions
	{
		None = 0,

		IgnoreOrder = (1 << 0),

		[DoNotObfuscate]
		ParametersByIndex = (1 << 1)
	}
}
